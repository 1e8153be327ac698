// Stand-in for the unity-webview plug-in's WebViewObject: shows nothing; records the URL it loads in
// Stubs.Plugins.WebViewUrl and logs it, then reports the page loaded.
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    public delegate void Callback(string msg);

    [System.NonSerialized] Callback onLoaded;
    bool visible;

    public void Init(Callback cb, bool transparent, string ua, Callback err, Callback httpErr, Callback ld, bool enableWKWebView, Callback started)
    {
        onLoaded = ld;
    }

    public void SetMargins(int left, int top, int right, int bottom) { }

    public void SetVisibility(bool v) { visible = v; }

    public void LoadURL(string url)
    {
        Stubs.Plugins.WebViewUrl = url;
        Debug.Log("WebView stand-in: load " + url + (visible ? "" : " (hidden)"));
        onLoaded?.Invoke(url);
    }
}
