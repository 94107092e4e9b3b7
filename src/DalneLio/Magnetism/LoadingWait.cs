using DG.Tweening;
using UnityEngine;

namespace DalneLio.Magnetism
{
    /// <summary>
    /// The waiting indicator shown while a scene loads or a store connects. Shown over a window it
    /// moves under that window until it completes.
    /// </summary>
    public class LoadingWait : MonoBehaviour
    {
        public enum LOADING_STATE
        {
            READY,
            Shown
        }

        public static LoadingWait Instance;

        public GameObject LoadingGO;
        public SkeletonAnimation LoadingAnimation;

        public LOADING_STATE loadingState { get; private set; }

        void Awake()
        {
            Instance = this;
            loadingState = LOADING_STATE.READY;
            LoadingGO.SetActive(false);
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public void ShowLoading(Transform parent = null)
        {
            loadingState = LOADING_STATE.Shown;
            LoadingGO.transform.SetParent(parent != null ? parent : transform, false);
            LoadingGO.SetActive(true);
            LoadingAnimation.state.SetAnimation(0, "loading", true);
        }

        public void CompleteLoading(Transform parent = null)
        {
            loadingState = LOADING_STATE.READY;
            if (LoadingGO == null)
            {
                return;
            }
            LoadingGO.SetActive(false);
            LoadingGO.transform.SetParent(transform, false);
        }

        /// <summary>
        /// Keeps the tweens (the windows' and the indicator's) at their own speed while the game
        /// is all but paused; they follow the game's time again once it runs at full speed.
        /// </summary>
        public void ResetTimescale()
        {
            DOTween.timeScale = Time.timeScale > 0f ? 1f / Time.timeScale : 1f;
            LoadingAnimation.timeScale = DOTween.timeScale;
        }

        void Update()
        {
            if (Time.timeScale == 1f && DOTween.timeScale != 1f)
            {
                DOTween.timeScale = 1f;
                LoadingAnimation.timeScale = 1f;
            }
        }
    }
}
