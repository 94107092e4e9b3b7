using System.Collections;
using UnityEngine;

namespace DalneLio.Magnetism.Battle
{
    /// <summary>
    /// The menu's map: shows one map at a time, moves between maps and switches day and night.
    /// </summary>
    public class MapViewController : MonoBehaviour
    {
        private const string MapPrefabPath = "SectionMaps/UIMap_Day_{0}";

        public static MapViewController Instance;

        public Transform MapRoot;

        private GameObject currentMap;

        public int CurrentIndex { get; private set; }

        void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// The map is the last of the menu to load: once it shows, the menu may fade in. The map
        /// labels listen from their own Start, so the first map is told them a frame later.
        /// </summary>
        IEnumerator Start()
        {
            ShowMap(BattleManager.Instance.CurrentMap);
            GameSceneManager.Instance.IsLoadSceneFinish = true;
            yield return null;
            SignalManager.EnterMapSignal.Dispatch(CurrentIndex);
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public void ShowMap(int mapIndex)
        {
            if (mapIndex < 0 || mapIndex >= BattleModel.Instance.SectionLists.Count)
            {
                return;
            }
            if (currentMap != null)
            {
                Destroy(currentMap);
            }
            currentMap = Instantiate(Resources.Load<GameObject>(string.Format(MapPrefabPath, mapIndex)), MapRoot);
            CurrentIndex = mapIndex;
            BattleManager.Instance.CurrentMap = mapIndex;
            SignalManager.EnterMapSignal.Dispatch(mapIndex);
            PlayerFriendsMgr.Instance.DisplayPlayersInMap(mapIndex, BattleManager.Instance.CurrentPlayMode, currentMap);
        }

        public void OnClickNextMap()
        {
            ShowMap(CurrentIndex + 1);
        }

        public void OnClickPreviousMap()
        {
            ShowMap(CurrentIndex - 1);
        }

        public void OnClickDayMode()
        {
            ChangeMode(PlayMode.Day);
        }

        public void OnClickNightMode()
        {
            ChangeMode(PlayMode.Night);
        }

        private void ChangeMode(PlayMode mode)
        {
            if (BattleManager.Instance.CurrentPlayMode == mode)
            {
                return;
            }
            BattleManager.Instance.CurrentPlayMode = mode;
            SignalManager.ExChangeModeSignal.Dispatch(mode);
        }

        /// <summary>
        /// True when the section's map is open to the player by its unlock stars; otherwise the
        /// map's lock notice is shown. A map index below zero is looked up from the section.
        /// </summary>
        public bool IsMaplocked(int mapIndex, int sectionId)
        {
            if (mapIndex < 0)
            {
                mapIndex = BattleModel.Instance.SectionMapDic[sectionId];
            }
            int unlockStar = BattleModel.Instance.Maps[mapIndex].UnlockStar;
            if (PlayerModel.Instance.StarNum >= unlockStar)
            {
                return true;
            }
            string notice = BattleManager.Instance.CurrentPlayMode == PlayMode.Night ? DisplayUtil.Notify_Lock_Map_Night : DisplayUtil.Notify_Lock_Map;
            DisplayUtil.ShowOKWindow(notice, null, null, unlockStar);
            return false;
        }
    }
}
