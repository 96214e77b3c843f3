/*
 * Shows a system message popup whose prefab variant is picked by WindowType: title and message
 * labels, up to four preset buttons, an optional close button, a pair of sub-message frames for
 * gem balance checks, an auto-equip comparison panel and an embedded web view. Callers open it
 * through PopupForegroundMessage, which stacks it over the current popup if there is one, or over
 * the sequence base otherwise, and stores a reload callback. Update watches
 * SequenceManager.CurPopup and runs that callback each time the window becomes the current popup,
 * so content such as the gem check is filled in at that moment rather than at open time. Awake
 * hides every button and the auto-equip panel first, so only what callers add is shown.
 */
using UnityEngine;

public class Pop_SystemMessage : SeqPopup
{
	/// <summary>
	/// Values are cast to int and used as indexes into buttons, so their order must match that
	/// array in the prefab: Yes is 0, No 1, Yes2 2, No2 3.
	/// </summary>
	public enum ButtonType
	{
		Yes,
		No,
		Yes2,
		No2,
	};
	/// <summary>
	/// Each value maps to a prefab name in PrefabName; a value with no case there leaves the bare
	/// base name.
	/// </summary>
	public enum WindowType
	{
		//	大きい窓
		Large_Message,					///< テキスト主体
		Large_Help,						///< Help
		Large_MoneyCheck,				///< 所持金チェックメッセージ
		Large_WebView,					///< W:ebView

		//	小さい窓
		Small_Message,
		Small_Warning,

		//	警告
		Ex,
	};

	public UILabel titleLabel;
	public UILabel messageLabel;
	/// <summary>
	/// Used by Message for an optional extra line and by the money check for its first label and
	/// value pair; subMessageLabel2 is used only by the money check.
	/// </summary>
	public TextFrame subMessageLabel;
	public TextFrame subMessageLabel2;
	/// <summary>
	/// Awake resets the text labels only when this is unassigned.
	/// </summary>
	public WebViewObject webView;
	/// <summary>
	/// Indexed by ButtonType; Awake deactivates every entry and AddButton activates the one it
	/// fills.
	/// </summary>
	public UIButton[] buttons;
	public UIButton closeButton;


	public GameObject scrollListRoot;
	/// <summary>
	/// Shown only by AutoEquipParam; Awake hides it when assigned.
	/// </summary>
	public GameObject autoEquipRoot;
	public UILabel AutoEquip_SrcWepon;
	public UILabel AutoEquip_DstWepon;
	public UILabel AutoEquip_SrcShield;
	public UILabel AutoEquip_DstShield;
	public UILabel AutoEquip_SrcHelmet;
	public UILabel AutoEquip_DstHelmet;
	public UILabel AutoEquip_SrcArmor;
	public UILabel AutoEquip_DstArmor;
	public UILabel AutoEquip_SrcAttack;
	public UILabel AutoEquip_DstAttack;
	public UILabel AutoEquip_SrcDefence;
	public UILabel AutoEquip_DstDefence;
	public UILabel AutoEquip_SrcWeight;
	public UILabel AutoEquip_DstWeight;

	/// <summary>
	/// Set by PopupForegroundMessage right after the window is created, and run by Update each time
	/// this window becomes the current popup; may be null.
	/// </summary>
	private System.Action<Pop_SystemMessage> reloader;

	////////////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		//	ボタンはあらかじめ全部非アクティブにしておく
		foreach (UIButton btn in this.buttons)
		{
			btn.gameObject.SetActive(false);
		}
		this.closeButton.gameObject.SetActive(false);

		//	Webview以外の時は、初期化しておく
		if (null == this.webView)
		{
			// A null sub-message makes Message hide subMessageLabel, so a text window starts with
			// blank title and message and no extra line.
			this.Message(string.Empty, string.Empty);
		}
		
