// Stand-in for unity-webview (WebViewObject): it loads a page through the same redirect as WWW,
// follows the page's redirects, and reports the address it lands on to the game's callback in the
// next frame.
using System;
using System.Net;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    public delegate void Callback(string msg);

    Callback callback;

    public void Init(Callback cb)
    {
        callback = cb;
    }

    public void SetMargins(int left, int top, int right, int bottom) { }

    public void SetVisibility(bool visible) { }

    public void LoadURL(string url)
    {
        Host.NextFrame(() => Load(url));
    }

    void Load(string url)
    {
        string current = url;
        try
        {
            for (int hops = 0; hops < 10; hops++)
            {
                using (var response = WWW.Fetch(current, null, null))
                {
                    if ((int)response.StatusCode < 300 || (int)response.StatusCode >= 400 || response.Headers.Location == null) break;
                    current = new Uri(new Uri(current), response.Headers.Location).ToString();
                }
            }
        }
        catch (Exception e)
        {
            current = "error: " + e.Message;
        }
        callback?.Invoke(current);
    }
}
