/*
 * Asks the player to confirm ending the dungeon exploration and warns that the items and
 * experience gained so far will be lost. Declining reopens the continue popup with the same finish
 * callback, and falls back to calling the callback directly if that popup or its component is
 * missing. Confirming closes this popup and then calls the callback. The callback is captured only
 * by the button closures and is not stored in a field.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
//====================================================================================
//警告
//====================================================================================
public class Pop_DungeonContinueNoConfirm : SeqPopup {
	string message = "探索を終了すると\nこれまでに獲得したアイテムや\n経験値を失うことになりますが\n構いませんか？";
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

	public void Init(System.Action _on_finish){
		GameObject go = this.gameObject;
		//メッセージ
		GameObject go_label = Util.Find ( this.gameObject , "Message");
		if( null != go_label ) {
			UILabel lbl = go_label.GetComponent<UILabel>();
			if( null != lbl ) {
				// The message has no format slots, so Format returns it unchanged.
				lbl.text = string.Format( message );
			}
		}
		UI_Utils.SetButton (go, "Buttons/01_No",	delegate {
			StartCoroutine( main.Instance.DelayAction( 
				delegate {
					// No goes back to the continue prompt, which gives the player another chance
					// to pay for a continue.
					GameObject go_popup = SequenceManager.Instance.OpenPopupFromPopup ("WindowDungeonContinue", Vector3.zero, this);
					if( null != go_popup ) {
						Pop_DungeonContinue pop = go_popup.GetComponent<Pop_DungeonContinue>();
						if( null != pop ) {
							pop.Init ( _on_finish );
						} else if ( null != _on_finish ) {
							_on_finish ();
						}
					} else if( null != _on_finish ) {
						_on_finish ();
					}
					Close ();	
				} 
			) );
		
		});
		UI_Utils.SetButton (go, "Buttons/02_Yes",	delegate {
			StartCoroutine( main.Instance.DelayAction( 
				delegate {
					// Close is requested before the callback runs, so the caller acts after this
					// popup has begun closing.
					Close ();	
					if( null != _on_finish ) {
						_on_finish ();
					}
				} 
			) );
		});

		//位置調整
		Vector3 add_pos = main.Instance.main_camera.ScreenToWorldPoint (new Vector3(AspectLayout.ScreenWidth/2, AspectLayout.ScreenWidth/2, 0) );
		this.transform.position = add_pos;

	}
}
