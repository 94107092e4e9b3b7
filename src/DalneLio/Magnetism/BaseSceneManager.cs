using System;
using System.Collections;
using UnityEngine;

namespace DalneLio.Magnetism
{
    /// <summary>
    /// Changes between scenes: fade the old one out, clear it, announce the new one through
    /// SceneChangedEvent (whose listeners load it), then fade in once IsLoadSceneFinish is set.
    /// </summary>
    public abstract class BaseSceneManager<T> where T : struct
    {
        public event Action<T> SceneChangedEvent;

        public T CurrentScene { get; private set; }
        public bool IsLoadSceneFinish { get; set; }
        public float FadeInTime { get; set; }
        public float FadeOutTime { get; set; }

        protected BaseSceneManager(T firstScene, T transationScene)
        {
            FadeInTime = 0.5f;
            FadeOutTime = 0.5f;
        }

        /// <summary>
        /// The load flag is cleared at once, so the new scene's loaders (or the caller) set it when
        /// the scene may fade in.
        /// </summary>
        public void ChangeScene(T targetScene, object param, bool showFadeOut = true, bool showFadeIn = true, bool showTransation = true, bool isRestart = false)
        {
            IsLoadSceneFinish = false;
            CoroutineUtil.StartMonoCoroutine(CoChangeScene(targetScene, param, showFadeOut, showFadeIn, showTransation, isRestart));
        }

        private IEnumerator CoChangeScene(T targetScene, object param, bool showFadeOut, bool showFadeIn, bool showTransation, bool isRestart)
        {
            yield return CoroutineUtil.StartMonoCoroutine(FadeOutScene(targetScene, showFadeOut));
            T previousScene = CurrentScene;
            yield return CoroutineUtil.StartMonoCoroutine(LoadNextScene(targetScene, showTransation, isRestart));
            CurrentScene = targetScene;
            if (SceneChangedEvent != null)
            {
                SceneChangedEvent(targetScene);
            }
            yield return CoroutineUtil.StartMonoCoroutine(FadeInScene(previousScene, showFadeIn));
        }

        protected abstract IEnumerator FadeOutScene(T targetScene, bool showFadeOut);

        protected abstract IEnumerator FadeInScene(T previousScene, bool showFadeIn);

        protected abstract IEnumerator LoadNextScene(T targetScene, bool showTransation, bool isRestart = false);
    }
}
