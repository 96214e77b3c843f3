/*
 * Runs the room screen. Start fixes saved flags, sets the depth of each row of models and shows
 * the menus, then starts the room talk unless a memory quest was set up. When the talk ends,
 * EventFinish either moves to "KoARoom" or saves and starts the BGM. It can then run a network
 * chain (connection check, two user-data updates, news check, optional web view, login bonus,
 * capacity check). The chain or its short path ends in ConnectFinish, which brings the buttons
 * back and sets the alert badges. is_ready_start_memory_quest holds back the talk, BGM and button
 * restore while the memory-quest flow runs. is_click_button blocks repeated menu taps until the
 * action ends or fails.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Seq_Room : SeqBase
{
	/// <summary>
	/// Read and cleared by EventFinish, so a value of true triggers the notice check only once.
	/// </summary>
	public static bool IsNoticeTiming = false;

	public RoomTalk talk;

	public Transform leftButton;
	public Transform rightButton;

	/// <summary>
	/// Rows of room models, Y1 to Y7. Start moves each one to a depth that depends on its row. Each
	/// array must be assigned, since a null array throws in that loop.
	/// </summary>
	public Transform[] Y1 = null;
	public Transform[] Y2 = null;
	public Transform[] Y3 = null;
	public Transform[] Y4 = null;
	public Transform[] Y5 = null;
	public Transform[] Y6 = null;
	public Transform[] Y7 = null;

	public GameObject alertMedal;
	public GameObject alertPhone;
	public GameObject alertPresent;
	public GameObject alertNotice;

	public TweenAlpha tw_black_panel;

	// debug
	public GameObject go_debug_button;

	//--- memory quest ---
	private bool is_ready_start_memory_quest = false;

	/// <summary>
	/// Set when a menu button is taken and cleared when its action ends or fails, so a second tap
	/// in the meantime is ignored.
	/// </summary>
	private bool is_click_button = false;

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}

	protected override void Start()
	{
		base.Start();
		
		{
			// 念のため
			HeroData.CorrectMaxMeat();

			// ねんのためのお知らせの消し忘れ防止
			if (FlagManager.GetOtherFlag(OtherFlagList.NewAlert_Medal))
			{
				List<MedalData.RowTotalBonus> list = MedalData.getReachingTotalBonus(true);
				if (list.Count == 0)
				{
					// 取得可能なメダルボーナスがないのに通知がついていたら補正して消しておく
					FlagManager.SetOtherFlag(OtherFlagList.NewAlert_Medal, false);
				}
			}
		}

		TutorialManager.Instance.RecoverEnhanceTutorial ();

		// ポップアップで消さないとempty object出るのに映像出るので
		{
			var p = gameObject.transform.localPosition;
			// Only z changes. x and y stay as they were.
			gameObject.transform.localPosition = new Vector3(p.x, p.y, 700);
		}

		// debug
		if (NwConfig.is_debug_mode && null != go_debug_button)
		{
			go_debug_button.SetActive (true);
		}

		CardDataLoaderManager.Instance.UnloadCardSet ();
		{
			// 段ごとにZ軸調整
			Transform[][] model_list = new Transform[][] { Y1, Y2, Y3, Y4, Y5, Y6, Y7 };
			for (int i = 0; i < model_list.Length; i++)
			{
				foreach (Transform obj in model_list[i])
				{
					Vector3 p = obj.localPosition;
					// Rows are counted in reverse: Y1 (i = 0) takes ModelPositionZ(6) and Y7 takes
					// ModelPositionZ(0).
					p.z = RoomPosition.ModelPositionZ(model_list.Length - i - 1);
					obj.localPosition = p;
				}
			}
		}

		// 念のため
		talk.gameObject.SetActive (true);
		main.Instance.ShowTopStatus (true, "マイルーム");
		main.Instance.ShowBottomMenu (true, false);
		// The memory quest's talk (GotoMemoryQuest, called as the room opens) has the talk window to itself.
		if (!is_ready_start_memory_quest) Init ();

		// backステートをリセットする
		SequenceManager.Instance.ResetBackSequence ();
	}

	private void Init(){
		talk.EventStart (EventFinish);
	}

	//============== 記憶クエストの会話終了後は別の演出が入ります ==============
	public bool GotoMemoryQuest()
	{
		//=== debug ===
		string quest_id = QuestData.GetStartMemoryQuest();
		Debug.Log(" --------- Start GotoMemoryQuest(): quest="+quest_id);
		//=============
		if (!string.IsNullOrEmpty(quest_id))
		{
			// The room BGM is not restarted while the flag is set. It comes back only through
			// StartRoomBGM on a "no" path.
			SoundUtil.FadeoutBGM(0.5f);

			// Start checks this flag to skip Init, and EventFinish and ConnectFinish check it to
			// skip the BGM and the button slide.
			is_ready_start_memory_quest = true;
			// 表示がダサいので右下のメニューを調整
			leftButton.transform.localPosition = new Vector3(-210, 0, 0);
			// The corner buttons move aside for the talk. The "no" paths slide them back to zero.
			rightButton.transform.localPosition = new Vector3(200, 0, 0);
			main.Instance.ShowBottomMenu (true, false);

			// Order of events: the memory talk ends, the confirm popup opens, then the meat window
			// opens. "Yes" on both starts the light effect and the tower. "No" on either restores
			// the room.
			talk.MemoryEventStart(quest_id, () => {
				//--------------------------
				// 記憶クエストダイアログ開く
				//--------------------------
				Pop_MemoryQuestConfirm popup = SequenceManager.Instance.OpenPopupFromSeqBase("MemoryQuestConfirm", new Vector3 (0f, 0f, 0f), this).GetComponent<Pop_MemoryQuestConfirm>();
				popup.Init(QuestData.getRowData(quest_id), () => {
					//---
					// 肉が足りているかどうかチェック
					//---
					ItemManager.OpenMeatEatWindow(QuestData.getRowData(quest_id).use_meat, () => {
						// はい
						MemoryEventFinish();
					}, () => {
						// いいえ
						// いいえなら元の表示に戻す
						StartCoroutine(IEnums.MovePosition(leftButton, Vector3.zero, 15));
						// Both "no" branches undo the same things: button slide, bottom menu, the
						// flag and the BGM. That lets the room go on as normal.
						StartCoroutine(IEnums.MovePosition(rightButton, Vector3.zero, 15));
						main.Instance.ShowBottomMenu (true, true);
						is_ready_start_memory_quest = false;

						// start room bgm
						StartCoroutine(StartRoomBGM());
					});
				}, () => {
					// いいえ
					// いいえなら元の表示に戻す
					StartCoroutine(IEnums.MovePosition(leftButton, Vector3.zero, 15));
					StartCoroutine(IEnums.MovePosition(rightButton, Vector3.zero, 15));
					main.Instance.ShowBottomMenu (true, true);
					is_ready_start_memory_quest = false;

					// start room bgm
					StartCoroutine(StartRoomBGM());
				});
			});
			// True means the memory-quest flow has begun. False means there was no quest id and
			// nothing changed.
			return true;
		}
		return false;
	}

	//============== データチェックしたり他の処理をしたり ==============
	private void EventFinish ()
	{
		// 記憶を思い出したら記憶シーケンスへ
		if (FlagManager.GetOtherFlag (OtherFlagList.RememberMemoryNow))
		{
			// This branch skips the save, BGM and network steps.
			ChangeSequence("KoARoom");
		}
		else
		{
			// セーブ
			SaveDataManager.saveStatus();

			// BGM 再生
			if (!is_ready_start_memory_quest)
			{
				// While a memory quest is pending, the BGM stays faded out.
				StartCoroutine(StartRoomBGM());
			}

			if (IsNoticeTiming)
			{
				// Cleared before the check runs, so another talk ending does not repeat it.
				IsNoticeTiming = false;
				// お知らせ強制更新チェックを行う
				CheckNotice();
			}
			else
			{
				// Without a notice check, the room goes straight to the tutorial message and
				// badges.
				ConnectFinish ();
			}
		}

	}

	//==============================
	private IEnumerator StartRoomBGM()
	{
		// BGM choice: bgm007 once event "A19088" is cleared, ROOM before that.
		if (!FlagManager.IsEventCleared("A19088"))
		{
			// The 1 second fade and wait happen only if a different track is playing. If the track
			// is already playing, PlayBGM is called at once.
			if (SoundUtil.PlayingBGM != (int)SoundUtil.BGM.ROOM)
			{
				SoundUtil.FadeoutBGM(1);
				yield return new WaitForSeconds(1);
			}
			SoundUtil.PlayBGM(SoundUtil.BGM.ROOM, true);
		}
		else
		{
			if (SoundUtil.PlayingBGM != (int)SoundUtil.BGM.bgm007)
			{
				SoundUtil.FadeoutBGM(1);
				yield return new WaitForSeconds(1);
			}
			SoundUtil.PlayBGM(SoundUtil.BGM.bgm007, true);
		}
	}

	//============== 記憶クエストの会話終了後は別の演出が入ります ==============
	private void MemoryEventFinish()
	{
		StartCoroutine(StartMemoriQuestEffect());
	}
	// 最後だけ光らせて移動する
	private IEnumerator StartMemoriQuestEffect()
	{
		// 左上下を非表示
		main.Instance.ShowTopStatus(false, null);
		// Hides the status bar and bottom menu so only the effect shows.
		main.Instance.ShowBottomMenu (false, true);

		// 光らせる上にかぶせるフェードイン・アウト
		if (null != tw_black_panel)
		{
			// Fades the black panel from clear to opaque over 1 second while the model glows.
			tw_black_panel.from = 0.0f;
			tw_black_panel.to	= 1.0f;
			tw_black_panel.duration = 1.0f;
			tw_black_panel.PlayForward ();
		}

		// エフェクト光らせる
		RoomTalkModel model = talk.GetModel ("H001");
		// The casting animation starts after the model's current animation ends.
		model.WaitAnimation (() => {
			model.Anim (ModelAnim.EventCasting);
		});
		SoundUtil.soundUtil.PlaySe (SoundUtil.SE.se122);

		// 少し待ってから移動
		yield return new WaitForSeconds (2.0f);
		// The quest id is looked up again after the wait, not passed in from GotoMemoryQuest.
		string quest_id = QuestData.GetStartMemoryQuest();
		main.Instance.GotoTower(quest_id, true, false);
	}

	// 全体お知らせの更新
	private void CheckNotice()
	{
		// ネットワーク通信用のチェック
		NwCommCheck.Instance.StartCommCheck (false, false, false, (NwCommCheck.STATUS _status) => {
			// Maintenance shows a warning and ends the flow here. Any other failure goes to
			// CapacityCheck, which then runs ConnectFinish.
			if (NwCommCheck.STATUS.DONE_SUCCESS != _status)
			{
				if (NwCommCheck.STATUS.DONE_ERROR_MAINTENANCE == _status){
					WarningManager.Instance.PopupWarning("サーバーメンテナンス中","申し訳ございません\n時間をおいて再接続を\nお試しください。");
				}else{
					CapacityCheck();
				}
				return;
			}else
			{
				// Each command gets its callbacks before ExecCmd. P1 success runs P2, P2 success
				// runs the news check, and any error at any step goes to LoginBonus.
				NwCmdUserDataUpdateV2P1 p1 = NwManager.Instance.GetCmd<NwCmdUserDataUpdateV2P1>();
				p1.SetCallBack(() => {
					NwCmdUserDataUpdateV2P2 p2 = NwManager.Instance.GetCmd<NwCmdUserDataUpdateV2P2>();
					p2.SetCallBack(() =>
					{
						NwCmdCheckNews cmd = NwManager.Instance.GetCmd<NwCmdCheckNews>();
						cmd.SetCallBack(() =>
						{
							// プレゼントがあるかどうか
							if (cmd.is_present > 0)
							{
								FlagManager.SetOtherFlag(OtherFlagList.NewAlert_Present, true);
							}

							// 更新情報
							// WebViewを出す
							if (!string.IsNullOrEmpty(cmd.news_url))
							{
								// 見てたら出さない
								int[] viewed_list = Seq_NewsList.viewedNewsIds();
								// Linear search of the news ids already seen.
								bool hit = false;
								foreach (int key in viewed_list){
									if (key == cmd.news_url_id)
									{
										hit = true;
										break;
									}
								}

								// News not yet seen opens in a web view. LoginBonus waits until
								// the close button is pressed.
								if (!hit)
								{
									Pop_SystemMessage popup = Pop_SystemMessage.PopupForegroundMessage(Pop_SystemMessage.WindowType.Large_WebView, null);
									popup.AddButton(Pop_SystemMessage.ButtonType.Yes, "閉じる", () => {
										popup.Close();
										LoginBonus();
									}, SoundUtil.SE.SE_NA);
									string url = WebViewManager.GetUrl(WebViewManager.KIND.INFORMATION, cmd.news_url);
									popup.WebView(url);

									// Marked as seen as soon as the popup opens, so it is not
									// shown on the next check.
									Seq_NewsList.Viewed(cmd.news_url_id);
								}else{
									// ログインボーナス
									LoginBonus();
								}
							}else{
								// ログインボーナス
								LoginBonus();
							}
						}
						, (NetworkError err) => {
							// ログインボーナス
							LoginBonus();
						});
						cmd.ExecCmd(false, Seq_NewsList.viewedNewsIds(), true);
					}
					, (NetworkError err) => {
						// ログインボーナス
						LoginBonus();
					});
					p2.ExecCmd(true, true);
				}
				, (NetworkError err) => {
					// ログインボーナス
					LoginBonus();
				});
				p1.ExecCmd(true, true);
			}
		}, true);
	}

	//----------------------------
	// 強制更新良いよって言われなかった場合ここ通ります.
	// 容量オーバーチェック
	//----------------------------
	private void CapacityCheck()
	{
		// 容量ハンドリング(デフォルトゴニョゴニョ)
		ItemManager.OpenCapacityOverWindow();
		// ConnectFinish runs right after the window is asked to open. It does not wait for the
		// window to close.
		ConnectFinish ();
	}

	//----------------------------
	// ログインボーナスハンドリング
	//----------------------------
	private void LoginBonus()
	{
		NwCmdLoginBonus cmd = NwManager.Instance.GetCmd<NwCmdLoginBonus>();
		cmd.SetCallBack(() =>
		{
			// Status 1 sets the present alert and shows the bonus popup. CapacityCheck then runs
			// from the popup's callback. Any other status goes straight to CapacityCheck.
			if (1 == cmd.status)
			{
				FlagManager.SetOtherFlag(OtherFlagList.NewAlert_Present, true);
				// あたり
				// ログインボーナス
				GameObject popup = SequenceManager.Instance.OpenPopupFromSeqBase("WindowLoginBonus", new Vector3(0, 0, 0));
				if (null != popup)
				{
					Pop_LoginBonus pop_lbonus = popup.GetComponent<Pop_LoginBonus>();
					if (null != pop_lbonus)
					{
						pop_lbonus.Init(() => {
							// 容量ハンドリング(デフォルトゴニョゴニョ)
							CapacityCheck();
						});
					}
				}

			}else{
				// 容量ハンドリング(デフォルトゴニョゴニョ)
				CapacityCheck();
			}

			//--------
			//ここからデバイストークン送ってしまうと nightly ビルドの早期覚醒バーストしたプレイヤーも
			// ノーマルビルド読み込んだ時に開放通知のPUSHを受けてしまう。S.PAだとPUSHメッセージ受け入れ皿が無いから落ちる
			//--------
			PushNotifyManager.Instance.GetDeviceToken (() => {
			});
		}
		, (NetworkError err) => {
			// 容量ハンドリング(デフォルトゴニョゴニョ)
			CapacityCheck();
		});
		// The device token is requested only from the success callback, never after an error.
		cmd.ExecCmd(true);
	}

	// 通信終わって特に何もない時は、ここで仕切り直し
	public void ConnectFinish ()
	{
		// Runs after the my-room tutorial message, so the buttons and badges appear only once that
		// step ends.
		TutorialManager.Instance.StartTutorialMessage (TutorialManager.SCENE.MY_ROOM, -1, (TutorialManager.SCENE _scene) => {
			bool isTutorialFinished = FlagManager.GetOtherFlag (OtherFlagList.TutorialFinished);

			if (!is_ready_start_memory_quest)
			{
				StartCoroutine(IEnums.MovePosition(leftButton, Vector3.zero, 15));
				StartCoroutine(IEnums.MovePosition(rightButton, Vector3.zero, 15));
				main.Instance.ShowBottomMenu ();
			}
			
			// A badge shows only when the tutorial is finished and its alert flag is set.
			alertMedal.SetActive(isTutorialFinished && FlagManager.GetOtherFlag(OtherFlagList.NewAlert_Medal));
			alertPhone.SetActive(isTutorialFinished && FlagManager.GetOtherFlag(OtherFlagList.NewAlert_Phone));
			alertPresent.SetActive(isTutorialFinished && FlagManager.GetOtherFlag(OtherFlagList.NewAlert_Present));
			alertNotice.SetActive(isTutorialFinished && FlagManager.GetOtherFlag(OtherFlagList.NewAlert_Notice));
			
			// チュートリアル中は無反応にする
			if (!isTutorialFinished)
			{
				// Each badge is expected to sit under a UIButton. Its parent button is disabled
				// while the tutorial runs.
				alertMedal.transform.parent.GetComponent<UIButton>().isEnabled = false;
				alertPhone.transform.parent.GetComponent<UIButton>().isEnabled = false;
				alertPresent.transform.parent.GetComponent<UIButton>().isEnabled = false;
				alertNotice.transform.parent.GetComponent<UIButton>().isEnabled = false;
			}
		});
	}
	
	/**** メニューボタン ****/


	//============================================
	// フォン
	//============================================
	public void PhoneButton()
	{
		if( is_click_button )
		{
			// 連打対策
			return;
		}
		is_click_button = true;

		// 文章が終わるの待ってから移動する
		StartCoroutine(IEnums.WaitFlag(() => {return !talk.NowReading;}, () =>{
			ChangeSequence ("PhoneSelect");
			FlagManager.SetOtherFlag(OtherFlagList.NewAlert_Phone, false);
			is_click_button = false;
		}));
	}

	//============================================
	//メダル交換
	//============================================
	public void MedalButton()
	{
		if( is_click_button )
		{
			// 連打対策
			return;
		}
		is_click_button = true;
		// メダル交換
		// 特にデータ隠れないので通信しない

		ChangeSequence ("MedalTradeList");
		// The lock is freed right after the change because nothing runs in the background.
		is_click_button = false;
	}

	//============================================
	// プレゼントBOX
	//============================================
	public void PresentButton()
	{
		if( is_click_button )
		{
			// 連打対策
			return;
		}
		is_click_button = true;

		// ネットワーク通信用のチェック
		NwCommCheck.Instance.StartCommCheck (true, true, true, (NwCommCheck.STATUS _status) => {
			if (NwCommCheck.STATUS.DONE_SUCCESS != _status)
			{
				is_click_button = false;
				return;
			}

			// The lock stays set while the coroutine runs and is freed on each of its exits.
			StartCoroutine(GetPresentList());
		}, true);
	}
	
	/// <summary>
	/// Runs three server commands in order, polling each frame until its callback arrives. Any
	/// error frees the lock and ends without changing the scene. It then checks the saved presents
	/// against the server list. If any are put back, it runs the whole pass again until nothing
	/// changes, then opens "PresentBox".
	/// </summary>
	IEnumerator GetPresentList()
	{
		bool is_check_ok = false;
		while (!is_check_ok)
		{
			is_check_ok = true;

			{
				// 通信終わりフラグ
				bool is_comm_finish = false;
				// エラー時のフラグ
				bool is_comm_error = false;


				// ユーザー通貨関連データアップデート
				is_comm_finish = false;
				is_comm_error = false;
				NwCmdUserDataUpdateV2P1 cmd_update = NwManager.Instance.GetCmd<NwCmdUserDataUpdateV2P1>();
				cmd_update.SetCallBack(() => { 
					is_comm_finish = true;
				}
				, (NetworkError err) => { 
					is_comm_error = true;
				});
				cmd_update.ExecCmd(true, true);

				// 通信終わるの待つ
				while (!is_comm_finish && !is_comm_error)
				{
					yield return null;
				}

				// 通信エラー
				if (is_comm_error)
				{
					is_click_button = false;
					yield break;
				}
			}


			{
				// 通信終わりフラグ
				bool is_comm_finish = false;
				// エラー時のフラグ
				bool is_comm_error = false;


				// ユーザー通貨関連データアップデート
				is_comm_finish = false;
				is_comm_error = false;
				NwCmdUserDataUpdateV2P2 cmd_update = NwManager.Instance.GetCmd<NwCmdUserDataUpdateV2P2>();
				cmd_update.SetCallBack(() => { 
					is_comm_finish = true;
				}
				, (NetworkError err) => { 
					is_comm_error = true;
				});
				cmd_update.ExecCmd(true, true);

				// 通信終わるの待つ
				while (!is_comm_finish && !is_comm_error)
				{
					yield return null;
				}

				// 通信エラー
				if (is_comm_error)
				{
					is_click_button = false;
					yield break;
				}
			}


			NwCmdPresentBoxGetList cmd_get = null;
			{
				// 通信終わりフラグ
				bool is_comm_finish = false;
				// エラー時のフラグ
				bool is_comm_error = false;


				//--- バック通信 ---
				is_comm_finish = false;
				is_comm_error = false;
				cmd_get = NwManager.Instance.GetCmd<NwCmdPresentBoxGetList>();
				cmd_get.SetCallBack(() => { 
					is_comm_finish = true;
				}
				, (NetworkError err) => { 
					is_comm_error = true;
				});
				cmd_get.ExecCmd(true, true);

				// 通信終わるの待つ
				while (!is_comm_finish && !is_comm_error)
				{
					yield return null;
				}

				// 通信エラー
				if (is_comm_error)
				{
					is_click_button = false;
					yield break;
				}
			}

			// 通信結果
			List<Seq_PresentBox.PresentData> saved_data = Seq_PresentBox.GetSaveData();
			// The list is reversed so that the backward loop visits the original order from the
			// front, while RemoveAt keeps the earlier indices valid. Example: [A, B, C] becomes
			// [C, B, A], and the loop visits A, B, C.
			saved_data.Reverse();

			List<NwCmdPresentBoxGetList.Present> response = cmd_get.present_box;

			for (int i = saved_data.Count - 1; i >= 0; i--)
			{
				NwCmdPresentBoxGetList.Present data = response.Find(
					(NwCmdPresentBoxGetList.Present _data) => { return saved_data[i].box_id == _data.id; });

				// Only entries the server no longer lists and that were never received are
				// handled.
				if (data == null && string.IsNullOrEmpty(saved_data[i].received_date))
				{
					ItemData.ITEM_KIND kind = ItemData.IdToKind(saved_data[i].item_id);
					//これで不正IDや、'5:ルビー'全損のどちらも表示されなくなる。（不正IDが大量にあったらダメかもしれないが）
					if (kind != ItemData.ITEM_KIND.NONE && kind != ItemData.ITEM_KIND.EMPTY)
					{
						// A valid item is put back as a present and taken out of the save.
						// Clearing is_check_ok forces another fetch.
						ItemManager.addPresentData(saved_data[i].item_id, saved_data[i].count, saved_data[i].title, saved_data[i].description);
						saved_data.RemoveAt(i);
						is_check_ok = false;
					}
					else
					{
						// NONE or EMPTY items are dropped without a repeat pass.
						saved_data.RemoveAt(i);
					}
				}
			}

			if (!is_check_ok)
			{
				// バック挿入後セーブ
				saved_data.Reverse();
				// The list is turned back to its original order before saving. It is saved only on
				// passes where an item was put back.
				Seq_PresentBox.DataSave(saved_data);
			}
		}
		ChangeSequence ("PresentBox");
		is_click_button = false;
	}

	//============================================
	//みんなのお知らせ
	//============================================
	public void NoticeButton()
	{
		if( is_click_button )
		{
			// 連打対策
			return;
		}
		is_click_button = true;

		// ネットワーク通信用のチェック
		NwCommCheck.Instance.StartCommCheck (true, true, true, (NwCommCheck.STATUS _status) => {
			if (NwCommCheck.STATUS.DONE_SUCCESS != _status)
			{
				// A tutorial status shows a warning. Every failure frees the lock.
				if (NwCommCheck.STATUS.DONE_ERROR_TUTORIAL == _status)
				{
					WarningManager.Instance.PopupWarning ("チュートリアル中", "チュートリアルを終わらせましょう！");
				}
				is_click_button = false;
				return;
			}
			NwCmdGetNews cmd = NwManager.Instance.GetCmd<NwCmdGetNews>();
			cmd.SetCallBack(() => {
				// The change goes through the current sequence held by SequenceManager.
				SequenceManager.Instance.CurSeq.ChangeSequence("NewsList");
				is_click_button = false;
			},
			(NetworkError err) => {
				is_click_button = false;
			});
			cmd.ExecCmd(true, Seq_NewsList.viewedNewsIds(), true);
		}, true);
	}

	//============== デバッグボタン ==============
	public void DebugButton()
	{
		SequenceManager.Instance.OpenPopupFromSeqBase ("RoomScriptDebugButton", Vector3.zero);
	}

	//============== 場面遷移用デバッグスクリプト ==============
	public void TalkStart(string id)
	{
		// 表示がダサいので右下のメニューを調整
		leftButton.transform.localPosition = new Vector3(-210, 0, 0);
		// Same corner-button shift as the memory-quest flow, before a talk chosen by id. When it
		// ends, it runs EventFinish like a normal talk.
		rightButton.transform.localPosition = new Vector3(200, 0, 0);
		main.Instance.ShowBottomMenu (true, false);

		talk.Load (id, EventFinish);
	}

	//============== 会話イベント開始(デバッグ) ==============
	public void Debug_EventStart()
	{
		// 表示がダサいので右下のメニューを調整
		leftButton.transform.localPosition = new Vector3(-210, 0, 0);
		// Restarts the normal room talk with the same button shift, ending in EventFinish.
		rightButton.transform.localPosition = new Vector3(200, 0, 0);
		main.Instance.ShowBottomMenu (true, false);

		talk.EventStart(EventFinish);
	}
}
