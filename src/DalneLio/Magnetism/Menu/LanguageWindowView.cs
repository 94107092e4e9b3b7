/*
 * Lets the player pick the display language. Start highlights the current language's bar and
 * starts the mask fade, and buttons stay locked until the fade ends, half a second of real time
 * plus a 0.3 second tween. Each language handler sets the I2 language code, updates the highlight,
 * saves the code and sets the share platform, then closes the window. Closing locks the window
 * again, so it handles only one choice.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using I2.Loc;
using DG.Tweening;

namespace DalneLio.Magnetism.Menu
{
    public class LanguageWindowView : MonoBehaviour
    {

        public Image BGImage;

        public Image[] Bars;


        public Image ChineseBar;
        public Image EnglishBar;
        public Image KoreanBar;
        public Image JapaneseBar;
        public Image ChineseTradionalBar;

        //UI锁
        private bool locked = true;

        //存放当前语言的key
        private const string LANGUAGE_KEY = "LANGUAGE_KEY";

        void Start()
        {
            SetCurrentLanguage();
            StartCoroutine(CoChangeBG());
        }

        IEnumerator CoChangeBG()
        {
            yield return CoroutineUtil.WaitForRealSeconds(0.5f);
            BGImage.DOColor(DisplayUtil.MaskBgColor, 0.3f).OnComplete(() => { locked = false; });
        }

        void SetCurrentLanguage()
        {
            // Every bar in Bars is cleared first, so only the chosen language stays white; codes
            // other than the four listed fall through to the English bar.
            for (int i = 0; i < Bars.Length; i++)
            {
                Bars[i].color = Color.clear;
            }
            switch (I2.Loc.LocalizationManager.CurrentLanguageCode)
            {
                case "zh-CN":
                    ChineseBar.color = Color.white;
                    break;
                case "ko":
                    KoreanBar.color = Color.white;
                    break;
                case "ja":
                    JapaneseBar.color = Color.white;
                    break;
                case "zh-TW":
                    ChineseTradionalBar.color = Color.white;
                    break;
                case "en":
                default:
                    EnglishBar.color = Color.white;
                    break;
            }
            // Runs on every call, including the one from Start, so the share platform and the code
            // saved under LANGUAGE_KEY always follow the current language.
            SetGlobalPlatformTag();
            ES2.Save(I2.Loc.LocalizationManager.CurrentLanguageCode, LANGUAGE_KEY);
        }


        public void OnClickChinese()
        {
            if (!locked)
            {
                LocalizationManager.CurrentLanguageCode = "zh-CN";
                SetCurrentLanguage();
                OnClickClose();
            }
        }

        public void OnClickKorean()
        {
            if (!locked)
            {
                LocalizationManager.CurrentLanguageCode = "ko";
                SetCurrentLanguage();
                OnClickClose();
            }
        }

        public void OnClickEnglish()
        {
            if (!locked)
            {
                LocalizationManager.CurrentLanguageCode = "en";
                SetCurrentLanguage();
                OnClickClose();
            }
        }

        public void OnClickJapanese()
        {
            if (!locked)
            {
                LocalizationManager.CurrentLanguageCode = "ja";
                SetCurrentLanguage();
                OnClickClose();
            }

        }

        public void OnClickChineseTraditional()
        {
            if (!locked)
            {
                LocalizationManager.CurrentLanguageCode = "zh-TW";
                SetCurrentLanguage();
                OnClickClose();
            }
        }

        /// <summary>
        /// Language handlers call this while still unlocked, so the lock check passes and the
        /// window closes right after the switch.
        /// </summary>
        public void OnClickClose()
        {

            if (!locked)
            {
                locked = true;
                BGImage.color = Color.clear;
                DisplayUtil.CloseWindow(gameObject);
            }
        }

        void SetGlobalPlatformTag()
        {
            // The Facebook platform is chosen whenever LanguageHandler.IsCurrentLanguageZhCn
            // returns false; otherwise the native platform is used.
            if (!LanguageHandler.IsCurrentLanguageZhCn())
            {
                Tags.Platform = ShareSDKManager.SHARE_PLATFORM.FACEBOOK;
            }
            else
            {
                Tags.Platform = ShareSDKManager.SHARE_PLATFORM.NATIVE;
            }
        }
    }

}
