using System;
using System.Collections;
using UnityEngine;

namespace DalneLio.Magnetism
{
    /// <summary>
    /// Counts down a length of time, in unscaled time when RealTime is set and in scaled game time
    /// otherwise, and raises EndEvent once when it has passed.
    /// </summary>
    public class GameTimer
    {
        public enum TimeUnit
        {
            Second,
            Minute
        }

        public event Action EndEvent;

        public bool RealTime { get; set; }

        /// <summary>
        /// Seconds counted so far.
        /// </summary>
        public float CurrentSeconds { get; private set; }

        public float TotalSeconds { get; private set; }

        public GameTimer(int time, TimeUnit timeUnit, TimeUnit minShowUnit, TimeUnit maxShowUnit)
        {
            TotalSeconds = time * ToSeconds(timeUnit);
            CoroutineUtil.StartMonoCoroutine(CoCount());
        }

        private static float ToSeconds(TimeUnit unit)
        {
            switch (unit)
            {
                case TimeUnit.Minute: return 60f;
                default: return 1f;
            }
        }

        private IEnumerator CoCount()
        {
            float lastRealTime = Time.realtimeSinceStartup;
            while (CurrentSeconds < TotalSeconds)
            {
                yield return null;
                float now = Time.realtimeSinceStartup;
                CurrentSeconds += RealTime ? now - lastRealTime : Time.deltaTime;
                lastRealTime = now;
            }
            if (EndEvent != null)
            {
                EndEvent();
            }
        }
    }
}
