using UnityEngine;

/// <summary>
/// Shows the device-change screen with two buttons, one opening a guide page and one issuing a
/// transfer code. The code page opens only after two user-data update commands succeed one after
/// the other; any error just stops the chain.
/// </summary>
public class Seq_Inheritance : SeqBase
{

	protected override void Awake()
	{
		base.Awake();
		main.Instance.ShowWebViewUI("機種変更", null, null, null, null, 0, null, true, false);
	}

	public void GuideButton()
	{
		string url = WebViewManager.GetUrl(WebViewManager.KIND.PHONE_CHANGE_GUIDE, string.Empty);
		Seq_WebView.ShowWebView(url, "機種変更ガイド");
	}

	public void InheriButton()
	{
		var nw_cmd1 = NwManager.Instance.GetCmd<NwCmdUserDataUpdateV2P1>();
		nw_cmd1.SetCallBack(
			delegate ()
			{
				// The second command is executed only from the first one's success callback.
				var nw_cmd2 = NwManager.Instance.GetCmd<NwCmdUserDataUpdateV2P2>();
				nw_cmd2.SetCallBack(
					delegate () {
						string url = WebViewManager.GetUrl(WebViewManager.KIND.PHONE_CHANGE_CODE, string.Empty);
						Seq_WebView.ShowWebView(url, "機種変更コード発行");
					},
					delegate (NetworkError err)
					{
						return;
					}
				);
				nw_cmd2.ExecCmd(true, true);

			},
			delegate (NetworkError err)
			{
				return;
			}
		);

		nw_cmd1.ExecCmd(true, true);
	}
}
