/*
 * Sells one invincible skill point for 20 diamonds from a button in the shop window. Start waits
 * half a second, then wires the button and shows the amount and price. A click either reports a
 * lack of money or pays, saves and closes the shop view among this object's children.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DalneLio.Magnetism;
using DalneLio.Magnetism.Battle;

namespace DalneLio.Magnetism
{
    public class BuySkillPointCtr : MonoBehaviour
    {
        #region const Field
        private const int CostDiamond = 20;
        private const int GetSkillPoint = 1;
        private const string GetDiamondStr = "x1";
        #endregion

        #region Inspector
        public Button BuyButton;
        public Text SkillpointNumText;
        public Text MoneyNumText;
        #endregion
       
        #region Open Function
        IEnumerator Start()
        {
            yield return new WaitForSeconds(0.5f);
            BuyButton.onClick.AddListener(OnClickBuy);
            SkillpointNumText.text = GetDiamondStr;
            MoneyNumText.text = CostDiamond.ToString();
        }


        #endregion

        #region On Click Function
        void OnClickBuy()
        {
            // With 19 diamonds the purchase is refused and the window closes after the message.
            // With 25 the player keeps 5 and gains one point.
            if (PlayerModel.Instance.MoneyNum < CostDiamond)
            {
                DisplayUtil.ShowOKWindow("Notify_LackMoney", CloseTotalWindow);

            }
            else
            {
                PlayerModel.Instance.MoneyNum -= CostDiamond;
                PlayerModel.Instance.InvincibleNum += GetSkillPoint;
                PlayerModel.Instance.SavePlayerModel();

                // In battle the invincible button is refreshed right away so the new point can be
                // used.
                if (GameSceneManager.Instance.CurrentScene == GameScene.Battle)
                {
                    HeroSkillCtr.Instance.sectionUI.SetInvincibleButtonState();
                    DiamondShopView view = gameObject.GetComponentInChildren<DiamondShopView>();
                    view.CloseWindow();
                }

                CloseTotalWindow();
            }
        }

        void CloseTotalWindow()
        {
            GetComponentInChildren<DiamondShopView>().CloseWindow();
        }

        #endregion

    }
}
