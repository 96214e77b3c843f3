using UnityEngine;

/// <summary>
/// モデル装備管理
/// 各モーションの差異に対応する.
/// </summary>
public class ModelEquipController : MonoBehaviour {

	/// <summary>
	/// 武器プレハブへのパス
	/// </summary>
	private const string weapon_prefab_folder_name = @"Prefabs/Adventure/EquipItemModel/Weapon/";
	/// <summary>
	/// 防具プレハブへのパス
	/// </summary>
	private const string armor_prefab_folder_name = @"Prefabs/Adventure/EquipItemModel/Armor/";
	/// <summary>
	/// 盾プレハブへのパス
	/// </summary>
	private const string shield_prefab_folder_name = @"Prefabs/Adventure/EquipItemModel/Weapon/";
	/// <summary>
	/// 兜プレハブへのパス
	/// </summary>
	private const string helmet_prefab_folder_name = @"Prefabs/Adventure/EquipItemModel/Helmet/";

	/// <summary>
	/// 武器モデルのパス
	/// </summary>
	public GameObject weapon_node;
	/// <summary>
	/// 防具のパス
	/// </summary>
	public GameObject armor_node;
	/// <summary>
	/// 盾のパス
	/// </summary>
	public GameObject shield_node;
    /// <summary>
    /// 兜のパス
    /// </summary>
    public GameObject helmet_node;
	/// <summary>
	/// 電話の受話器
	/// </summary>
	public GameObject phone_receiver_node;
	/// <summary>
	/// The base does nothing. Subclasses choose which items to show.
	/// </summary>
	public virtual void Init( bool _attach_hand_item, bool _default_equip = false ){
	}

	protected virtual void Awake(){
	}

	/// <summary>
	/// 武器モデルを取り付ける.
	/// </summary>
	/// <param name='_item_id'>
	/// _model_name 武器アイテムID
	/// </param>
	public virtual void AttachWeapon( int _item_id ){
		ItemData.ArmsData arms_data = ItemData.getArmsData(_item_id);
		if( arms_data != null ){
			this.AttachWeapon( arms_data.model_name );
		}
	}
	
	/// <summary>
	/// 武器モデルを取り付ける.
	/// </summary>
	/// <param name='_model_name'>
	/// _model_name 武器モデル名
	/// </param>
	public virtual void AttachWeapon( string _model_name ){
		if( weapon_node != null && !string.IsNullOrEmpty( _model_name ) ){
			// The path is the folder plus the model name. Existing children are not removed, so
			// callers detach first to avoid stacked models.
			GameObject model_obj = NGUITools.AddChild( weapon_node, Resources.Load( string.Format( "{0}{1}", weapon_prefab_folder_name, _model_name ) ) as GameObject );
			
			if( model_obj != null ){
				// Resets the local transform so the model sits exactly on the node.
				TransformUtility.Identity( model_obj.transform );
			}
		}
	}
	
	/// <summary>
	/// 武器モデルを取り外す
	/// </summary>
	public virtual void DettachWeapon(){
		if( weapon_node != null ){
			// Destroy is deferred to the end of the frame, so the children still exist until then.
			// The Now variant removes them at once.
			foreach( Transform t in weapon_node.transform ){
				Destroy( t.gameObject );
			}
		}
	}

	/// <summary>
	/// 武器モデルを取り外す.完全に破棄する
	/// </summary>
	public virtual void DettachWeaponNow(){
		if( weapon_node != null ){
			foreach( Transform t in weapon_node.transform ){
				DestroyImmediate( t.gameObject );
			}
		}
	}

	/// <summary>
	/// 盾モデルを取り付ける.
	/// </summary>
	/// <param name='_item_id'>
	/// _model_name 盾アイテムID
	/// </param>
	public virtual void AttachShield( int _item_id ){
		ItemData.ShieldData shield_data = ItemData.getShieldData(_item_id);
		if( shield_data != null ){
			this.AttachShield( shield_data.model_name );
		}
	}
	
