/*
 * Shows a boost-button menu built from a different prefab, with no animations. StartMenu stores
 * two callbacks and rebuilds the menu. The button manager on the same object reports choices to
 * OnDecideBoostCount and ResetBoostSlect, which update the static selection and then pass it on to
 * the stored callbacks. FinishMenu destroys the menu at once.
 */
using UnityEngine;
using System.Collections;

public class BattleBoostMenuManager2 : MonoBehaviour{
	private static BattleBoostMenuManager2 instance = null;
	public static BattleBoostMenuManager2 Instance { get { return instance; } }

	public delegate void onDecideBoostCount(
		BoostButtonController2.KIND _kind,
		int _boost_count );
	public delegate void onResetBoostCount();

	void Awake(){
		instance = this;
		button_manager = gameObject.GetComponent<BoostButtonManager2>();
	}

	void OnDestroy(){
		instance = null;
	}

	void Update(){
	}

	private BoostButtonManager2 button_manager = null;
	private static bool menu_enable = true;
	public static bool MenuEnable{
		get{ return menu_enable; }
		set{ menu_enable = value; }
	}

	public GameObject go_ui_root = null;

	onDecideBoostCount on_decide_boost_count;
	onResetBoostCount on_reset_boost_count;

	void Init( onDecideBoostCount _on_decide_boost_count, onResetBoostCount _on_reset_boost_count ){

		// The callbacks are replaced on every StartMenu. Null ones are skipped when a choice or
		// reset is reported.
		on_decide_boost_count = _on_decide_boost_count;
		on_reset_boost_count = _on_reset_boost_count;

		// 一旦既に作ってたらゴミ箱に逝ってもらう
		if( null != go_ui_root ){
			DestroyImmediate( go_ui_root );
		}

		// オブジェクト配置
		go_ui_root = NGUITools.AddChild( gameObject,
		                                (Resources.Load("Prefabs/Adventure/Tower/HUD/spacer_boostButtons_4" ) as GameObject ));
		
		// レイヤー
		Util.ChangeLayersRecursively( go_ui_root.transform, "2D HUD (Near)" );

		if( null != button_manager ){
			button_manager.Init( this );
		}
	}

	public void StartMenu( onDecideBoostCount _on_decide_boost_count, onResetBoostCount _on_reset_boost_count ){
		Init( _on_decide_boost_count,_on_reset_boost_count );
		go_ui_root.SetActive( true );
	}

	public void FinishMenu(){
		if( null != go_ui_root){
			DestroyImmediate( go_ui_root );
			go_ui_root = null;
		}
	}

	/// <summary>
	/// Waits one frame, then counts anim_time down by each frame's delta. A zero or negative value
	/// becomes 0.4 seconds.
	/// </summary>
	public static IEnumerator waitFinishCurrentAnim( float anim_time ){
		yield return null;

		if( 0 >= anim_time ){
			anim_time = 0.4f;
		}
		
		Debug.Log ("------------------time=" + anim_time);
		
		while( 0f < (anim_time -= Time.deltaTime ) ){
			yield return null;
		}
	}

	/// <summary>
	/// These are static, so the last decision survives the menu being destroyed and can be read
	/// without an instance.
	/// </summary>
	public static BoostButtonController2.KIND selected_kind = BoostButtonController2.KIND.NONE;
	public static int selected_boost_count = 0;

	public void OnDecideBoostCount( BoostButtonController2.KIND _kind, int _boost_count ){
		selected_kind = _kind;
		selected_boost_count = _boost_count;

		// The statics are written before the callback runs, so the callback can read them as well
		// as its arguments.
		if( null != on_decide_boost_count ){
			on_decide_boost_count ( _kind, _boost_count );
		}
	}

	public void OnReselect( BoostButtonController2.KIND _kind ){
	}

	public void ResetBoostSlect(){

		selected_kind = BoostButtonController2.KIND.NONE;
		selected_boost_count = 0;

		// The selection is cleared first, so the callback already reads NONE and 0.
		if( null != on_reset_boost_count ){
			on_reset_boost_count ();
		}
	}
}
