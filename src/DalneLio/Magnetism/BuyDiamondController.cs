/*
 * Runs the in-app purchase shop for diamond and skill-point packs on top of
 * GameBillingManagerExample. Awake registers the singleton, starts billing and looks up the eight
 * shop buttons by scene name. Start waits a frame and, if billing is not ready, shows a loading
 * overlay and arms a countdown in checkTimer. Update counts that timer down and reports a
 * connection failure at zero. FixedUpdate keeps the buttons disabled until billing is ready, then
 * fills three price labels once and clears the countdown. Each buy click starts a purchase and
 * logs a charge request under a fresh orderID, which the matching CompletePurchase overload reuses
 * when it reports success.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DalneLio.Magnetism;
using DalneLio.Magnetism.Battle;

namespace DalneLio.Magnetism
{
    public class BuyDiamondController: MonoBehaviour
    {
        #region Const Field
        private const int TottleProductCount = 8;
        #endregion

        #region Public and Inspector Field
        public SkeletonAnimation skeletonAni;
        public Button closeMask;
        /// <summary>
        /// Seconds the connection wait may last before ConnectOutTime runs;
        /// ObserveInvokeConnectOutTime copies this into checkTimer.
        /// </summary>
        public float connectiOutTime = 11;
        #endregion

        #region Localized Text
        private Button btn1;
        private Button btn2;
        private Button btn3;
        private Button btn4;
        private Button btn5;
        private Button btn6;
        private Button btn7;
        private Button btn8;
        #endregion

        public static BuyDiamondController Instance;
        /// <summary>
        /// Cached store inventory. It stays null until billing is ready, and FixedUpdate uses that
        /// null as its signal to fill the price labels only once.
        /// </summary>
        private List<GoogleProductTemplate> products;
        /// <summary>
        /// Price labels for the first three goods items only. They stay null when the child path is
        /// not found, and FixedUpdate writes to them.
        /// </summary>
        private Text _localizedPrice0;
        private Text _localizedPrice1;
        private Text _localizedPrice2;

        /// <summary>
        /// Remaining connection wait in seconds. Zero means no wait is being watched, so
        /// StopObserve, Update and FixedUpdate all treat zero as the off state.
        /// </summary>
        private float checkTimer;
        /// <summary>
        /// SetOrderID sets this on each buy click and CompletePurchase reads it again, so a success
        /// is reported under the most recent request's ID.
        /// </summary>
        private string orderID = string.Empty;
        /// <summary>
        /// Last frame step used by Update, corrected for the pause time scale.
        /// </summary>
        private float deltaTime = 1;


        #region Init
        private void Awake()
        {
            Instance = this;
            GameBillingManagerExample.init();
            GetUIComponents();
        }
         
        /// <summary>
        /// Looks up the buttons by their scene object names, so the names must match the hierarchy
        /// exactly.
        /// </summary>
        private void GetUIComponents()
        {
            GameObject btn1GO = GameObject.Find("GoodsItem (0)");
            GameObject btn2GO = GameObject.Find("GoodsItem (1)");
            GameObject btn3GO = GameObject.Find("GoodsItem (2)");
            GameObject btn4GO = GameObject.Find("GoodsItem (3)");
            GameObject btn5GO = GameObject.Find("GoodsItem (4)");
            GameObject btn6GO = GameObject.Find("GoodsItem (5)");

            GameObject btn7GO = GameObject.Find("BuySmillButtonAct");
            GameObject btn8GO = GameObject.Find("BuyBigButtonAct");

            // If any of the eight objects is missing, every button field stays null and no price
            // label is bound.
            if (btn1GO == null || btn2GO == null || btn3GO == null ||
                btn4GO == null || btn5GO == null || btn6GO == null ||
                btn7GO == null || btn8GO == null)
                return;

            btn1 = btn1GO.GetComponent<Button>();
            btn2 = btn2GO.GetComponent<Button>();
            btn3 = btn3GO.GetComponent<Button>();
            btn4 = btn4GO.GetComponent<Button>();
            btn5 = btn5GO.GetComponent<Button>();
            btn6 = btn6GO.GetComponent<Button>();
            btn7 = btn7GO.GetComponent<Button>();
            btn8 = btn8GO.GetComponent<Button>();

            // Only the first three items get a localized price label, found under a fixed child
            // path.
            Transform tr1 = btn1.transform.FindChild("DiamondBG/Submit/TextLocalized_NOREMANE");
            if (tr1 != null)
            {
                _localizedPrice0 = tr1.GetComponent<Text>();
                DebugManager.Instance.AppendMsg("find" + tr1.name);
            }
            Transform tr2 = btn2.transform.FindChild("DiamondBG/Submit/TextLocalized_NOREMANE");
            if (tr2 != null)
            {
                _localizedPrice1 = tr2.GetComponent<Text>();
                DebugManager.Instance.AppendMsg("find" + tr2.name);
            }
            Transform tr3 = btn3.transform.FindChild("DiamondBG/Submit/TextLocalized_NOREMANE");
            if (tr3 != null)
            {
                _localizedPrice2 = tr3.GetComponent<Text>();
                DebugManager.Instance.AppendMsg("find" + tr3.name);
            }
        }
        #endregion

        #region Open Function
        /// <summary>
        /// Yields one frame before checking isInited. The loading overlay and timeout only start if
        /// billing is still not ready at that point.
        /// </summary>
        IEnumerator Start ()
        {
            yield return null;
            if (!GameBillingManagerExample.isInited)
            {
                LoadingWait.Instance.ShowLoading(this.transform);
                ObserveInvokeConnectOutTime();
            }
        }

       
        /// <summary>
        /// Runs every physics step. While billing is not ready all eight buttons are disabled; once
        /// it is ready they are re-enabled on every step.
        /// </summary>
        private void FixedUpdate()
        {
            if (GameBillingManagerExample.isInited == false)
            {
                btn1.interactable = false;
                btn2.interactable = false;
                btn3.interactable = false;
                btn4.interactable = false;
                btn5.interactable = false;
                btn6.interactable = false;
                btn7.interactable = false;
                btn8.interactable = false;
            }
            else
            {
                // A null products list marks the first ready step, so the inventory is fetched and
                // the labels are written once.
                if (products == null)
                {
                    products = AndroidInAppPurchaseManager.instance.Inventory.Products;
                    // Each label is filled only when its SKU is in the inventory; otherwise it
                    // keeps its scene text.
                    GoogleProductTemplate info1 = products.Find(gpt => gpt.SKU.Equals("diamond_1.01"));
                    if (info1 != null)
                    {
                        _localizedPrice0.text = info1.LocalizedPrice;
                    }
                    GoogleProductTemplate info2 = products.Find(gpt => gpt.SKU.Equals("diamond_2.0"));
                    if (info2 != null)
                    {
                        _localizedPrice1.text = info2.LocalizedPrice;
                    }
                    GoogleProductTemplate info3 = products.Find(gpt => gpt.SKU.Equals("diamond_3.01"));
                    if (info3 != null)
                    {
                        _localizedPrice2.text = info3.LocalizedPrice;
                    }
                }

                btn1.interactable = true;
                btn2.interactable = true;
                btn3.interactable = true;
                btn4.interactable = true;
                btn5.interactable = true;
                btn6.interactable = true;
                btn7.interactable = true;
                btn8.interactable = true;

                // A pending timeout means the loading overlay is up, so readiness ends the wait
                // and hides it. Later steps find checkTimer at zero and skip this.
                if (checkTimer != 0)
                {
                    ConnectSuccess();
                }
            }
        }
        #endregion

        #region OnClickFunction
        /// <summary>
        /// Each buy handler passes its SKU to billing and then logs the request with an index that
        /// ReportChargeReques maps to a pack: 0 to 5 for diamonds, 6 and 7 for skill points.
        /// </summary>
        public void OnClickBuy_Diamond_1()
        {
            GameBillingManagerExample.purchase("diamond_1.01");
            ReportChargeReques(0);
        }
        public void OnClickBuy_Diamond_2()
        {
            GameBillingManagerExample.purchase("diamond_2.0");
            ReportChargeReques(1);
        }
        public void OnClickBuy_Diamond_3()
        {
            GameBillingManagerExample.purchase("diamond_3.01");
            ReportChargeReques(2);
        }
        public void OnClickBuy_Diamond_4()
        {
            GameBillingManagerExample.purchase("diamond_4.01");
            ReportChargeReques(3);
        }
        public void OnClickBuy_Diamond_5()
        {
            GameBillingManagerExample.purchase("diamond_5.01");
            ReportChargeReques(4);
        }
        public void OnClickBuy_Diamond_6()
        {
            GameBillingManagerExample.purchase("diamond_6.01");
            ReportChargeReques(5);
        }
        public void OnClickBuy_SkillPoint_7()
        {
            GameBillingManagerExample.purchase("frozen01");
            ReportChargeReques(6);
        }
        public void OnClickBuy_SkillPoint_8()
        {
            GameBillingManagerExample.purchase("frozen02");
            ReportChargeReques(7);
        }

        /// <summary>
        /// Builds a new orderID and reports a charge request to TDGAVirtualCurrency with the store
        /// price and currency code of products[index]. The inventory order must therefore match the
        /// button index.
        /// </summary>
        private void ReportChargeReques(int index)
        {
            int PriceAmount = 0;
            int diamond = 0;


            string currency = "Diamond";
            // For diamond packs the name sent is "Diamond" plus the index, so index 4 gives
            // "Diamond4" with 1500 diamonds. The skill-point packs reset this to 0 and 1, giving
            // "Skillpoint0" and "Skillpoint1".
            int currencyAmount = index;
            // The ID is set before the report so that CompletePurchase can send the same ID on
            // success.
            SetOrderID();
            switch (index)
            {
                case 0:
                    PriceAmount = (int)FaceBookManager.Instance.GetPrice(FaceBookManager.DiamondSKU.Diamond60);
                    diamond = 60;
                    break;
                case 1:
                    PriceAmount = (int)FaceBookManager.Instance.GetPrice(FaceBookManager.DiamondSKU.Diamnod120);
                    diamond = 120;
                    break;
                case 2:
                    PriceAmount = (int)FaceBookManager.Instance.GetPrice(FaceBookManager.DiamondSKU.Diamond450);
                    diamond = 450;
                    break;
                case 3:
                    PriceAmount = (int)FaceBookManager.Instance.GetPrice(FaceBookManager.DiamondSKU.Diamond700);
                    diamond = 700;
                    break;
                case 4:
                    PriceAmount = (int)FaceBookManager.Instance.GetPrice(FaceBookManager.DiamondSKU.Diamond1500);
                    diamond = 1500;
                    break;
                case 5:
                    PriceAmount = (int)FaceBookManager.Instance.GetPrice(FaceBookManager.DiamondSKU.Diamond2500);
                    diamond = 2500;
                    break;
                case 6:
                    PriceAmount = (int)FaceBookManager.Instance.GetPrice(FaceBookManager.DiamondSKU.SkillPoint6);
                    diamond = 6;
                    currency = "Skillpoint";
                    currencyAmount = 0;
                    break;
                case 7:
                    PriceAmount = (int)FaceBookManager.Instance.GetPrice(FaceBookManager.DiamondSKU.SkillPoint12);
                    diamond = 12;
                    currency = "Skillpoint";
                    currencyAmount = 1;
                    break;
            }

            TDGAVirtualCurrency.OnChargeRequest(orderID, currency + currencyAmount, products[index].Price, products[index].PriceCurrencyCode, diamond, "GoogleStoreSDK");
        }


        /// <summary>
        /// Credits the diamonds and saves before reporting success. It then plays the sound and,
        /// when an animation is assigned, plays "ani" once on track 0.
        /// </summary>
        public void CompletePurchase(int diamond)
        {
            PlayerModel.Instance.MoneyNum += diamond;
            PlayerModel.Instance.SavePlayerModel();
            
            TDGAVirtualCurrency.OnChargeSuccess(orderID);
            FaceBookManager.Instance.ReportPurchase(diamond);
            AudioManager.Instance.PlayBuyDiamondOKSound();
         
            if (skeletonAni != null)
            {
                skeletonAni.state.SetAnimation(0, "ani", false);
            }
        }

        public void CompletePurchase(string skillpointSKU)
        {
            // Starts at 6, so an SKU that matches neither case grants nothing but is still
            // reported as package 6.
            int packageId = 6;
            switch (skillpointSKU)
            {
                case "frozen01":
                    PlayerModel.Instance.InvincibleNum += 6;
                    PlayerModel.Instance.SavePlayerModel();
                    packageId = 6;
                    break;
                case "frozen02":
                    // The larger pack also refills health to GameConfigModel's maximum and turns
                    // on unlimited energy and removed ads.
                    PlayerModel.Instance.InvincibleNum += 12;
                    PlayerModel.Instance.CurrentHealth = GameConfigModel.Instance.HealthMax;
                    PlayerModel.Instance.UnlimitedEnergy = true;
                    PlayerModel.Instance.RemovedAds = true;
                    PlayerModel.Instance.SavePlayerModel();
                    packageId = 12;
                    break;
            }
            AudioManager.Instance.PlayBuyEnergyOKSound();
            // In battle the invincible button is refreshed so the new count shows, and the shop
            // view found among this object's children is closed.
            if (GameSceneManager.Instance.CurrentScene == GameScene.Battle)
            {
                HeroSkillCtr.Instance.sectionUI.SetInvincibleButtonState();
                DiamondShopView view = gameObject.GetComponentInChildren<DiamondShopView>();
                view.CloseWindow();
            }

            TDGAVirtualCurrency.OnChargeSuccess(orderID);
            FaceBookManager.Instance.ReportPurchase(packageId);
            // DJTJMgr receives the price FaceBookManager gives for the package ID, which is 6 or
            // 12.
            DJTJMgr.Instance.Purchase(FaceBookManager.Instance.GetPrice(packageId));
        }

        #endregion

        #region Connect OutTime
        /// <summary>
        /// Clears the timeout first so Update cannot also fire ConnectOutTime, then hides the
        /// loading overlay.
        /// </summary>
        public void ConnectSuccess()
        {
            StopObserve();
            LoadingWait.Instance.CompleteLoading(this.transform);
        }

        /// <summary>
        /// Shows a connection-failed message. Only after the player confirms is the loading overlay
        /// removed and the close mask made clickable.
        /// </summary>
        public void ConnectOutTime()
        {
            StopObserve();
            DisplayUtil.ShowOKWindow("Shop/Error_ConnectFailed", () => {
                LoadingWait.Instance.CompleteLoading(null);
                MakeWindowCanClose();
            });
        }

        public void MakeWindowCanClose()
        {
            closeMask.interactable = true;
        }
        #endregion

        #region Tool
        /// <summary>
        /// Builds the ID from the device ID, then a 14-digit local timestamp, then a three-digit
        /// random number padded with zeros, so a draw of 7 adds "007".
        /// </summary>
        private void SetOrderID()
        {
            orderID = NotificationController._deviceID;
            orderID += System.DateTime.Now.ToString("yyyyMMddHHmmss");
            orderID += UnityEngine.Random.Range(0, 1000).ToString("000");
        }
        #endregion

        #region Control
        /// <summary>
        /// Clears BattleManager's WillPushWindowBeforeStartGame flag when the shop goes away.
        /// </summary>
        public void OnDestroy()
        {
            if (BattleManager.Instance.WillPushWindowBeforeStartGame)
            {
                BattleManager.Instance.WillPushWindowBeforeStartGame = false;
            }
        }
        #endregion
        #region 检查连接超时
        void ObserveInvokeConnectOutTime()
        {
            checkTimer = connectiOutTime;
        }

        public void StopObserve()
        {
            checkTimer = 0f;
        }

        public void Update()
        {
            if (checkTimer != 0)
            {
                // When the game runs at the pause time scale, deltaTime is divided by that scale
                // to undo the slowdown, so the countdown keeps going while paused.
                deltaTime = Time.timeScale == Tags.PauseTimeScale ? Time.deltaTime / Tags.PauseTimeScale : Time.deltaTime;
                
                if (checkTimer > 0)
                {
                    checkTimer = checkTimer - deltaTime;
                }
                // Checked after the decrement, so the frame that crosses zero fires the timeout.
                // StopObserve sets the timer back to zero, so it fires only once.
                if (checkTimer <= 0)
                {
                    StopObserve();
                    ConnectOutTime();
                }
            }
        }
        #endregion
    }
}
