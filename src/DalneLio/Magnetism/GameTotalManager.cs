/*
 * Boots the game and answers each scene change by loading that scene's prefabs under three UI
 * roots. Awake sets the language and roots and subscribes to GameSceneManager's scene event. Start
 * adapts the canvases and switches to the logo scene, which leads to the loading scene and data
 * set-up. Several scene paths set GameSceneManager.IsLoadSceneFinish, which the fade-in waits on,
 * either directly or through LoadSceneObject when isFinalLoad is true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DalneLio.Magnetism.Battle;
using DalneLio.Magnetism.Menu;
using DalneLio.Magnetism.Shop;

namespace DalneLio.Magnetism
{
	public class GameTotalManager : MonoBehaviour
	{
		const bool ENABLE_DEBUG = false;
		/// <summary>
		/// ES2 key holding the chosen language code.
		/// </summary>
		const string LANGUAGE_KEY = "LANGUAGE_KEY";
		Transform menuRoot;
		Transform windowRoot;
        public Transform nativeRoot { get; private set; }

        public static GameTotalManager Instance;

        /// <summary>
        /// Picks the prefab Stories/Story{StoryID} when the story scene loads, so it must be set
        /// before changing to that scene.
        /// </summary>
        public int StoryID { get; set; }

        public bool AutoPlayAnnounce { get; set; }
        public bool SlideAuto { get; set; }

        public SizeAdapter adapterCanvas;
        public SizeAdapter windowCanvas;
        public SizeAdapter defaulCanvas;
        public SizeAdapter nativeRootSize;

        public GameObject googleMangerPref;
		// Use this for initialization
		void Awake()
		{
			// Language is set first so later start-up text uses it; InitRoot runs here so
			// GameSceneManager can clear the roots on the first scene load.
			Instance = this;
			SetLanguage();
			Debug.SetEnableDebugMode(ENABLE_DEBUG);
			GameSceneManager.Instance.InitRoot();
			menuRoot = GameObject.Find("DefaultCanvas").transform;
			windowRoot = GameObject.Find("WindowCanvas").transform;
			nativeRoot = GameObject.Find("NativeRoot").transform;
			// Subscribed before Start's first ChangeScene, so the logo scene is handled.
			GameSceneManager.Instance.SceneChangedEvent += OnSceneChanged;
			TimeUtility.InitTimeUtility(5);
            AutoPlayAnnounce = true;

            // Screen.sleepTimeout is in seconds, so the screen may sleep after a minute without
            // input.
            Screen.sleepTimeout = 60;
		}

		void Start()
		{
			// Canvases are adapted before the first scene prefab is parented to them.
			AdaptResolution();
			// setup our game
			GameSceneManager.Instance.ChangeScene(GameScene.Logo, null);
			DebugManager.Instance.AppendMsg("CurLanIs->" + I2.Loc.LocalizationManager.CurrentLanguageCode);
		}

		/// <summary>
		/// A saved code wins. Otherwise every Chinese variant maps to zh-CN, Korean to ko and all
		/// others to en, and the choice is saved so later launches skip detection.
		/// </summary>
		public void SetLanguage()
		{
			if (ES2.Exists(LANGUAGE_KEY))
			{
				I2.Loc.LocalizationManager.CurrentLanguageCode = ES2.Load<string>(LANGUAGE_KEY);
			}
			else
			{
				switch (Application.systemLanguage)
				{
					case SystemLanguage.Chinese:
					case SystemLanguage.ChineseSimplified:
					case SystemLanguage.ChineseTraditional:
						I2.Loc.LocalizationManager.CurrentLanguageCode = "zh-CN";
						break;
					case SystemLanguage.Korean:
						I2.Loc.LocalizationManager.CurrentLanguageCode = "ko";
						break;
					default:
						I2.Loc.LocalizationManager.CurrentLanguageCode = "en";
						break;
				}
				ES2.Save<string>(I2.Loc.LocalizationManager.CurrentLanguageCode, LANGUAGE_KEY);
			}
		}


		/// <summary>
		/// Menu and Battle pass isFinalLoad false, so their LoadSceneObject calls leave
		/// IsLoadSceneFinish unset; Endless and Story set it.
		/// </summary>
		void OnSceneChanged(GameScene scene)
		{
			switch (scene)
			{

			case GameScene.Logo:
				StartCoroutine(ShowLogo());
				break;
			case GameScene.Loading:
				StartCoroutine(LoadData());
				break;
			case GameScene.Menu:
                BattleController.ClearBattleController();
                EasyTouch.SetUICompatibily(false); 
				StartCoroutine(CoLoading());              
                StartCoroutine(LoadSceneObject("Global/MainUICanvas", "SectionMaps/SectionMapRoot", false));                
				break;
			case GameScene.Battle:
                BattleController.ClearBattleController();
                EasyTouch.SetUICompatibily(true);
                StartCoroutine(CoLoading());              
                LoadBattleScene();
				break;
			case GameScene.EndlessBattle:
                EasyTouch.SetUICompatibily(true);   
                LoadEndlessBattleScene();
                break;
			case GameScene.Story:
                // E.g. StoryID 3 loads Stories/Story3 under the native root.
                StartCoroutine(LoadSceneObject(null, string.Format("Stories/Story{0}", StoryID)));	
                break;
			}
	    }

        /// <summary>
        /// Rebuilds the battle UI and the current section with the restart flag, without charging
        /// the health cost of LoadBattleScene.
        /// </summary>
        public void RestartBattleSceneLoadHandler()
        {
            BattleController.ClearBattleController();
            EasyTouch.SetUICompatibily(true);            
            StartCoroutine(LoadSceneObject("Global/SectionUICanvas",null,false));
            BattleManager.Instance.CreateSection(BattleManager.Instance.CurrentSection, nativeRoot,true);
        }

		/// <summary>
		/// Shows the loading indicator one frame after the scene change starts.
		/// </summary>
		IEnumerator CoLoading()
		{
			yield return null;
			LoadingWait.Instance.ShowLoading();
		}
		// show the logo screen
		IEnumerator ShowLogo()
		{
			// Waits a fixed 3.2 seconds after starting the logo load, then moves on to loading.
			StartCoroutine(LoadSceneObject(null, "Global/Logo"));
			yield return new WaitForSeconds(3.2f);
			GameSceneManager.Instance.ChangeScene(GameScene.Loading, null);
			GameSceneManager.Instance.IsLoadSceneFinish = true;
		}

		// load the non-battle data
		IEnumerator LoadData()
		{
			//Add a splash image here so that we can show this image when our main page load data asychronously.
			yield return StartCoroutine(LoadSceneObject(null, "Global/Loading"));

			//Load static config data.
            GameConfigData configData = StorageDataUtil.LoadConfig<GameConfigData>();

            // The config model must exist before TimeManager below reads its recovery delay and
            // health cap, and PlayerModel before its NewSectionMap is copied to BattleManager.
            GameConfigModel.InitGameConfigModel(configData.RecoverDelay, configData.HealthMax, 
                                                configData.OriginMoney, configData.SectionUnlockCost);
            BattleModel.InitBattleModel();
            DailyMissionModel.InitDailyMissionModel(configData.AdsPaybackHealth, configData.AdsPaybackLimit, configData.MissionResetDelay);
            ShopModel.InitShopModel(configData.RecoverCost);
            //Load and init model data.
            PlayerModel.InitPlayerModel();
			//Init Time Controller
			TimeManager.Instance.InitTimeController(GameConfigModel.Instance.HealthRecoverDelay,GameConfigModel.Instance.HealthMax);
			TimeUtility.Instance.CheckTimeRefresh(DailyMissionModel.Instance.RefreshDailyMission);

            BattleManager.Instance.CurrentMap = PlayerModel.Instance.NewSectionMap;
			//Init sound config data and load sound data.
			yield return StartCoroutine(AudioManager.Instance.InitAudioManager());
            // Listeners run only once every model and the audio data are ready.
            SignalManager.DataLoadedSignal.Dispatch();
            if (Tags.Platform == ShareSDKManager.SHARE_PLATFORM.KAKAO)
            {
                InitKakaoSDK();
            }     

			// Tells the fade-in that loading is done; the ads manager prefab is created only after
			// that.
			GameSceneManager.Instance.IsLoadSceneFinish = true;
            Instantiate(googleMangerPref);

		}

        // load the data for our battle
        void LoadBattleScene()
        {
            // Each battle start costs one health unless energy is unlimited, and the change is
            // saved at once.
            if (!PlayerModel.Instance.UnlimitedEnergy)
            {
                PlayerModel.Instance.CurrentHealth--;
                PlayerModel.Instance.SavePlayerModel();
            }
            StartCoroutine(LoadSceneObject("Global/SectionUICanvas", null, false));
            BattleManager.Instance.CreateSection(BattleManager.Instance.CurrentSection, nativeRoot, false);
        }

        void LoadEndlessBattleScene()
        {
            // Loading is marked finished right after instantiating, with no asynchronous load.
            Instantiate(Resources.Load<GameObject>("Endless/Endless")).transform.SetParent(nativeRoot, false);
            GameSceneManager.Instance.IsLoadSceneFinish = true;
        }


		// load our scene assets
		IEnumerator LoadSceneObject(string menuPath, string nativePath, bool isFinalLoad = true)
		{
			// if we are loading one of the pages under the screen spaced canvas, we instantiate the prefab
			// and set the parent to the default canvas.
			if (menuPath != null)
			{
				// With both paths and isFinalLoad true, the flag is set as soon as the menu part
				// is parented, before the native part has loaded.
				var menuRequest = Resources.LoadAsync<GameObject>(menuPath);
				yield return menuRequest;
				// SetParent with false keeps the prefab's local layout instead of its world
				// position.
				var menuGO = Instantiate(menuRequest.asset as GameObject);
				menuGO.transform.SetParent(menuRoot, false);
				if (isFinalLoad)
				{
					GameSceneManager.Instance.IsLoadSceneFinish = true;
				}

			}
			// if we are loading a native scene that doesn't use ugui, we instantiate the prefab and
			// set the parent to our native root.
			if (nativePath != null)
			{
				var nativeRequest = Resources.LoadAsync<GameObject>(nativePath);
				yield return nativeRequest;
				var nativeGO = Instantiate(nativeRequest.asset as GameObject);
				nativeGO.transform.SetParent(nativeRoot, false);
				if (isFinalLoad)
				{
					GameSceneManager.Instance.IsLoadSceneFinish = true;
				}
			}
		}

		// instantiate a prefab and child it to the window canvas
		public GameObject AddWindow(GameObject prefab)
		{
			var window = Instantiate(prefab);
			window.transform.SetParent(windowRoot, false);
			return window;
		}

        void AdaptResolution()
        {
            // Each adapter is reset to a factor of 1 before the shared GetAdaptRate value is
            // added, so all four canvases get the same extra scaling.
            adapterCanvas.SetAdapt(1f);
            windowCanvas.SetAdapt(1f);
            defaulCanvas.SetAdapt(1f);
            nativeRootSize.SetAdapt(1f);
            adapterCanvas.SetAdaptAddition(SizeAdapter.GetAdaptRate());
            windowCanvas.SetAdaptAddition(SizeAdapter.GetAdaptRate());
            defaulCanvas.SetAdaptAddition(SizeAdapter.GetAdaptRate());
            nativeRootSize.SetAdaptAddition(SizeAdapter.GetAdaptRate());
        }

        void InitKakaoSDK()
        {
            // MaskCanvas must exist in the scene when loading finishes on the KAKAO platform.
            var kakaoPanelPref = Resources.Load<GameObject>("Global/KakaoSharePanel");
            var kakaoGO = Instantiate(kakaoPanelPref);
            var maskGO = GameObject.Find("MaskCanvas");
            kakaoGO.transform.SetParent(maskGO.transform, false);
        }

		void OnDestroy()
		{
			// Unsubscribes from the long-lived singleton so it does not call into this destroyed
			// component.
			GameSceneManager.Instance.SceneChangedEvent -= OnSceneChanged;
			Instance = null;
		}
	}
}
