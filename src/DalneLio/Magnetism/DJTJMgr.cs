/*
 * Sends gameplay analytics events as form posts to a fixed server: entering the game, leaving it
 * with the session length, a purchase amount, and a consumption. InGame must run first, because it
 * sets the device ID, fills the Field key names and sets initialized; until then OutGame, Purchase
 * and Consume only log an error. Each event builds a dictionary keyed by Field names and hands it
 * to PostData as a coroutine, except OutGame, which uses PostData_NotCorutine and does not wait.
 * Awake registers the component as Instance and finds the NotificationController on the same
 * GameObject.
 */
using SRF;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DalneLio.Magnetism
{
    public class DJTJMgr : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so it is null before this component wakes and
        /// after it is destroyed.
        /// </summary>
        public static DJTJMgr Instance = null;
        const string ServerURL = "http://203.0.113.10:10010/q";
        bool initialized = false;
        /// <summary>
        /// Stamped by every InGame call; OutGame measures the session length from it.
        /// </summary>
        DateTime inTime;
        /// <summary>
        /// Its key properties stay null until Init runs in the first InGame call.
        /// </summary>
        private Field field;
        private string deviceID = string.Empty;

        private void Awake()
        {
            Instance = this;

            ncCtr = gameObject.GetComponent<NotificationController>();
        }

        private IEnumerator Start()
        {
            // Resumes on the next frame, after this frame's Start calls have run, before checking
            // the controller.
            yield return null;
            if (!ncCtr.InitedTalkingData)
            {
                ncCtr.InSceneOpenTalkingData();
            }
        }

        public void InGame(string deviceid)
        {
            // Only the first call sets the ID and keys; later calls keep the first device ID even
            // if a different one is passed.
            if (!initialized)
            {
                if (Application.platform == RuntimePlatform.WindowsEditor)
                {
                    deviceID = "000000000000000000";
                }
                else
                {
                    deviceID = deviceid;
                }

                field = new Field();
                field.Init();
                initialized = true;
            }

            // Every call restarts the session clock, so a second InGame before OutGame discards
            // the earlier start time.
            inTime = DateTime.Now;

            Dictionary<string, string> post = new Dictionary<string, string>();
            post.Add(field.act, "in");
            post.Add(field.imei, deviceID);


            StartCoroutine(PostData(post));
        }

        /// <summary>统计退出游戏
        /// 
        /// </summary>
        public void OutGame()
        {
            if (!initialized)
            {
                Debug.LogError("Not initialized!");
                return;
            }
            // Truncated to whole seconds: a 95.8 s session is sent as "95".
            TimeSpan outtime = DateTime.Now - inTime;
            float second = (int)outtime.TotalSeconds;

            Dictionary<string, string> post = new Dictionary<string, string>();
            post.Add(field.act, "out");
            post.Add(field.imei, deviceID);
            post.Add(field.second, second.ToString());

            // Sent without a coroutine, so the request is started but its response is never read.
            PostData_NotCorutine(post);
        }

        public void Purchase(float money)
        {
            if (!initialized)
            {
                Debug.LogError("Not initialized!");
                return;
            }

            // Converts to hundredths before the int cast drops any remaining fraction; for example
            // 2.5 is sent as "250".
            money *= 100;

            Dictionary<string, string> post = new Dictionary<string, string>();
            post.Add(field.act, "pay");
            post.Add(field.imei, deviceID);
            post.Add(field.money, ((int)money).ToString());

            StartCoroutine(PostData(post));
        }

        public void Consume()
        {
            if (!initialized)
            {
                Debug.LogError("Not initialized!");
                return;
            }

            Dictionary<string, string> post = new Dictionary<string, string>();
            post.Add(field.act, "buy");
            post.Add(field.imei, deviceID);

            StartCoroutine(PostData(post));
        }

        /// <summary>
        /// Adds each entry as a form field and posts to URL, or to ServerURL when URL is null or
        /// empty, then waits for the reply. Without a callback the reply is ignored; with one, an
        /// error is logged and reported as "-2", otherwise the response text is passed on.
        /// </summary>
        public IEnumerator PostData(Dictionary<string, string> post, string URL = null, Action<string> result = null)
        {
            WWWForm form = new WWWForm();
            foreach (var post_arg in post)
            {
                form.AddField(post_arg.Key, post_arg.Value);
            }

            string url = string.IsNullOrEmpty(URL) ? ServerURL : URL;
            WWW www = new WWW(url, form);

            yield return www;

            if (result == null)
                yield break;

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError(www.error);
                result("-2");
                yield break;
            }

            result(www.text);
        }

        /// <summary>
        /// Builds and starts the same post as PostData but returns at once; the WWW object is not
        /// kept and result is never called.
        /// </summary>
        private void PostData_NotCorutine(Dictionary<string, string> post, string URL = null, Action<string> result = null)
        {
            WWWForm form = new WWWForm();
            foreach (var post_arg in post)
            {
                form.AddField(post_arg.Key, post_arg.Value);
            }

            string url = string.IsNullOrEmpty(URL) ? ServerURL : URL;
            WWW www = new WWW(url, form);
        }



        /// <summary>
        /// A default Field has null keys, and Dictionary.Add throws on a null key, so Init must run
        /// before any event is built.
        /// </summary>
        public struct Field
        {
            public string act { get; set; }
            public string imei { get; set; }
            public string second { get; set; }
            public string money { get; set; }

            public void Init()
            {
                this.act = "act";
                this.imei = "imei";
                this.second = "second";
                this.money = "money";
            }
        }

        private void OnDestroy()
        {
            Instance = null;
        }
        /// <summary>
        /// Looked up in Awake on this GameObject; Start dereferences it one frame later.
        /// </summary>
        NotificationController ncCtr;
    }


}
