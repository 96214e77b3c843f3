/*
 * Asks whether to leave the dungeon and reports the choice through a callback that takes
 * FINISH_STAT. The return button reports FAILURE and a debug-only button reports SUCCESS. The
 * close and cancel buttons only close and never call back. Every button waits on
 * main.Instance.DelayAction before it acts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
//====================================================================================
//探索終了
//====================================================================================
public class Pop_DungeonExit : SeqPopup {
	/// <summary>
	/// Debug-only button object. Init activates it only when NwConfig.is_debug_mode is set and the
	/// reference is assigned.
	/// </summary>
	public GameObject go_debug_button;

	/// <summary>
	/// Outcome passed to the Init callback: FAILURE for a normal return, and SUCCESS only from the
	/// debug button.
	/// </summary>
	public enum FINISH_STAT{
		SUCCESS,
		FAILURE
	}
	protected override void Start () {
		base.Start ();
	}
	protected override void OnDestroy () {
		//基底クラスのOnDestroyを呼び出します
		base.OnDestroy ();
	}

	protected override void Update () {
		base.Update ();
	}

	public void Init(System.Action<FINISH_STAT> _on_decide){
		if (NwConfig.is_debug_mode && null != go_debug_button) {
			go_debug_button.SetActive (true);
		}

		GameObject go = this.gameObject;
		UI_Utils.SetButton (go, "ButtonClose/Button",	delegate {
			Debug.Log("cancel");
			StartCoroutine( main.Instance.DelayAction( delegate { Close();} ) );
		});
		UI_Utils.SetButton (go, "Contents/01/Buttons/01_return",	delegate {
			// Closes first and then reports FAILURE. A null callback just closes the popup.
			StartCoroutine( main.Instance.DelayAction( delegate { Close();  if( null != _on_decide ) { _on_decide (Pop_DungeonExit.FINISH_STAT.FAILURE); } } ) );
		});
		UI_Utils.SetButton (go, "Contents/01/Buttons/02_cancel",	delegate {
			StartCoroutine( main.Instance.DelayAction( delegate { Close();} ) );
		});
		UI_Utils.SetButton (go, "Contents/01/Buttons/debug_success",	delegate {
			StartCoroutine( main.Instance.DelayAction( delegate { Close(); if( null != _on_decide ) { _on_decide (Pop_DungeonExit.FINISH_STAT.SUCCESS); } } ) );

		});


		//位置調整
		Vector3 add_pos = main.Instance.main_camera.ScreenToWorldPoint (new Vector3(AspectLayout.ScreenWidth/2, AspectLayout.ScreenWidth/2, 0) );
		this.transform.position = add_pos;

	}
}
