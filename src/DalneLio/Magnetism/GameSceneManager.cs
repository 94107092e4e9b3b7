/*
 * Drives scene transitions for the singleton scene manager. Fading out starts a black mask and
 * waits for its capture signal. Fading in then waits out the remaining fade time, a fixed half
 * second and the load-finished flag before revealing the scene. Loading clears the UI roots that
 * InitRoot found.
 */
using UnityEngine;
using System.Collections;

namespace DalneLio.Magnetism
{
	public class GameSceneManager : BaseSceneManager<GameScene>
	{
		private static GameSceneManager instance;
		GameObject menuRoot;
		GameObject windowRoot;
		GameObject nativeRoot;

		bool captureFinished = false;
		float fadeInWaitTime = 0;
		float fadeOutStopWatch0 = 0;
		float fadeOutStopWatch1 = 0;
		private GameSceneManager():base(GameScene.Logo,GameScene.Transation){}
				
		/// <summary>
		/// The constructor is private, so the lazy getter is the only way an instance is created.
		/// </summary>
		public static GameSceneManager Instance{
			get{if(instance == null)
					instance = new GameSceneManager();
				return instance;}
		}
		public void InitRoot()
		{
			menuRoot = GameObject.Find("DefaultCanvas");
			windowRoot = GameObject.Find("WindowCanvas");
			nativeRoot = GameObject.Find("NativeRoot");
		}
		protected override IEnumerator FadeOutScene(GameScene targetScene, bool showFadeOut)
		{
			if (targetScene == GameScene.Logo)
			{
				yield break;
			}

			captureFinished = false;

			SignalManager.CaptureFinishSignal.AddListener(OnCaptureFinish);
			fadeOutStopWatch0 = Time.time;
			BlackMaskView.Instance.FadeOut();

			while (!captureFinished)
			{
				yield return null;
			}
		}

		void OnCaptureFinish()
		{
			SignalManager.CaptureFinishSignal.RemoveListener(OnCaptureFinish);
			fadeOutStopWatch1 = Time.time;
			// Remaining fade time after capture: with FadeOutTime 1, a start at 10.0 and a capture
			// at 10.3, FadeInScene still waits 0.7 seconds.
			fadeInWaitTime = this.FadeOutTime + fadeOutStopWatch0 - fadeOutStopWatch1;
			captureFinished = true;
		}

		protected override IEnumerator FadeInScene(GameScene previousScene, bool showFadeIn)
		{
			if (fadeInWaitTime > 0f)
			{
				yield return new WaitForSeconds(fadeInWaitTime);
			}

			// Wait for the scene to be loaded
			yield return new WaitForSeconds(0.5f);

			while (!IsLoadSceneFinish)
			{
				yield return null;
			}

			LoadingWait.Instance.CompleteLoading();
			// Fade the scene in
			BlackMaskView.Instance.FadeIn();
			yield return new WaitForSeconds(FadeInTime);
		}

		protected override IEnumerator LoadNextScene(GameScene targetScene, bool showTransation, bool isRestart = false)
		{
			menuRoot.RemoveAllChildren();
			windowRoot.RemoveAllChildren();
			// A restart keeps the native root's content.
			if (!isRestart)
			{
				nativeRoot.RemoveAllChildren();
			}
			yield return null;
		}
	}
}
