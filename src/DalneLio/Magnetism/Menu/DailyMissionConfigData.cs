/*
 * Holds one daily mission template row loaded from the bundled config file. In the shown model
 * code, MissionParams[1] is the progress target and MissionParams[2] is the exact star count for
 * new-section missions. A RandomWeight of exactly 100 forces the template into each day's set.
 */
using UnityEngine;

namespace DalneLio.Magnetism.Menu
{
	/// <summary>
	/// DailyMission模版相关
	/// </summary>

	public struct DailyMissionConfigData : IStorable
	{

        //任务唯一ID，具体任务内容客户端指定
        public int ID { set; get; }
        //任务类型ID ，
        public DailyMissionType MissionType { set; get; }
        //任务内容
        public MultiLanguageString Content { set; get; }
        //随机权重
        public int RandomWeight { get; set; }
        //任务参数
        public int[] MissionParams { set; get; }
        public string LoadPath
        {
            get
            {
                return "Configs/DailyMissionConfigData.bytes?savelocation=resources";
            }
        }

        public string SavePath
        {
            get
            {
                return StorageDataUtil.ConfigResourceSavePrefix + "Configs/DailyMissionConfigData.bytes";
            }
        }
	}
}
