/*
 * Shows the popup for a dungeon continue that needs more gems than the player has, and sends the
 * player either to the gem shop or to a confirmation about giving up. Init stores the finish
 * callback and passes it on to whichever popup or shop-close handler comes next. If the next popup
 * or its component cannot be found, Init calls the callback directly, so the caller's continuation
 * is not dropped.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
//====================================================================================
//アイテム購入エラー
//====================================================================================
public class Pop_DungeonContinueBuyItem : SeqPopup {
	/// <summary>
	/// The continuation passed to Init, kept in a field so the button delegates can hand it on
	/// after Init returns.
	/// </summary>
	System.Action on_finish;
	/// <summary>
	/// Format slots: {0} is the shortfall and {1} is the current gem count. The text asks whether
	/// to buy gems.
	/// </summary>
	string message = "ジェムが{0}個不足しているようです。\n（現在{1}個所持）\n\nジェムを購入しますか？";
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
		on_finish = _on_finish;
		GameObject go = this.gameObject;
		//メッセージ
		GameObject go_label = Util.Find ( this.gameObject , "Message");
		if( null != go_label ) {
			UILabel lbl = go_label.GetComponent<UILabel>();
			if( null != lbl ) {
				// The shortfall is the continue cost minus the gems held. For example, a cost of
				// 10 with 3 held shows 7 short and 3 held. Format "d" prints plain whole numbers.
				lbl.text = string.Format( message , ( Pop_DungeonContinue.NEED_GEM_FOR_CONTINUE - HeroData.userData.gem ).ToString("d") ,HeroData.userData.gem.ToString("d"));
			}
		}
		// On No, after DelayAction, opens the give-up confirmation on top of this popup, hands it
		// the continuation, and then closes this popup.
		UI_Utils.SetButton (go, "Buttons/01_No",	delegate {
			StartCoroutine( main.Instance.DelayAction( 
				delegate {
					GameObject go_popup = SequenceManager.Instance.OpenPopupFromPopup ("WindowDungeonContinueNoConfirm", Vector3.zero, this);
					if( null != go_popup ) {
						Pop_DungeonContinueNoConfirm pop = go_popup.GetComponent<Pop_DungeonContinueNoConfirm>();
						if( null != pop ) {
							pop.Init ( on_finish );
						} else if ( null != on_finish ) {
							on_finish ();
						}
					} else if( null != on_finish ) {
						on_finish ();
					}

					Close ();	
				} 
			) );
			});
		// On Yes, opens the gem shop page and closes this popup straight away. The continuation
		// goes to the tower data handler only when the shop closes.
		UI_Utils.SetButton (go, "Buttons/02_Yes",	delegate {
			
			//ショップを開く
			Pop_ItemShop.PopupShopPage(true , delegate{
				TowerData.towerData.onCloseGemShop( on_finish ); 
			}); 
			Close ();	
		});

		//位置調整
		Vector3 add_pos = main.Instance.main_camera.ScreenToWorldPoint (new Vector3(AspectLayout.ScreenWidth/2, AspectLayout.ScreenWidth/2, 0) );
		// Places the popup at the world point the main camera maps from the screen position
		// computed above.
		this.transform.position = add_pos;

	}

}
