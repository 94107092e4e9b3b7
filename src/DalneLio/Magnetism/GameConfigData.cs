/*
 * Config record of eight integer settings that StorageDataUtil can read and write; it loads from a
 * path with a savelocation=resources suffix and saves under ConfigResourceSavePrefix instead.
 */
using UnityEngine;

namespace DalneLio.Magnetism {
	public struct GameConfigData : IStorable
	{
		public int RecoverDelay {get;set;}
		public int HealthMax{get;set;}
		public int OriginMoney{get;set;}
		public int RecoverCost{get;set;}
		public int AdsPaybackHealth{get;set;}
		public int AdsPaybackLimit{get;set;}
		public int MissionResetDelay{get;set;}
		public int SectionUnlockCost{get;set;}

		public string LoadPath 
		{
			get
			{
				return "Configs/GameConfigData.bytes?savelocation=resources";
			}
		}
		public string SavePath 
		{
			get
			{
				return StorageDataUtil.ConfigResourceSavePrefix + "Configs/GameConfigData.bytes";
			}
		}
	}
}