		//	Equip以外の時は消しておきたいリスト。（消し忘れ対策）
		if(null != this.autoEquipRoot)
		{
			this.autoEquipRoot.SetActive(false);
		}
	}

	////////////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// 再取得イベントを利用するのに必要。
	/// 現在フォーカスが当たっているかどうかの判断。
	/// </summary>
	public bool IsFocus
	{
		private set;
		get;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	/// <remarks>
	/// フォーカスを当てた時に呼び出す。
	/// 情報を取得するなら、reloadEventで取得を行うようにすると、
	/// 取得順を気にしなくても細工なく取得できるはず。
	/// </remarks>
	protected override void Update()
	{
		base.Update();
		// Focus is detected on the transition only: the reloader runs once when this window
		// becomes current, not every frame, and IsFocus drops back to false as soon as another
		// popup is on top, so returning to this window runs the reloader again. The first run
		// happens on a frame after PopupForegroundMessage has already stored reloader.
		if(false == this.IsFocus)
		{
			if(this == SequenceManager.Instance.CurPopup)
			{
				this.IsFocus = true;
				if(null != reloader)
				{
					this.reloader(this);
				}
			}
		}
		else
		{
			if(this != SequenceManager.Instance.CurPopup)
			{
				this.IsFocus = false;
			}
		}
	}

    /// <summary>
    /// Enable the close button.
    /// </summary>
    public void EnableCloseButton()
    {
        // NGUI's EventDelegate.Set replaces any earlier onClick handlers, so repeated calls still
        // leave a single Close handler.
        this.closeButton.gameObject.SetActive(true);

        EventDelegate.Set(this.closeButton.onClick, () => {
            this.Close();
        });
    }

    /// <summary>
    /// Add the button.
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="text">Text.</param>
    /// <param name="callback">Callback.</param>
    public void AddButton(ButtonType type, string text, System.Action callback, SoundUtil.SE se = SoundUtil.SE.SE_NA)
    {
        // Wraps the plain Action in an NGUI EventDelegate so both overloads share one setup path;
        // callback is only invoked when the button is clicked.
        EventDelegate ed = new EventDelegate(new EventDelegate.Callback(
            () => {
                callback();
            })
        );

		this.AddButton(type, text, ed, se);
	}

    /// <summary>
    /// Add the button.
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="text">Text.</param>
    /// <param name="ed">Event delegate.</param>
    public void AddButton(ButtonType type, string text, EventDelegate ed, SoundUtil.SE se = SoundUtil.SE.SE_NA)
    {
        // The enum value indexes buttons directly, and each button needs a child named Label for
        // its text.
        UIButton button = this.buttons[(int)type];
        UILabel label = button.transform.FindChild("Label").GetComponent<UILabel>();

        button.gameObject.SetActive(true);
        // Set replaces the button's previous handlers, so adding the same ButtonType twice keeps
        // only the latest callback and text.
        EventDelegate.Set(button.onClick, ed);

        label.text = text;

		//	SEをボタンによって変更
		ButtonSound bSe = button.gameObject.GetComponent<ButtonSound>();
		// SE_NA keeps whatever sound the button's ButtonSound already has; any other value
		// overwrites it, and the change stays on that button for later uses.
		if ( null != bSe && SoundUtil.SE.SE_NA != se )
		{
			bSe.se_id = se;
        }
    }

	/// <summary>
	/// メッセージを変更する。
	/// </summary>
	/// <param name="title">Title.</param>
	/// <param name="message">Message.</param>
	/// <param name="subMessage">Sub message( null : deactivate )</param>
	public void Message(string title, string message, string subMessage = null)
	{
		// A null subMessage hides the sub-message frame; any other value, including an empty
		// string, shows the frame with that text.
		this.titleLabel.text = title;
		this.messageLabel.text = message;
		if(null == subMessage)
		{
			if(subMessageLabel)
			{
				this.subMessageLabel.gameObject.SetActive(false);
			}
		}
		else
		{
			this.subMessageLabel.gameObject.SetActive(true);
			this.subMessageLabel.label.text = subMessage;
		}
	}
	
	/// <summary>
	/// Web表示、URLを受け取ってそこをロードする。
	/// </summary>
	/// <param name="url">URL。デフォルトはgoogle。</param>
    public void WebView( string url = "http://google.com" )
    {
		// Init registers WebviewEvent as the handler for messages from the page, before the
		// margins are set and the URL is loaded.
		this.webView.gameObject.SetActive( true );
		this.webView.Init( this.WebviewEvent );
		
		//  とりあえずその幅で計算
		float scale = (float)AspectLayout.ScreenWidth / AspectLayout.NormalizedWidth;
		
		// The 490 by 630 area is in normalized layout units and is scaled to screen pixels; when
		// ScreenWidth is twice NormalizedWidth, scale is 2 and the view is 980 by 1260.
		Vector2 size = new Vector2( 490 * scale, 630 * scale );
		
		//  横軸のmargin計算
		int   horizon = (int)((( AspectLayout.ScreenWidth - size.x )/ 2 )   );
		//  縦軸のmargin計算
		int   vertical= (int)((( AspectLayout.ScreenHeight - size.y ) / 2 )  );
		
		//  微調整
		int   h2      = Mathf.CeilToInt( -2f * scale );
		// The centring margins split the leftover screen space equally, e.g. a 1200-wide screen
		// with a 980-wide view leaves 110 per side. With scale 2, h2 is -4 and v2 is 72.
		int   v2      = Mathf.CeilToInt( 36f * scale );
		
		// Adding h2 to the left margin and subtracting it from the right moves the view sideways
		// by that amount (4 pixels left at scale 2); subtracting v2 from the top and adding it to
		// the bottom moves it up by 72 without changing its size.
		this.webView.SetMargins( horizon + h2, vertical - v2, horizon - h2, vertical + v2 );
		
		//  webviewの表示をする
		this.webView.SetVisibility( true );
		
		//  urlを読ませる
		this.webView.LoadURL( url );
	}
	
	
	////////////////////////////////////////////////////////////////////////////////
	
	/// <summary>
	/// webviewを表示している時、ここから全部処理されて移動する。
	/// </summary>
	/// <param name="value">Value.</param>
    private void WebviewEvent( string value )
    {
		Debug.Log( "WebviewEvent() value=" + value );
		// These are independent ifs rather than else-if; since the prefixes differ, a value
		// matches at most one of them. scene: and js: are compared case-sensitively, mailto:
		// ignoring case.
		if ( value.StartsWith( "scene:", System.StringComparison.Ordinal ) )
		{
			// Substring(6) drops the six-character scene: prefix, so scene:Title changes to the
			// sequence named Title.
			ChangeSequence( value.Substring( 6 ) );
		}
		
		if (value.StartsWith("js:", System.StringComparison.Ordinal))
		{
			// Substring(3) strips js: and runs the rest as JavaScript in the loaded page.
			this.webView.EvaluateJS(value.Substring(3));
		}
		if(value.StartsWith("mailto:", System.StringComparison.OrdinalIgnoreCase))
		{
			// The whole value, prefix included, is handed to the platform to open.
			Application.OpenURL( value );
		}
		
	
		//value変数にはタッチされたタグ名（value属性の値）が格納される
		if(value == "back") {
			// Only the exact value back closes the popup, and Close also hides the web view.
			this.Close();
		}
    }
	
	/// <summary>
	/// 閉じる時に、webviewも閉じよう。
	/// </summary>
    public override void Close()
    {
        base.Close();
        
        // The web view is hidden only when it is assigned and its GameObject is active, so
        // text-only variants skip this step.
        if( this.webView && this.webView.gameObject.activeSelf )
        {
	        this.webView.SetVisibility( false );
        }
    }

	////////////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Popups the foreground message.
	/// </summary>
	/// <returns>The foreground message.</returns>
	/// <param name="type">Type.</param>
	/// <param name="reloadEvent">最初にフォーカスを当てられた時、その直前で実行するイベント。</param>
	public static Pop_SystemMessage PopupForegroundMessage( WindowType type, System.Action<Pop_SystemMessage> reloadEvent = null )
	{
		Pop_SystemMessage window;
		// When any popup is current, the new window is opened as its child; otherwise it is opened
		// from the sequence base.
		if( SequenceManager.Instance.CurPopup )
		{
			window = PopupFromPopup( SequenceManager.Instance.CurPopup, type );
		}
		else
		{
			window = PopupFromSeqBase( type );
		}
		// The reloader is stored after the window is created and only runs later from Update, so
		// it always finds the window's fields in place.
		window.reloader = reloadEvent;

		return window;
	}

	/// <summary>
	/// Popups from seq base.
	/// </summary>
	/// <returns>The from seq base.</returns>
	/// <param name="type">Type.</param>
	private static Pop_SystemMessage PopupFromSeqBase( WindowType type )
	{
		Pop_SystemMessage window
			= SequenceManager.Instance.OpenPopupFromSeqBase( PrefabName( type ), Vector3.zero ).GetComponent<Pop_SystemMessage>();
		return window;
	}

	/// <summary>
	/// Popups from popup.
	/// </summary>
	/// <returns>The from popup.</returns>
	/// <param name="parent">Parent.</param>
	/// <param name="type">Type.</param>
	private static Pop_SystemMessage PopupFromPopup( SeqPopup parent, WindowType type )
	{
		Pop_SystemMessage window
			= SequenceManager.Instance.OpenPopupFromPopup( PrefabName( type ), Vector3.zero, parent ).GetComponent<Pop_SystemMessage>();
		return window;
	}

	/// <summary>
	/// Prefabs the name.
	/// </summary>
	/// <returns>The name.</returns>
	/// <param name="type">Type.</param>
	private static string PrefabName( WindowType type )
	{
		// Example: Small_Warning yields SystemMessageS_Warning.
		string result = "SystemMessage";
		switch( type )
		{
		case WindowType.Large_Message    : result += "L_Normal";    break;
		case WindowType.Large_Help       : result += "L_Help";      break;
		case WindowType.Large_MoneyCheck : result += "L_Money";     break;
		case WindowType.Large_WebView    : result += "L_WebView";   break;
		case WindowType.Small_Message    : result += "S_Normal";    break;
		case WindowType.Small_Warning    : result += "S_Warning";   break;
		case WindowType.Ex               : result += "Ex";          break;
		}
		return result;

	}
	
	/// <summary>
    /// 所持金チェック
	/// </summary>
    /// <param name="title">チェック名</param>
    /// <param name="useGem">消費必要数</param>
	/// <param name="postProcess">消費確定後の処理処理</param>
    public static Pop_SystemMessage PopupMoneyCheckMessage( string title, int useGem, System.Action<Pop_SystemMessage> postProcess )
    {
		// The check runs inside the reload callback, so the balance text and buttons are rebuilt
		// from the current gem count every time the window becomes current again, for example
		// after returning from the shop opened by the buy button.
		return PopupForegroundMessage( WindowType.Large_MoneyCheck, (_window) =>
	    {
			_window.MoneyCheckMessage( title, useGem, postProcess );
	    });

    }

	/// <summary>
	/// Moneys the check message.
	/// </summary>
	/// <param name="title">Title.</param>
	/// <param name="useGem">Use gem.</param>
	/// <param name="postProcess">Post process.</param>
	private void MoneyCheckMessage( string title, int useGem, System.Action<Pop_SystemMessage> postProcess )
	{
		// An exact balance counts as enough. Example: holding 500 gems with a cost of 300 shows
		// 500 and 200 after use; with a cost of 800 it shows 500 held and 300 short. The format
		// adds thousands separators, so 1500 shows as 1,500.
		if ( HeroData.userData.gem >= useGem )
		{
			//  所持しているので、ぴったりのメッセージを出す
			this.MoneyCheckMessage( title
								   , "現在のジェム所持数", string.Format( "{0:#,0}", HeroData.userData.gem )
								   , "消費後のジェム所持数", string.Format( "{0:#,0}", HeroData.userData.gem - useGem ) );

			//	全肯定
			this.AddButton( Pop_SystemMessage.ButtonType.No, "キャンセル", () =>
		   	{
			   	this.Close();
		   	}, SoundUtil.SE.SE_NA );
		
			// postProcess runs only in the sufficient branch, after Cancel is set up, and again on
			// each refocus.
			postProcess( this );
		}
		else
		{
			//  所持していないので、買わせるメッセージを出す
			this.MoneyCheckMessage( "ジェムが不足しています。\nジェムを購入しますか？"
								   , "現在のジェム所持数", string.Format( "{0:#,0}", HeroData.userData.gem )
								   , "不足しているジェム数", string.Format( "{0:#,0}", useGem - HeroData.userData.gem ) );
		
			//  分岐処理用
			this.AddButton( Pop_SystemMessage.ButtonType.Yes, "購入する", () =>
           	{
           		// Opens the shop without closing this window; when this window is current again,
           		// Update reruns the check with the new balance.
           		Pop_ItemShop.PopupShopPage( true, null );
           	}, SoundUtil.SE.SE_NA);
			//	全否定
			this.AddButton( Pop_SystemMessage.ButtonType.No, "キャンセル", () =>
		   	{
			   	this.Close();
		   	}, SoundUtil.SE.SE_NA );
		}
	}
	
    /// <summary>
    /// Moneys the check message.
    /// </summary>
    /// <param name="title">Title.</param>
    /// <param name="label1">Label1.</param>
    /// <param name="param1">Param1.</param>
    /// <param name="label2">Label2.</param>
    /// <param name="param2">Param2.</param>
    public void MoneyCheckMessage(string title, string label1, int param1, string label2, int param2)
    {
		// Formats both numbers with thousands separators, e.g. 12345 becomes 12,345, then passes
		// them to the string overload.
		this.MoneyCheckMessage( title, label1, string.Format( "{0:#,0}", param1 ), label2, string.Format( "{0:#,0}", param2 ) );
	}

	/// <summary>
	/// Moneys the check message.
	/// </summary>
	/// <param name="title">Title.</param>
	/// <param name="label1">Label1.</param>
	/// <param name="param1">Param1.</param>
	/// <param name="label2">Label2.</param>
	/// <param name="param2">Param2.</param>
	private void MoneyCheckMessage(string title, string label1, string param1, string label2, string param2)
    {
        // Unlike Message, this leaves messageLabel unchanged and always shows both sub frames,
        // each as a label line above its value line.
        this.titleLabel.text = title;

        this.subMessageLabel.gameObject.SetActive(true);
        this.subMessageLabel.label.text = label1 + "\n" + param1;

        this.subMessageLabel2.gameObject.SetActive(true);
        this.subMessageLabel2.label.text = label2 + "\n" + param2;
    }
	
	/// <summary>
	/// 自動装備の比較パラメータ
	/// </summary>
	/// <param name="title">Title.</param>
	/// <param name="s_wep"></param>
	/// <param name="d_wep"></param>
	/// <param name="s_sld"></param>
	/// <param name="d_sld"></param>
	/// <param name="s_hlm"></param>
	/// <param name="d_hlm"></param>
	/// <param name="s_arm"></param>
	/// <param name="d_arm"></param>
	/// <param name="s_atk"></param>
	/// <param name="d_atk"></param>
	/// <param name="s_def"></param>
	/// <param name="d_def"></param>
	/// <param name="s_wgt"></param>
	/// <param name="d_wgt"></param>
	public void AutoEquipParam(string title,
									string s_wep, string d_wep,
									string s_sld, string d_sld,
									string s_hlm, string d_hlm,
									string s_arm, string d_arm,
									string s_atk, string d_atk,
									string s_def, string d_def,
									string s_wgt, string d_wgt)
	{
		// Writes the Src (before) and Dst (after) columns for each equipment slot and stat exactly
		// as given, then shows the panel that Awake hid.
		this.titleLabel.text = title;
		this.AutoEquip_SrcWepon.text = s_wep;
		this.AutoEquip_DstWepon.text = d_wep;
		this.AutoEquip_SrcShield.text = s_sld;
		this.AutoEquip_DstShield.text = d_sld;
		this.AutoEquip_SrcHelmet.text = s_hlm;
		this.AutoEquip_DstHelmet.text = d_hlm;
		this.AutoEquip_SrcArmor.text = s_arm;
		this.AutoEquip_DstArmor.text = d_arm;
		this.AutoEquip_SrcAttack.text = s_atk;
		this.AutoEquip_DstAttack.text = d_atk;
		this.AutoEquip_SrcDefence.text = s_def;
		this.AutoEquip_DstDefence.text = d_def;
		this.AutoEquip_SrcWeight.text = s_wgt;
		this.AutoEquip_DstWeight.text = d_wgt;
		
		this.autoEquipRoot.SetActive( true );
	}
}
