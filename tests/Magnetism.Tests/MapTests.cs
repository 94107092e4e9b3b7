/*
 * Tests map sections: buying the next locked one, entering an open one, keeping day and night
 * progress apart, moving between maps, and the hidden section. Locked decides that a section is
 * locked when its button has a Lock child. Tests set PlayerModel fields directly, such as
 * NewDaySection, the star records and StarNum. They then click map buttons and read PlayerModel,
 * BattleManager and the current scene. One test reopens its data folder to see what was saved.
 */
using System.Linq;
using DalneLio.Magnetism;
using DalneLio.Magnetism.Battle;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Magnetism.Tests
{
    public class MapTests
    {
        static bool Locked(int section) { return Host.Find("Section" + section + "/Lock") != null; }

        [Fact]
        public void ANewPlayerBuysTheNextSection_AndEntersAnOpenOne()
        {
            using (var game = new GameRun().ToMenu())
            {
                Assert.False(Locked(100));
                Assert.True(Locked(101));
                // 101 comes right after the newest section 100, so it can be bought. The
                // 20-diamond price from the first run's 50 leaves 30.
                game.Click("Section101");
                game.Run(0.6f);
                Assert.Equal("Unlock this section for 20 diamonds?", game.Notice("OKCancelWindow(Clone)"));
                game.Click("OKButton");
                game.Run(0.6f);
                Assert.False(Locked(101));
                Assert.Equal(101, PlayerModel.Instance.NewDaySection);
                Assert.Equal(30, PlayerModel.Instance.MoneyNum);
                game.Click("Section100");
                game.Run(2f);
                Assert.Equal(GameScene.Battle, GameSceneManager.Instance.CurrentScene);
                Assert.Equal(100, BattleManager.Instance.CurrentSection);
                // Entering a section takes one energy point, from the full 5 down to 4.
                Assert.Equal(4, PlayerModel.Instance.CurrentHealth);
            }
        }

        [Fact]
        public void ASectionTwoAheadIsRefused_AndAShortPurseLeadsToTheDiamondShop()
        {
            using (var game = new GameRun().ToMenu())
            {
                // 102 is two past the newest section 100, so it is refused with a notice instead
                // of a price.
                game.Click("Section102");
                game.Run(0.6f);
                Assert.Equal("Clear the sections before this one first.", game.Notice());
                game.Click("OKButton");
                game.Run(0.6f);
                // Five diamonds is short of the 20 price, so confirming opens the diamond shop and
                // leaves the section and diamonds unchanged.
                PlayerModel.Instance.MoneyNum = 5;
                game.Click("Section101");
                game.Run(0.6f);
                game.Click("OKButton");
                game.Run(0.6f);
                Assert.NotNull(game.Find("BuyDiamondCanvas(Clone)"));
                Assert.Equal(100, PlayerModel.Instance.NewDaySection);
                Assert.Equal(5, PlayerModel.Instance.MoneyNum);
                game.Run(1f);
                game.Click("BuyDiamondCanvas(Clone)/Mask");
                game.Run(0.6f);
                // With no energy, entering an open section opens the fill-energy window instead of
                // the battle.
                PlayerModel.Instance.CurrentHealth = 0;
                game.Click("Section100");
                game.Run(0.6f);
                Assert.NotNull(game.Find("FillEnergyWindow(Clone)"));
            }
        }

        [Fact]
        public void TheLastSectionOfAMapLeadsToTheNextMapsFirst_WhereTheNextStartOpens()
        {
            string dir;
            using (var game = new GameRun().ToMenu())
            {
                dir = game.DataDir;
                // Sections run map * 100 + 0 to 14, so 114 ends the first map and 200 starts the
                // second. StarNum is forced to 20 after UpdateStarNum, the count the second map
                // asks for in ALockedMapRefusesItsSections.
                PlayerModel.Instance.NewDaySection = 114;
                PlayerModel.Instance.DayStarRecordDic[100] = 3;
                PlayerModel.Instance.UpdateStarNum();
                PlayerModel.Instance.StarNum = 20;
                game.Click("NextMap");
                // The map index is checked right after the click's single frame.
                Assert.Equal(1, MapViewController.Instance.CurrentIndex);
                Assert.NotNull(game.Find("UIMap_Day_1(Clone)"));
                game.Click("Section200");
                game.Run(0.6f);
                game.Click("OKButton");
                game.Run(0.6f);
                Assert.Equal(200, PlayerModel.Instance.NewDaySection);
                // NewSectionMap becomes 1, the second map's index. On restart the menu opens at
                // that map, with its name label larger than the first map's 32.
                Assert.Equal(1, PlayerModel.Instance.NewSectionMap);
            }
            using (var game = new GameRun("en_US", dir).ToMenu())
            {
                Assert.NotNull(game.Find("UIMap_Day_1(Clone)"));
                Assert.Equal(32, game.Find("MapNames/Map0").GetComponent<Text>().fontSize);
                Assert.True(game.Find("MapNames/Map1").GetComponent<Text>().fontSize > 32);
            }
        }

        [Fact]
        public void DayAndNightKeepTheirOwnProgressAndStars()
        {
            using (var game = new GameRun().ToMenu())
            {
                PlayerModel.Instance.NewDaySection = 103;
                PlayerModel.Instance.DayStarRecordDic[101] = 2;
                PlayerModel.Instance.NightStarRecordDic[101] = 1;
                game.Click("NightMode");
                // Night progress is separate: 101 is locked by night while day progress reaches
                // 103. Star counts come from each mode's record, 1 by night and 2 by day.
                Assert.Equal(PlayMode.Night, BattleManager.Instance.CurrentPlayMode);
                Assert.True(Locked(101));
                // The StarSprites fetched here are counted again after switching back to day and
                // must then show 2.
                var stars = game.Find("Section101").GetComponent<SectionButton>().StarSprites;
                Assert.Equal(1, stars.Count(s => s.sprite.name == "star_on"));
                game.Click("DayMode");
                Assert.False(Locked(103));
                Assert.Equal(2, stars.Count(s => s.sprite.name == "star_on"));
            }
        }

        [Fact]
        public void TheHiddenSectionOpensAt814With360Stars()
        {
            using (var game = new GameRun().ToMenu())
            {
                var p = PlayerModel.Instance;
                // Three stars are recorded in each of 120 sections, eight maps of 15 from 100 to
                // 814; i = 119 gives (7 + 1) * 100 + 14 = 814. Section 100 is then set to 2, one
                // star short of 360.
                for (int i = 0; i < 120; i++) p.DayStarRecordDic[(i / 15 + 1) * 100 + i % 15] = 3;
                p.DayStarRecordDic[100] = 2;
                p.NewDaySection = 814;
                p.UpdateStarNum();
                // Seven NextMap clicks reach the eighth map. 815 must not appear with 359 stars,
                // nor with 360 and newest 813. It appears only with 360 and 814, after which 815
                // becomes the newest section.
                for (int i = 0; i < 7; i++) game.Click("NextMap");
                Assert.Null(game.Find("Section815"));
                p.DayStarRecordDic[100] = 3;
                p.NewDaySection = 813;
                // Going back and forward again shows the map anew with the changed values.
                game.Click("PreviousMap");
                game.Click("NextMap");
                Assert.Null(game.Find("Section815"));
                p.NewDaySection = 814;
                game.Click("PreviousMap");
                game.Click("NextMap");
                Assert.NotNull(game.Find("Section815"));
                Assert.Equal(815, p.NewDaySection);
            }
        }

        [Fact]
        public void TheDeveloperToolOpensEverySection()
        {
            using (var game = new GameRun().ToMenu())
            {
                // After OpenAllSections day section 114 is unlocked and the night progress reaches
                // 814.
                DebugManager.Instance.OpenAllSections();
                Assert.False(Locked(114));
                Assert.Equal(814, PlayerModel.Instance.NewNightSection);
            }
        }

        [Fact]
        public void ALockedMapRefusesItsSections()
        {
            using (var game = new GameRun().ToMenu())
            {
                // With progress at 114 but stars not raised, the second map refuses 200 with the
                // star notice and progress stays 114.
                PlayerModel.Instance.NewDaySection = 114;
                game.Click("NextMap");
                game.Click("Section200");
                game.Run(0.6f);
                Assert.Equal("This map opens at 20 stars.", game.Notice());
                Assert.Equal(114, PlayerModel.Instance.NewDaySection);
            }
        }
    }
}
