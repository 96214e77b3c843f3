// Stand-in for the unity-webview plug-in: WebViewObject (no browser; keeps the url, margins, visibility and scripts it is given,
// and the text and links of the page it loaded, which a tap on the page follows).
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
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

    /// <summary>The links of the page loaded last: each one's text and its target (href, or the message of an onclick's Unity.call).</summary>
    public readonly List<(string text, string target)> links = new List<(string text, string target)>();
    /// <summary>The text of the page loaded last, as it reads on the screen (its tags dropped).</summary>
    public string text { get; private set; } = "";

    static readonly System.Net.Http.HttpClient s_http = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(10) };

    public void LoadURL(string url)
    {
        this.url = url;
        loadedUrls.Add(url);
        links.Clear();
        text = "";
        string html;
        try { html = url.StartsWith("file://") ? System.IO.File.ReadAllText(url.Substring(7)) : s_http.GetStringAsync(url).Result; }
        catch (Exception) { return; }	// no page: nothing to follow
        text = WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(html, "<head>.*?</head>|<[^>]*>", " ", RegexOptions.Singleline), @"\s+", " ")).Trim();
        foreach (Match m in Regex.Matches(html, @"<a\s([^>]*)>(.*?)</a>", RegexOptions.Singleline))
        {
            Match call = Regex.Match(m.Groups[1].Value, @"onclick=""Unity\.call\('([^']*)'\)""");
            Match href = Regex.Match(m.Groups[1].Value, @"href=""([^""]*)""");
            string target = call.Success ? "unity:" + call.Groups[1].Value : href.Success ? WebUtility.HtmlDecode(href.Groups[1].Value) : null;
            if (target != null) links.Add((WebUtility.HtmlDecode(Regex.Replace(m.Groups[2].Value, "<[^>]*>", "")), target));
        }
    }

    /// <summary>A tap on a link of the page: a "unity:" link sends its message to the game, any other loads its page.</summary>
    public void Follow(string target)
    {
        if (target.StartsWith("unity:")) CallFromJS(target.Substring(6));
        else if (!target.StartsWith("#") && !target.StartsWith("javascript:")) LoadURL(url != null && Uri.TryCreate(new Uri(url), target, out Uri to) ? to.ToString() : target);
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
