/*
 * Offers to spend gems to refill guts and keep a failing quest going. Init fills the message with
 * the cost and wires two buttons. No opens a confirmation popup. Yes opens a buy-gems popup when
 * the local gem count is short, and otherwise sends a use-gem command. _on_finish is passed to the
 * follow-up popup or called directly, except after a network failure, which returns to the title.
 */
using UnityEngine;


public class Pop_DungeonContinue : SeqPopup {
	//コンティニュー課金額
	public static int NEED_GEM_FOR_CONTINUE = 100;

	/// <summary>
	/// {0} is filled with NEED_GEM_FOR_CONTINUE in Init.
	/// </summary>
	private string message = "このままでは探索に失敗してしまいます！" + "\n\n" +
		"ジェムを{0}個使用して、" + "\n" +
		"ガッツを満タンにすることができます。" + "\n\n" +
		"クエストを続けますか？";


	protected override void Start() {
		base.Start();
	}

	protected override void OnDestroy() {
		base.OnDestroy();
	}

	protected override void Update() {
		base.Update();
	}

	//Initialize
	public void Init(System.Action _on_finish) {
		GameObject win_obj = this.gameObject;

		//メッセージ変更
		GameObject msg_obj = Util.Find(win_obj, "Message", false);
		if(null != msg_obj) {
			UILabel msg_lbl = msg_obj.GetComponent<UILabel>();
			if(null != msg_lbl) {
				// "d" prints the plain integer, so 100 shows as "100".
				msg_lbl.text = string.Format(message, NEED_GEM_FOR_CONTINUE.ToString("d"));
			}
		}

		//NO
		UI_Utils.SetButton(win_obj, "Buttons/01_No", () => {
			StartCoroutine(main.Instance.DelayAction(() => {
				GameObject popup_obj = SequenceManager.Instance.OpenPopupFromPopup("WindowDungeonContinueNoConfirm", new Vector3(0f, 0f, 0f), this);
				if(null != popup_obj) {
					Pop_DungeonContinueNoConfirm confirm_win = popup_obj.GetComponent<Pop_DungeonContinueNoConfirm>();
					if(null != confirm_win) {
						confirm_win.Init(_on_finish);
					} else {
						if(null != _on_finish) {
							_on_finish();
						}
					}
				} else {
					if(null != _on_finish) {
						_on_finish();
					}
				}
				// Closes this popup after opening the follow-up from it.
				Close();
			}));
		});

		//YES
		UI_Utils.SetButton(win_obj, "Buttons/02_Yes", () => {
			StartCoroutine(main.Instance.DelayAction(() => {
				// Checks the locally held gem count before any request is made.
				if(HeroData.userData.gem < NEED_GEM_FOR_CONTINUE) {
					GameObject popup_obj = SequenceManager.Instance.OpenPopupFromPopup("WindowDungeonContinueBuyItem", new Vector3(0f, 0f, 0f), this);
					if(null != popup_obj) {
						Pop_DungeonContinueBuyItem buy_win = popup_obj.GetComponent<Pop_DungeonContinueBuyItem>();
						if(null != buy_win) {
							buy_win.Init(_on_finish);
						} else {
							if(null != _on_finish) {
								_on_finish();
							}
						}
					} else {
						if(null != _on_finish) {
							_on_finish();
						}
					}
				} else {
					//使用通信
					NwCmdUseGem gemPro = NwManager.Instance.GetCmd<NwCmdUseGem>();
					gemPro.SetCallBack(
						delegate() {
							// Error 0 applies the server's gem count, refills guts to guts_max,
							// saves and plays the effect. Any other code shows a warning and then
							// finishes.
							if(gemPro.responce_error == 0) {
								//通信結果反映
								//ジェム更新
								HeroData.setGem(gemPro.responce_gem_count);
								//ガッツ MAXまで回復 HUD更新
								main.Instance.StartCoroutine(TowerHUD.towerHUD.animGutsGauge(HeroData.userData.guts_max));
								//ゲームデータ保存
								SaveDataManager.saveStatus();

								//SE再生
								SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se124, false);

								//調査で回復処理実行
								if(Battle3DManager.IsBattle) {
									//回復アイテム使用
									Battle3DManager.Instance.battle_hero_manager.StartRecoverEffect();
								}

								if(null != _on_finish) {
									_on_finish();
								}
							} else {
								WarningManager.Instance.PopupWarning(string.Empty, "ジェムが足りません！", 0, true, (error) => {
									if(null != _on_finish) {
										_on_finish();
									}
								}, false);
							}
						},
						delegate(NetworkError err) {
							// A failed connection skips _on_finish and changes the sequence to the
							// title screen.
							WarningManager.Instance.PopupWarning(string.Empty, "通信できませんでした。\nタイトル画面に戻ります", 0, true, (error) => {
								SequenceManager.Instance.ChangeSequence("Title", false);
							}, false);
						}
					);
					gemPro.ExecCmd(
						2,
						Pop_DungeonContinue.NEED_GEM_FOR_CONTINUE,
						HeroData.userData.item_capacity,
						ItemManager.getMeatItemCnt(true),
						true
					);
				}

				Close();
			}));
		});

		//位置初期化
		Vector3 leftmost = main.Instance.main_camera.ScreenToWorldPoint(new Vector3((AspectLayout.ScreenWidth / 2f), (AspectLayout.ScreenWidth / 2f), 0));
		this.transform.position = leftmost;
	}
}
