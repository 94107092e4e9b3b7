/*
 * Runs the in-game shop through the GameRun harness. Each test opens the menu, sets the diamond
 * balance on the PlayerModel singleton and clicks the shop button. It then selects list entries
 * and presses the buy button, checking the player model and which preview objects exist. Click and
 * Find take paths relative to the scene, while Shown builds a full path under the cloned shop
 * window. The first test opens a second GameRun on the same data directory to check that a
 * purchase and a worn item survive a restart.
 */
using DalneLio.Magnetism;
using DalneLio.Magnetism.Shop;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Magnetism.Tests
{
    public class ShopTests
    {
        /// <summary>
        /// The balance defaults to 50 diamonds. The one simulated second after the click gives the
        /// window time to exist before any test touches its children.
        /// </summary>
        static GameRun OpenShop(int money = 50)
        {
            var game = new GameRun().ToMenu();
            PlayerModel.Instance.MoneyNum = money;
            game.Click("ShopButton");
            game.Run(1f);
            return game;
        }

        /// <summary>
        /// True when an object exists at that path under "ShopWindow(Clone)/Shop/". A null from
        /// Host.Find counts as not shown.
        /// </summary>
        static bool Shown(string path) { return Host.Find("ShopWindow(Clone)/Shop/" + path) != null; }

        [Fact]
        public void AnItemIsBoughtWithDiamonds_ThenWorn_AndStaysWornAfterARestart()
        {
            string dir;
            using (var game = OpenShop())
            {
                dir = game.DataDir;
                game.Click("Shop/List/301");
                Assert.Equal("Stars", game.Find("Shop/ItemName").GetComponent<Text>().text);
                Assert.Equal("Buy", game.Find("Shop/BuyButton/Text").GetComponent<Text>().text);
                // The balance drops from 50 to 30, so item 301 costs 20 diamonds.
                game.Click("Shop/BuyButton");
                Assert.Equal(30, PlayerModel.Instance.MoneyNum);
                Assert.Contains(301, PlayerModel.Instance.DecorationList);
                // Once 301 is owned, the same button wears it instead of charging again.
                // Afterwards the button is gone and only the 301 effect preview remains.
                game.Click("Shop/BuyButton");
                Assert.Equal(301, PlayerModel.Instance.CurrentFingerFXId);
                Assert.True(Shown("FingerEffect/301"));
                Assert.False(Shown("FingerEffect/300"));
                Assert.False(Shown("BuyButton"));
                // Adding skin 101 straight to the owned list skips payment. Buying an owned skin
                // wears it. Selecting 102 afterwards only previews it, because after the restart
                // the worn skin sprite is still 101_Cube.
                PlayerModel.Instance.DecorationList.Add(101);
                game.Click("Shop/Tabs/SkinTab");
                game.Click("Shop/List/101");
                game.Click("Shop/BuyButton");
                game.Click("Shop/List/102");
                game.Click("Shop/CloseButton");
                game.Run(1f);
                Assert.Null(game.Find("ShopWindow(Clone)"));
            }
            // Passing the saved data directory makes the new run load the balance and worn items
            // written by the first run.
            using (var game = new GameRun("en_US", dir).ToMenu())
            {
                Assert.Equal(301, PlayerModel.Instance.CurrentFingerFXId);
                Assert.Equal(30, PlayerModel.Instance.MoneyNum);
                game.Click("ShopButton");
                game.Run(1f);
                Assert.Equal("101_Cube", game.Find("Shop/ClothAndTail/Hero/Skin").GetComponent<SpriteRenderer>().sprite.name);
            }
        }

        [Fact]
        public void BuyingShortOfThePriceIsRefused_AndAnOwnedItemIsWornWithoutPaying()
        {
            using (var game = OpenShop(10))
            {
                game.Click("Shop/List/302");
                // 302 costs more than the 10 diamonds held. The 0.6 seconds let the notice window
                // open before its text is read.
                game.Click("Shop/BuyButton");
                game.Run(0.6f);
                Assert.Equal("Not enough diamonds.", game.Notice());
                Assert.DoesNotContain(302, PlayerModel.Instance.DecorationList);
                game.Click("OKButton");
                game.Run(0.6f);
                // Once 302 is owned, the buy button wears it and the balance stays at 10.
                PlayerModel.Instance.DecorationList.Add(302);
                game.Click("Shop/List/302");
                game.Click("Shop/BuyButton");
                Assert.Equal(302, PlayerModel.Instance.CurrentFingerFXId);
                Assert.Equal(10, PlayerModel.Instance.MoneyNum);
            }
        }

        [Fact]
        public void ClothingShowsOnItsLayer_AndAnOriginalItemHidesIt()
        {
            using (var game = OpenShop())
            {
                Assert.False(Shown("ClothAndTail/Hero/Skin"));
                Assert.False(Shown("ClothAndTail/Hero/Back"));
                // Marks the skin and both clothing items as owned, so clicking them wears them
                // without a price check getting in the way.
                PlayerModel.Instance.DecorationList.AddRange(new[] { 101, 201, 202 });
                game.Click("Shop/Tabs/ClothingTab");
                game.Click("Shop/List/201");
                Assert.True(Shown("ClothAndTail/Hero/Back"));
                Assert.False(Shown("ClothAndTail/Hero/Dec"));
                // 201 shows on the Back layer and 202 on the Dec layer. Choosing 202 hides Back,
                // so the two layers are never shown together.
                game.Click("Shop/List/202");
                Assert.True(Shown("ClothAndTail/Hero/Dec"));
                Assert.False(Shown("ClothAndTail/Hero/Back"));
                // Selecting 200 removes the Dec layer and shows nothing in its place.
                game.Click("Shop/List/200");
                Assert.False(Shown("ClothAndTail/Hero/Dec"));
                game.Click("Shop/Tabs/SkinTab");
                game.Click("Shop/List/101");
                Assert.True(Shown("ClothAndTail/Hero/Skin"));
            }
        }

        [Fact]
        public void TheHeroTypeSwitchChangesThePreviewsHeroAndEyes()
        {
            using (var game = OpenShop())
            {
                var hero = game.Find("Shop/ClothAndTail/Hero");
                Assert.Equal("BlueCube", hero.GetComponent<SpriteRenderer>().sprite.name);
                // The CircleHero tab changes three things together: the preview sprite, the eye
                // skeleton asset and ShopModel's CurrentShowHeroType.
                game.Click("Shop/Tabs/CircleHero");
                Assert.Equal("BlueCircle", hero.GetComponent<SpriteRenderer>().sprite.name);
                Assert.Equal("BlueCircle_Eye", hero.transform.Find("Eye").GetComponent<SkeletonAnimation>().skeletonDataAsset.name);
                Assert.Equal(ShopModel.ShowHeroType.Circle, ShopModel.Instance.CurrentShowHeroType);
            }
        }
    }
}
