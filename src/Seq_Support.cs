/*
 * Drives the support screen. On wake it shows the shared top bar, bottom menu and background, and
 * reveals the debug buttons only in debug mode. Its handlers open the FAQ page in the in-app web
 * view or move to the contact form sequence. For debugging, they load the typed URL in the web
 * view or the system browser.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Xml.Schema;

/// <summary>
/// サポートシーケンス
/// </summary>
public class Seq_Support : SeqBase
{
	/// <summary>デバッグボタンプレハブ</summary>
	public GameObject[] go_debug_buttons = null;
	
	/// <summary>URL指定用入力欄</summary>
	public UIInput url;
	
	protected override void Awake()
	{
		base.Awake();
		
		if (NwConfig.is_debug_mode)
		{
			// Empty slots in the array are skipped, so unassigned entries cause no error.
			foreach (GameObject go_button in go_debug_buttons)
			{
				if (null != go_button)
				{
					go_button.SetActive(true);
				}
			}
		}
		
		// トップメニュー表示
		main.Instance.ShowTopStatus(false, "サポート");
		// ボトムメニュー表示
		main.Instance.ShowBottomMenu(true, true);
		// 背景
		main.Instance.ShowBackGround(true, null, "H014");
	}



	public void Question_Button()
	{
		// ブラウザを起動
		string url = WebViewManager.GetUrl(WebViewManager.KIND.FAQ);
		Seq_WebView.ShowWebView(url, "よくある質問");
	}

	public void Support_Button()
	{
		// 問い合わせフォーム画面へ遷移
		ChangeSequence("SupportForm");

	}


	protected override void Start()
	{
		base.Start();
	}



	public void Debug_ShowWebView()
	{
		// The typed value serves as both the URL and the title shown in the top bar.
		Seq_WebView.ShowWebView(this.url.value, this.url.value);
	}

	public void Debug_ShowDefaultWeb()
	{
		Application.OpenURL(this.url.value);
	}
}
