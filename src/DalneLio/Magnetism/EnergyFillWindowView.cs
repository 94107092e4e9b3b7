/*
 * Energy refill window with two routes. Watching an ad uses one of the day's remaining views and
 * adds AdsHealthPayback to the current health. Paying with money sets health to HealthMax after a
 * confirmation. The locked flag gates every click handler: it starts true and clears only once the
 * background fade-in finishes. On success the window plays a Spine animation and closes itself
 * when the animation completes.
 */
using DalneLio.Magnetism;
using DalneLio.Magnetism.Menu;
using DalneLio.Magnetism.Shop;
using DG.Tweening;
using I2.Loc;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DalneLio.Magnetism
{
    public class EnergyFillWindowView : MonoBehaviour
    {

        /// <summary>
        /// Localization term put on the ad button when views remain but no ad is ready.
        /// </summary>
        private const string adsCDKey = "FillEnergy/AdsCD";

        public Image BGImage;
        public Text AdsNumText;
        public Button AdsNumButton;

        public SkeletonAnimation skeletonAni;
        public Text FillAllText;

        private Localize local;

        void Awake()
        {
            // Taken from the button's child so CheckAndSetAdsButtonState can change its text term.
            local = AdsNumButton.GetComponentInChildren<Localize>();
        }

        /// <summary>
        /// Blocks all three click handlers. OnClickCost also sets it while its dialogs are open and
        /// clears it again in each of their callbacks.
        /// </summary>
        bool locked = true;
        // Use this for initialization
        void Start()
        {
            StartCoroutine(CoChangeBG());

            // The button state is checked once, at Start.
            CheckAndSetAdsButtonState();

            ResizeKoreaFillAllFontSize();

            var titleTxt = transform.FindChild("TitleText");

            LocalizationManager.AdjustTextPosition(titleTxt
               , Vector3.up * 71
               , Vector3.up * 71
               , Vector3.up * 59
               , Vector3.up * 71
               , Vector3.up * 71);

            AdsNumText.text = DailyMissionModel.Instance.AdsLookNum.ToString();

        }

        private void CheckAndSetAdsButtonState()
        {
            // There are three outcomes. With no views left the button is disabled. With views left
            // but no ad ready it is disabled and shows the cooldown term. Otherwise it is enabled.
            if (DailyMissionModel.Instance.AdsLookNum > 0)
            {
                if (AdsTotalMgr.Instance.IsThereAnyAdsReady())
                {
                    AdsNumButton.interactable = true;

                }
                else
                {
                    AdsNumButton.interactable = false;
                    local.SetTerm(adsCDKey);

                }
            }
            else
            {
                AdsNumButton.interactable = false;
            }
        }

        /// <summary>
        /// 韩文字符部分地区显示不全
        /// </summary>
        private void ResizeKoreaFillAllFontSize()
        {
            if (LocalizationManager.CurrentLanguageCode.Equals("ko"))
            {
                FillAllText.fontSize = 29;
            }
        }

        private IEnumerator CoChangeBG()
        {
            // Waits 0.5 s, then fades the background to the mask colour over 0.3 s. Clicks are
            // ignored for about 0.8 s, until the fade completes.
            yield return CoroutineUtil.WaitForRealSeconds(0.5f);
            BGImage.DOColor(DisplayUtil.MaskBgColor, 0.3f).OnComplete(() =>
            {
                locked = false;
            });
        }

        public void OnClickFree()
        {
            if (locked == false)
            {
                if (DailyMissionModel.Instance.AdsLookNum > 0)
                {
                    // Checked again here because the button state was set only at Start.
                    if (!AdsTotalMgr.Instance.IsThereAnyAdsReady())
                    {
                        return;
                    }
                    AdsTotalMgr.Instance.ShowAds(() =>
                    {
                        DailyMissionModel.Instance.AdsLookNum--;
                        // 0: the watch-ads mission's ID in the mission table.
                        DailyMissionModel.Instance.ProceedWatchAdds(0);
                        AdsNumText.text = DailyMissionModel.Instance.AdsLookNum.ToString();

                        // The gain is measured, not assumed, for the notification. Example: 3
                        // before with a payback of 5 gives 8, so the window shows 5.
                        int healthBefore = PlayerModel.Instance.CurrentHealth;

                        PlayerModel.Instance.CurrentHealth += DailyMissionModel.Instance.AdsHealthPayback;

                        PlayerModel.Instance.SavePlayerModel();

                        BGImage.color = Color.clear;

                        PlayFillOKAnimAndSoundAndCloseWindow();

                        DisplayUtil.ShowAutoKillWindow("Notify_FillEnergy_Ads", null, "FillEnergy/Title", (PlayerModel.Instance.CurrentHealth - healthBefore));
                        TalkingDataManager.Instance.TD_VideoAdsPlay();
                        TalkingDataManager.Instance.TD_SupplyEnergy(TalkingDataManager.SUPPLY_BY_TYPE.ADS);
                    });
                }
                else
                {
                    // 按钮失效， 理论上不会触发此代码
                    AdsNumButton.interactable = false;
                }
            }
        }

        public void OnClickCost()
        {
            if (locked == false)
            {
                // Locked at once so further taps are ignored while a dialog is up. The Cancel
                // callback, the shop route after the close, and the auto-close window after a
                // purchase each unlock it.
                locked = true;
                if (PlayerModel.Instance.MoneyNum < ShopModel.Instance.HealthRecoverCost)
                {
                    DisplayUtil.ShowOKCancelWindow("Notify_LackMoney_Charge"
                        , () =>
                        {
                            // Both windows are found by their instantiated names. Their
                            // backgrounds are cleared before closing, and the diamond shop opens
                            // only after this window has closed.
                            var targetWindow = GameObject.Find("OKCancelWindow(Clone)");
                            var myWindow = GameObject.Find("FillEnergyWindow(Clone)");

                            var myWindowBg = myWindow.transform.FindChild("BG").GetComponent<Image>();
                            myWindowBg.color = new Color(0, 0, 0, 0);

                            var targetBg = targetWindow.transform.FindChild("BG").GetComponent<Image>();
                            targetBg.color = new Color(0, 0, 0, 0);

                            DisplayUtil.CloseWindow(targetWindow);

                            DisplayUtil.CloseWindow(myWindow, () =>
                            {
                                DisplayUtil.ShowDiamondShopWindow();
                                locked = false;
                            });
                        }
                        , () => locked = false);
                }
                else
                {
                    DisplayUtil.ShowOKCancelWindow("Notify_FillEnergy_Confirm"
                        , () =>
                        {
                            // Health is set to the maximum whatever its current value. Example:
                            // health 2, HealthMax 10 and a cost of 20 give health 10 and 20 less
                            // money.
                            PlayerModel.Instance.CurrentHealth = GameConfigModel.Instance.HealthMax;
                            PlayerModel.Instance.MoneyNum -= ShopModel.Instance.HealthRecoverCost;
                            PlayerModel.Instance.SavePlayerModel();

                            BGImage.color = Color.clear;

                            PlayFillOKAnimAndSoundAndCloseWindow();

                            DisplayUtil.ShowAutoKillWindow("Notify_FillEnergy_Cost"
                                , () =>
                                {
                                    locked = false;
                                }
                                , "FillEnergy/Title");

                            TalkingDataManager.Instance.TD_SupplyEnergy(TalkingDataManager.SUPPLY_BY_TYPE.DIAMOND);

                        }
                        , () => locked = false
                        , null
                        , ShopModel.Instance.HealthRecoverCost);
                }
            }

        }

        /// <summary>
        /// Closing is ignored while locked, including during the opening fade.
        /// </summary>
        public void OnClickClose()
        {
            if (locked == false)
            {
                BGImage.color = Color.clear;
                DisplayUtil.CloseWindow(this.gameObject);
            }
        }

        /// <summary>
        /// 播放能量增加动效和声音
        /// </summary>
        private void PlayFillOKAnimAndSoundAndCloseWindow()
        {
            AudioManager.Instance.PlayBuyEnergyOKSound();
            if (GameSceneManager.Instance.CurrentScene == GameScene.Battle)
            {
                // In the battle scene the animation is moved to the local position (-7,5,0) before
                // it plays.
                skeletonAni.transform.localPosition = new Vector3(-7, 5, 0);
            }
            skeletonAni.state.SetAnimation(0, "ani", false);
            skeletonAni.state.Complete += state_Complete;

        }
        private void state_Complete(Spine.AnimationState state, int trackIndex, int loopCount)
        {
            // The handler is added on each play and removed here, so one completion closes the
            // window once.
            skeletonAni.state.Complete -= state_Complete;
            DisplayUtil.CloseWindow(this.gameObject);
        }
    }
}
