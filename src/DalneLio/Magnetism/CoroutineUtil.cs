using System.Collections;
using UnityEngine;

namespace DalneLio.Magnetism
{
    /// <summary>
    /// Runs coroutines for code that is no MonoBehaviour, and waits in real time.
    /// </summary>
    public class CoroutineUtil : MonoBehaviour
    {
        public static CoroutineUtil Instance;

        void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public static Coroutine StartMonoCoroutine(IEnumerator routine)
        {
            return Instance.StartCoroutine(routine);
        }

        /// <summary>
        /// A wait that the time scale does not stretch; yield it from a coroutine.
        /// </summary>
        public static Coroutine WaitForRealSeconds(float time)
        {
            return Instance.StartCoroutine(CoWaitForRealSeconds(time));
        }

        private static IEnumerator CoWaitForRealSeconds(float time)
        {
            float end = Time.realtimeSinceStartup + time;
            while (Time.realtimeSinceStartup < end)
            {
                yield return null;
            }
        }
    }
}
