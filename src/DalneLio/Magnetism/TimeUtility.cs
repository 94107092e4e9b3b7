/*
 * Tracks device time against the offset reported by UnbiasedNtpTime and schedules a daily refresh.
 * Each construction loads the times saved by the previous construction into static fields and then
 * overwrites them; CheckTimeIsVaild compares the two pairs. CheckTimeRefresh stores today's
 * refresh point and, if under 24 hours have passed since it, waits out the rest in a coroutine
 * before storing again and invoking the callback.
 */
using UnityEngine;
using System;
using LitJson;

namespace DalneLio.Magnetism
{
    public class TimeUtility
    {
        private const string LocalTimeOffsetKey = "LocalTimeOffsetKey";
        private const string LastOpenTimeKey = "LastOpenTimeKey";
        private const string LastLocalTimeKey = "LastLocalTimeKey";
        private const string SaveTimeKey = "SaveTimeKey";
        private const int FixedTimeMargin = 24;

        private const int RefreshHour = 0;
        private const int RefreshMin = 0;

        /// <summary>
        /// Allowed growth of the offset between two constructions, in minutes, since
        /// CheckTimeIsVaild compares it with TotalMinutes.
        /// </summary>
        private static int PerMargin = 5;

        private static TimeUtility instance;

        /// <summary>
        /// Set only by the callback registered in the constructor; while true, CheckTimeIsVaild
        /// skips its comparison.
        /// </summary>
        private bool IsNtpTime;

        private static DateTime? LastOpenTime;
        private static DateTime? LastLocalTime;

        public static TimeUtility Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TimeUtility();
                }
                return instance;
            }
        }

        /// <summary>
        /// 外部主动传入一个和服务端的允许时间差
        /// </summary>
        public static void InitTimeUtility(int timeSubtract = 5)
        {
            // Its constructor reloads the saved times, so values saved by an earlier construction
            // in this session become the baseline.
            instance = new TimeUtility();
            PerMargin = timeSubtract;
        }

        public TimeUtility()
        {
            UnbiasedNtpTime.Instance.UpdateNtpTimeAction = RecieveNtpTimeState;

            // Both keys are read together because the constructor always writes both.
            if (PlayerPrefs.HasKey(LastOpenTimeKey))
            {
                LastOpenTime = DateTime.Parse(PlayerPrefs.GetString(LastOpenTimeKey));
                LastLocalTime = DateTime.Parse(PlayerPrefs.GetString(LastLocalTimeKey));
            }

            //记录保存时间
            DateTime time = UnbiasedNtpTime.Instance.Now();
            PlayerPrefs.SetString(LastLocalTimeKey, time.ToString());
            // The saved open time is the local time plus the current offset, so the two saved
            // strings differ by exactly that offset.
            DateTime st = time.AddSeconds(UnbiasedNtpTime.Instance.timeOffset);
            PlayerPrefs.SetString(LastOpenTimeKey, st.ToString());
        }

        private void RecieveNtpTimeState(bool isntp)
        {
            IsNtpTime = isntp;
        }

        /// <summary>
        /// 运行中检测时间  检测是否是修改了手机时间
        /// </summary>
        /// <returns>true时间没问题  false时间有问题</returns>
        public bool CheckTimeIsVaild()
        {
            if (!this.IsNtpTime)
            {
                if (!LastLocalTime.HasValue)
                    return true;

                DateTime lastOpenTime1 = DateTime.Parse(PlayerPrefs.GetString(LastOpenTimeKey));
                TimeSpan secondsLocal1 = lastOpenTime1 - LastOpenTime.Value;
                DateTime LastLocalTime1 = DateTime.Parse(PlayerPrefs.GetString(LastLocalTimeKey));
                TimeSpan secondsWeb1 = LastLocalTime1 - LastLocalTime.Value;
                // Equals the current offset minus the previous one: 0 s before and 600 s now give
                // 10 minutes, above the default 5, so false; a shrinking offset gives a negative
                // value and passes.
                TimeSpan secondsMargin = secondsLocal1 - secondsWeb1;
                if (secondsMargin.TotalMinutes > PerMargin)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 同意获取时间接口
        /// </summary>
        public static DateTime Now()
        {
            return UnbiasedNtpTime.Instance.Now();
        }

        /// <summary>
        /// 检查是否到刷新时间  0点(服务器时间)
        /// </summary>
        public void CheckTimeRefresh(Action callback = null)
        {
            if (PlayerPrefs.HasKey(SaveTimeKey))
            {
                DateTime currentDate = Now();
                string saveTime = PlayerPrefs.GetString(SaveTimeKey);
                DateTime lastData = DateTime.Parse(saveTime);
                TimeSpan s = currentDate - lastData;
                // Saved 00:00 and now 18:30 give 18.5 hours, so the coroutine waits 5.5 hours
                // (19800 s); the callback runs only after that wait.
                if (s.TotalHours < FixedTimeMargin)
                {
                    CoroutineUtil.StartMonoCoroutine(RefreshTime((float)(TimeSpan.FromHours(FixedTimeMargin) - s).TotalSeconds, callback));
                    return;
                }
                else
                {
                    SaveRefreshTime(callback);
                }
            }
            else
            {
                SaveRefreshTime(callback);
            }
        }

        /// <summary>
        /// 刷新时间协程
        /// </summary>
        private System.Collections.IEnumerator RefreshTime(float time, Action callback)
        {
            yield return CoroutineUtil.WaitForRealSeconds(time);
            SaveRefreshTime(callback);
        }

        private void SaveRefreshTime(Action callback = null)
        {
            DateTime currentDate = Now();
            // Truncating to RefreshHour:RefreshMin of today makes the next 24-hour window count
            // from that point, not from the call.
            DateTime fixedTime = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, RefreshHour, RefreshMin, 0);
            PlayerPrefs.SetString(SaveTimeKey, fixedTime.ToString());
            if (callback != null)
            {
                callback();
            }
        }
    }
}
