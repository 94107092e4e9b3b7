/*
 * Recovers the player's health over real time. InitTimeController stores the recovery interval and
 * cap, then CheckRecoverHealth credits points for whole intervals passed since the last recovery,
 * using ES2-stored timestamps. While health is below the cap, a GameTimer counts one interval, and
 * its end event adds a point, which restarts the timer through PlayerModel's health setter.
 */
using System;
using UnityEngine;

namespace DalneLio.Magnetism {
    public class TimeManager {
        public GameTimer HealthGameTimer;
        private static TimeManager instance;
        public static TimeManager Instance {
            get {
                if (instance == null) {
                    instance = new TimeManager();
                }
                return instance;
            }
        }
        public DateTime lastTime;
        public DateTime currentTimeUtil;
        public DateTime currentTimeSys;
        public DateTime lastRecoverPowerTime;
        private const string UsePowerTimeTag = "UsePowerTimeTag";
        private const string LastRecoverPowerTimeTag = "LastRecoverPowerTimeTag";
        /// <summary>
        /// Static and set only by InitTimeController; before that call it and the reciprocal below
        /// are 0.
        /// </summary>
        private static int RecoverPowerTime;
        private static float ReciprocalRecoverPowerTime;
        private static int HealthMax;
        public void InitTimeController(int recoverTime, int healthLimit)
        {
            RecoverPowerTime = recoverTime;
            // 5 minutes gives 1/300, which scales timer seconds into a fraction of one interval.
            ReciprocalRecoverPowerTime = 1.0f / (RecoverPowerTime * 60);//当前服务器是分钟
            HealthMax = healthLimit;
            CheckRecoverHealth();
        }
        public static void StatrCountTime()
        {
            // PlayerModel's health setter calls this; before any TimeManager instance exists it
            // does nothing.
            if (instance == null)
            {
                return;
            }
            // The use time is rewritten on every call, but a running timer is kept rather than
            // restarted.
            ES2.Save(TimeUtility.Now().ToString(), UsePowerTimeTag);
            if (Instance.HealthGameTimer != null)
            {
                return;
            }
            Instance.HealthGameTimer = new GameTimer(RecoverPowerTime, GameTimer.TimeUnit.Minute, GameTimer.TimeUnit.Minute, GameTimer.TimeUnit.Minute);
            Instance.HealthGameTimer.RealTime = true;
            Instance.HealthGameTimer.EndEvent += instance.CountTimeEndEvent;
        }
        //获取回血倒计时剩余的百分比
        public static float GetHealthRecoverRemainPercent()
        {
            if (instance.HealthGameTimer == null)//开始进计时器
            {
                if (PlayerModel.Instance.CurrentHealth < GameConfigModel.Instance.HealthMax)//如果不是满血
                {
                    StatrCountTime();
                }
                else
                {
                    return 0;
                }
            }
            if (instance.HealthGameTimer != null)
            {
                // 150 seconds with a 5-minute interval gives 0.5. instance must already exist
                // here, unlike in StatrCountTime.
                return instance.HealthGameTimer.CurrentSeconds * ReciprocalRecoverPowerTime;
            }
            return 0;
        }
        private void CountTimeEndEvent()
        {
            // Cleared before the increment so the health setter, still below the cap, finds no
            // timer and starts the next interval.
            HealthGameTimer = null;
            ++PlayerModel.Instance.CurrentHealth;
            PlayerModel.Instance.SavePlayerModel();
            ES2.Save(TimeUtility.Now().ToString(), LastRecoverPowerTimeTag);
        }
        public void CheckRecoverHealth()
        {
            if (!ES2.Exists(UsePowerTimeTag))
            {
                ES2.Save(TimeUtility.Now().ToString(), UsePowerTimeTag);
                PlayerModel.Instance.CurrentHealth = HealthMax;
                PlayerModel.Instance.SavePlayerModel();
            }
            if (!ES2.Exists(LastRecoverPowerTimeTag))
            {
                ES2.Save(TimeUtility.Now().ToString(), LastRecoverPowerTimeTag);
            }
            // Stored times are written by ToString and read by DateTime.Parse, both under the
            // current culture.
            lastTime = DateTime.Parse(ES2.Load<string>(UsePowerTimeTag));
            lastRecoverPowerTime = DateTime.Parse(ES2.Load<string>(LastRecoverPowerTimeTag));
            currentTimeUtil = TimeUtility.Now();
            // A stored time ahead of now is reset in storage, but the loaded value is kept, so
            // this call's spans come out negative and nothing is credited.
            if (lastTime > currentTimeUtil)
            {
                ES2.Save(TimeUtility.Now().ToString(), UsePowerTimeTag);
            }
            if (lastRecoverPowerTime > currentTimeUtil)
            {
                ES2.Save(TimeUtility.Now().ToString(), LastRecoverPowerTimeTag);
            }
            currentTimeSys = DateTime.Now;
            TimeSpan timeSpanInAEST = currentTimeUtil - lastRecoverPowerTime;
            TimeSpan timeSpanInSys = currentTimeSys - lastRecoverPowerTime;
            int recoverPowerCountInAEST = (int)timeSpanInAEST.TotalMinutes;
            int recoverPowerCountInSys = (int)timeSpanInSys.TotalMinutes;
            // Both clocks must show more than one interval in whole minutes. With 5-minute
            // intervals, 5 minutes credits nothing and 23 minutes credits 4.
            if (recoverPowerCountInAEST > RecoverPowerTime && recoverPowerCountInSys > RecoverPowerTime)//超过回血时间
            {
                //更改体力
                PlayerModel.Instance.CurrentHealth += recoverPowerCountInAEST / RecoverPowerTime;
                // The setter clamps the sum at HealthMax. The last recovery time then advances by
                // whole intervals only, 20 of the 23 minutes, which keeps the 3-minute remainder
                // toward the next point.
                PlayerModel.Instance.SavePlayerModel();
                //更改终次恢复体力的时间
                ES2.Save(lastRecoverPowerTime.AddMinutes((recoverPowerCountInAEST / RecoverPowerTime) * RecoverPowerTime).ToString(), LastRecoverPowerTimeTag);
            }
            ES2.Save(TimeUtility.Now().ToString(), UsePowerTimeTag);
            // Marks time setup as done for NotificationController once the use time is refreshed.
            NotificationController.IsTimeInitOk = true;
        }
    }
}
