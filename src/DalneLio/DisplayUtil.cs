/*
 * Opens and closes UI windows by scaling them in and out with DOTween. OpenWindow and CloseWindow
 * keep a shared count of open windows and switch the touch mask on for each animation. The count
 * also controls EasyTouch's UI compatibility: every open turns it on, and a close turns it off
 * only in the Menu scene once the count drops to zero. Prompt windows are built from prefabs
 * loaded from Resources, and screenshots are captured at end of frame. A singleton
 * HttpCommunicator exposes coroutine methods for GET, POST and PNG upload through WWW, and each
 * reports the response text, or null on error, to a callback.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using DG.Tweening;
using System.Collections.Generic;

namespace DalneLio
{
    namespace Magnetism
    {
        public class DisplayUtil
        {

            public static readonly Color MaskBgColor = new Color(0, 0, 0, 0.65f);

            /// <summary>
            /// Incremented by OpenWindow and decremented by CloseWindow, so each close must pair
            /// with an earlier open to keep the Menu-scene check in CloseWindow accurate.
            /// </summary>
            private static int CurWindowNum = 0;

            /// <summary>
            /// Adds the window through GameTotalManager and returns it at once, before the 0.5 s
            /// OutBack grow tween ends, so callers can initialise its components immediately;
            /// callback gets the window only after the tween completes.
            /// </summary>
            public static GameObject OpenWindow(GameObject prefab, Action<GameObject> callback = null)
            {
                EasyTouch.SetUICompatibily(true);

                CurWindowNum++;

                // The touch mask stays on for the whole open tween; the completion handler
                // switches it off after running callback.
                TouchMask.Instance.SwichTouchMask(true);

                GameObject go = GameTotalManager.Instance.AddWindow(prefab);
                // Starting from zero lets the tween grow the window to Vector3.one; without it the
                // window would already be full size and the tween would have nothing to animate.
                go.transform.localScale = Vector3.zero;

                DOTween.To(
                    () => { return go.transform.localScale; },
                    (scale) => { go.transform.localScale = scale; }, Vector3.one, WINDOW_OPEN_TIME)
                    .SetEase(Ease.OutBack)
                    .OnComplete(() =>
                    {
                        if (callback != null)
                        {
                            callback(go);
                        }

                        TouchMask.Instance.SwichTouchMask(false);
                    });
                return go;
            }

            public const string Notify_Consumption_Map = "Notify_Consumption_Map";
            public const string Notify_Consumption_Scetion = "Notify_Consumption_Scetion";
            public const string Notify_Consumption_Item = "Notify_Consumption_Item";
            public const string Notify_Consumption_Health = "Notify_Consumption_Health";
            public const string Notify_Consumption_Money = "Notify_Consumption_Money";
            public const string Notify_Completed = "Notify_Completed";
            public const string Notify_Lock_Map = "Notify_Lock_Map";
            public const string Notify_Lock_Map_Night = "Notify_Lock_Map_Night";
            public const string Notify_Lock_Map_Error = "Notify_Lock_Map_Error";
            public const string Notify_Lock_Scetion = "Notify_Lock_Scetion";
            public const string Notify_Lock_Item = "Notify_Lock_Item";
            public const string Notify_Lock_Mode = "Notify_Lock_Mode";
            public const string Notify_LackLife = "Notify_LackLife";

            /// <summary>
            /// Loads the OK prefab and passes a null cancel callback; contentKey, titleKey and text
            /// are forwarded unchanged to InitCommonWindow.
            /// </summary>
            public static void ShowOKWindow(string contentKey, Action okCallback = null, string titleKey = null,
                params object[] text)
            {
                OpenWindow(Resources.Load<GameObject>("Window/OKWindow"))
                    .GetComponent<CommonWindowView>()
                    .InitCommonWindow(contentKey, okCallback, null, titleKey, text);
            }

            /// <summary>
            /// Reuses the OK prefab as a self-closing message: the OK button is hidden, BG is
            /// scaled to zero, and a coroutine closes the window. The wait starts alongside the 0.5
            /// s open tween, so closing begins 0.7 s after the call, 0.2 s after the window is
            /// fully open.
            /// </summary>
            public static void ShowAutoKillWindow(string contentKey, Action okCallback = null, string titleKey = null,
                params object[] text)
            {
                GameObject go = OpenWindow(Resources.Load<GameObject>("Window/OKWindow"));
                go.GetComponent<CommonWindowView>().InitCommonWindow(contentKey, okCallback, null, titleKey, text);

                GameObject okBtn = go.transform.FindChild("Panel/WindowBG/OKButton").gameObject;
                okBtn.SetActive(false);

                Transform bg = go.transform.FindChild("BG");
                bg.localScale = Vector3.zero;

                CoroutineUtil.StartMonoCoroutine(AutoKillWindow(go));
            }

            public const float WINDOW_ATOUKILL_TIME = 0.7f;
            private static IEnumerator AutoKillWindow(GameObject go)
            {
                yield return new WaitForSeconds(WINDOW_ATOUKILL_TIME);

                // BG is made fully transparent before the shrink tween starts in CloseWindow.
                Image bg = go.transform.FindChild("BG").GetComponent<Image>();
                bg.color = new Color(0, 0, 0, 0);
                CloseWindow(go);
            }

            /// <summary>
            /// Uses the separate OKCancel prefab and passes both callbacks on to InitCommonWindow.
            /// </summary>
            public static void ShowOKCancelWindow(string contentKey, Action okCallback = null, Action cancelCallback = null, string titleKey = null,
                 params object[] text)
            {
                OpenWindow(Resources.Load<GameObject>("Window/OKCancelWindow"))
                    .GetComponent<CommonWindowView>()
                    .InitCommonWindow(contentKey, okCallback, cancelCallback, titleKey, text);
            }

            /// <summary>
            /// sender runs right after OpenWindow returns, while the open animation is still
            /// playing, not when it ends.
            /// </summary>
            public static void ShowDiamondShopWindow(Action sender = null)
            {
                OpenWindow(Resources.Load<GameObject>("Global/BuyDiamondCanvas"));
                if (sender != null)
                    sender();
            }

            public static void ShowSkillPointShopWindow(Action sender = null)
            {
                OpenWindow(Resources.Load<GameObject>("Global/BuySkillPointCanvas"));
                if (sender != null)
                    sender();
            }

            /// <summary>
            /// Durations in seconds for the open and close scale tweens.
            /// </summary>
            public const float WINDOW_OPEN_TIME = 0.5f;
            public const float WINDOW_CLOSE_TIME = 0.5f;
            public const float WINDOW_BG_ANIMATION_TIME = 0.15f;

            /// <summary>
            /// Shrinks the window to zero over 0.5 s with InBack and keeps the touch mask on
            /// meanwhile. On completion it runs callback, switches the mask off and destroys the
            /// window, so callback can still read the window's objects.
            /// </summary>
            public static void CloseWindow(GameObject go, Action callback = null)
            {
                CurWindowNum--;
                // Outside the Menu scene, UI compatibility stays on even after the last window
                // closes.
                if (GameSceneManager.Instance.CurrentScene == GameScene.Menu && CurWindowNum <= 0)
                {
                    EasyTouch.SetUICompatibily(false);
                }

                TouchMask.Instance.SwichTouchMask(true);

                DOTween.To(
                    () => { return go.transform.localScale; },
                    (scale) => { go.transform.localScale = scale; }, Vector3.zero, WINDOW_CLOSE_TIME)
                    .SetEase(Ease.InBack)
                    .OnComplete(() =>
                    {
                        if (callback != null)
                            callback();

                        TouchMask.Instance.SwichTouchMask(false);

                        GameObject.Destroy(go);
                    });
            }

            public static void GetScreenShot(Action<Texture2D> callback)
            {
                CoroutineUtil.StartMonoCoroutine(GetCapture(callback));
            }

            private static IEnumerator GetCapture(Action<Texture2D> callback)
            {
                // ReadPixels reads the current render target, so waiting for end of frame makes
                // sure the frame has been fully drawn first.
                yield return new WaitForEndOfFrame();
                int width = Screen.width;
                int height = Screen.height;
                // Matches the screen size with no alpha channel and no mipmaps; for example, a
                // 1920x1080 screen gives a 1920x1080 RGB texture.
                Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
                tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
                // Apply pushes the pixels read into the texture so it can be used once callback
                // receives it.
                tex.Apply();
                if (callback != null)
                    callback(tex);
            }

            //devWindow

            public const string DeveloperWindow = "Window/DeveloperWindow";

            /// <summary>
            /// After the open tween, fades the window's BG image to MaskBgColor over 0.5 s. Only
            /// after that fade does it attach a close handler to the first Button found in the
            /// window's children, so clicks before then do not close it through this handler.
            /// </summary>
            public static void ShowDeveloperWindow()
            {
                GameObject go = OpenWindow(Resources.Load<GameObject>(DeveloperWindow), (sender) =>
                {
                    Image img = sender.transform.FindChild("BG").GetComponent<Image>();
                    img.DOColor(MaskBgColor, 0.5f).SetAutoKill(true).OnComplete(() => {
                        Button closeBtn = sender.GetComponentInChildren<Button>();
                        closeBtn.onClick.AddListener(() =>
                        {
                            // The BG is made transparent white before closing so the shaded mask
                            // does not linger during the shrink.
                            img.color = new Color(1, 1, 1, 0);
                            CloseWindow(sender);
                        });
                    });
                });
            }

            public const string AppRequestWindow = "Window/AppRequestWindow";
            private static Action<GameObject> windowCallback;
        }
    }
}

/// <summary>
/// Lazily created singleton; the private constructor forces access through getInstance. Its methods
/// are iterators and only send anything when run as coroutines.
/// </summary>
class HttpCommunicator
{
    private HttpCommunicator ()
    { }

    private static HttpCommunicator instance = null;

	public static HttpCommunicator getInstance()
    {
        if(instance == null)
            instance = new HttpCommunicator();
        return instance;
    }

    /// <summary>
    /// Receives the response body, or null when WWW reported a non-empty error.
    /// </summary>
    public delegate void resultHandler(String result);

    public IEnumerator sendPostRequest(String url, Dictionary<string, string> param, resultHandler result)
    {
        WWWForm form = new WWWForm();

        foreach (KeyValuePair<string, string> post_arg in param)
        {
            form.AddField(post_arg.Key, post_arg.Value);
        }
        WWW www = new WWW(url, form);
        // Suspends the coroutine until the request finishes; an empty or null error string counts
        // as success.
        yield return www;
        if (!string.IsNullOrEmpty(www.error)) result(null);

        else result(www.text);
    }

    public IEnumerator sendPostRequestWithHeader(String url, Dictionary<string, string> headers, Dictionary<string, string> param, resultHandler result)
    {
        WWWForm form = new WWWForm();
        if(param != null)
        {            
            foreach (KeyValuePair<string, string> post_arg in param)
            {
                form.AddField(post_arg.Key, post_arg.Value);
            }
        }
        // Starts from the form's own headers and adds the caller's; a key already present makes
        // Dictionary.Add throw.
        Dictionary<string, string> fullHeaders = form.headers;
        if (headers != null) {
            foreach (KeyValuePair<string, string> item in headers)
            {
                fullHeaders.Add(item.Key, item.Value);
            }
        }
        // The encoded form body is sent with the merged headers, since the WWW constructor taking
        // a form has no header parameter.
        byte[] rowData = form.data;

        WWW www = new WWW(url, rowData, fullHeaders);
        yield return www;
        if (!string.IsNullOrEmpty(www.error)) result(null);

        else result(www.text);
    }

    public IEnumerator sendGetRequest(string url, resultHandler result, Dictionary<string, string> headers = null)
    {
        WWW www;
        if (headers != null)
        {
			// Passing null post data keeps the request a GET while still allowing custom headers.
			www = new WWW(url, null, headers);
		}
        else
        {
           www = new WWW(url);
		}

        yield return www;
        if (!string.IsNullOrEmpty(www.error)) result(null);

        else result(www.text);
    }

    /// <summary>
    /// Encodes the texture to PNG and sends it as a multipart file field "file[0]" named
    /// screenShot.png, so a texture from GetScreenShot can be uploaded directly; headers are merged
    /// as in sendPostRequestWithHeader.
    /// </summary>
    public IEnumerator UploadPNG(string url, Dictionary<string, string> headers, Texture2D tex, resultHandler result)
    {
        byte[] bytes = tex.EncodeToPNG();

        // Create a Web Form
        WWWForm form = new WWWForm();
        form.AddBinaryData("file[0]", bytes, "screenShot.png", "image/png");
        Dictionary<string, string> fullHeaders = form.headers;
        if (headers != null)
        {
            foreach (KeyValuePair<string, string> item in headers)
            {
                fullHeaders.Add(item.Key, item.Value);
            }
        }
        byte[] rowData = form.data;
        WWW www = new WWW(url, rowData, fullHeaders);
        yield return www;
        if (!string.IsNullOrEmpty(www.error)) result(null);

        else result(www.text);
    }


}
