/*
 * Dungeon menu popup with buttons to view items, exit the dungeon and toggle a debug one-hit-kill
 * option. The item popup opens on top of the menu with no callback. The exit popup gets
 * OnExitDungeon, which closes the menu and tells Seq_Adventure whether the run ended in success or
 * failure. Both the close button and the debug toggle call
 * Seq_Adventure.Instance.OnMenuWindowClose after closing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
//====================================================================================
//ダンジョンメニュー
//====================================================================================
public class Pop_DungeonMenu : SeqPopup {
	public GameObject go_debug_button;
	protected override void Start () {
		base.Start ();
		Init();
	}
	protected override void OnDestroy () {
		//基底クラスのOnDestroyを呼び出します
		base.OnDestroy ();
	}

	protected override void Update () {
		base.Update ();
	}

	private void Init(){
		if (NwConfig.is_debug_mode && null != go_debug_button) {
			go_debug_button.SetActive (true);
		}

		GameObject go = this.gameObject;
		UI_Utils.SetButton (go, "ButtonClose/Button",	delegate {
			Debug.Log("cancel");
			StartCoroutine( main.Instance.DelayAction( delegate { 
				Close();
				Seq_Adventure.Instance.OnMenuWindowClose();
			} ) );

		});
		UI_Utils.SetButton (go, "Contents/01_item",	delegate {
			StartCoroutine( main.Instance.DelayAction( delegate { 
				// The menu stays open underneath, and the item popup reports its own close to
				// Seq_Adventure.
				SequenceManager.Instance.OpenPopupFromPopup("WindowDungeonItem" , Vector3.zero , this);
			} ) );
		});
		UI_Utils.SetButton (go, "Contents/02_exit",	delegate {
			StartCoroutine( main.Instance.DelayAction( delegate { 
				// If the exit popup or its component is missing, no callback is wired and the menu
				// stays open.
				GameObject go_popup =SequenceManager.Instance.OpenPopupFromPopup("WindowDungeonExit" , Vector3.zero , this);

				if( null!= go_popup){
					Pop_DungeonExit pop = go_popup.GetComponent<Pop_DungeonExit>();
					if (null != pop) {
						pop.Init (OnExitDungeon);
					}
				}
			} ) );
		});

		// The label shows what a press will do: 無効 (disable) while the option is on, and 有効
		// (enable) while it is off.
		UI_Utils.SetLabel (go, "Contents/debug_enemy_death/Image/Label", string.Format ("敵一撃死を{0}にする(デバッグ)" , Pop_OptionDebug.is_monster_1hit_down ? "無効" : "有効"));
		UI_Utils.SetButton (go, "Contents/debug_enemy_death",	delegate {
			StartCoroutine( main.Instance.DelayAction( delegate { 
					// Flips the static flag, then closes the menu in the same way as the close
					// button.
					Pop_OptionDebug.is_monster_1hit_down = ! Pop_OptionDebug.is_monster_1hit_down;
					Close();
					Seq_Adventure.Instance.OnMenuWindowClose();

			} ) );
		});

		//位置調整
		Vector3 add_pos = main.Instance.main_camera.ScreenToWorldPoint (new Vector3(AspectLayout.ScreenWidth/2, AspectLayout.ScreenWidth/2, 0) );
		this.transform.position = add_pos;
	}

	/// <summary>
	/// Callback for the exit popup. Each of the two FINISH_STAT values closes the menu and then
	/// calls the matching finish handler on Seq_Adventure.
	/// </summary>
	void OnExitDungeon(Pop_DungeonExit.FINISH_STAT _finish_stat){
		if (_finish_stat == Pop_DungeonExit.FINISH_STAT.SUCCESS) {
			Close ();
			Seq_Adventure.Instance.OnClickSuccessFinish ();
		} else if (_finish_stat == Pop_DungeonExit.FINISH_STAT.FAILURE) {
			Close ();
			Seq_Adventure.Instance.OnClickFailureFinish ();
		}
	}
}
