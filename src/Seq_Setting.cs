/*
 * Runs the settings screen as a sequence. Awake builds a scrolling list of buttons from the static
 * buttonData table. Each button calls a static handler that either changes sequence, opens a web
 * page or a popup, or starts a connection check before a network command. The static instance
 * field lets those static handlers reach this object, which the go-to-title handler needs to start
 * a coroutine.
 */
using System;
using UnityEngine;
using System.Collections;

public class Seq_Setting : SeqBase {
	/// <summary>
	/// One menu entry: its label, the label's horizontal letter spacing, and the static handler run
	/// when the button is pressed.
	/// </summary>
	struct ButtonData {
		public string	text;
		public int		fontSpaceX;
		public Action	ev;

		public ButtonData(int spaceX, string text, Action action) {
			this.text		= text;
			this.fontSpaceX	= spaceX;
			this.ev			= action;
		}
	}

	//--------------------------


	public	Transform					buttonBase;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so GotoTitle can only work while this screen exists.
	/// </summary>
	private static Seq_Setting instance = null;

	//--------------------------
	// 設定メニューリスト

	static readonly ButtonData[] buttonData = new ButtonData[]{
		new ButtonData(5, "お知らせ",					News),					// お知らせ
		new ButtonData(5, "ショップ",					Shop),					// ショップ
		new ButtonData(5, "オプション",					Option),				// オプション
		new ButtonData(5, "ヘルプ",						Help),					// ヘルプ
		new ButtonData(5, "名前を変える",				ChangeName),			// 名前を変える
		new ButtonData(5, "サポート",					Support),				// サポート
		new ButtonData(5, "機種変更",					Inheritance),			// データ引継ぎ
		new ButtonData(5, "利用規約",					Terms),					// 利用規約
		new ButtonData(5, "プライバシーポリシー",		Policy),				// プライバシーポリシー
		new ButtonData(5, "資金決済法に基づく表示",		MoneyLaw),				// 資金決済法に基づく表示
		new ButtonData(5, "特定商取引法に基づく表示",	SpecialLaw),			// 特定商取引法に基づく表示
		new ButtonData(5, "コピーライト表示",			CopyRight),				// コピーライト表示
		new ButtonData(5, "ゲーム招待",					Invite),				// ゲーム招待
		new ButtonData(5, "シリアルコード",				SerialCode),			// シリアルコード入力
		new ButtonData(5, "タイトルへ",					GotoTitle),				// タイトルへ戻る
		new ButtonData(5, "デバッグ",					DebugMenu),				// デバッグメニュー
	};

	//--------------------------

	// 破棄
	protected override void OnDestroy() {
		base.OnDestroy();
		instance = null;
	}

	// 初期化
	protected override void Awake() {
		// Assigned before anything else so the static handlers can reach this object as soon as
		// the list exists.
		instance = this;

		base.Awake();
		//バトル情報削除
		CardDataLoaderManager.Instance.UnloadCardSet();

		// The list is 620 wide and 120 shorter than the room layout height.
		Vector2	size = new Vector2(620, AspectLayout.getRoomLayoutHeight(false, true, true) - 120);
		ScrollListLight scrollList = ScrollListGenerator.Generate(
			buttonBase.gameObject,
			size,
			new Vector2(-10, -10),
			AspectLayout.CompareAspectFromArea((int)size.y),
			ResizeAnchor.Top
		);

		bool	bApply = false;
		NwCmdLogin cmd = NwManager.Instance.GetCmd<NwCmdLogin>();
		bApply = (cmd.is_apply == 1) ? true : false;

		int drawNum = buttonData.Length;
		// Outside debug mode the last table entry, the debug menu, is left out: 16 entries give 15
		// buttons.
		drawNum = NwConfig.is_debug_mode ? drawNum : (drawNum-1);
		scrollList.Init(
			drawNum,
			"SettingButtonItem",
			(index, obj) => {
				// Called once per visible row with its index into buttonData, which binds that
				// entry's label, handler and spacing to the pooled button object.
				ButtonItem btnItem = obj.GetComponent<ButtonItem>();
				ButtonData data = buttonData[index];
				btnItem.Set(data.text, data.ev, false);
				btnItem.label.spacingX = data.fontSpaceX;
				return;
			},
			null
		);

		// 上画面　表示
		main.Instance.ShowTopStatus(false, "設定画面");
		// 背景　表示
		main.Instance.ShowBackGround(true, null, "H014", null, null, 0, null, true);
		// 下画面　表示
		main.Instance.ShowBottomMenu(true, true);
	}


	/// <summary>
	/// Back always returns to the MyRoom sequence.
	/// </summary>
	public override void	BackButton() {
		SequenceManager.Instance.CurSeq.ChangeSequence("MyRoom");
	}

