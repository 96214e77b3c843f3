/*
 * Hosts an in-app web view as a sequence. ShowWebView switches the current popup or sequence to
 * "WebView", sets the title bar and calls ConnectURL on the new sequence. ConnectURL adds a web
 * view component, loads the URL with screen-scaled margins and routes page messages to LinkEvent.
 * LinkEvent can change sequence, run script, open mail or go back. With an empty URL it first
 * writes a local test page through PrepareHTML and loads that file instead. The static file path
 * is shared between PrepareHTML and ConnectURL.
 */
using UnityEngine;
using System;
using System.IO;

public class Seq_WebView : SeqBase
{
	public GameObject webviewObj;
    public WebViewObject webview = null;
    /// <summary>
    /// This is static because PrepareHTML is static. After PrepareHTML runs, it holds the written
    /// path followed by a query with the device model.
    /// </summary>
    static string m_filePath;

	protected override void Awake()
    {
        base.Awake();
		// ボトムメニュー表示
		main.Instance.ShowBottomMenu(true, false);
    }

    protected override void Start()
    {
        base.Start();
	}

	public void ConnectURL(string url){
		if (string.IsNullOrEmpty(url)) {
			
			Debug.Log ("ConnectURL : start PrepareHTML");
            PrepareHTML();
			
			url = "file://" + m_filePath;
			Debug.Log ("ConnectURL : m_filePath=" + m_filePath);
		}
		Debug.Log ("ConnectURL : url=" + url +"=");

        // Each call adds a new WebViewObject component. ShowWebView destroys the earlier one
        // before calling this method.
        webview = webviewObj.AddComponent<WebViewObject>();
        webview.Init(this.LinkEvent);
        webview.LoadURL(url);
        webview.SetVisibility(true);

        // The margins scale with the ratio of actual to normalized screen width. For example, a
        // ratio of 2 gives a 340-pixel top margin and a 260-pixel bottom margin, so the page stays
        // clear of 170 and 130 normalized units.
        float magnification = (float)AspectLayout.ScreenWidth / AspectLayout.NormalizedWidth;        // アスペクト比対応
		webview.SetMargins(0, (int)(170.0f * magnification), 0, (int)(130.0f * magnification));
    }

    /// <summary>
    /// The checks are independent, so one value can trigger several actions. "scene:MyRoom" loses
    /// its six-character prefix and changes to "MyRoom". "js:jstest()" runs "jstest()" in the page.
    /// A mailto value goes to the system URL handler. Only the exact value "back" acts as the back
    /// button.
    /// </summary>
    private void LinkEvent(string value)
    {
        if (value.Contains("scene:"))
        {
            ChangeSequence(value.Substring(6));
        }
        if (value.Contains("js:"))
        {
            webview.EvaluateJS(value.Substring(3));
        }
		if (value.Contains ("mailto:")) {
			Application.OpenURL(value);
		}
        if (value == "back")
        {
			BackButton();
        }
    }

	public override void  BackButton ()
	{
		base.BackButton ();
	}

	/// <summary>
	/// The open popup changes to "WebView" if there is one; otherwise the current sequence does.
	/// The method then reads CurSeq as Seq_WebView, removes any earlier web view component and
	/// loads the URL.
	/// </summary>
	public static void ShowWebView(string url, string title)
	{
		if (null != SequenceManager.Instance.CurPopup)
		{
			SequenceManager.Instance.CurPopup.ChangeSequence("WebView");
		}
		else
		{
			SequenceManager.Instance.CurSeq.ChangeSequence("WebView");
		}

		// トップメニュー表示
		main.Instance.ShowWebViewUI(title);

		Seq_WebView seq = SequenceManager.Instance.CurSeq as Seq_WebView;

		if (seq.webview != null)
		{
			GameObject.Destroy(seq.webview);
			seq.webview = null;
		}
		
		seq.ConnectURL(url);
	}

    /// <summary>
    /// 不具合対応用にhtmlを用意する
    /// </summary>
    private static void PrepareHTML()
    {
        // A test page is written into persistent data, replacing any earlier copy. Its links
        // exercise each LinkEvent route, and its script shows the URL query and, through jstest,
        // the operating system string.
        string deviceModel = SystemInfo.deviceModel;

		string operatingSystem = SystemInfo.operatingSystem;

        m_filePath = Path.Combine(Application.persistentDataPath, "sample.html");

        using (var writer = new StreamWriter (m_filePath, false)) {
            writer.Write(
              "<html>\n" +
              "<body>\n" +
              "Hello unity-webview !!!<br/>\n" +
              "<ul>\n" +
              "  <li>WebView</li>\n" +
              "  <li><a href=\"#\" onclick=\"Unity.call('scene:MyRoom')\">Unity.call('scene:MyRoom')</a></li>\n" +
              
              "  <li>--</li>\n" +
              "  <li><a href=\"#\" onclick=\"Unity.call('scene:myroom')\">Unity.call('scene:myroom')</a></li>\n" +
              
              "  <li>--</li>\n" +
              "  <li><a href=\"#\" onclick=\"Unity.call('back')\">Unity.call('back')</a></li>\n" +
              
              "  <li>--</li>\n" +
              "  <li><a href=\"unity:back\">unity:back</a></li>\n" +
              
              "  <li>--</li>\n" +
              "  <li><a href=\"unity:'back'\">unity:'back'</a></li>\n" +
              
              "  <li>--</li>\n" +
              "  <li><a href=\"unity:back\" onclick=\"Unity.call('back')\">unity:back & Unity.call('back')</a></li>\n" +
              
              "  <li>--</li>\n" +
              "  <li><a href=\"javascript:void(0)\" onclick=\"Unity.call('js:jstest()')\">Unity.call('js:jstest()')</a></li>\n" +
              
              "  <li>--</li>\n" +
              "  <li><a href=\"unity:js:jstest()\">unity:js:jstest()</a></li>\n" +
              
              "  <li>--</li>\n" +
              "  <li><a href=\"javascript:void(0)\" onclick=\"Unity.call('mailto:help@contact.example')\">android:mail</a></li>\n" +
              
              "  <li>--</li>\n" +
              
              "  <li>--</li>\n" +
              
              "  <li>--</li>\n" +
              "  <li><a href=\"http://google.com\">google</a></li>\n" +
              
              "  <li>--</li>\n" +
              "  <li><a href=\"http://webtest.example/web/sample.php\">sample.php</a></li>\n" +
              
              "  <li>--</li>\n" +
              "  <li><a href=\"http://webtest.example/web/sample.php?" + deviceModel + "\">sample.php?" + deviceModel + "</a></li>\n" +



              "  <li>--</li>\n" +
              "</ul>\n" +
              "<form name=\"receive_test\">\n" +
              "  <textarea cols=\"30\" rows=\"3\" name=\"textarea1\"></textarea>\n" +
              "</form>\n" +
              "\n" +
              "<SCRIPT LANGUAGE=\"JavaScript\">\n" +
              "<!--\n" +
              "//URLの？以降を取得\n" +
              "get_text = document.location.search;\n" +
              "get_text = get_text.substring(1,get_text.length);\n" +
              "document.receive_test.textarea1.value = get_text;\n" +
              "function jstest(){\n" +
			  "	document.receive_test.textarea1.value = \"" + operatingSystem + "\";\n" +
              "}\n" +
              "//-->\n" +
              "</SCRIPT>\n" +

              "\n" +
              "</body>\n" +
              "</html>\n");

			writer.Close();
            // Appending "?" and the device model makes the page's script, which reads
            // document.location.search, show that model in its text area.
            m_filePath = m_filePath + "?" + deviceModel;


        };
        
    }

}
