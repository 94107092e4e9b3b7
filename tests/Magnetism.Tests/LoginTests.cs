using System.Collections.Generic;
using DalneLio.Magnetism;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Magnetism.Tests
{
    public class LoginTests
    {
        static string Diamonds() { return Host.Find("TopBar/Money/Text").GetComponent<Text>().text; }

        [Fact]
        public void AFirstVisitorLoginPlaysTheStory_ThenASecondStartGoesStraightToTheMenu()
        {
            string dir;
            using (var game = new GameRun())
            {
                dir = game.DataDir;
                game.ToLogin();
                game.Click("VisitorButton");
                game.Run(3f);
                Assert.Equal(GameScene.Story, GameSceneManager.Instance.CurrentScene);
                Assert.NotNull(game.Find("Story0(Clone)"));
                game.Run(8f);
                Assert.Equal(GameScene.Menu, GameSceneManager.Instance.CurrentScene);
                Assert.True(ES2.Exists(StoryKey.FIRST_STORY_KEY.ToString()));
                Assert.Equal("50", Diamonds());
                Assert.NotNull(game.Find("UIMap_Day_0(Clone)"));
            }
            using (var game = new GameRun("en_US", dir))
            {
                game.ToLogin();
                game.Click("VisitorButton");
                game.Run(3f);
                Assert.Equal(GameScene.Menu, GameSceneManager.Instance.CurrentScene);
                Assert.Equal("50", Diamonds());
                Assert.Equal("5/5", Host.Find("TopBar/Energy/Text").GetComponent<Text>().text);
            }
        }

        [Fact]
        public void InSimplifiedChineseTheVisitorLoginIsTakenByItself()
        {
            using (var game = new GameRun("zh_CN"))
            {
                game.Run(12f);
                Assert.Equal(GameScene.Story, GameSceneManager.Instance.CurrentScene);
            }
        }

        [Fact]
        public void ThePlayerIsSavedAndLoadedWithEveryField()
        {
            using (var game = new GameRun())
            {
                game.ToLogin();
                var p = PlayerModel.Instance;
                p.MoneyNum = 123;
                p.InvincibleNum = 4;
                p.NewSectionMap = 1;
                p.NewDaySection = 203;
                p.NewNightSection = 105;
                p.RemovedAds = true;
                p.UnlimitedEnergy = true;
                p.DayStarRecordDic[100] = 3;
                p.DayTimeRecordDic[100] = 42;
                p.NightStarRecordDic[101] = 2;
                p.NightTimeRecordDic[101] = 17;
                p.DecorationList.Add(201);
                p.CurrentSkinId = 101;
                p.CurrentClothingId = 201;
                p.CurrentFingerFXId = 302;
                p.CurrentHealth = 3;
                p.SavePlayerModel();

                PlayerModel.InitPlayerModel();
                var q = PlayerModel.Instance;
                Assert.NotSame(p, q);
                Assert.Equal(new object[] { 123, 4, 1, 203, 105, true, true, 101, 201, 302, 3 },
                    new object[] { q.MoneyNum, q.InvincibleNum, q.NewSectionMap, q.NewDaySection, q.NewNightSection, q.RemovedAds, q.UnlimitedEnergy, q.CurrentSkinId, q.CurrentClothingId, q.CurrentFingerFXId, q.CurrentHealth });
                Assert.Equal(new Dictionary<int, int> { { 100, 3 } }, q.DayStarRecordDic);
                Assert.Equal(new Dictionary<int, int> { { 100, 42 } }, q.DayTimeRecordDic);
                Assert.Equal(new Dictionary<int, int> { { 101, 2 } }, q.NightStarRecordDic);
                Assert.Equal(new Dictionary<int, int> { { 101, 17 } }, q.NightTimeRecordDic);
                Assert.Equal(new List<int> { 201 }, q.DecorationList);
                Assert.Equal(5, q.StarNum);
            }
        }

        [Fact]
        public void WithoutASaveANewPlayerHasFullEnergyAndTheFirstSections()
        {
            using (var game = new GameRun())
            {
                game.ToLogin();
                var p = PlayerModel.Instance;
                Assert.Equal(GameConfigModel.Instance.HealthMax, p.CurrentHealth);
                Assert.Equal(100, p.NewDaySection);
                Assert.Equal(100, p.NewNightSection);
                Assert.Equal(0, p.StarNum);
            }
        }
    }
}
