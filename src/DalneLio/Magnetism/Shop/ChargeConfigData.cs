/*
 * Describes one row of the charge configuration, with its ID, item name, cost, payback and
 * health-refill flag. It also gives the resource path IStorable loads it from and the path it
 * saves to.
 */
using UnityEngine;

namespace DalneLio.Magnetism.Shop
{
    public struct ChargeConfigData : IStorable
    {
        #region IStorable Field
        public int ID { get; set; }
        public string ItemName { get; set; }
        public int Cost { get; set; }
        public int PayBack { get; set; }
        public bool FillHealth { get; set; }
        #endregion

        #region Data Source

        public string LoadPath
        {
            get { return "Configs/ChargeConfigData.bytes?savelocation=resources"; }
        }

        public string SavePath
        {
            get { return StorageDataUtil.ConfigResourceSavePrefix + "Configs/ChargeConfigData.bytes"; }
        }
        #endregion
    }
}
