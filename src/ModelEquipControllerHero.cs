/*
 * Sets up the hero model's equipment. Awake runs Init without hand items, and Init chooses between
 * the saved equipment and fixed defaults. Weapon and shield are loaded as prefabs through the base
 * class. Armor and helmet are switched by hiding every listed object and then enabling the child
 * found by model name.
 */
using UnityEngine;

/// <summary>
/// HERO用モデル装備管理
/// ヘルム・メイルすべてリストで保持している場合を想定しています
/// </summary>
public class ModelEquipControllerHero : ModelEquipController {
    //固定アイテムIDで表示を切り替える
    private const int SUN_HELM_ID = 30007;
    private const string SUN_HELM_NAME = "gear30007";

    private const int GAIA_HELM_ID = 30009;
    private const string GAIA_HELM_NAME = "gear30009";

	/// <summary>
	/// 防具モデルをセットしたゲームオブジェクト群
	/// </summary>
	public GameObject[] go_armors;

	/// <summary>
	/// 兜モデルをセットしたゲームオブジェクト群
	/// </summary>
	public GameObject[] go_helmets;

	protected override void Awake(){
		base.Awake();
		Init( false, false );
	}

	public override void Init( bool _attach_hand_item, bool _default_equip = false ){
		// 初期装備
		int weapon_id = 10026;
		int shield_id = 20026;

		base.Init( _attach_hand_item, _default_equip );

		// Saved gear is shown only when the system setting equip is 1 and the default look was not
		// requested. Otherwise weapon and shield use the fixed IDs above, and armor and helmet
		// fall back to the gear49999 and gear39999 objects.
		bool do_attack_item = (SystemSaveDataManager.SystemData.equip == 1 && !_default_equip) ? true : false;

		// 武器
		if( _attach_hand_item ){
			ItemManager.ItemRow row = ItemManager.EquipWeapon;
			// A hand item changes only when its slot holds something, so an empty slot leaves the
			// current model in place.
			if( row != null ){
				DettachWeapon();
				AttachWeapon( (do_attack_item ? row.item_id : weapon_id) );
			}
			// 盾
			row = ItemManager.EquipShield;
			if( row != null ){
				DettachShield();
				AttachShield( (do_attack_item ? row.item_id : shield_id) );
			}
		}

		// 防具
		DettachAllArmor();
		ItemManager.ItemRow armor_row = ItemManager.EquipArmor;
		if( armor_row != null && do_attack_item ){
			AttachArmor( armor_row.item_id );
		} else {
			AttachArmor( "gear49999" );
		}

		// 兜
		DettachAllHelmet();
		ItemManager.ItemRow helmet_row = ItemManager.EquipHelm;
		if( helmet_row != null && do_attack_item ){
			AttachHelmet( helmet_row.item_id );
            if (go_helmets != null)
            {
                // These two helmets also need a fixed entry of go_helmets enabled: index 7 for
                // 30007 and index 9 for 30009. The length checks skip this when the array is
                // shorter.
                if (helmet_row.item_id == SUN_HELM_ID && go_helmets.Length > 7 && null != go_helmets[7])
                {
                    go_helmets[7].SetActive(true);
                }
                else if (helmet_row.item_id == GAIA_HELM_ID && go_helmets.Length > 9 && null != go_helmets[9])
                {
                    go_helmets[9].SetActive(true);
                }
            }
		} else {
			AttachHelmet( "gear39999" );
		}
	}

	public override void SetBillBoardCamera( Camera _camera ){
		base.SetBillBoardCamera( _camera );
	}

	/// <summary>
	/// 防具モデルを全て消去する
	/// </summary>
	private void DettachAllArmor(){
		foreach( GameObject go in go_armors ){
			if( null != go ){
				go.SetActive( false );
			}
		}
	}

	/// <summary>
	/// 兜モデルを全て消去する
	/// </summary>
	private void DettachAllHelmet(){
		foreach( GameObject go in go_helmets ){
			if( null != go ){
				go.SetActive( false );
			}
		}

        // Both fixed helmets are hidden by name as well as through the array, so they are off
        // before Init enables one.
        GameObject sun_gear_30007 = Util.Find(this.gameObject, SUN_HELM_NAME, false);
        if (null != sun_gear_30007)
        {
            sun_gear_30007.SetActive(false);
        }

        GameObject gaia_gear_30009 = Util.Find(this.gameObject, GAIA_HELM_NAME, false);
        if (null != gaia_gear_30009)
        {
            gaia_gear_30009.SetActive(false);
        }
	}
}
