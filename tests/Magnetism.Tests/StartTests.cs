/*
 * Checks start-up as driven by GameRun. The Logo scene is shown first and is replaced by the
 * Loading scene with working login buttons and loaded config values. Further tests cover the black
 * fade mask that covers a scene change until its load is marked finished, and canvas scaling
 * chosen through the SCREEN_SIZE environment variable. The last test checks that the language on a
 * first run follows the locale passed to GameRun. The TalkingData.log file in the run's data
 * directory records analytics calls.
 */
using System.IO;
using DalneLio.Magnetism;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Magnetism.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheStartShowsTheLogoThenTheLoginPanel_WithTheConfigLoaded()
        {
            using (var game = new GameRun())
            {
                // At 0.1 seconds the Logo scene is current but no fade mask exists yet. By 1
                // second the logo object exists, and by 9 seconds it is gone and the Loading scene
                // is current.
                game.Run(0.1f);
                Assert.Equal(GameScene.Logo, GameSceneManager.Instance.CurrentScene);
                Assert.Null(game.Find("MaskCanvas/BlackMask/Mask"));
                game.Run(0.9f);
                Assert.NotNull(game.Find("Logo(Clone)"));
                Assert.Equal(GameScene.Logo, GameSceneManager.Instance.CurrentScene);
                game.Run(8f);
                Assert.Null(game.Find("Logo(Clone)"));
                Assert.Equal(GameScene.Loading, GameSceneManager.Instance.CurrentScene);
                foreach (var name in new[] { "VisitorButton", "FacebookButton" })
                {
                    var button = game.Find(name);
                    // Full scale together with an interactable Button means each login button has
                    // finished appearing.
                    Assert.True(button.GetComponent<Button>().IsInteractable());
                    Assert.Equal(Vector3.one, button.transform.localScale);
                }
                Assert.Equal(5, GameConfigModel.Instance.HealthMax);
                Assert.Equal(50, GameConfigModel.Instance.OriginMoney);
                Assert.Contains("OnStart(", File.ReadAllText(Path.Combine(game.DataDir, "TalkingData.log")));
            }
        }

        [Fact]
        public void ASceneFadesInOnlyOnceItsLoadIsFinished()
        {
            using (var game = new GameRun())
            {
                game.ToLogin();
                // The value starts as Undefined, so a Story value afterwards proves that
                // SceneChangedEvent fired.
                GameScene announced = GameScene.Undefined;
                System.Action<GameScene> listener = s => announced = s;
                GameSceneManager.Instance.SceneChangedEvent += listener;
                GameSceneManager.Instance.ChangeScene(GameScene.Story, null, true, true, true);
                Assert.False(GameSceneManager.Instance.IsLoadSceneFinish);
                // The fade out waits for the capture at the end of the frame, then the scene changes.
                game.Run(0.1f);
                Assert.Equal(GameScene.Story, announced);
                var mask = game.Find("MaskCanvas/BlackMask/Mask");
                Assert.NotNull(mask);
                // Keeping the flag false holds the mask up for at least 2 seconds. Once it is set
                // to true, the mask is gone within 1.5 seconds.
                GameSceneManager.Instance.IsLoadSceneFinish = false;
                game.Run(2f);
                Assert.NotNull(game.Find("MaskCanvas/BlackMask/Mask"));
                GameSceneManager.Instance.IsLoadSceneFinish = true;
                game.Run(1.5f);
                Assert.Null(game.Find("MaskCanvas/BlackMask/Mask"));
                // Detaches the lambda from the singleton's event so it does not outlive this test.
                GameSceneManager.Instance.SceneChangedEvent -= listener;
            }
        }

        [Fact]
        public void TheCanvasesFitTheDesignIntoTheScreen()
        {
            // Each expected scale equals (width / 640) / (height / 1136). For example, 768x1024
            // gives 1.2 / 0.9014 ≈ 1.3313, and 640x1136 gives 1. The four canvases are compared to
            // three decimal places.
            foreach (var (size, rate) in new[] { ("640x1136", 1f), ("750x1624", 0.8197f), ("768x1024", 1.3313f) })
            {
                // The finally block clears the variable, so later runs in the same process get the
                // default screen size.
                System.Environment.SetEnvironmentVariable("SCREEN_SIZE", size);
                try
                {
                    using (var game = new GameRun())
                    {
                        game.Run(0.1f);
                        foreach (var canvas in new[] { "DefaultCanvas", "WindowCanvas", "NativeRoot", "MaskCanvas" })
                            Assert.Equal(rate, game.Find(canvas).transform.localScale.x, 3);
                    }
                }
                finally { System.Environment.SetEnvironmentVariable("SCREEN_SIZE", null); }
            }
        }

        [Fact]
        public void TheLanguageIsTheSystemsOnAFirstRun()
        {
            // A Korean system locale on a first run selects language code "ko".
            using (var game = new GameRun("ko_KR"))
            {
                Assert.Equal("ko", I2.Loc.LocalizationManager.CurrentLanguageCode);
            }
        }
    }
}
