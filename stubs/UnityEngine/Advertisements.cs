// Stand-in for Unity Ads (UnityEngine.Advertisements), an ad service: plain. An ad is ready once
// the service is initialised; a shown ad plays for AdLength seconds of real time and finishes.
// Only a test's own call sets Ready to false.
using System;
using System.Collections;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public const float AdLength = 1f;
        public static bool Ready = true;
        public static bool isInitialized { get; private set; }
        public static bool isShowing { get; private set; }

        public static void Initialize(string gameId, bool testMode = false)
        {
            isInitialized = true;
        }

        public static bool IsReady(string placementId = null)
        {
            return isInitialized && Ready && !isShowing;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            if (!IsReady(placementId))
            {
                options?.resultCallback?.Invoke(ShowResult.Failed);
                return;
            }
            isShowing = true;
            var runner = new GameObject("UnityAdsPlayer").AddComponent<AdPlayer>();
            runner.StartCoroutine(runner.Play(options));
        }

        internal class AdPlayer : MonoBehaviour
        {
            internal IEnumerator Play(ShowOptions options)
            {
                yield return new WaitForSecondsRealtime(AdLength);
                isShowing = false;
                Destroy(gameObject);
                options?.resultCallback?.Invoke(ShowResult.Finished);
            }
        }

        static Advertisement()
        {
            Host.OnReset(() => { isShowing = false; isInitialized = false; Ready = true; });
        }
    }
}
