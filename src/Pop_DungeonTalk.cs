/*
 * Two-line character dialogue popup with a portrait. The first PutMessage fills the upper label
 * and fades the portrait in. Each later call fills the lower label and starts sroll, which slides
 * the label root up, copies the lower text into the upper label and snaps the root back, leaving
 * the newest line on top. The portrait fades out and is swapped only when the speaker's character
 * id differs from the previous message's. Init sets the buttons, the name and the close callback,
 * and is_open is cleared in ClosePopup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
//====================================================================================
//ダンジョンことば
//====================================================================================
public class Pop_DungeonTalk : SeqPopup {
	/// <summary>
	/// Parent of both labels. sroll moves this object rather than the labels themselves.
	/// </summary>
	public GameObject go_label_root;
	public UILabel label_upper;
	public UILabel label_lower;
	public UILabel label_name;
	public GameObject go_face;
	/// <summary>
	/// True only while sroll runs. It is public, so other code can check whether a scroll is in
	/// progress.
	/// </summary>
	public bool is_scrolling = false;
	/// <summary>
	/// Decides which label the next PutMessage writes to, and is cleared after the first message.
	/// </summary>
	bool is_first_message = true;
	/// <summary>
	/// Id of the last speaker, compared in PutMessage to decide whether to change the portrait. It
	/// stays empty until the first message.
	/// </summary>
	string chara_id = string.Empty;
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

	public void Init(bool _use_close_buttin , bool _use_ok_buttin , System.Action _on_close ,CharacterData.Row _chara_data){
		on_close = _on_close;
		is_open = true;
		GameObject go;
		go = Util.Find (this.gameObject, "ButtonClose/Button", true);
		if (null != go) {
			go.SetActive (_use_close_buttin);
		}
		go = Util.Find (this.gameObject, "ButtonOK/Button", true);
		if (null != go) {
			go.SetActive (_use_ok_buttin);
		}
		if (null != label_name) {
			// The name is set once here from the character passed to Init and is not updated when
			// later messages come from another character.
			label_name.text = _chara_data.character_name;
		}
	}

	public void PutMessage(string _message , CharacterData.Row _chara_data){
		if (is_first_message) {
			label_upper.text = _message;
			StartCoroutine( SetFace(_chara_data.graphic_bustup_id));
		} else {
			label_lower.text = _message;
			StartCoroutine (sroll ());
			// The portrait changes only when the speaker changes; consecutive lines from the same
			// speaker keep the current face.
			if (chara_id != _chara_data.character_id) {
				StartCoroutine( ChangeFace(_chara_data.graphic_bustup_id));
			}
		}
		chara_id = _chara_data.character_id;
		is_first_message = false;
	}

	IEnumerator sroll(){
		is_scrolling = true;
		// Tweens the label root up to y=190 over one second, moving the lower line into the upper
		// line's place.
		UITweener tw = TweenPosition.Begin(go_label_root , 1f , new Vector3( 0f ,190f , 0f));
		bool is_finished = false;
		tw.SetOnFinished ( 
			delegate {
				is_finished = true;
			}	
		);
		while( ! is_finished ) {
			yield return null;
		}
		// After the tween ends, the lower text moves into the upper label and a zero-length tween
		// snaps the root back to the origin. The view looks the same as before, and the lower
		// label is ready for the next line.
		label_upper.text = label_lower.text;
		TweenPosition.Begin(go_label_root , 0f , Vector3.zero);
		is_scrolling = false;
	}

	IEnumerator SetFace(int _bustup_id){
		UISprite sprite = go_face.GetComponent<UISprite> ();
		// The face starts fully transparent. With a bust-up id of 0 or less no sprite is set, and
		// the face stays invisible.
		sprite.color = new Color( 1f, 1f, 1f, 0f );
		if (0 < _bustup_id) {
			// The sprite name pads the id to three digits: 7 gives bustup007 and 123 gives
			// bustup123.
			sprite.spriteName = "bustup" + _bustup_id.ToString ("d3");
			sprite.MakePixelPerfect ();
			UITweener tw = TweenAlpha.Begin (go_face, 0.3f, 1.0f);
			bool is_finished = false;
			tw.SetOnFinished (
	delegate {
					is_finished = true;
				}	
			);
			while (!is_finished) {
				yield return null;
			}
		}
	}

	IEnumerator ChangeFace(int _bustup_id){
		// Fades the current face out over 0.3 seconds and waits for that to finish. It then sets
		// the new sprite and fades it in over the same time.
		UITweener tw = TweenAlpha.Begin (go_face, 0.3f, 0.0f);
		bool is_finished = false;
		tw.SetOnFinished (
delegate {
				is_finished = true;
			}	
		);
		while (!is_finished) {
			yield return null;
		}
		UISprite sprite = go_face.GetComponent<UISprite> ();
		sprite.color = new Color ( 1f, 1f, 1f, 0f );
		if (0 < _bustup_id) {
			sprite.spriteName = "bustup" + _bustup_id.ToString ("d3");
			sprite.MakePixelPerfect ();
			tw = TweenAlpha.Begin (go_face, 0.3f, 1.0f);
			is_finished = false;
			tw.SetOnFinished (
	delegate {
					is_finished = true;
				}	
			);
			while (!is_finished) {
				yield return null;
			}
		}
	}



	public override void Close(){
		ClosePopup ();
	}
	public void ClosePopup(){
		// Same order as the message popup: base close first, then the callback, then is_open is
		// cleared.
		base.Close();
		if (null != on_close) {
			on_close ();
		}
		is_open = false;
	}
}
