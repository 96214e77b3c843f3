/*
 * Adds wand handling to the base equipment. Init shows go_wand_node only when hand items are
 * requested, and attaching the phone receiver first reruns Init without hand items, which hides
 * the wand.
 */
using UnityEngine;

/// <summary>
/// MASTER用モデル装備管理
/// </summary>
public class ModelEquipControllerMaster : ModelEquipController {
	/// <summary>
	/// 武器モデルをセットしたゲームオブジェクト
	/// 消すために保持するのでセットまで行う
	/// </summary>
	public GameObject go_wand_node;

	void Start () {
		
	}
	
	void Update () {
		
	}

	public override void Init( bool _attach_hand_item, bool _default_equip = false ){
		base.Init( _attach_hand_item, _default_equip );

		// 杖 持たないモードに対応する
		if( null != go_wand_node ){
			if( _attach_hand_item ){
				go_wand_node.SetActive( true );
			} else {
				go_wand_node.SetActive( false );
			}
		}
	}

	public override void AttachPhoneReceiver(){
		Init( false, false );
		base.AttachPhoneReceiver();
	}
}
