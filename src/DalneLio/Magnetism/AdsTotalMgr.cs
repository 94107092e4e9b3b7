using System;
using UnityEngine;
using UnityEngine.Advertisements;

namespace DalneLio.Magnetism
{
    /// <summary>
    /// The rewarded video ads.
    /// </summary>
    public class AdsTotalMgr : MonoBehaviour
    {
        public static AdsTotalMgr Instance;

        public string GameId = "UNITY_ADS_GAME_ID";
        public string RewardedPlacement = "rewardedVideo";

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            Advertisement.Initialize(GameId);
        }

        public bool IsThereAnyAdsReady()
        {
            return Advertisement.IsReady(RewardedPlacement);
        }

        /// <summary>
        /// Shows a rewarded ad; the reward callback runs only when it was watched to the end.
        /// </summary>
        public void ShowAds(Action onFinished)
        {
            Advertisement.Show(RewardedPlacement, new ShowOptions
            {
                resultCallback = result =>
                {
                    if (result == ShowResult.Finished && onFinished != null)
                    {
                        onFinished();
                    }
                }
            });
        }
    }
}
