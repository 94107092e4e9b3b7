/*
 * Holds one map config row: its id, name and unlock costs in stars and money. LoadPath names the
 * bundled resource file and SavePath names the same file under the config save prefix.
 */
using UnityEngine;

namespace DalneLio.Magnetism
{
    public struct MapConfigData : IStorable
    {

        public int ID { set; get; }

        public string MapName { set; get; }
        public int UnlockStar { set; get; }
        public int UnlockMoney { set; get; }
        public string LoadPath
        {
            get
            {
                return "Configs/MapConfigData.bytes?savelocation=resources";
            }
        }
        public string SavePath
        {
            get
            {
                return StorageDataUtil.ConfigResourceSavePrefix + "Configs/MapConfigData.bytes";
            }
        }
    }
}