	//--------------------------
	// お知らせ
	public static void News() {
		NwCommCheck.Instance.StartCommCheck(true, true, true, (status) => {
			// Any failed check ends the handler; only the tutorial-in-progress status tells the
			// player why.
			if(status != NwCommCheck.STATUS.DONE_SUCCESS) {
				if(status == NwCommCheck.STATUS.DONE_ERROR_TUTORIAL) {
					WarningManager.Instance.PopupWarning("チュートリアル中", "チュートリアルを終わらせましょう！");
				}
				return;
			}

			// お知らせ情報更新
			NwCmdGetNews cmd = NwManager.Instance.GetCmd<NwCmdGetNews>();
			// Switches to the news list only after the news request succeeds; the error callback
			// is empty, so a failed request leaves the player on this screen with no message.
			cmd.SetCallBack(
				() => { SequenceManager.Instance.CurSeq.ChangeSequence("NewsList"); },
				(err) => {
				}
			);
			cmd.ExecCmd(true, Seq_NewsList.viewedNewsIds(), true);
		});
	}

	//--------------------------
	// シリアルコードポップアップ
	static void SerialCode() {
		NwCommCheck.Instance.StartCommCheck(true, true, true, (status) => {
			if(status != NwCommCheck.STATUS.DONE_SUCCESS) {
				if(status == NwCommCheck.STATUS.DONE_ERROR_TUTORIAL) {
					WarningManager.Instance.PopupWarning("チュートリアル中", "チュートリアルを終わらせましょう！");
				}
				return;
			}        
			// Written inside the confirm callback, so it holds whatever the popup contains when
			// the player confirms.
			string	input_code = String.Empty;
			Pop_CodeInput.PopupForeground("シリアルコード入力", "", (_popup) => {
				// 入力コード、16桁以外ならエラー
				input_code = _popup.GetInput();
				// Only a non-empty code of exactly 16 characters is sent; for example, a
				// 15-character entry goes to the else branch and shows the invalid-code message.
				if(!String.IsNullOrEmpty(input_code) && input_code.Length == 16) {
					_popup.Close();

					// 入力されたコードが正規のコードかチェックする
					NwManager	nm = NwManager.Instance;
					NwCmdSerialCodeInput nc = nm.GetCmd<NwCmdSerialCodeInput>();
					nc.SetCallBack(
						() => {
							// A result of 0 means the code was accepted; the present-box alert
							// flag is then raised so the player sees the new reward.
							if(nc.result == 0){
								Pop_SystemMessage	window = Pop_SystemMessage.PopupForegroundMessage(Pop_SystemMessage.WindowType.Small_Message);
								window.AddButton(Pop_SystemMessage.ButtonType.Yes, "ＯＫ", () => {
									window.Close();
								}, SoundUtil.SE.SE_NA);
								window.Message("シリアルコード入力", "招待コードを受け付けました\nプレゼントBOXから\n招待特典を受けとてください");

								FlagManager.SetOtherFlag(OtherFlagList.NewAlert_Present, true);
							} else {
								// Results 1 to 4 each have their own message; any other nonzero
								// result keeps the generic rejection text.
								string	error = "コードが受け付けられませんでした";
								if(nc.result == 1)	error = "正しいコードを入力してください";
								if(nc.result == 2)	error = "このコードは使用されています";
								if(nc.result == 3)	error = "あなたは既にコードを送っています";
								if(nc.result == 4)	error = "このコードの期限が切れています";

								Pop_SystemMessage	window = Pop_SystemMessage.PopupForegroundMessage(Pop_SystemMessage.WindowType.Small_Message);
								window.AddButton(Pop_SystemMessage.ButtonType.Yes, "ＯＫ", () => {
									window.Close();
									// Pressing OK reopens the whole flow, including a fresh
									// connection check, so the player can try another code.
									SerialCode();
								}, SoundUtil.SE.SE_NA);
								window.Message("シリアルコード入力", error);
							}
						},
						(err) => {
							// A communication error uses the generic rejection text and offers the
							// same retry path.
							string	error = "コードが受け付けられませんでした";
							Pop_SystemMessage	window = Pop_SystemMessage.PopupForegroundMessage(Pop_SystemMessage.WindowType.Small_Message);
							window.AddButton(Pop_SystemMessage.ButtonType.Yes, "ＯＫ", () => {
								window.Close();
								SerialCode();
							}, SoundUtil.SE.SE_NA);
							window.Message("シリアルコード入力", error);
						}
					);
					nc.ExecCmd(input_code, true);
				} else {
					_popup.Close();
					string	error = "正しいコードを入力してください";
					Pop_SystemMessage	window = Pop_SystemMessage.PopupForegroundMessage(Pop_SystemMessage.WindowType.Small_Message);
					window.AddButton(Pop_SystemMessage.ButtonType.Yes, "ＯＫ", () => {
						window.Close();
						SerialCode();
					}, SoundUtil.SE.SE_NA);
					window.Message("シリアルコード入力", error);
				}
			}, "確認", 16, (_popup) => {
				// キャンセルボタン
				_popup.Close();
			}, "戻る");
		});
	}

