/*
 * The level data of one section, read as configs through StorageDataUtil.
 */
namespace DalneLio.Magnetism.Battle
{
    /// <summary>
    /// The level of one section: its parts and its magnetism areas.
    /// </summary>
    public class SectionLevelData : IStorable
    {
        public int ID { set; get; }
        public ElementComponentData[] Components { set; get; }
        public MagnetismAreaData[] MagnetismAreas { set; get; }

        /// <summary>
        /// Where the levels are loaded from.
        /// </summary>
        public string LoadPath
        {
            get
            {
                return "Configs/SectionLevelData.bytes?savelocation=resources";
            }
        }
        /// <summary>
        /// The same file name, under StorageDataUtil's config save prefix.
        /// </summary>
        public string SavePath
        {
            get
            {
                return StorageDataUtil.ConfigResourceSavePrefix + "Configs/SectionLevelData.bytes";
            }
        }
    }
}
