/*
 * Holds developer-only cheats that rewrite saved player progress, plus diagnostics. Update_kill
 * maps keys to actions: D and S set section progress and star records, W sets money and
 * invincibility, Q installs a fixed list of test friends, and F fetches a text file and logs it.
 * OnGUI_kill draws TestUI, whose buttons unlock sections, grant currency or delete an invite. Each
 * progress cheat writes into PlayerModel.Instance and then calls SavePlayerModel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using SRF;
using DG.Tweening.Plugins.Options;
using Magnetism;
using DG.Tweening.Core;

namespace DalneLio.Magnetism
{
    public class DebugManager : MonoBehaviour
    {
        public static DebugManager Instance;

        public SizeAdapter adapterCanvas;
        public SizeAdapter windowCanvas;
        public SizeAdapter defaulCanvas;
        public SizeAdapter nativeRoot;


        Tweener tweener;
        Coroutine co;
        string cameraFileOfView = "60";
        string resizeDeltaParaAdapter = "1";
        string resizeDeltaParaWindowCanvas = "1";
        string resizeDeltaParaDefaultCanvas = "1";
        string resizeDeltaParaNative = "1";

        string setMoney = "0";
        string setMap = "0";
        string setSection = "0";
        string setStar = "0";

        string msg = string.Empty;

        public bool ShowUnityAds = true;
        private void Awake()
        {
            Instance = this;
        }

        void Start()
        {

        }

        /// <summary>
        /// Scales this transform to fit a 640x1136 design. It compares the design's height/width
        /// ratio (1.775) with the screen's width/height ratio. For a 1080x1920 screen, 1.775 &gt;
        /// 0.5625, so rate = 1080*640/(1920*1136) ≈ 0.317.
        /// </summary>
        void TestSize()
        {
            float h = 1136;
            float w = 640;
            float rate = 1.0f;
            if (h / w > (float)Screen.width / Screen.height)
            {
                rate = Screen.width * w / (Screen.height * h);
                AppendMsg("width base");
            }
            else
            {
                rate = Screen.height * h / (Screen.width * w);
                AppendMsg("height base");
            }


            // Multiplies the current scale, so each further call compounds the factor.
            transform.localScale *= rate;
            AppendMsg(string.Format("rate = {0},screen size(x:{1},y{2})", rate, Screen.width, Screen.height));
            AppendMsg(Screen.currentResolution.ToString());

        }
        void Update_kill()
        {

            if (Input.GetKeyDown(KeyCode.D))
            {
                // Sets map 7 and day section 801. The outer loop runs once with i = 1, so the keys
                // i*100+j give stars 3 to records 100 through 109. It then sets night section 713
                // and saves.
                PlayerModel.Instance.NewSectionMap = 7;
                PlayerModel.Instance.NewDaySection = 801;
                for (int i = 1; i < 2; i++)
                {
                    for (int j = 0; j < 10; j++)
                    {
                        PlayerModel.Instance.DayStarRecordDic[i * 100 + j] = 3;
                    }
                }
                PlayerModel.Instance.NewNightSection = 713;
                PlayerModel.Instance.SavePlayerModel();


                Debug.Log("now star is " + PlayerModel.Instance.StarNum);
            }

            if (Input.GetKeyDown(KeyCode.S))
            {
                // Resets the map to 0 and the day section to 814, clears the star records at keys
                // 100 and 114, recomputes the star total and saves.
                PlayerModel.Instance.NewDaySection = 814;
                PlayerModel.Instance.NewSectionMap = 0;
                PlayerModel.Instance.DayStarRecordDic[100] = 0;
                PlayerModel.Instance.DayStarRecordDic[114] = 0;
                PlayerModel.Instance.UpdateStarNum();
                PlayerModel.Instance.SavePlayerModel();
            }



            if (Input.GetKeyDown(KeyCode.W))
            {
                // Overwrites rather than adds: money becomes 10 and invincibility 1.
                PlayerModel.Instance.MoneyNum = 10;
                PlayerModel.Instance.InvincibleNum = 1;
                PlayerModel.Instance.SavePlayerModel();

            }

            if (Input.GetKeyDown(KeyCode.Q))
            {
                // Reinitialises the friends manager first, then replaces its list with four fixed
                // entries.
                PlayerFriendsMgr.Instance.InitMgr();

                List<PlayerFriendsMgr.FriendPlayer> fn = new List<PlayerFriendsMgr.FriendPlayer>();
                fn.Add(new PlayerFriendsMgr.FriendPlayer("100000000000001", "TestUser", PlayerFriendsMgr.CHANNEL.FACEBOOK));
                fn.Add(new PlayerFriendsMgr.FriendPlayer("22", "bb", PlayerFriendsMgr.CHANNEL.FACEBOOK));
                fn.Add(new PlayerFriendsMgr.FriendPlayer("33", "cc", PlayerFriendsMgr.CHANNEL.FACEBOOK));
                fn.Add(new PlayerFriendsMgr.FriendPlayer("44", "dd", PlayerFriendsMgr.CHANNEL.FACEBOOK));

                PlayerFriendsMgr.Instance.ListOfPlayers = fn;

            }

            if (Input.GetKeyDown(KeyCode.F))
            {
                StartCoroutine(CoLoadJson());
            }

        }
        /// <summary>
        /// The fetched body is only logged, not parsed; on failure the error text is logged
        /// instead.
        /// </summary>
        IEnumerator CoLoadJson()

        {
            string path = "http://testdata.example/testdata/Info.txt";
            WWW www = new WWW(path);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                Debug.Log(www.text);

            }
            else
            {
                Debug.Log(www.error);
            }
        }
        /// <summary>
        /// Logs once a second with no exit condition; it ends only when stopped, or when its
        /// GameObject is deactivated or destroyed.
        /// </summary>
        IEnumerator CoDebug()
        {
            while (true)
            {
                yield return new WaitForSeconds(1.0f);
                Debug.Log("Hit CoDebug");
            }
        }

        private void OnGUI_kill()
        {

            TestUI();
        }



        public void AppendMsg(string msg)
        {
        }

        /// <summary>
        /// Buttons are placed from the screen edges. Two 60x40 buttons sit 60 px from the right at
        /// y 50 and 110. Three more sit 80 px from the right, starting 50 px below mid-height and
        /// spaced 50 px apart. CLEAN and DDD both run OpenAllSections.
        /// </summary>
        void TestUI()
        {
            if (GUI.Button(new Rect(new Vector2(Screen.width - 60, 50), new Vector2(60, 40)), "CLEAN"))
            {
                OpenAllSections();

            }
            if (GUI.Button(new Rect(new Vector2(Screen.width - 60, 110), new Vector2(60, 40)), "MONEY"))
            {
                // Overwrites money with 9999 and invincibility with 10.
                PlayerModel.Instance.MoneyNum = 9999;
                PlayerModel.Instance.InvincibleNum = 10;
                PlayerModel.Instance.SavePlayerModel();
            }

            if (GUI.Button(new Rect(new Vector2(Screen.width - 80, Screen.height / 2 + 50), new Vector2(60, 40)), "GET"))
            {
            }
            if (GUI.Button(new Rect(new Vector2(Screen.width - 80, Screen.height / 2 + 100), new Vector2(60, 40)), "DELE"))
            {
                FaceBookManager.Instance.DeleteInvite();
            }
            if (GUI.Button(new Rect(new Vector2(Screen.width - 80, Screen.height / 2 + 150), new Vector2(60, 40)), "DDD"))
            {
                OpenAllSections();

            }

            // The label is drawn only when msg holds text.
            if (msg != string.Empty)
            {
                GUILayout.Label(msg);
            }
        }


        /// <summary>
        /// Sets the map to 7 and both day and night sections to 814. It then refreshes every
        /// SectionButton in the scene for day mode, recomputes the star total, saves, and logs it.
        /// </summary>
        public void OpenAllSections()
        {
            PlayerModel.Instance.NewSectionMap = 7;
            PlayerModel.Instance.NewDaySection = 814;
            PlayerModel.Instance.NewNightSection = 814;

            SectionButton[] btns = FindObjectsOfType<SectionButton>();
            // With no buttons in the scene the array is empty, so the loop runs zero times.
            if (btns != null)
            {
                for (int i = 0; i < btns.Length; i++)
                {
                    btns[i].UpdateButtonState(PlayMode.Day);
                }
            }
            PlayerModel.Instance.UpdateStarNum();
            PlayerModel.Instance.SavePlayerModel();
            Debug.Log("update success" + PlayerModel.Instance.StarNum);
        }
    }



}
