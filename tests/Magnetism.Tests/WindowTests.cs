/*
 * Covers DisplayUtil windows and nearby UI: OK windows with a formatted localized term and a close
 * callback, and a language choice that persists across runs. It also covers the settings credits
 * and the saved 3D-touch preference, and the TouchMask that blocks input while windows open and
 * close. The last tests check the self-closing notice, toast replacement and the quit prompt on
 * Escape. Each test starts from the menu of a fresh GameRun.
 */
using DalneLio.Magnetism;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Magnetism.Tests
{
    public class WindowTests
    {
        /// <summary>
        /// Reads the label of the Text component at an absolute Host path.
        /// </summary>
        static string Text(string path) { return Host.Find(path).GetComponent<Text>().text; }

        [Fact]
        public void AnOKWindowShowsItsFormattedTerm_AndRunsItsCallbackOnceClosed()
        {
            using (var game = new GameRun().ToMenu())
            {
                bool called = false;
                // The number 20 fills the term's placeholder, and "FillEnergy/Title" gives the
                // title "Energy". The callback records whether the window has already shrunk to
                // zero scale when it runs.
                DisplayUtil.ShowOKWindow("Notify_Lock_Map", () => called = Host.Find("OKWindow(Clone)").transform.localScale == Vector3.zero, "FillEnergy/Title", 20);
                game.Run(0.6f);
                Assert.Equal("This map opens at 20 stars.", game.Notice());
                Assert.Equal("Energy", Text("OKWindow(Clone)/Panel/WindowBG/Title"));
                game.Click("OKButton");
                // At 0.4 seconds after OK the callback has not run. By 0.6 seconds it has, and the
                // window's scale was zero at that point.
                game.Run(0.4f);
                Assert.False(called);
                game.Run(0.2f);
                Assert.True(called);
            }
        }

        [Fact]
        public void TheLanguageWindowSwitchesToKorean_AndTheChoiceIsKept()
        {
            string dir;
            using (var game = new GameRun().ToMenu())
            {
                dir = game.DataDir;
                game.Click("LanguageButton");
                // Right after the click the TouchMask covers the window, so Host.Click reports the
                // cover and the language stays "en".
                Assert.Equal("Korean is covered by MaskCanvas/TouchMask", Host.Click("Korean"));
                Assert.Equal("en", I2.Loc.LocalizationManager.CurrentLanguageCode);
                game.Run(1f);
                game.Click("Korean");
                Assert.Equal("ko", I2.Loc.LocalizationManager.CurrentLanguageCode);
                // Choosing Korean also sets Tags.Platform to FACEBOOK.
                Assert.Equal(ShareSDKManager.SHARE_PLATFORM.FACEBOOK, Tags.Platform);
                game.Run(1f);
                Assert.Null(game.Find("LanguageWindow(Clone)"));
                game.Click("SettingButton");
                game.Run(1f);
                Assert.Equal("설정", game.Find("SettingWindow(Clone)/Title").GetComponent<UnityEngine.UI.Text>().text);
            }
            // An en_US system locale with the saved data directory still gives "ko". The stored
            // choice takes the place of the first-run system language.
            using (var game = new GameRun("en_US", dir))
            {
                Assert.Equal("ko", I2.Loc.LocalizationManager.CurrentLanguageCode);
            }
        }

        [Fact]
        public void TheSettingsWindowOpensTheCreditsOfTheLanguage_AndThe3DTouchChoiceIsKept()
        {
            using (var game = new GameRun().ToMenu())
            {
                game.Click("SettingButton");
                game.Run(1f);
                // The credits open in their English version, and the settings panel itself is
                // removed.
                game.Click("DevelopButton");
                Assert.NotNull(game.Find("DevelopEn"));
                Assert.Null(game.Find("DevelopCn"));
                Assert.Null(game.Find("SettingWindow(Clone)/Setting"));
                game.Click("SettingWindow(Clone)/OKButton");
                game.Run(1f);
                game.Click("ThreeDTouchButton");
                game.Run(1f);
                game.Click("ThreeDTouch");
                // The choice is stored as 1 under ThreeDTouchCtr.Enable3DTouchKey in PlayerPrefs.
                Assert.Equal(1, PlayerPrefs.GetInt(ThreeDTouchCtr.Enable3DTouchKey));
                game.Run(1f);
                Assert.Null(game.Find("ThreeDTouchChooseWindow(Clone)"));
            }
        }

        [Fact]
        public void TheTouchMaskIsHeldForTheWholeOpenAndClose()
        {
            using (var game = new GameRun().ToMenu())
            {
                // A second mask removes itself and leaves the first in charge.
                new GameObject("SecondMask").AddComponent<TouchMask>();
                game.Run(0.02f);
                // The mask is present at 0.45 seconds into the open and gone by 0.55 seconds, when
                // the window reaches full scale. Closing follows the same timing and ends with the
                // window destroyed.
                var window = DisplayUtil.OpenWindow(Resources.Load<GameObject>("Window/OKWindow"));
                game.Run(0.45f);
                Assert.NotNull(game.Find("MaskCanvas/TouchMask"));
                game.Run(0.1f);
                Assert.Null(game.Find("MaskCanvas/TouchMask"));
                Assert.Equal(Vector3.one, window.transform.localScale);
                DisplayUtil.CloseWindow(window);
                game.Run(0.45f);
                Assert.NotNull(game.Find("MaskCanvas/TouchMask"));
                game.Run(0.1f);
                Assert.Null(game.Find("MaskCanvas/TouchMask"));
                Assert.Null(game.Find("OKWindow(Clone)"));
            }
        }

        [Fact]
        public void TheAutoClosingNoticeHasNoOKButton_AndIsGoneAfterItsTime()
        {
            using (var game = new GameRun().ToMenu())
            {
                // The notice has no OK button. It still exists at 1.1 seconds and is gone by 1.4
                // seconds.
                DisplayUtil.ShowAutoKillWindow("Notify_Completed");
                game.Run(0.1f);
                Assert.Null(game.Find("OKWindow(Clone)/Panel/WindowBG/OKButton"));
                game.Run(1.0f);
                Assert.NotNull(game.Find("OKWindow(Clone)"));
                game.Run(0.3f);
                Assert.Null(game.Find("OKWindow(Clone)"));
            }
        }

        [Fact]
        public void ASecondToastRestartsTheFirst()
        {
            using (var game = new GameRun().ToMenu())
            {
                ToastView.Instance.ShowToast("one");
                game.Run(3f);
                // The second toast is shown 3 seconds after the first and still reads "two" 3
                // seconds later, then is gone within another 0.5 seconds. Its timer restarts, and
                // a toast lasts between 3 and 3.5 seconds.
                ToastView.Instance.ShowToast("two");
                game.Run(3f);
                Assert.Equal("two", Text("Toast/Message"));
                game.Run(0.5f);
                Assert.Null(game.Find("Toast/Message"));
            }
        }

        [Fact]
        public void EscapeInTheMenuAsksToQuit_AndOKEndsTheGame()
        {
            using (var game = new GameRun().ToMenu())
            {
                // Escape opens an OK/Cancel prompt. Cancel dismisses it, and a second Escape
                // followed by OK sets Host.Quitting.
                Host.PressKey(KeyCode.Escape);
                game.Run(0.6f);
                Assert.Equal("Quit the game?", game.Notice("OKCancelWindow(Clone)"));
                game.Click("CancelButton");
                game.Run(0.6f);
                Host.PressKey(KeyCode.Escape);
                game.Run(0.6f);
                game.Click("OKButton");
                game.Run(0.6f);
                Assert.True(Host.Quitting);
            }
        }
    }
}
