/*
 * Unlocks and reveals a hidden section for the current play mode. Awake checks the battle
 * manager's current mode, then the view follows mode-change signals. Each check sums the star
 * values recorded for that mode. When the newest section is at least 814 and the total reaches
 * 360, the check sets the newest section to 815, saves the player model, tints the road and
 * activates Root. Modes other than Day and Night are not checked.
 */
using UnityEngine;
using DalneLio.Magnetism.Battle;
using System.Collections.Generic;
using UnityEngine.UI;

namespace DalneLio.Magnetism.Menu
{
    public class HiddenSectionView : MonoBehaviour {

        public Color DayRoadColor;
        public Color NightRoadColor;
        public Image RoadImage;
        public GameObject Root;

        int SectionID = 814;
        int HidenSectionID = 815;
        int totleStar = 360;


        void Awake()
        {
            var mode = BattleManager.Instance.CurrentPlayMode;
            switch (mode)
            {
                case PlayMode.Day:
                    CheckDayUnlock();
                    break;
                case PlayMode.Night:
                    CheckNightUnlock();
                    break;
                default:
                    break;
            }
            SignalManager.ExChangeModeSignal.AddListener(OnChangeMode);
        }

        void OnChangeMode( PlayMode  mode)
        {
            switch (mode)
            {
                case PlayMode.Day:
                    CheckDayUnlock();
                    break;
                case PlayMode.Night:
                    CheckNightUnlock();
                    break;
                default:
                    break;
            }
        }

        void CheckDayUnlock()
        {
            var totle = 0;
            foreach (KeyValuePair<int,int> item in  PlayerModel.Instance.DayStarRecordDic)
            {
                totle += item.Value;
            }

            // Example: a newest day section of 814 with 360 stars in total unlocks, while a newest
            // section of 813 or a total of 359 stars does not. Since 815 also passes this test,
            // later checks repeat the write and save.
            if (PlayerModel.Instance.NewDaySection >= SectionID && totle >= totleStar)
            {
                //解锁
                OpenSection(PlayMode.Day);
                RoadImage.color = DayRoadColor;
                Root.SetActive(true);
            }
        }

        void CheckNightUnlock()
        {
            var totle = 0;
            foreach (KeyValuePair<int, int> item in PlayerModel.Instance.NightStarRecordDic)
            {
                totle += item.Value;
            }

            if (PlayerModel.Instance.NewNightSection >= SectionID && totle >= totleStar)
            {
                //解锁
                OpenSection( PlayMode.Night); 
                RoadImage.color = NightRoadColor;
                Root.SetActive(true);
            }
        }

        /// <summary>
        /// Only the newest-section value for the given mode changes, but the whole player model is
        /// saved.
        /// </summary>
        void OpenSection(PlayMode mode)
        {
            switch (mode)
            {
                case PlayMode.Day:
                    PlayerModel.Instance.NewDaySection = HidenSectionID;
                    break;
                case PlayMode.Night:
                    PlayerModel.Instance.NewNightSection = HidenSectionID;
                    break;
                default:
                    break;
            }
            PlayerModel.Instance.SavePlayerModel();
        }

        void OnDestroy()
        {
            SignalManager.ExChangeModeSignal.RemoveListener(OnChangeMode);
        }




    }
}
