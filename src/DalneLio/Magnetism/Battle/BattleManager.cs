/*
 * Holds play state shared by the menu and the battle (mode, section, map) in a lazily created
 * singleton, and builds a battle section from level data. CreateSection runs a coroutine on
 * CoroutineUtil that removes any old section under the root and instantiates each part and
 * magnetism area from Resources. It then waits a frame, attaches movement to the moving parts,
 * marks the scene loaded and starts the battle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DalneLio.Magnetism.Battle
{
    /// <summary>
    /// The play state between menu and battle, and the building of a section from its level data.
    /// </summary>
    public class BattleManager
    {
        public const string SectionRootName = "Section";
        /// <summary>
        /// Parts load from a prefab named after their ComponentType, e.g. Block reads Battle/Block.
        /// </summary>
        private const string ComponentPrefabPath = "Battle/{0}";
        private const string MagnetismAreaPrefabPath = "Battle/MagnetismArea";

        private static BattleManager instance;

        public static BattleManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BattleManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// Filled on the first lookup from the config file, keyed by level ID; a repeated ID keeps
        /// the last entry read.
        /// </summary>
        private Dictionary<int, SectionLevelData> levels;

        public PlayMode CurrentPlayMode { get; set; }
        public int CurrentSection { get; set; }
        public int CurrentMap { get; set; }
        public bool WillPushWindowBeforeStartGame { get; set; }

        private BattleManager()
        {
            // Day is the mode until something sets another.
            CurrentPlayMode = PlayMode.Day;
        }

        private SectionLevelData GetLevel(int sectionId)
        {
            if (levels == null)
            {
                levels = new Dictionary<int, SectionLevelData>();
                foreach (SectionLevelData level in StorageDataUtil.LoadConfigs<SectionLevelData>())
                {
                    levels[level.ID] = level;
                }
            }
            SectionLevelData found;
            // An unknown section id leaves found null, which CoCreateSection reports.
            levels.TryGetValue(sectionId, out found);
            return found;
        }

        /// <summary>
        /// Builds the section under root from its level data and starts the game. A restart
        /// replaces the section that is there.
        /// </summary>
        public void CreateSection(int sectionId, Transform root, bool isRestart)
        {
            CoroutineUtil.StartMonoCoroutine(CoCreateSection(sectionId, root, isRestart));
        }

        private IEnumerator CoCreateSection(int sectionId, Transform root, bool isRestart)
        {
            Transform old = root.Find(SectionRootName);
            if (old != null)
            {
                // Destroy takes effect only at the end of the frame, so the old root is renamed at
                // once to keep later Find calls for SectionRootName from returning it.
                Object.Destroy(old.gameObject);
                old.name = SectionRootName + "(Old)";
            }
            SectionLevelData level = GetLevel(sectionId);
            if (level == null)
            {
                Debug.LogError("No level data for section " + sectionId);
                // Stops here: no section root is made and the battle does not start.
                yield break;
            }

            Transform sectionRoot = new GameObject(SectionRootName).transform;
            sectionRoot.SetParent(root, false);
            var moving = new List<KeyValuePair<GameObject, ComponentCommonData>>();
            // A missing Components or MagnetismAreas array counts as empty.
            foreach (ElementComponentData data in level.Components ?? new ElementComponentData[0])
            {
                var model = new EditorComponentModel { Type = data.ComponentType, PrefabPath = string.Format(ComponentPrefabPath, data.ComponentType) };
                GameObject part = Object.Instantiate(Resources.Load<GameObject>(model.PrefabPath), sectionRoot);
                var behavior = part.GetComponent<EditorCommonDataBehavior>();
                behavior.InitTypeData(model);
                behavior.InitComponentData(data);
                // Only parts with a movement type are kept for the movement pass after the wait.
                if (data.CommonData.MoveType != MovementType.None)
                {
                    moving.Add(new KeyValuePair<GameObject, ComponentCommonData>(part, data.CommonData));
                }
            }
            foreach (MagnetismAreaData area in level.MagnetismAreas ?? new MagnetismAreaData[0])
            {
                GameObject areaGO = Object.Instantiate(Resources.Load<GameObject>(MagnetismAreaPrefabPath), sectionRoot);
                areaGO.GetComponent<EditorSectionAreaCommonBehavior>().InitAreaData(area);
            }

            // The parts place themselves in Start; then the moving ones leave from there.
            yield return null;
            foreach (var pair in moving)
            {
                var movement = pair.Key.AddComponent<SectionMovement>();
                // Any movement type other than Linear, here Circle, gets the circular motion.
                if (pair.Value.MoveType == MovementType.Linear)
                {
                    movement.InitLinearMove(pair.Value.LinearData);
                }
                else
                {
                    movement.InitCircleMove(pair.Value.CircleData);
                }
            }
            // The flag lets the scene manager fade in; only after it is the battle started and its
            // beginning reported with the current mode.
            GameSceneManager.Instance.IsLoadSceneFinish = true;
            BattleController.Instance.StartGame();
            TalkingDataManager.Instance.TD_SectionBattle(sectionId, TalkingDataManager.BATTLE_PROGRESS.BEGIN, CurrentPlayMode);
        }
    }
}
