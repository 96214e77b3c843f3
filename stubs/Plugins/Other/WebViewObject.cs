// Stand-in for the unity-webview plug-in: WebViewObject (no browser; keeps the url, margins, visibility and scripts it is given).
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    public delegate void Callback(string msg);

    Callback mCallback;

    /// <summary>Last url given to LoadURL (null before).</summary>
    public string url { get; private set; }
    public bool visibility { get; private set; }
    public int marginLeft { get; private set; }
    public int marginTop { get; private set; }
    public int marginRight { get; private set; }
    public int marginBottom { get; private set; }
    public bool initialized { get; private set; }

    /// <summary>Every url loaded, in order.</summary>
    public readonly List<string> loadedUrls = new List<string>();
    /// <summary>Every script passed to EvaluateJS, in order.</summary>
    public readonly List<string> evaluatedJS = new List<string>();

    public void Init(Callback cb = null, bool transparent = false, string ua = "")
    {
        mCallback = cb;
        initialized = true;
    }

    public void LoadURL(string url)
    {
        this.url = url;
        loadedUrls.Add(url);
    }

    public void EvaluateJS(string js)
    {
        evaluatedJS.Add(js);
    }

    public void SetMargins(int left, int top, int right, int bottom)
    {
        marginLeft = left;
        marginTop = top;
        marginRight = right;
        marginBottom = bottom;
    }

    public void SetVisibility(bool v)
    {
        visibility = v;
    }

    public bool GetVisibility() { return visibility; }

    /// <summary>What the page sends to the game (a link the player taps): calls Init's callback.</summary>
    public void CallFromJS(string message)
    {
        if (mCallback != null) mCallback(message);
    }
}
