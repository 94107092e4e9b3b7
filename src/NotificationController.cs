/*
 * Handles app-level events: it starts and ends the TalkingData and DJTJMgr sessions on start,
 * pause, resume and destroy. On Android it schedules a local notification for the health refill
 * time when the app pauses and clears notifications on start and on resume. It also shows popups
 * for GCM registration and message events, and opens a quit confirmation on Escape. The static
 * IsTimeInitOk flag starts false and is never set in this class; while it is false, both the
 * notification scheduling and the health checks are skipped.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using DalneLio.Magnetism;
using UnityEngine.UI;

public class NotificationController : MonoBehaviour
{
	public Text notiMsg;

	public static bool IsTimeInitOk = false;

	/// <summary>
	/// Id returned by the last scheduled notification; CanselLocal cancels only this one.
	/// </summary>
	private int LastNotificationId = 0;
	[HideInInspector]
	public bool InitedTalkingData=false;
	/// <summary>
	/// Static device id, refreshed on Start and on every resume through InSceneOpenTalkingData.
	/// </summary>
	public static string _deviceID=string.Empty;
	/// <summary>
	/// Blocks opening a second quit dialog while one is open; the cancel callback clears it.
	/// </summary>
	private bool isQuiting=false;

    private void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy, so the handlers live exactly as long as
        // this component.
        GoogleCloudMessageService.ActionCMDRegistrationResult += HandleActionCMDRegistrationResult;
        GoogleCloudMessageService.ActionCouldMessageLoaded += OnMessageLoaded;
    }
		
	private void Local(string tittle, string content, int delaySeconds)
	{
        // Each call overwrites LastNotificationId, so only the newest notification can be
        // cancelled by id.
        LastNotificationId = AndroidNotificationManager.instance.ScheduleLocalNotification(tittle, content, delaySeconds);
	}

	private void CancelAll()
	{
        AndroidNotificationManager.instance.CancelAllLocalNotifications();
	}

	private void CanselLocal()
	{
        AndroidNotificationManager.instance.CancelLocalNotification (LastNotificationId, true);
	}

    #region GCM
    private void HandleActionCMDRegistrationResult(GP_GCM_RegistrationResult res)
    {
        if (res.isSuccess)
        {
            AN_PoupsProxy.showMessage("Regstred", "GCM REG ID: " + GoogleCloudMessageService.instance.registrationId);
        }
        else
        {
            AN_PoupsProxy.showMessage("Reg Failed", "GCM Registration failed :(");
        }
    }

    private void OnMessageLoaded(string msg)
    {
        AN_PoupsProxy.showMessage("Message Loaded", "Last GCM Message: " + GoogleCloudMessageService.instance.lastMessage);
    }
    #endregion GCM
		
    private void Start()
    {
        InitCtr();
    }

    private void InitCtr()
    {
        _deviceID = TalkingDataGA.GetDeviceId();
        InSceneOpenTalkingData();
        // Clears notifications left over from before this launch.
        StartCoroutine(CleanNotification());
    }

    void OnApplicationPause(bool paused)
    {
		// The analytics session is paused and resumed regardless of IsTimeInitOk.
		if(paused){
			OutSceneCloseTalkingData();
		}else{
			InSceneOpenTalkingData();
		}
        if (!IsTimeInitOk)
            return;

		if (paused) {
			// Example: HealthMax 5, CurrentHealth 2 and HealthRecoverDelay 10 give dHealth 3,
			// restMinuts 31 and restSeconds 1860. At full health restMinuts is 1, so nothing is
			// scheduled.
			if(GameConfigModel.Instance.HealthMax>0 && GameConfigModel.Instance.HealthRecoverDelay>0){
				int dHealth=GameConfigModel.Instance.HealthMax-PlayerModel.Instance.CurrentHealth;
				int restMinuts=(dHealth*GameConfigModel.Instance.HealthRecoverDelay)+1;
				if (restMinuts>1) {
					int restSeconds=restMinuts*60;
					// The title is the product name and the body is whatever notiMsg currently
					// displays.
					Local (Application.productName, notiMsg.text, restSeconds);
				}
			}
		}
    
    }

    void OnApplicationFocus(bool focusStatus)
    {
        if (IsTimeInitOk)
        {
			if(focusStatus){
				// On regaining focus, pending notifications are cleared and earned health is
				// recalculated.
				StartCoroutine(CleanNotification());
                StartCoroutine(CoCheckRecoverHealth());
            } 
        }
    }

	IEnumerator CleanNotification()
	{
		yield return null;	//防止OnApplicationFocus(true)事件之前的操作
		CanselLocal();
		// The two cancels run on successive frames: the single id first, then all of them.
		yield return null;
		CancelAll();
	}

    //检测体力恢复量
	IEnumerator CoCheckRecoverHealth()
	{
		// Waits one frame before asking TimeManager to apply the recovered health.
		yield return null;
		TimeManager.Instance.CheckRecoverHealth();
	}

    public void InSceneOpenTalkingData()
    {
		//有接入talkingdata则初始化
		TalkingDataGA.OnStart (GetTDIDByBundleIdentifier(), Tags.talkingDataChannelKey);
		_deviceID = TalkingDataGA.GetDeviceId();
		// The TalkingData account is keyed by device id and marked anonymous.
		TDGAAccount account=TDGAAccount.SetAccount(_deviceID);
		account.SetAccountType(AccountType.ANONYMOUS);
		DJTJMgr.Instance.InGame(_deviceID);
		InitedTalkingData=true;
    }

	string GetTDIDByBundleIdentifier()
	{
		// Maps the bundle identifier to a TalkingData app id; any unlisted identifier gets the
		// default id.
		switch (Application.bundleIdentifier) {
		case Tags.BId_taldebex_mrq:
			return "YOUR_TALKINGDATA_APP_ID";
		case "com.taldebex.mrq.TW":
			return "YOUR_TALKINGDATA_APP_ID_TW";
		case "com.taldebex.mrq.HK":
			return "YOUR_TALKINGDATA_APP_ID_HK";
		case "com.taldebex.mrq.SG":
			return "YOUR_TALKINGDATA_APP_ID_SG";
		case "com.taldebex.mrq.AU":
			return "YOUR_TALKINGDATA_APP_ID_AU";
		case "com.taldebex.mrq.UK":
			return "YOUR_TALKINGDATA_APP_ID_UK";
		case "com.taldebex.mrq.CA":
			return "YOUR_TALKINGDATA_APP_ID_CA";
		case "com.taldebex.mrq.TH":
			return "YOUR_TALKINGDATA_APP_ID_TH";
		case "com.taldebex.mrq.JP":
			return "YOUR_TALKINGDATA_APP_ID_JP";
		case Tags.Bid_zenvovex_amazing:
		case Tags.BId_zenvovex_mrq:
		default:
			return "YOUR_TALKINGDATA_APP_ID_DEFAULT";
		}
	}

    private void OutSceneCloseTalkingData()
    {
		TalkingDataGA.OnEnd ();
		DJTJMgr.Instance.OutGame();
    }
		
	void Update(){
		if(isQuiting==false && Input.GetKeyDown(KeyCode.Escape)){
			// Escape does nothing while no scene is set or during the Loading scene. OK quits the
			// app; Cancel allows another dialog.
			if(GameSceneManager.Instance.CurrentScene!=GameScene.Undefined && GameSceneManager.Instance.CurrentScene!=GameScene.Loading){
				isQuiting=true;
				DisplayUtil.ShowOKCancelWindow("Notify_Quit",delegate() {
					Application.Quit();
				}, delegate () {
					isQuiting=false;
				},
				null);
			}
		}
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	void OnDestroy()
	{
		GoogleCloudMessageService.ActionCMDRegistrationResult -= HandleActionCMDRegistrationResult;
		GoogleCloudMessageService.ActionCouldMessageLoaded -= OnMessageLoaded;
		// Ends the analytics sessions when this component goes away.
		OutSceneCloseTalkingData();
	}
}