	/// <summary>
	/// 盾モデルを取り付ける.
	/// </summary>
	/// <param name='_model_name'>
	/// _model_name 盾モデル名
	/// </param>
	public virtual void AttachShield( string _model_name ){
		if( shield_node != null && !string.IsNullOrEmpty( _model_name ) ){
			GameObject model_obj = NGUITools.AddChild( shield_node, Resources.Load( string.Format( "{0}{1}", weapon_prefab_folder_name, _model_name ) ) as GameObject );
			
			if( model_obj != null ){
				TransformUtility.Identity( model_obj.transform );
			}
		}
	}
	
	/// <summary>
	/// 盾モデルを取り外す
	/// </summary>
	public virtual void DettachShield(){
		if( shield_node != null ){
			foreach( Transform t in shield_node.transform ){
				Destroy( t.gameObject );
			}
		}
	}
	
	/// <summary>
	/// 盾モデルを取り外す.完全に破棄する
	/// </summary>
	public virtual void DettachShieldNow(){
		if( shield_node != null ){
			foreach( Transform t in shield_node.transform ){
				DestroyImmediate( t.gameObject );
			}
		}
	}
	
	/// <summary>
	/// 防具モデルを取り付ける.
	/// </summary>
	/// <param name='_item_id'>
	/// _model_name 防具アイテムID
	/// </param>
	public virtual void AttachArmor( int _item_id ){
		ItemData.ArmorData armor_data = ItemData.getArmorData(_item_id);
		if( armor_data != null ){
			this.AttachArmor( armor_data.model_name );
		}
	}
	
	/// <summary>
	/// 防具モデルを取り付ける.
	/// </summary>
	/// <param name='_model_name'>
	/// _model_name 防具モデル名
	/// </param>
	public virtual void AttachArmor( string _model_name ){
		// Armour and helmets are not instantiated. An existing child found by name is activated,
		// and previously shown pieces are not hidden here.
		if( !string.IsNullOrEmpty( _model_name ) ){
			GameObject obj = Util.Find( this.gameObject, _model_name, false );
			if( null != obj ){
				obj.SetActive( true );
			}
		}
	}

	/// <summary>
	/// 兜モデルを装備する.
	/// </summary>
	/// <param name='_item_id'>
	/// _model_name 兜アイテムID
	/// </param>
	public virtual void AttachHelmet( int _item_id ){
		ItemData.HelmData helmet_data = ItemData.getHelmData(_item_id);
		if( helmet_data != null ){
			this.AttachHelmet( helmet_data.model_name );
		}
	}
	
	/// <summary>
	/// 兜モデルを表示する
	/// </summary>
	public virtual void AttachHelmet( string _model_name ){
		if( !string.IsNullOrEmpty( _model_name ) ){
			GameObject obj = Util.Find( this.gameObject, _model_name, false );
			if( null != obj ){
				obj.SetActive( true );
			}
		}
    }

	/// <summary>
	/// 通話時の電話の受話器を取り付ける
	/// </summary>
	public virtual void AttachPhoneReceiver(){
		if( this.phone_receiver_node != null ){
			// The handset prefab is loaded by a fixed name from the weapon folder.
			GameObject model_obj = NGUITools.AddChild( phone_receiver_node, Resources.Load( string.Format( "{0}{1}", weapon_prefab_folder_name, "MiscPhoneHandy" ) ) as GameObject );
			
			if( model_obj != null ){
				TransformUtility.Identity( model_obj.transform );
			}
		}
	}

	/// <summary>
	/// Only billboards on active children are retargeted.
	/// </summary>
	public virtual void SetBillBoardCamera( Camera _camera ){
		BillboardScript[] billboard_list = this.gameObject.GetComponentsInChildren<BillboardScript>();
		foreach( BillboardScript billboard in billboard_list ){
			billboard.targetCamera = _camera;
		}
	}
}
