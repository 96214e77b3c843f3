/*
 * Bottom navigation bar that slides in and out of view and turns taps on its five buttons into
 * screen changes. Awake parks the bar below the screen, fixes the button order and binds each
 * button's click handler. The quest and gacha buttons first pass the capacity window and a network
 * check, then run server commands before switching screens. Show starts a slide whose enumerator
 * is stepped by hand in Update, and sets the buttons' enabled state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BottomMenu : MonoBehaviour {
	bool isShow;
	/// <summary>
	/// Slide enumerator stepped once per frame by Update rather than by StartCoroutine. It is null
	/// when idle, and a new Show call replaces it so the earlier slide stops advancing.
	/// </summary>
	IEnumerator moving;
	public const int BOTTOM_MENU_HEIGHT = 130;
	public UIButton koaButton;
	public UIButton roomButton;
	public UIButton questButton;
	public UIButton gachaButton;
	public UIButton settingButton;
	public Transform mover;
	public UISprite koaAlert;

	/// <summary>
	/// Fixed order koa, room, quest, gacha, setting; EnableButtonSep indexes its array in this
	/// order.
	/// </summary>
	UIButton[] buttons;

	/// <summary>
	/// Does nothing if next is already the current prefab. Otherwise the switch is queued through
	/// IEnums.NextFrame and goes to the open popup if there is one, else to the current sequence;
	/// changed runs right after the switch.
	/// </summary>
	void ChangeSequence( string next, Action changed = null )
	{
		if( SequenceManager.Instance.CurPrefabName == next ) {
			return;
		}

		StartCoroutine( IEnums.NextFrame( () => {
			if( SequenceManager.Instance.CurPopup) {
				SequenceManager.Instance.CurPopup.ChangeSequence(next);
			} else {
				SequenceManager.Instance.CurSeq.ChangeSequence(next);
			}
			if( null != changed ) {
				changed();
			}
		}));
	}

	void Awake() {

		// Starts hidden one bar height below the shown position of zero.
		mover.localPosition = new Vector3( 0, -BOTTOM_MENU_HEIGHT, 0);

		buttons = new UIButton[]{ koaButton, roomButton, questButton, gachaButton, settingButton };

		EventDelegate.Set( koaButton.onClick, () => {
			ChangeSequence("KoARoom");
		} );

		EventDelegate.Set( roomButton.onClick, () => {
			ChangeSequence("MyRoom");
		} );

		EventDelegate.Set( questButton.onClick, () => {
			// Guard here too, because the capacity window and network check would otherwise run
			// even when the quest map is already open.
			if( SequenceManager.Instance.CurPrefabName == "QuestMap") {
				return;
			}
			ItemManager.OpenCapacityOverWindow(() => {
				NwCommCheck.Instance.StartCommCheck(false, true, true, (NwCommCheck.STATUS _status) => {
					// A maintenance error shows a warning, the AB error does nothing, and any
					// other failure still goes to quest select.
					if (_status != NwCommCheck.STATUS.DONE_SUCCESS)
					{
						if (_status == NwCommCheck.STATUS.DONE_ERROR_MAINTENANCE)
						{
							WarningManager.Instance.PopupWarning("サーバーメンテナンス中", "申し訳ございません\n時間をおいて再接続を\nお試しください。");
						}
						else if (_status == NwCommCheck.STATUS.DONE_ERROR_AB)
						{
						}
						else
						{
							GotoQuestSelect();
						}
						return;
					}

					NwCmdLimitedQuestGet cmd = NwManager.Instance.GetCmd<NwCmdLimitedQuestGet>();
					// Success and failure both lead to quest select, so a failed limited-quest
					// fetch does not block the map.
					cmd.SetCallBack(
						() => {
							GotoQuestSelect();
						},
						(dmy) => {
							GotoQuestSelect();
						}
					);
					cmd.ExecCmd(false);
				}, true);
			}, null);
		} );

		EventDelegate.Set( gachaButton.onClick, () => {
			ItemManager.OpenCapacityOverWindow(() => {
				NwCommCheck.Instance.StartCommCheck(false, true, true, (NwCommCheck.STATUS _status) => {
					if (_status != NwCommCheck.STATUS.DONE_SUCCESS)
					{
						switch (_status)
						{
							case NwCommCheck.STATUS.DONE_ERROR_AB:
								break;

							case NwCommCheck.STATUS.DONE_ERROR_APP_VER:
								break;

							case NwCommCheck.STATUS.DONE_ERROR_MAINTENANCE:
								WarningManager.Instance.PopupWarning("サーバーメンテナンス中", "申し訳ございません\n時間をおいて再接続を\nお試しください。");
								break;

							case NwCommCheck.STATUS.DONE_ERROR_TUTORIAL:
								WarningManager.Instance.PopupWarning("チュートリアル中", "チュートリアルを終わらせましょう！");
								break;

							default:
								WarningManager.Instance.PopupWarning("通信エラー", "電波のよいところで\n再度お試しください。");
								break;
						}
						return;
					}

					// Runs the two user-data updates in sequence, P1 then P2, before opening the
					// gacha menu; any failed network check returns before either runs.
					NwCmdUserDataUpdateV2P1 cmd = NwManager.Instance.GetCmd<NwCmdUserDataUpdateV2P1>();
					cmd.SetCallBack(() => {
						NwCmdUserDataUpdateV2P2 cmd2 = NwManager.Instance.GetCmd<NwCmdUserDataUpdateV2P2>();
						cmd2.SetCallBack(() => {
							// ガチャメニューへ
							ChangeSequence("GachaMenu");
						}, null);
						cmd2.ExecCmd(true);
					},null);
					cmd.ExecCmd(true);
				}, true);
			}, null);
		} );

		EventDelegate.Set( settingButton.onClick, () => {
			ChangeSequence("Setting");
		} );
	}

	public void Show( bool show, bool isEnable)
	{
		// Hiding forces the buttons off at once; showing enabled turns them on only when the slide
		// completes, so they can't be tapped mid-slide.
		if( false == show ) {
			isEnable = false;
		}

		if( isEnable == false ) {
			EnableButton( false );
		}

		isShow = show;
		if (isShow) {
			moving = IEnums.WaitCoroutine( IEnums.MovePosition(mover, new Vector3( 0, 0, 0 ), 10), () => {
				EnableButton( isEnable );
				moving = null;
			} );
		} else {
			moving = IEnums.WaitCoroutine( IEnums.MovePosition(mover, new Vector3( 0, -BOTTOM_MENU_HEIGHT, 0 ), 10), () => {
				moving = null;
			} );
		}

		updateAlert();
	}

	/// <summary>
	/// 下部メニューの表示要求
	/// </summary>
	/// <param name="show">表示?非表示</param>
	/// <param name="isEnable">ボタン押下可能?不可能</param>
	public void Show(bool show, bool[] isEnable)
	{
		if( false == show ) {
			EnableButton( false );
		}

		isShow = show;
		if (isShow) {
			moving = IEnums.WaitCoroutine( IEnums.MovePosition(mover, new Vector3( 0, 0, 0 ), 10), () => {
				EnableButtonSep( isEnable );
				moving = null;
			} );
		} else {
			moving = IEnums.WaitCoroutine( IEnums.MovePosition(mover, new Vector3( 0, -BOTTOM_MENU_HEIGHT, 0 ), 10), () => {
				moving = null;
			} );
		}

		updateAlert();
	}

	/// <summary>
	/// The koa alert badge is visible when either the equip box or the item box new-alert flag is
	/// set.
	/// </summary>
	public void updateAlert()
	{
		koaAlert.cachedGameObject.SetActive( FlagManager.GetOtherFlag(OtherFlagList.NewAlert_EquipBox ) || FlagManager.GetOtherFlag(OtherFlagList.NewAlert_ItemBox ) );
	}

	void Update() {
		// When MoveNext returns false the slide has finished and the field is cleared.
		if( ( moving != null ) && ( !moving.MoveNext() ) ) {
			moving = null;
		}
	}

	public void EnableButton(bool is_enable)
	{
		foreach (UIButton button in buttons)
		{
			button.isEnabled = is_enable;
		}
	}
	public void EnableButtonSep(bool[] is_enable)
	{
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].isEnabled = is_enable[i];
		}
	}

	/// <summary>
	/// Checks again, because the screen may have changed while the server calls were running.
	/// </summary>
	void GotoQuestSelect()
	{
		// まだ切り変わっていなければ切り変える
		if( SequenceManager.Instance.CurPrefabName != "QuestMap") {
			main.Instance.ToQuestMap();
		}
	}

}
