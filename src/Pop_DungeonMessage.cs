/*
 * Message log popup: PutMessage appends lines to an NGUI UITextList. Init chooses which buttons
 * are shown, pads the list with blank lines and records the close callback. The static is_open
 * flag is set in Init and cleared in ClosePopup, so other code can tell whether a log is showing.
 * Both buttons call Close, and the override sends Close through ClosePopup so the callback and the
 * flag reset run on every close.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
//====================================================================================
//ダンジョンことば
//====================================================================================
public class Pop_DungeonMessage : SeqPopup {
	public UITextList text_list;
	/// <summary>
	/// Number of blank entries Init adds before any message, pushing the first real message further
	/// down the list.
	/// </summary>
	public int upper_dummy_space;

	public static bool is_open = false;
	System.Action on_close;
	protected override void Start () {
		base.Start ();
		GameObject go = this.gameObject;
		UI_Utils.SetButton (go, "ButtonClose/Button",	delegate {
			StartCoroutine( main.Instance.DelayAction( delegate { Close(); } ) );
		});
		UI_Utils.SetButton (go, "ButtonOK/Button",	delegate {
			StartCoroutine( main.Instance.DelayAction( delegate { Close(); } ) );
		});
		if (null != text_list) {
			// Sets scrollValue to 1f, the top of its 0 to 1 range.
			text_list.scrollValue = 1f;
		}
		//位置調整
		Vector3 add_pos = main.Instance.main_camera.ScreenToWorldPoint (new Vector3(AspectLayout.ScreenWidth/2, AspectLayout.ScreenWidth/2, 0) );
		this.transform.position = add_pos;
	}
	protected override void OnDestroy () {
		//基底クラスのOnDestroyを呼び出します
		base.OnDestroy ();
	}

	protected override void Update () {
		base.Update ();
	}

	public void Init(bool _use_close_buttin , bool _use_ok_buttin , System.Action _on_close){
		on_close = _on_close;
		is_open = true;
		for (int i = 0; i < upper_dummy_space; i++) {
			text_list.Add (string.Empty);
		}

		if (null != text_list) {
			text_list.scrollValue = 1f;
		}
		GameObject go;
		go = Util.Find (this.gameObject, "ButtonClose/Button", true);
		if (null != go) {
			go.SetActive (_use_close_buttin);
		}
		go = Util.Find (this.gameObject, "ButtonOK/Button", true);
		if (null != go) {
			go.SetActive (_use_ok_buttin);
		}
	}

	public void PutMessage(string message){
		// Null or empty messages are dropped, so the only blank lines are the padding that Init
		// adds.
		if (!string.IsNullOrEmpty (message) && null != text_list) {
			text_list.scrollValue = 1f;
			text_list.Add (message);
		}
	}

	/// <summary>
	/// Sends every Close, including those from the buttons, through ClosePopup.
	/// </summary>
	public override void Close(){
		ClosePopup ();
	}
	public void ClosePopup(){
		// The base close runs before the callback, and is_open is cleared only after the callback
		// returns.
		base.Close();
		if (null != on_close) {
			on_close ();
		}
		is_open = false;
	}

}
