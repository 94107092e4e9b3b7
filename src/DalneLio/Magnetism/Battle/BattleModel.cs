using System.Collections.Generic;

namespace DalneLio.Magnetism.Battle
{
    /// <summary>
    /// The maps and their sections.
    /// </summary>
    public class BattleModel
    {
        private static BattleModel instance;

        public static BattleModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BattleModel();
                }
                return instance;
            }
        }

        /// <summary>
        /// The sections of each map, in order.
        /// </summary>
        public List<List<SectionConfigData>> SectionLists { get; private set; }

        /// <summary>
        /// Section id to the index of its map.
        /// </summary>
        public Dictionary<int, int> SectionMapDic { get; private set; }

        public MapConfigData[] Maps { get; private set; }

        public static void InitBattleModel()
        {
            instance = new BattleModel();
            instance.Maps = StorageDataUtil.LoadConfigs<MapConfigData>();
            instance.SectionLists = new List<List<SectionConfigData>>();
            instance.SectionMapDic = new Dictionary<int, int>();
            foreach (SectionConfigData section in StorageDataUtil.LoadConfigs<SectionConfigData>())
            {
                while (instance.SectionLists.Count <= section.MapID)
                {
                    instance.SectionLists.Add(new List<SectionConfigData>());
                }
                instance.SectionLists[section.MapID].Add(section);
                instance.SectionMapDic[section.ID] = section.MapID;
            }
        }

        /// <summary>
        /// A section is open up to the newest one of the current mode.
        /// </summary>
        public static bool IsSectionUplock(int sectionId)
        {
            int newSection = BattleManager.Instance.CurrentPlayMode == PlayMode.Night
                ? PlayerModel.Instance.NewNightSection
                : PlayerModel.Instance.NewDaySection;
            return sectionId <= newSection;
        }
    }
}
