/*
 * Drives one section button on the map: its star display, its lock state and what happens when it
 * is pressed. It refreshes itself on Start and whenever the mode-change signal fires, and it
 * removes that listener on destroy. A press works out the section that follows the player's newest
 * unlocked one in the current mode. It then reports that section locked, offers to buy it with
 * diamonds, or starts the battle if the player has health left.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DalneLio.Magnetism.Battle;

namespace DalneLio.Magnetism
{
    /// <summary>
    /// 章节按钮
    /// </summary>
    public class SectionButton : MonoBehaviour
    {
        public GameObject LockGO;
        public Button SeButton;
        public int SectionID;
        public GameObject LabelGO;
        public Sprite SpriteStarHighlighted;
        public Sprite SpriteStarNormal;
        public Image[] StarSprites;

        /// <summary>
        /// Takes the star table from BattleManager's current play mode. All stars are reset first
        /// so highlights from an earlier state do not remain.
        /// </summary>
        public void UpdateButtonState(PlayMode mode)
        {
            Dictionary<int, int> starRecordDic;
            if (BattleManager.Instance.CurrentPlayMode == PlayMode.Day)
            {
                starRecordDic = PlayerModel.Instance.DayStarRecordDic;
            }
            else
            {
                starRecordDic = PlayerModel.Instance.NightStarRecordDic;
            }

            for (int i = 0; i < StarSprites.Length; i++)
            {
                StarSprites[i].sprite = SpriteStarNormal;
            }

            if (starRecordDic.ContainsKey(SectionID))
            {
                int starCount = starRecordDic[SectionID];
                // starCount must not exceed StarSprites.Length, since every star up to that count
                // is indexed directly.
                for (int i = 0; i < starCount; i++)
                {
                    StarSprites[i].sprite = SpriteStarHighlighted;
                }
            }

            // Sections 100 and 815 keep their lock and label objects as they are.
            if (SectionID == 100 || SectionID == 815)
            {
                return;
            }

            if (BattleModel.IsSectionUplock(SectionID))
            {
                LockGO.SetActive(false);
                LabelGO.SetActive(true);
            }
            else
            {
                LockGO.SetActive(true);
                LabelGO.SetActive(false);
            }
        }

        private void Start()
        {
            SignalManager.ExChangeModeSignal.AddListener(ExChangeMode);
            UpdateButtonState(BattleManager.Instance.CurrentPlayMode);
        }

        private void ExChangeMode(PlayMode mode)
        {
            UpdateButtonState(mode);
        }

        public void OnDestroy()
        {
            SignalManager.ExChangeModeSignal.RemoveListener(ExChangeMode);
        }

        public void SectionButtonAction()
        {
            // The section is only handled when the map view's IsMaplocked check with -1 returns
            // true.
            if (MapViewController.Instance.IsMaplocked(-1, SectionID))
            {
                CheckAndEnterSection(BattleManager.Instance.CurrentPlayMode);
            }
        }

        private void CheckAndEnterSection(PlayMode mode)
        {
            int newSection = 0;
            if (mode == PlayMode.Day)
            {
                newSection = PlayerModel.Instance.NewDaySection;
            }
            else if (mode == PlayMode.Night)
            {
                newSection = PlayerModel.Instance.NewNightSection;
            }

            // The newest section's map index picks its list, and lastIndex is the position of that
            // map's final section.
            int mapIndex = BattleModel.Instance.SectionMapDic[newSection];
            int lastIndex = BattleModel.Instance.SectionLists[mapIndex].Count - 1;
            int nextSection;
            // Section IDs are compared by their last two digits against that position. With a
            // six-entry map, 205 gives 5 ≥ 5, so the next section is the first one of the next
            // map, while 203 simply leads to 204.
            if (newSection % 100 >= lastIndex)
            {
                // Section 815 at the end of its map is entered directly if the player has health;
                // otherwise the energy window opens.
                if (newSection == 815)
                {
                    if (PlayerModel.Instance.CurrentHealth > 0)
                    {
                        BattleManager.Instance.CurrentSection = SectionID;
                        GameSceneManager.Instance.ChangeScene(GameScene.Battle, null, true, true, true);
                    }
                    else
                    {
                        DisplayUtil.OpenWindow(Resources.Load<GameObject>("Window/FillEnergyWindow"), null);
                    }
                    return;
                }
                nextSection = BattleModel.Instance.SectionLists[mapIndex + 1][0].ID;
            }
            else
            {
                nextSection = newSection + 1;
            }

            // Any section beyond the next one is locked, the next section itself can be bought,
            // and any earlier section is playable.
            if (SectionID > nextSection)
            {
                DisplayUtil.ShowOKWindow(DisplayUtil.Notify_Lock_Scetion, null);
            }
            else if (SectionID == nextSection)
            {
                int cost = GameConfigModel.Instance.SectionUnlockCost;
                if (PlayerModel.Instance.MoneyNum < cost)
                {
                    // Without enough diamonds, the confirm button leads to the diamond shop
                    // instead of the purchase.
                    DisplayUtil.ShowOKCancelWindow(DisplayUtil.Notify_Consumption_Scetion, () => { DisplayUtil.ShowDiamondShopWindow(null); }, null, null, cost);
                }
                else
                {
                    DisplayUtil.ShowOKCancelWindow(DisplayUtil.Notify_Consumption_Scetion, () => { BuySection(mode); }, null, null, cost);
                }
            }
            else if (PlayerModel.Instance.CurrentHealth > 0)
            {
                BattleManager.Instance.CurrentSection = SectionID;
                GameSceneManager.Instance.ChangeScene(GameScene.Battle, null, true, true, true);
            }
            else
            {
                DisplayUtil.OpenWindow(Resources.Load<GameObject>("Window/FillEnergyWindow"), null);
            }
        }

        /// <summary>
        /// Makes SectionID the newest section for the mode, charges SectionUnlockCost, saves, and
        /// redraws the button.
        /// </summary>
        private void BuySection(PlayMode mode)
        {
            TalkingDataManager.Instance.TD_UnlockPurchase(TalkingDataManager.UNLOCK_TYPE.SECTION, SectionID, 0d);
            switch (mode)
            {
                case PlayMode.Day:
                    PlayerModel.Instance.NewDaySection = SectionID;
                    // In day mode the map index is the hundreds part minus one, so section 304
                    // sets map 2.
                    PlayerModel.Instance.NewSectionMap = SectionID / 100 - 1;
                    break;
                case PlayMode.Night:
                    PlayerModel.Instance.NewNightSection = SectionID;
                    break;
            }
            PlayerModel.Instance.MoneyNum -= GameConfigModel.Instance.SectionUnlockCost;
            PlayerModel.Instance.SavePlayerModel();
            UpdateButtonState(mode);
        }
    }
}
