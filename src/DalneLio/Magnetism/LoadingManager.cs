/*
 * Runs the loading screen. The Start coroutine plays a progress animation over about three seconds
 * and sets animationFinished, while the DataLoadedSignal listener sets dataLoaded. Both paths call
 * TryShowLogin, and only the second of them to arrive gets past its gate, so the order they finish
 * in does not matter. From there the code either logs in on its own (zh-CN as visitor, or Facebook
 * when a Facebook session already exists) or fades in the login panel and pops up the two buttons.
 * Every successful login ends in ToNextScene, and OnDestroy undoes the signal subscription and the
 * stored tweens.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

namespace DalneLio.Magnetism{
	public class LoadingManager:MonoBehaviour
	{
		public RectTransform BarImage;
		public Text PercentText;
		public Text VersionText;
		public Image loginPanelImg;
		public RectTransform visitorRt;
		public RectTransform facebookRt;
		/// <summary>
		/// Final uniform scale that TryShowLogin animates both login buttons up to.
		/// </summary>
		public float loginButtonTargetSize;
		[SerializeField]
		GameObject _iconCn;
		[SerializeField]
		GameObject _iconEn;
		[SerializeField]
		GameObject _lawGo;
		Tweener loginPanelTweener;
		Tweener visitorTweener;
		Tweener facebookTweener;
		/// <summary>
		/// Set at the end of the Start coroutine; both flags must be true before any login can
		/// proceed.
		/// </summary>
		bool animationFinished = false;
		bool dataLoaded = false;

		public void OnClickLoginVisitor()
		{
			if(animationFinished && dataLoaded){
				EnableLoginBtns (false);
				ToNextScene();
			}
		}

		public void OnClickLoginFacebook()
		{
			LoginFacebook ();
		}

		void LoginFacebook()
		{
			if(animationFinished && dataLoaded){
				EnableLoginBtns(false);
				// When the login fails, the buttons are re-enabled so the player can try again.
				FaceBookManager.Instance.LoginFacebook ((isSuccess)=>{
					if(isSuccess){
                        FaceBookManager.Instance.GetPlayersInfo ();
						ToNextScene ();
					}else{
						EnableLoginBtns(true);
					}
				});
			}
		}

		/// <summary>
		/// Each of the two RectTransforms must carry a Button component.
		/// </summary>
		void EnableLoginBtns(bool enable){
			visitorRt.GetComponent<Button> ().interactable = enable;
			facebookRt.GetComponent<Button> ().interactable = enable;
		}

		/// <summary>
		/// Full bar width and height read in Awake; the bar's drawn width is always originLength
		/// times percent.
		/// </summary>
		float originLength;
		float originHeight;
		void Awake()
		{
			VersionText.text = string.Format ("V{0}", Application.version);
			originLength = BarImage.sizeDelta.x;
			originHeight = BarImage.sizeDelta.y;
			// The bar starts at zero width and keeps its height.
			BarImage.sizeDelta = new Vector2 (0, originHeight);
			SignalManager.DataLoadedSignal.AddListener (OnDataLoaded);
		}

		IEnumerator Start()
		{
			HandleLanguage ();
            yield return new WaitForEndOfFrame();
            // Tweens this.percent from 0 to 1 over 3 seconds; the loop below samples it rather
            // than following it every frame.
            DOTween.To (()=>{
				return 0.0f;
			}, percent=>{
				this.percent = percent;
			}, 1.0f, 3.0f);
			while(this.percent < 1.0f){
				// Samples at random real-time intervals of 0.2 to 0.5 seconds, so the bar moves in
				// jumps. For example, percent 0.4 with originLength 600 resizes the bar to 240
				// wide over 0.18s.
				yield return CoroutineUtil.WaitForRealSeconds (UnityEngine.Random.Range (0.2f, 0.5f));
				BarImage.DOSizeDelta (new Vector2 (originLength * this.percent, originHeight), 0.18f);
				DOTween.To(()=>{
					return originPercent;
				}, percent=>{
					// Rounds to a whole percent, e.g. 0.456 shows "46%".
					PercentText.text = string.Format ("{0}%", Convert.ToInt32 (percent * 100));
				}, this.percent, 0.18f).OnComplete (()=>{
					// originPercent moves only when the text tween completes, so the next count
					// starts where the last one ended.
					this.originPercent = this.percent;
				});
			}
			yield return CoroutineUtil.WaitForRealSeconds (0.2f);
			animationFinished = true;
			TryShowLogin ();
		}

		float percent = 0.0f;
		float originPercent = 0.0f;

		void HandleLanguage()
		{
			// zh-CN shows _lawGo and the Cn icon; every other language hides _lawGo and shows the
			// En icon.
			if (LanguageHandler.IsCurrentLanguageZhCn ()) {
				_lawGo.SetActive (true);
				_iconCn.SetActive (true);
				_iconEn.SetActive (false);
			}else{
				_lawGo.SetActive (false);
				_iconCn.SetActive (false);
				_iconEn.SetActive (true);
			}
		}

		void OnDataLoaded()
		{
			dataLoaded = true;
			TryShowLogin ();
		}

		void TryShowLogin()
		{
			if(animationFinished && dataLoaded){
				// In zh-CN no login UI appears: the visitor login runs at once, and the platform
				// is set after that call.
				if (LanguageHandler.IsCurrentLanguageZhCn ()) {
					OnClickLoginVisitor ();
					Tags.Platform = ShareSDKManager.SHARE_PLATFORM.NATIVE;
					return;
				}
				Tags.Platform = ShareSDKManager.SHARE_PLATFORM.FACEBOOK;
				// If the Facebook SDK already reports a session, login runs without showing the
				// panel.
				if (FaceBookManager.Instance.FBSDKIsLoggedIn) {
					LoginFacebook ();
					return;
				}
				// The panel fades to the mask alpha, then both buttons scale up with an OutBack
				// overshoot; the tweeners are kept so OnDestroy can kill them.
				loginPanelTweener = loginPanelImg.DOFade (DisplayUtil.MaskBgColor.a, DisplayUtil.WINDOW_BG_ANIMATION_TIME)
					.OnComplete (() => {
					// 弹出登陆窗口动画
					visitorTweener = visitorRt.DOScale (loginButtonTargetSize, 0.5f)
						.SetEase (Ease.OutBack);
					facebookTweener = facebookRt.DOScale (loginButtonTargetSize, 0.5f)
						.SetEase (Ease.OutBack);
				});
			}
		}

		void ToNextScene()
		{
			// A saved first-story key marks a returning player, who goes straight to the menu.
			if(ES2.Exists(StoryKey.FIRST_STORY_KEY.ToString()))
			{
				// go to menu scene
				GameSceneManager.Instance.ChangeScene(GameScene.Menu,null,true,true,true);
				return;
			}
			else
			{
				// go to story scene
				GameTotalManager.Instance.StoryID = 0;
				PlayerModel.Instance.MoneyNum=GameConfigModel.Instance.OriginMoney;
				PlayerModel.Instance.SavePlayerModel();
                ES2.Save (DateTime.Now.ToString(), "INSTALL_TIME_KEY");
				GameSceneManager.Instance.ChangeScene(GameScene.Story,null,true,true,true);
			}
		}

		void OnDestroy()
		{
			SignalManager.DataLoadedSignal.RemoveListener (OnDataLoaded);
			// Killing the tweens stops a pending OnComplete from starting new tweens after this
			// object is destroyed.
			if (loginPanelTweener != null) {
				loginPanelTweener.Kill ();
			}
			if(visitorTweener != null){
				visitorTweener.Kill ();
			}
			if(facebookTweener != null){
				facebookTweener.Kill ();
			}
		}
	}
}
