/*
 * Runs the gacha menu. It fetches the box list, opens the gacha web page and turns link taps from
 * that page into gacha or shop popups. StartUp waits for the network result, may show a tutorial
 * message, then goes through the capacity check before loading the page. Update hides the web view
 * while a popup is open and refreshes the currency label.
 */
using UnityEngine;
using System.Collections;

public class Seq_GachaMenu : SeqBase
{
	WebViewObject webview;
	bool webviewVisible;


    public UILabel haveMoney;

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	protected override void Start()
	{
		base.Start();

        CardDataLoaderManager.Instance.UnloadCardSet();
		StartCoroutine(StartUp());
	}

	IEnumerator StartUp()
	{

		// -1 means pending, 0 success, 1 error callback, and 2 that ExecCmd did not return
		// SUCCESS; the loop below polls until it leaves -1.
		int comm_error = -1;
        var nw_cmd = NwManager.Instance.GetCmd<NwCmdGachaGetBoxList>();
		nw_cmd.SetCallBack(
			delegate ()
			{
				comm_error = 0;
			},
			delegate (NetworkError _err)
			{
				comm_error = 1;
			}
		);
		ConnectType result_type = (ConnectType)nw_cmd.ExecCmd(true, true);
		if (result_type != ConnectType.SUCCESS)
		{
			// Set after ExecCmd returns, so it overrides anything a callback already set.
			comm_error = 2;
		}


		while (comm_error == -1)
		{
			yield return null;
		}

		if (comm_error == 0)
        {
			main.Instance.ShowWebViewUI(
                "ガチャ",
				null,
				null,
				null,
				null,
				0,
				LookBox,
				true,
				true
			);


			// In the equip tutorial step, the page waits until the tutorial message closes.
			if (TutorialManager.GetSequence == TutorialManager.SEQUENCE.DO_EQUIP)
			{
				bool is_tut_msg_fin = false;
				TutorialManager.Instance.StartTutorialMessage(
					TutorialManager.SCENE.GACHA,
					3,
					(scn) =>
					{
						is_tut_msg_fin = true;
					}
				);
				while (!is_tut_msg_fin)
				{
					yield return null;
				}
			}





            // The first callback loads the gacha top page into a new web view; the second returns
            // to MyRoom.
            ItemManager.OpenCapacityOverWindow(
                (() => ConnectURL(WebViewManager.GetUrl(WebViewManager.KIND.GACHA_TOP, string.Empty))),
                (() => ChangeSequence("MyRoom"))
            );

 }
        else if (comm_error == 2)
        {
            WarningManager.Instance.PopupWarning(
                "チュートリアル中",
                "チュートリアルを終わらせましょう！",
                0,
                true,
                (error) =>
                {
                    ChangeSequence("MyRoom");
                },
                false
            );
        }
        else
        {

            

            ChangeSequence("MyRoom");
		}
		yield return null;
	}


	protected override void Update()
	{
		base.Update();

		bool visible = !SequenceManager.Instance.CurPopup;
		// SetVisibility is called only when visibility changes, hiding the page while a popup is
		// current.
		if (webview && webviewVisible != visible)
		{
			webview.SetVisibility(webviewVisible = visible);
		}


        // The format adds thousands separators, so 12345 gems shows as "12,345個".
        haveMoney.text = string.Format("{0:#,0}個\n{1:#,0}個", HeroData.userData.gem, HeroData.userData.medal);
	}

	public override void BackButton()
	{
		ChangeSequence("MyRoom");
	}

	public class GachaInfo
	{
        /// <summary>
        /// Each field defaults to -1 or empty until LinkEvent fills it from the link.
        /// </summary>
        public int id = -1;
        public string name = string.Empty;
        public int max_pull = -1;
        public int use_item_id = -1;
        public int use_gem_count = -1;
        public int use_medal_count = -1;

	}

    public void ConnectURL(string url)
    {
        // A web view component is added to this object on every call.
        webview = gameObject.AddComponent<WebViewObject>();
        webview.Init((value) => LinkEvent(value));
        webview.LoadURL(url);
        webview.SetVisibility(webviewVisible = true);
        
        // Margins are set in normalized units and scaled to screen pixels; with a ratio of 1.5 the
        // top margin is 255 and the bottom 195.
        float ratio = (float)AspectLayout.ScreenWidth / AspectLayout.NormalizedWidth;
        webview.SetMargins(0, (int)(170f * ratio), 0, (int)(130f * ratio));
    }


    void LinkEvent(string value)
    {
        SoundUtil.soundUtil.PlaySe(SoundUtil.SE.OK);

        if (value.Contains("mailto:"))
        {
            // mailto links go to the system handler and skip the gacha parsing below.
            Application.OpenURL(value);
            return;
        }

        //ガチャの時だけなんでこっちでデコードしてます。
        value = System.Uri.UnescapeDataString(value.Replace("+", "%20"));


        Debug.Log("  ###########" + value);

        //渡された「変更点ID」を元に、どう返すか
        string[] split = value.Split('&');
        GachaInfo ginfo = new GachaInfo();
        ginfo.id = int.Parse(split[0]);
        ginfo.name = split[1].Replace("[br]","\n");
        ginfo.max_pull = int.Parse(split[2]);
        ginfo.use_item_id = int.Parse(split[3]);
        ginfo.use_gem_count = int.Parse(split[4]);
        ginfo.use_medal_count = int.Parse(split[5]);

        // A zero or negative pull count opens the item shop page instead of the gacha popup.
        if (ginfo.max_pull <= 0)
        {
            Pop_ItemShop.PopupShopPage(true);
        }
        else
        {
			Pop_GachaSystemMessage.PopupForegroundMessage(ginfo);
        }
    }

	void LookBox()
	{
		Debug.Log(" Look Gacha Box.");

		ChangeSequence("GachaBoxList");
	}
    

}
