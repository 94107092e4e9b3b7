/*
 * Process-wide holder for four game settings. InitGameConfigModel replaces the singleton with one
 * holding the given values. Reading Instance before that creates an empty one whose settings are
 * all zero, and HealthMax checks elsewhere would then use 0.
 */
using UnityEngine;

namespace DalneLio.Magnetism {
	public class GameConfigModel
	{
		private static GameConfigModel instance;

		private GameConfigModel()
		{
		}
		public static GameConfigModel Instance
		{
			get
			{
				if(instance == null)
				{
					instance = new GameConfigModel();
				}
				return instance;
			}
		}

		public int HealthRecoverDelay{get;set;}
		public int HealthMax{get;set;}
		public int OriginMoney{get;set;}
		public int SectionUnlockCost{get;set;}

		public static void InitGameConfigModel(int healthRecoverDelay,int healthMax,int originMoney,int sectionUnlockCost)
		{
			instance = new GameConfigModel();
			instance.HealthRecoverDelay = healthRecoverDelay;
			instance.HealthMax = healthMax;
			instance.OriginMoney = originMoney;
			instance.SectionUnlockCost = sectionUnlockCost;

		}
	}
}
