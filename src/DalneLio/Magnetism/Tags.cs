/*
 * Central constants for the game: content paths and prefixes, bundle identifiers, links chosen at
 * runtime, ad and reward tuning numbers, leaderboard and achievement keys, product prices and the
 * share platform. Most are const. The leaderboard, achievement, price and platform entries are
 * mutable statics, and appURL and ShareImgPath are computed on each read.
 */
namespace DalneLio.Magnetism {
	public class Tags {
		public const double FullProgress = 1;
		public const int loadOnlineFromMapID = 9;

		public const string firstDownLoadFlag = "FirstDownLoad";
		public const string elementOnlinePrefix = "prefabs";
		public const string sprecialSectionOnlinePrefix = "specials";
		public const string winWindowPrefix = "window/WinMapMarkCanvas";
		public const string loseWindowPrefix = "window/LoseMapMarkCanvas";

		public const string assetOnlineURI = "http://203.0.113.10/UnityFiles/iOS/";
		public const string assetManifestName = "iOS";
		public const bool EnableDebug = false;

		/// <summary>
		/// PublishBundleMgr.SwitchChannel uses these three as case labels, so they must stay
		/// compile-time constants.
		/// </summary>
		public const string BId_zenvovex_mrq = "com.zenvovex.mrq";
		public const string Bid_zenvovex_amazing = "com.zenvovex.amazing";
		public const string BId_taldebex_mrq = "com.taldebex.mrq";

		/// <summary>
		/// Builds the link on every read, passing the running app's bundle identifier as the pkg
		/// query value.
		/// </summary>
		public static string appURL{
			get{ 
				return string.Format ("http://www.studio.example/mrq/androidoutsade.html?pkg={0}",UnityEngine.Application.bundleIdentifier);
			}
		}

		public static string ShareImgPath {
			get {
				// Picks the share image by I2 Localization's current language code. Only exact
				// zh-CN, zh-TW and ja get their own image; every other code, including other
				// Chinese variants, gets the default.
				string curLang = I2.Loc.LocalizationManager.CurrentLanguageCode;
				switch (curLang) {
				case "zh-CN":
					return "http://cdn.studio.example/static/gn.png";
				case "zh-TW":
					return "http://cdn.studio.example/static/gt.png";
				case "ja":
					return "http://cdn.studio.example/static/gj.png";
				default:
					return "http://cdn.studio.example/static/gw.png";
				}
			}

		}

		public const int SectionPlayAdsWinGapNum = 10;
		public const int SectionPlayAdsLoseGapNum = 5;
		public const int SectionPlayVideoAdsGapNum = 10;
		public const float SectionInvincibleDuration = 6f;
		public const int GIVE_MONEY_NUM = 10;
		public const int GIVE_INVINCIBLE_NUM = 1;
		public const int APP_REQUEST_REWARD = 20;
		public const float PauseTimeScale = 0.00001f;


		public static string talkingDataChannelKey = "AndroidGoogle";
		/// <summary>
		/// Each leaderboard and achievement below comes as a pair: a readable key and a separate
		/// _ID string.
		/// </summary>
		public static string score_StarsID = "leaderboard_stars";
		public static string score_Stars_ID = "LEADERBOARD_STARS_ID_PLACEHOLDER";
		public static string score_EndlessMode = "leaderboard_endless_mode";
		public static string score_EndlessMode_ID = "LEADERBOARD_ENDLESS_MODE_ID_PLACEHOLDER";
		public static string score_Diamonds = "leaderboard_diamonds";
		public static string score_Diamonds_ID = "LEADERBOARD_DIAMONDS_ID_PLACEHOLDER";
		public static string score_ClearTime = "leaderboard_clear_time";
		public static string score_ClearTime_ID = "LEADERBOARD_CLEAR_TIME_ID_PLACEHOLDER";

		public static string achieve_HiMrQ = "achievement_himr.q";
		public static string achieve_HiMrq_ID = "ACHIEVEMENT_HI_ID_PLACEHOLDER";
		/// <summary>
		/// Eight map achievement keys in a fixed order; reordering changes which key each index
		/// yields.
		/// </summary>
		public static string[] achieve_Maps = new string[]{
			"achievement_egypt",
			"achievement_japan",
			"achievement_vikings",
			"achievement_china",
			"achievement_britain",
			"achievement_usa",
			"achievement_s.a",
			"achievement_rocket_base"
		};

		public static string achieve_ALLCLEAR = "achievement_all_clear";
		public static string achieve_AllClear_ID = "ACHIEVEMENT_ALL_CLEAR_ID_PLACEHOLDER";
		public static string achieve_ALLSTARS = "achievement_all_stars";
		public static string achieve_AllStars_ID = "ACHIEVEMENT_ALL_STARS_ID_PLACEHOLDER";
		public static string achieve_EveryPenny = "achievement_every_penny";
		public static string achieve_EveyPenny_ID = "ACHIEVEMENT_EVERY_PENNY_ID_PLACEHOLDER";

		/// <summary>
		/// Eight prices by position. 0.99 appears at indexes 0 and 6, so a price alone does not
		/// identify an entry.
		/// </summary>
		public static float[] productPrices = new float[] {
			0.99f,
			1.99f,
			6.99f,
			9.99f,
			19.99f,
			29.99f,
			0.99f,
			5.99f
		};

		public static ShareSDKManager.SHARE_PLATFORM Platform = ShareSDKManager.SHARE_PLATFORM.NATIVE;
	}
}
