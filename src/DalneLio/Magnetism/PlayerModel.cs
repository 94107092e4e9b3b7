/*
 * Keeps the player's saved progress as a singleton that StorageDataUtil loads and saves.
 * InitPlayerModel loads it or builds defaults, fills missing collections and recounts stars, which
 * also saves. Setters on money, health and the newest sections push changes out: money and health
 * dispatch signals, health may start TimeManager's recovery timer, and section changes submit to
 * PlayerFriendsMgr.
 */
using System.Collections.Generic;

namespace DalneLio.Magnetism {
	public class PlayerModel : IStorable {
		public PlayerModel() {
		}
		private static PlayerModel instance = null;
		public static PlayerModel Instance {
			get {
				if (instance == null) {
					instance = new PlayerModel ();
				}
				return instance;
			}
		}

		/// <summary>
		/// Checks for an instance without creating one, unlike Instance.
		/// </summary>
		public static bool IsInited {
			get {
				return instance != null;
			}
		}

		private int moneyNum = 0;
		public int MoneyNum { 
			get{
				return moneyNum;
			}
			// Dispatches on every assignment, even when the value is unchanged.
			set{
				moneyNum = value;
				SignalManager.ChangeMoneyNumSignal.Dispatch (MoneyNum);
			} 
		}
		private int currentHealth = 0;
		private int starNum = 0;
		public int StarNum {
			get {
				return starNum;
			}
			set {
				starNum = value;
			}
		}
		private int invincibleNum = 0;
		public int InvincibleNum {
			get {
				return invincibleNum;
			}
			set {
				// Negative values clamp to 0, so -2 stores 0.
				invincibleNum = value <= 0 ? 0 : value;
			}
		}

		public int CurrentHealth 
		{
			get
			{
				return currentHealth;
			}
			// Below HealthMax the recovery timer is started; at or above it the value clamps, so
			// with HealthMax 5, setting 7 stores 5. The signal carries the clamped value.
			set
			{
				currentHealth = value;
				if (currentHealth < GameConfigModel.Instance.HealthMax) {
					TimeManager.StatrCountTime ();
				} else {
					currentHealth = GameConfigModel.Instance.HealthMax;
				}
				SignalManager.ChangeHealthNumSignal.Dispatch (currentHealth);
			}
		}

		public int NewSectionMap { get; set; }

		private int newDaySection;
		public int NewDaySection {
			get {
				return newDaySection;
			}
			// Every assignment submits to PlayerFriendsMgr, as NewNightSection does.
			set {
				newDaySection = value;
				PlayerFriendsMgr.Instance.SubmitPlayerNewSection ();
			}
		}
		private int newNightSection;
		public int NewNightSection {
			get {
				return newNightSection;
			}
			set {
				newNightSection = value;
				PlayerFriendsMgr.Instance.SubmitPlayerNewSection ();
			}
		}

		public bool RemovedAds { get; set; }
		public bool UnlimitedEnergy { get; set; }
		public Dictionary<int,int> DayTimeRecordDic { get; set; }
		public Dictionary<int,int> DayStarRecordDic { get; set; }
		public Dictionary<int,int> NightTimeRecordDic { get; set; }
		public Dictionary<int,int> NightStarRecordDic { get; set; }
		public List<int> DecorationList { get; set; }
		public int CurrentSkinId { get; set; }
		public int CurrentClothingId { get; set; }
		public int CurrentFingerFXId { get; set; }


		public string SavePath 
		{
			get
			{
				return "PlayerData.bytes";
			}
		}

		public string LoadPath 
		{
			get
			{
				return "PlayerData.bytes";
			}
		}
		/// <summary>
		/// Both star dictionaries must be non-null. Day {100:3, 101:2} and night {100:1} give 6.
		/// The method ends with a save.
		/// </summary>
		public void UpdateStarNum()
		{
			StarNum = 0;
			foreach(KeyValuePair<int,int> pair in DayStarRecordDic)
			{
				StarNum += pair.Value;
			}
			foreach(KeyValuePair<int,int> pair in NightStarRecordDic)
			{
				StarNum += pair.Value;
			}
			SavePlayerModel ();
		}
		public static void InitPlayerModel() {
			instance = StorageDataUtil.LoadConfig<PlayerModel>();
			if (instance == null) {
				instance = new PlayerModel ();
				// Assigns the field to skip the setter's timer start and signal. HealthMax comes
				// from GameConfigModel, which must be initialized first or a new player starts at
				// 0.
				instance.currentHealth = GameConfigModel.Instance.HealthMax;
				instance.InvincibleNum = 1;
				instance.NewDaySection = 100;
				instance.NewNightSection = 100;
				instance.CurrentSkinId = 100;
				instance.CurrentClothingId = 200;
				instance.CurrentFingerFXId = 300;
			}

			// Loaded data may lack these collections, so each is created when null; UpdateStarNum
			// below reads the star dictionaries.
			if (instance.DayTimeRecordDic == null) {
				instance.DayTimeRecordDic = new Dictionary<int,int>();
			}
			if (instance.DayStarRecordDic == null) {
				instance.DayStarRecordDic = new Dictionary<int,int> ();
			}
			if (instance.NightTimeRecordDic == null) {
				instance.NightTimeRecordDic = new Dictionary<int, int> ();
			}
			if (instance.NightStarRecordDic == null) {
				instance.NightStarRecordDic = new Dictionary<int,int>();
			}
			if (instance.DecorationList == null) {
				instance.DecorationList = new List<int> ();
			}
			instance.UpdateStarNum ();
		}
		public void SavePlayerModel()
		{
			// Skips saving while GameTotalManager.Instance is null, and saves the singleton rather
			// than this object.
			if(GameTotalManager.Instance == null)
			{
				return;
			}
			StorageDataUtil.SaveConfig<PlayerModel>(PlayerModel.Instance);
		}
	}
}
