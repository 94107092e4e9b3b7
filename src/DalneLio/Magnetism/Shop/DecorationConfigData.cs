/*
 * Describes one decoration configuration row, with its multilingual name, item type, loot source,
 * obtain limit and layout. It also gives the resource path IStorable loads it from and the save
 * path under StorageDataUtil.ConfigResourceSavePrefix.
 */
using UnityEngine;

namespace DalneLio.Magnetism.Shop
{
    public struct DecorationConfigData : IStorable
    {
        #region IStorable Field
        public int ID { get; set; }
        public MultiLanguageString DecorationName { get; set; }
        public DecorationItemType DecorationType { get; set; }
        public ItemLootSource LootSource { get; set; }
        public int ObtainLimit { get; set; }
        public int Layout { get; set; }
        #endregion

        #region Data Source

        public string LoadPath
        {
            get { return "Configs/DecorationConfigData.bytes?savelocation=resources"; }
        }

        public string SavePath
        {
            get { return StorageDataUtil.ConfigResourceSavePrefix + "Configs/DecorationConfigData.bytes"; }
        }
        #endregion
    }
}