	//--------------------------
	// ショップ
	static void Shop() {
		// Opens the item shop as a popup, so the settings screen stays behind it.
		Pop_ItemShop.PopupShopPage(false);
	}

	//--------------------------
	// オプション
	static void Option() {
		SequenceManager.Instance.CurSeq.ChangeSequence("Option");
	}

	//--------------------------
	// ゲーム招待
	static void Invite() {
		SequenceManager.Instance.CurSeq.ChangeSequence("Invite");
	}

	//--------------------------
	// ヘルプ
	static void Help() {
		SequenceManager.Instance.CurSeq.ChangeSequence("Help");
	}

	//--------------------------
	// 名前を変える
	static void ChangeName() {
		SequenceManager.Instance.CurSeq.ChangeSequence("NameEntry");
	}

	//--------------------------
	// サポート
	static void Support() {
		SequenceManager.Instance.CurSeq.ChangeSequence("Support");
	}

	//--------------------------
	// データ引継ぎ
	static void Inheritance() {
		SequenceManager.Instance.CurSeq.ChangeSequence("Inheritance");
	}

	//--------------------------
	// 利用規約
	static void Terms() {
		// Each legal or info page gets its URL from WebViewManager by kind and shows it in the web
		// view with a matching title.
		string url = WebViewManager.GetUrl(WebViewManager.KIND.TERMS_OF_USE);
		Seq_WebView.ShowWebView(url, "利用規約");
		return;
	}

	//--------------------------
	// プライバシーポリシー
	static void Policy() {
		string url = WebViewManager.GetUrl(WebViewManager.KIND.PRIVACY_POLICY);
		Seq_WebView.ShowWebView(url, "プライバシーポリシー");
		return;
	}

	//--------------------------
	// 資金決済法に基づく表示
	static void MoneyLaw() {
		string url = WebViewManager.GetUrl(WebViewManager.KIND.ACT_ON_SETTLEMENT);
		Seq_WebView.ShowWebView(url, "資金決済法に基づく表示");
		return;
	}

	//--------------------------
	// 特定商取引法に基づく表示
	static void SpecialLaw() {
		string url = WebViewManager.GetUrl(WebViewManager.KIND.COMMERCIAL_TRANSACTION_ACT);
		Seq_WebView.ShowWebView(url, "特定商取引法に基づく表示");
		return;
	}

	//--------------------------
	// コピーライト表示
	static void CopyRight() {
		string url = WebViewManager.GetUrl(WebViewManager.KIND.COPY_RIGHT);
		Seq_WebView.ShowWebView(url, "コピーライト");
		return;
	}

	//--------------------------
	// タイトルに戻る
	static void GotoTitle() {
		// Needs the live instance, because a coroutine can only run on a component.
		instance.GotoTitleSub();
	}
	void GotoTitleSub() {
		StartCoroutine(goto_title());
		return;
	}
	/// <summary>
	/// Fades out the music and the screen over one second, checking every frame until the fade
	/// ends. Only then does it hide the top status, bottom menu and background and switch to Title,
	/// so the teardown happens behind the fade.
	/// </summary>
	IEnumerator goto_title() {
		SoundUtil.FadeoutBGM(1.0f);

		FadeManager.Instance.FadeOut(null, 1.0f);
		while(FadeManager.Instance.IsFinish == false) yield return null;

		main.Instance.ShowTopStatus(false);
		main.Instance.ShowBottomMenu(false, true);
		main.Instance.HideBackGropund();
		main.Instance.DestroyBackGround();
		SequenceManager.Instance.CurSeq.ChangeSequence("Title");
	}

	//--------------------------
	// デバッグメニュー
	static void DebugMenu() {
		// Opens the debug options window centered at the origin.
		SequenceManager.Instance.OpenPopupFromSeqBase("WindowOptionDebug", new Vector3(0, 0, 0));
	}

	//--------------------------
	// デバッグウェブビュー
	static void Debug_WebView() {
		// Shows a large web view popup whose single button closes it.
		Pop_SystemMessage	popup = Pop_SystemMessage.PopupForegroundMessage(Pop_SystemMessage.WindowType.Large_WebView);
		popup.AddButton(Pop_SystemMessage.ButtonType.Yes, "閉じる", () => { popup.Close(); }, SoundUtil.SE.SE_NA);
		popup.WebView("http://dev.example/web/sample.php");
	}
}
