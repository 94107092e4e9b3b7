/*
 * Checks visitor login on a first start and on a second start that share one data folder. Also
 * checks that in Simplified Chinese the game leaves the login panel without any click. Runs
 * advance by fixed seconds so that the logo, loading and story can finish before the assertions.
 */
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
                // The story ends by itself within eight seconds and leaves FIRST_STORY_KEY saved.
                // The second start, on that same folder, goes straight to the menu with the 50
                // diamonds kept and full energy.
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
                // No click is made. Twelve seconds covers ToLogin's nine-second wait plus three,
                // and the story is reached anyway.
                game.Run(12f);
                Assert.Equal(GameScene.Story, GameSceneManager.Instance.CurrentScene);
            }
        }
    }
}
