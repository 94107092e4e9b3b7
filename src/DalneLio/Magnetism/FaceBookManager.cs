/*
 * Connects the game to the Facebook SDK: it initialises the SDK on Awake, logs the player in with
 * read permissions, reports purchases as events and sends app-request invites. After login,
 * GetPlayersInfo adds the player's own profile to PlayerFriendsMgr and then starts
 * HandleInviteRewards and a coroutine that appends friends. HandleInviteRewards gathers pending
 * app requests into inviteInfo and posts the player id plus inviter ids to the invite server.
 * OnSendComplete turns the returned count into a money reward, then deletes the kept requests.
 * Every Graph call reduces its result to one flag through HandleResult.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Facebook.Unity;
using LitJson;
using DalneLio.Magnetism.Menu;

namespace DalneLio.Magnetism
{
	public class FaceBookManager : MonoBehaviour
	{
		/// <summary>
		/// Order must match the price table: GetPrice uses each member's ordinal as an index into
		/// Tags.productPrices, and the int overload's amount array follows this same order, so
		/// reordering members shifts every price.
		/// </summary>
		public enum DiamondSKU
		{
			Diamond60,
			Diamnod120,
			Diamond450,
			Diamond700,
			Diamond1500,
			Diamond2500,
			SkillPoint6,
			SkillPoint12
		}

		const string InviteURL = "http://203.0.113.10:10018/opengame";
		/// <summary>
		/// ES2 key under which SaveRequestSuccessNum keeps the running total of successful invites
		/// across sessions.
		/// </summary>
		public const string REQUSET_SUCCESS_NUM_KEY = "REQUSETSUCCESSNUMKEY";

		public static FaceBookManager Instance;

		/// <summary>
		/// Set to true only after a successful login here; nothing in this class sets it back to
		/// false.
		/// </summary>
		public bool MyIsLoggedIn { get; set; }

		/// <summary>
		/// True only when the SDK is initialised and also holds a session; LoginFacebook uses it to
		/// skip the permission dialog.
		/// </summary>
		public bool FBSDKIsLoggedIn {
			get { return FB.IsInitialized && FB.IsLoggedIn; }
		}

		private System.Action<bool> afterLogin;

		/// <summary>
		/// Reports to afterLogin once on each path: at once if a session exists, after the
		/// permission dialog if the SDK is initialised but logged out, or as a failure with an
		/// error window if the SDK has not finished initialising.
		/// </summary>
		public void LoginFacebook(System.Action<bool> afterLogin)
		{
			// Removing before adding keeps the map listener registered once even when login is
			// attempted repeatedly.
			SignalManager.ExChangeModeSignal.RemoveListener(PlayerFriendsMgr.Instance.DisplayPlayersInMap);
			SignalManager.ExChangeModeSignal.AddListener(PlayerFriendsMgr.Instance.DisplayPlayersInMap);

			this.afterLogin = afterLogin;
			if (FBSDKIsLoggedIn) {
				MyIsLoggedIn = true;
				if (afterLogin != null) {
					afterLogin(true);
					afterLogin = null;
				}
			} else if (FB.IsInitialized && !FB.IsLoggedIn) {
				FB.LogInWithReadPermissions(new List<string>() {
					"public_profile",
					"user_friends"
				}, rSender => {
					// An error, a cancelled dialog or an empty response all count as failure and
					// show the connect-failed window.
					HandleResult(rSender, rSuccess => {
						if (!rSuccess) {
							LoginFailed();
							if (afterLogin != null) {
								afterLogin(false);
							}
							afterLogin = null;
							return;
						}
						MyIsLoggedIn = true;
						if (afterLogin != null) {
							afterLogin(true);
							afterLogin = null;
						}
					});
				});
			} else {
				LoginFailed();
				if (afterLogin != null) {
					afterLogin(false);
				}
				afterLogin = null;
			}
		}

		/// <summary>
		/// Registers the singleton and starts SDK initialisation, which LoginFacebook needs before
		/// it can log in.
		/// </summary>
		void Awake()
		{
			Instance = this;
            InitFacebook();
		}

        /// <summary>
        /// Initialises the SDK once; later calls only log an app activation, so repeated calls are
        /// harmless.
        /// </summary>
        public void InitFacebook()
        {
            if (!FB.IsInitialized)
            {
                FB.Init(new InitDelegate(InitCallback));
            }
            else
            {
                FB.ActivateApp();
            }
        }

		/// <summary>
		/// Runs when FB.Init completes; activation is logged only if initialisation succeeded, and
		/// a failed init stays silent.
		/// </summary>
		void InitCallback()
		{
            if (FB.IsInitialized)
			{
				FB.ActivateApp();
			}
			else
			{
			}
		}

		void LoginFailed()
		{
			DisplayUtil.ShowOKWindow("Shop/Error_ConnectFailed");
		}

		/// <summary>
		/// Logs a USD purchase with the table price and the enum member name as the SKU parameter,
		/// e.g. Diamond700.
		/// </summary>
		public void ReportPurchase(DiamondSKU sku)
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict["iap_diamond_sku"] = sku.ToString();
            FB.LogPurchase(GetPrice(sku), "USD", dict);
		}

		/// <summary>
		/// Amounts 6 and 12 are labelled as skill points and every other amount as diamonds, so 450
		/// gives Diamond450 and the price at index 2.
		/// </summary>
		public void ReportPurchase(int diamondNumOrSkillPoint)
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
            string preString = diamondNumOrSkillPoint == 6 || diamondNumOrSkillPoint == 12 ? "Sillpoint": "Diamond";
            dict["iap_diamond_sku"] = string.Format("{0}{1}", preString, diamondNumOrSkillPoint);
			FB.LogPurchase(GetPrice(diamondNumOrSkillPoint), "USD", dict);
		}


		public float GetPrice(DiamondSKU sku)
		{
			return Tags.productPrices[(int)sku];
		}

		public float GetPrice(int diamondNumOrSkillpoint)
		{
            // Parallel to DiamondSKU, so 6 finds index 6 (SkillPoint6); the amount must be one of
            // these eight values, since IndexOf gives -1 for any other.
            int[] purchaseValues = new int[] { 60, 120, 450, 700, 1500,
                2500, 6, 12
            };
            return Tags.productPrices[Array.IndexOf(purchaseValues, diamondNumOrSkillpoint)];
		}

        /// <summary>
        /// Does nothing without a session. The own entry is added right after InitMgr because
        /// HandleInviteRewards reads ListOfPlayers[0] as the player's id.
        /// </summary>
        public void GetPlayersInfo()
        {
            if (!FB.IsLoggedIn)
            {
                return;
            }

            FB.API("/me", HttpMethod.GET, sender =>
            {
                HandleResult(sender, success =>
                {
                    if (!success)
                    {
                        return;
                    }

                    string jsonResult = sender.RawResult;
                    JsonData myJD = JsonMapper.ToObject(jsonResult);
                    string myUserId = myJD["id"].ToString();
                    string myName = myJD["name"].ToString();
                    PlayerFriendsMgr.Instance.InitMgr();
                    PlayerFriendsMgr.Instance.ListOfPlayers.Add(new PlayerFriendsMgr.FriendPlayer(myUserId, myName,
                    PlayerFriendsMgr.CHANNEL.FACEBOOK));

                    //after Initialize our player request for friends list
                    Instance.HandleInviteRewards();

                    StartCoroutine(GetFriendsInfo());
                });
            });
        }

        /// <summary>
        /// Waits one frame, then appends friends from /me/friends; the loop stops after index 50,
        /// so a 60-friend response adds entries 0 through 50, 51 in all.
        /// </summary>
        IEnumerator GetFriendsInfo()
        {
            yield return null;
            string friendsJson = string.Empty;
            FB.API("/me/friends", HttpMethod.GET, sender =>
            {
                HandleResult(sender, success =>
                {
                    if (!success)
                    {
                        return;
                    }
                    friendsJson = sender.RawResult;
                    JsonData jd = JsonMapper.ToObject(friendsJson);
                    JsonData jdWithName = jd["data"];
                    for (int i = 0; i < jdWithName.Count; i++)
                    {
                        if (i > 50)
                        {
                            break;
                        }
                        string userId = jdWithName[i]["id"].ToString();
                        string name = jdWithName[i]["name"].ToString();
                        PlayerFriendsMgr.Instance.ListOfPlayers.Add(new PlayerFriendsMgr.FriendPlayer(userId, name,
                            PlayerFriendsMgr.CHANNEL.FACEBOOK));
                    }
                });
            });
        }

        /// <summary>
        /// Gives false for a null result, an error message, a cancellation or an empty raw result,
        /// and true only when raw data came back; with no action the result is dropped.
        /// </summary>
        public void HandleResult(IResult result, Action<bool> action = null)
        {
            if (result == null)
            {
                if (action != null)
                {
                    action(false);
                }
                return;
            }
            if (!string.IsNullOrEmpty(result.Error))
            {
                if (action != null)
                {
                    action(false);
                }
            }
            else if (result.Cancelled)
            {
                if (action != null)
                {
                    action(false);
                }
            }
            else if (!string.IsNullOrEmpty(result.RawResult))
            {
                if (action != null)
                {
                    action(true);
                }
            }
            else
            {
                if (action != null)
                {
                    action(false);
                }
            }
        }

        /// <summary>
        /// Sends the localised share title with no recipient filter; the result is checked but not
        /// acted on.
        /// </summary>
        public void RequestFilterNone()
        {
            string string_to_display = I2.Loc.LocalizationManager.GetCurrentLanguageOfText(LanguageHandler.cn_ShareTittle, LanguageHandler.en_ShareTittle, LanguageHandler.ja_ShareTittle, LanguageHandler.ko_ShareTittle, LanguageHandler.tw_ShareTittle);
            FacebookDelegate<IAppRequestResult> fbRecDelegate = sender =>
            {
                HandleResult(sender, success =>
                {

                });
            };
            FB.AppRequest(
                string_to_display,
                null,
                null,
                null,
                null,
                string.Empty,
                string.Empty,
                fbRecDelegate
            );
        }

        /// <summary>
        /// Same request, limited by the app_users filter to friends who already use the app.
        /// </summary>
        public void RequestFilterAppUsers()
        {

            List<object> filters = new List<object>();
            filters.Add("app_users");
            string string_to_display = I2.Loc.LocalizationManager.GetCurrentLanguageOfText(LanguageHandler.cn_ShareTittle, LanguageHandler.en_ShareTittle, LanguageHandler.ja_ShareTittle, LanguageHandler.ko_ShareTittle, LanguageHandler.tw_ShareTittle);
            FB.AppRequest(
                string_to_display,
                null,
                filters,
                null,
                0,
                string.Empty,
                string.Empty,
                sender =>
                {
                    HandleResult(sender, success =>
                    {

                    });
                }
            );
        }

        /// <summary>
        /// Same request, limited by the app_non_users filter.
        /// </summary>
        public void RequestFilterAppNoneUsers()
        {

            List<object> filters = new List<object>();
            filters.Add("app_non_users");
            string string_to_display = I2.Loc.LocalizationManager.GetCurrentLanguageOfText(LanguageHandler.cn_ShareTittle, LanguageHandler.en_ShareTittle, LanguageHandler.ja_ShareTittle, LanguageHandler.ko_ShareTittle, LanguageHandler.tw_ShareTittle);
            FB.AppRequest(
                string_to_display,
                null,
                filters,
                null,
                0,
                string.Empty,
                string.Empty,
                sender =>
                {
                    HandleResult(sender, success =>
                    {

                    });
                }
            );

        }

        /// <summary>
        /// Pending invites keyed by inviter id, one request id each; HandleInviteRewards fills it
        /// and DeleteInvite drains it.
        /// </summary>
        Dictionary<string, string> inviteInfo;

        public void HandleInviteRewards()
        {
            // Reusing and clearing the dictionary keeps DeleteInvite pointed at the latest set of
            // requests only.
            if (inviteInfo == null)
            {
                inviteInfo = new Dictionary<string, string>();
            }
            else
            {
                inviteInfo.Clear();
            }
            FB.API("/me/apprequests", Facebook.Unity.HttpMethod.GET, sender =>
            {
                HandleResult(sender, success =>
                {
                    if (!success)
                    {
                        return;
                    }
                    // A malformed entry ends the loop but keeps the ids read so far, and the post
                    // still goes out with them.
                    try
                    {
                        JsonData jd = JsonMapper.ToObject(sender.RawResult);
                        jd = jd["data"];
                        for (int i = 0; i < jd.Count; i++)
                        {
                            string inviterUserId = jd[i]["from"]["id"].ToString();
                            string requestId = jd[i]["id"].ToString();

                            // Only the first request per inviter is kept; later ones from the same
                            // inviter are deleted at once, so each inviter counts once.
                            if (inviteInfo.ContainsKey(inviterUserId))
                            {
                                CallDeleteAPI(requestId);
                            }
                            else
                            {
                                inviteInfo.Add(inviterUserId, requestId);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        DebugManager.Instance.AppendMsg(ex.ToString());
                    }
                    // Payload is the own id, a semicolon, then comma-separated inviter ids: own id
                    // A with inviters B and C gives A;B,C.
                    StringBuilder myInviteIdInfo = new StringBuilder();
                    myInviteIdInfo.Append(PlayerFriendsMgr.Instance.ListOfPlayers[0].ID);
                    myInviteIdInfo.Append(";");
                    foreach (KeyValuePair<string, string> ss in inviteInfo)
                    {
                        myInviteIdInfo.Append(ss.Key);
                        myInviteIdInfo.Append(",");
                    }

                    // Drops the trailing comma; with no inviters the last character is the
                    // semicolon and stays, giving A;.
                    if (myInviteIdInfo[myInviteIdInfo.Length - 1].Equals(','))
                    {
                        myInviteIdInfo.Remove(myInviteIdInfo.Length - 1, 1);
                    }

                    Dictionary<string, string> IDSToPost = new Dictionary<string, string>(1);
                    IDSToPost.Add("data", myInviteIdInfo.ToString());
                    DebugManager.Instance.AppendMsg(IDSToPost["data"]);
                    // Runs as a coroutine on this component, so it stops if this object is
                    // destroyed first.
                    StartCoroutine(DJTJMgr.Instance.PostData(IDSToPost, InviteURL, OnSendComplete));
                });
            });

        }
        /// <summary>
        /// Last invite count from the server; -1 until the first reply.
        /// </summary>
        int _successInviteNum = -1;
        /// <summary>
        /// An empty reply or -2 leaves money, saved totals and pending requests untouched.
        /// Otherwise a reply of 3 adds 3 × APP_REQUEST_REWARD and saves the player. Requests are
        /// deleted after every non-error reply, including 0.
        /// </summary>
        void OnSendComplete(string s)
        {
            if (string.IsNullOrEmpty(s) || s.Equals("-2"))
            {
                Debug.LogError("error occured!");
                return;
            }
            _successInviteNum = int.Parse(s);
            DebugManager.Instance.AppendMsg("Connect success, and result is " + _successInviteNum);
            PlayerModel.Instance.MoneyNum +=
                Tags.APP_REQUEST_REWARD * _successInviteNum;
            PlayerModel.Instance.SavePlayerModel();
            if (_successInviteNum > 0)
            {
                SaveRequestSuccessNum();
                StartCoroutine(CoShowSuccess());
            }
            DeleteInvite();
        }

        /// <summary>
        /// Adds this reply's count to the stored total, e.g. saved 4 plus new 2 stores 6; with
        /// nothing saved the count itself is stored.
        /// </summary>
        void SaveRequestSuccessNum()
        {
            int totalSucNum = _successInviteNum;
            if(ES2.Exists(REQUSET_SUCCESS_NUM_KEY))
            {
                int saveData = ES2.Load<int>(REQUSET_SUCCESS_NUM_KEY);
                totalSucNum += saveData;
            }
            ES2.Save<int>(totalSucNum, REQUSET_SUCCESS_NUM_KEY);
        }

        /// <summary>
        /// Polls each frame until the menu scene is current, so the success window opens only in
        /// the menu.
        /// </summary>
        IEnumerator CoShowSuccess()
        {
            while (GameSceneManager.Instance.CurrentScene != GameScene.Menu)
            {
                yield return null;
            }
            DisplayUtil.ShowOKWindow("Window/AppRequestSuccess", null, null, _successInviteNum,
                                                          Tags.APP_REQUEST_REWARD * _successInviteNum);

        }

        /// <summary>
        /// Entries stay in the dictionary after deletion until the next HandleInviteRewards clears
        /// them.
        /// </summary>
        public void DeleteInvite()
        {
            if (inviteInfo == null || inviteInfo.Count <= 0)
            {
                return;
            }
            foreach (KeyValuePair<string, string> requestId in inviteInfo)
            {
                CallDeleteAPI(requestId.Value);
            }
        }

        /// <summary>
        /// The request id itself is the Graph path for the DELETE; the outcome is ignored.
        /// </summary>
        void CallDeleteAPI(string requestId)
        {
            FB.API(requestId, Facebook.Unity.HttpMethod.DELETE, sender =>
            {
                HandleResult(sender, success =>
                {

                });
            });
        }

        public void OnDestroy()
        {
            SignalManager.ExChangeModeSignal.RemoveListener(PlayerFriendsMgr.Instance.DisplayPlayersInMap);
        }
    }
}
