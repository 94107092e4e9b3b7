using UnityEngine;

namespace DalneLio.Magnetism
{
    /// <summary>
    /// One section (level) of a map, in the order the map shows them.
    /// </summary>
    public struct SectionConfigData : IStorable
    {
        public int ID { set; get; }
        public int MapID { set; get; }

        public string LoadPath
        {
            get
            {
                return "Configs/SectionConfigData.bytes?savelocation=resources";
            }
        }
        public string SavePath
        {
            get
            {
                return StorageDataUtil.ConfigResourceSavePrefix + "Configs/SectionConfigData.bytes";
            }
        }
    }
}
