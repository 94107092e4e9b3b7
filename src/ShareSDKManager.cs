/*
 * Starts a share of the game through the native share sheet or Kakao, choosing the route from
 * Tags.Platform and the text from the current language and Condition. The share button's icon
 * follows the platform and is refreshed at start and on every localization change. Both share
 * entry points first call SwitchLanguage to fill the text fields. They then either write a PNG to
 * persistent storage and share it, or hand off directly. OnClickOpenShareMenu reports finished
 * shares to statistics through OnShareFinish, while OnClickShareMission passes the result to its
 * caller.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using I2.Loc;
using DalneLio.Magnetism;
using DalneLio.Magnetism.Battle;

public class ShareSDKManager : MonoBehaviour {
  public enum SHARE_PLATFORM {
    NATIVE,
    FACEBOOK,
    KAKAO
  }

  public enum SHARE_CONDITION {
    NORMAL_BATTLE_WIN,
    NORMAL_BATTLE_LOSE,
    ENDLESS_BATTLE_WIN,
    WORLD_MAP
  }

  /// <summary>
  /// Selects which content string SwitchLanguage uses, and whether OnClickOpenShareMenu shares the
  /// bundled image or a capture of the screen.
  /// </summary>
  public SHARE_CONDITION Condition;

  /// <summary>
  /// Set in Awake, so the most recently awakened instance is the one returned.
  /// </summary>
  public static ShareSDKManager Instance;

  public const string ScreenshotName = "screenshot.png";

  public UnityEngine.UI.Image shareButtonImg;

  public Sprite shareFBImgSprite;

  private string _content;
  private string[] cur_contentS;
  private string cur_shareTittle;

  private Sprite _shareNativeImgSprite;

  void Awake() {
    Instance = this;

    if(shareButtonImg != null) {
      // Keeps the sprite that was on the button before any swap, so the native icon can be
      // restored after the Facebook one has been shown.
      _shareNativeImgSprite = shareButtonImg.sprite;
    }
  }

  void Start() {
    ResetShareImgSprite();

    LocalizationManager.OnLocalizeEvent += ResetShareImgSprite;
  }

  void OnDestroy() {
    // Unsubscribes so that the static localization event no longer calls into this destroyed
    // object.
    LocalizationManager.OnLocalizeEvent -= ResetShareImgSprite;
  }

  void ResetShareImgSprite() {
    StartCoroutine(CoResetIcon());
  }

  IEnumerator CoResetIcon() {
    // Waits one frame before reading the platform. KAKAO has no case here, so its button keeps
    // whatever sprite it last had.
    yield return null;
    switch(Tags.Platform) {
      case SHARE_PLATFORM.NATIVE:
        if(shareButtonImg != null && _shareNativeImgSprite != null) {
          shareButtonImg.sprite = _shareNativeImgSprite;
        }

        break;

      case SHARE_PLATFORM.FACEBOOK:
        if(shareButtonImg != null && shareFBImgSprite != null) {
          shareButtonImg.sprite = shareFBImgSprite;
        }

        break;
    }
  }

  public void OnClickOpenShareMenu() {
    SwitchLanguage();
    string subjecttext = _content;
    string desctext = cur_shareTittle;
    string url = Tags.appURL;
    string imageFullPath = string.Empty;

    imageFullPath = Application.persistentDataPath + "/" + ScreenshotName;

    //normal battle
    if(Condition != SHARE_CONDITION.ENDLESS_BATTLE_WIN) {
      // Every condition except ENDLESS_BATTLE_WIN shares the image bundled in Resources rather
      // than the screen.
      switch(Tags.Platform) {
        case SHARE_PLATFORM.NATIVE:
          Texture2D tp2D = Resources.Load<Texture2D>("Global/mrqimg");

          byte[] bytes = tp2D.EncodeToPNG();

          try {
            File.WriteAllBytes(imageFullPath, bytes);
          } catch(Exception) {
            File.WriteAllBytes("file://" + imageFullPath, bytes);
          }

          NativeShare.Share(desctext, subjecttext, imageFullPath, url, OnShareFinish);
          break;

        case SHARE_PLATFORM.FACEBOOK:
          NativeShare.Share(desctext, subjecttext, imageFullPath, url, OnShareFinish);
          break;

        case SHARE_PLATFORM.KAKAO:
          KakaoSDKMgr.Instance.KakaoShare(KakaoSDKMgr.SHARE_TYPE.LINK, desctext, subjecttext, OnShareFinish);
          break;
      }
    }
    //endless battle
    else {
      // Endless wins share a capture of the screen instead of the bundled image, and Kakao is
      // asked for a SCREENSHOT share instead of LINK.
      switch(Tags.Platform) {
        case SHARE_PLATFORM.NATIVE:
          // The screen is read at the end of the frame, and shared once its file is written.
          DisplayUtil.GetScreenShot(tex => {
            File.WriteAllBytes(imageFullPath, tex.EncodeToPNG());
            // Frees the captured texture once its PNG bytes are on disk.
            Destroy(tex);
            NativeShare.Share(desctext, subjecttext, imageFullPath, url, OnShareFinish);
          });
          break;

        case SHARE_PLATFORM.FACEBOOK:
          NativeShare.Share(desctext, subjecttext, imageFullPath, url, OnShareFinish);
          break;

        case SHARE_PLATFORM.KAKAO:
          KakaoSDKMgr.Instance.KakaoShare(KakaoSDKMgr.SHARE_TYPE.SCREENSHOT, desctext, subjecttext, OnShareFinish);
          break;
      }
    }
  }

  /// <summary>
  /// Reports the share to statistics whatever isSuccess holds.
  /// </summary>
  private void OnShareFinish(bool isSuccess) {
    CallTalkingDataStatistics();
  }

  public void OnClickShareMission(Action<bool> action) {
    SwitchLanguage();
    string subjecttext = _content;
    string desctext = cur_shareTittle;
    string url = Tags.appURL;
    string imageFullPath = string.Empty;

    switch(Tags.Platform) {
      case SHARE_PLATFORM.NATIVE:
        imageFullPath = Application.persistentDataPath + "/" + ScreenshotName;

        Texture2D tp2D = Resources.Load<Texture2D>("Global/mrqimg");

        byte[] bytes = tp2D.EncodeToPNG();

        try {
          File.WriteAllBytes(imageFullPath, bytes);
        } catch(Exception) {
          File.WriteAllBytes("file://" + imageFullPath, bytes);
        }

        NativeShare.Share(desctext, subjecttext, imageFullPath, url, action);
        break;

      case SHARE_PLATFORM.FACEBOOK:
        // Facebook calls action only on success. The native and Kakao routes pass action on
        // directly, so those routes can also deliver a failed result.
        NativeShare.Share(desctext, subjecttext, imageFullPath, url, (bool sender) => { if(sender) { action(sender); } });
        break;

      case SHARE_PLATFORM.KAKAO:
        KakaoSDKMgr.Instance.KakaoShare(KakaoSDKMgr.SHARE_TYPE.LINK, desctext, subjecttext, action);
        break;
    }
  }

  void SwitchLanguage() {
    // Each call picks one of five per-language values. cur_contentS must hold at least five
    // entries, because indices 0 to 4 are read below.
    cur_contentS = LocalizationManager.GetCurrentLanguageOfText(LanguageHandler.cn_contentS, LanguageHandler.en_contentS, LanguageHandler.ja_contentS, LanguageHandler.ko_contentS, LanguageHandler.tw_contentS);
    cur_shareTittle = LocalizationManager.GetCurrentLanguageOfText(LanguageHandler.cn_ShareTittle, LanguageHandler.en_ShareTittle, LanguageHandler.ja_ShareTittle, LanguageHandler.ko_ShareTittle, LanguageHandler.tw_ShareTittle);

    switch(Condition) {
      case SHARE_CONDITION.NORMAL_BATTLE_WIN:
        _content = cur_contentS[0];
        break;

      case SHARE_CONDITION.NORMAL_BATTLE_LOSE:
        _content = cur_contentS[1];
        break;

      case SHARE_CONDITION.ENDLESS_BATTLE_WIN:
        // The score sits between two fragments: with a score of 1200, _content becomes
        // cur_contentS[2] + "1200" + cur_contentS[3]. This requires
        // EndlessBattleController.Instance to exist.
        _content = cur_contentS[2] + EndlessBattleController.Instance.Score + cur_contentS[3];
        break;

      case SHARE_CONDITION.WORLD_MAP:
        _content = cur_contentS[4];
        break;
    }
  }

  /// <summary>
  /// Called by OnShareFinish after each share started from OnClickOpenShareMenu finishes.
  /// </summary>
  public void CallTalkingDataStatistics() {
    TalkingDataManager.Instance.TD_ShareGame();
  }
}
