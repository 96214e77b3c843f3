/*
 * Builds and animates the battle HUD's boost-button menu. StartMenu creates the menu from a
 * prefab, fits its top panel between two HUD anchors, and plays an enter animation followed by a
 * stay animation by setting the Animator's AnimID integer. The button manager on the same object
 * reports choices back through OnDecideBoostCount and OnReselect, which play shrink or expand
 * animations. The decided kind and count are kept in static fields. FinishMenu picks an exit
 * animation by whether a count was selected and then destroys the menu.
 */
using UnityEngine;
using System.Collections;

public class BattleBoostMenuManager : MonoBehaviour{
	private static BattleBoostMenuManager instance = null;
	public static BattleBoostMenuManager Instance { get { return instance; } }

	void Awake(){
		instance = this;
		// The 568 scale set here is also the divisor Init uses to turn a button-size offset into
		// this object's space.
		transform.localScale = new Vector3( 568,568,568 );
		button_manager = gameObject.GetComponent<BoostButtonManager>();
	}

	void OnDestroy(){
		instance = null;
	}

	void Update(){
	}

	const float default_menu_top_pos = 0.5404928f;
	const float default_button_size = 89;

	private BoostButtonManager button_manager = null;
	private static bool menu_enable = true;
	public static bool MenuEnable{
		get{ return menu_enable; }
		set{ menu_enable = value; }
	}

	GameObject go_ui_root = null;

	Animator anim_in_out = null;

	private enum ANIM_IN_OUT{
		boost_AllEnter		= 1,
		boost_AllStayPos	= 2,
		boost_AllExit		= 3,
		boost_AllKeepOut	= 4,
		boost_AllExpandArrow= 5,
		boost_AllExpandMagic= 6,
		boost_AllExpandSword= 7,
		boost_AllShrinkArrow= 8,
		boost_AllShrinkMagic= 9,
		boost_AllShrinkSword= 10,
		boost_AllExitAtShrinked = 11,
	}

	void Init(){

		// 一旦既に作ってたらゴミ箱に逝ってもらう
		if( null != go_ui_root ){
			DestroyImmediate( go_ui_root );
		}

		// オブジェクト配置
		go_ui_root = NGUITools.AddChild( gameObject,
		                                (Resources.Load("Prefabs/Adventure/Tower/HUD/spacer_boostButtons" ) as GameObject ));
		
		// レイヤー
		Util.ChangeLayersRecursively( go_ui_root.transform, "2D HUD (Near)" );

		GameObject boost_all_top = Util.Find( go_ui_root, "boost_AllTop" );

		if( null != boost_all_top ){
			Vector3 pos = boost_all_top.transform.position;
			// The top panel is moved to the height of the HUD's boost-menu anchor, keeping its x
			// and z.
			pos.y = TowerHUD.towerHUD.tr_boost_menu.position.y;
			boost_all_top.transform.position = pos;

			float scale = 1;
			if( null != Battle3DManager.Instance.go_tl ){
				float diff = Battle3DManager.Instance.go_tl.transform.position.y - pos.y;
				// Scale compares the vertical distance from this height to go_tl with
				// default_menu_top_pos. A distance equal to that constant, or a missing go_tl,
				// gives exactly 1, which skips both adjustments below.
				scale = diff/default_menu_top_pos;
			}

			if( scale != 1 ){
				// Any derived scale is reduced by 0.06. For example, a distance of 0.27 gives 0.27
				// / 0.5404928 ≈ 0.4995, which becomes ≈ 0.4395.
				scale -= 0.06f;
			}

			boost_all_top.transform.localScale = new Vector3( scale,scale,scale );

			if( 1 > scale ){
				// A shrunk panel is lowered by the height its button lost. With scale 0.4395: 89 −
				// 89 × 0.4395 ≈ 49.9, and divided by the 568 scale from Awake that is ≈ 0.088
				// units. A scale still above 1 after the reduction keeps its position.
				float diff = default_button_size - (default_button_size * scale);
				diff /= transform.localScale.y;
				pos.y -= diff;
				boost_all_top.transform.position = pos;
			}

			anim_in_out = boost_all_top.GetComponent<Animator>();
		}

		if( null != button_manager ){
			button_manager.Init( this );
		}
	}

	public void StartMenu(){
		Init();
		go_ui_root.SetActive( true );
		StartCoroutine( startMenu() );
	}

	IEnumerator startMenu(){
		if( null != anim_in_out ){
			anim_in_out.SetInteger( "AnimID",(int)ANIM_IN_OUT.boost_AllEnter );
		}
		// One frame passes after AnimID changes, so the state length is read from the state the
		// Animator is in after the change.
		yield return null;
		float anim_time = anim_in_out.GetCurrentAnimatorStateInfo( 0 ).length;
		yield return StartCoroutine( waitFinishCurrentAnim( anim_time ) );

		if( null != anim_in_out ){
			anim_in_out.SetInteger( "AnimID",(int)ANIM_IN_OUT.boost_AllStayPos );
		}
		yield return null;

		anim_time = anim_in_out.GetCurrentAnimatorStateInfo( 0 ).length;
		yield return StartCoroutine( waitFinishCurrentAnim( anim_time ) );

		yield return null;
	}

	public void FinishMenu(){
		StartCoroutine( finishMenu() );
	}

	System.Collections.IEnumerator finishMenu(){
		if( null != anim_in_out ){
			// If the buttons were shrunk to a chosen count, the exit variant for the shrunk layout
			// plays instead of the full exit.
			if( null != button_manager && button_manager.is_count_selected ){
				anim_in_out.SetInteger( "AnimID",(int)ANIM_IN_OUT.boost_AllExitAtShrinked );
			}else{
				anim_in_out.SetInteger( "AnimID",(int)ANIM_IN_OUT.boost_AllExit );
			}

			yield return null;
			float anim_time = anim_in_out.GetCurrentAnimatorStateInfo( 0 ).length;
			yield return StartCoroutine( waitFinishCurrentAnim( anim_time ) );
		}

		if( null != go_ui_root){
			DestroyImmediate( go_ui_root );
			go_ui_root = null;
		}

		yield return null;
	}

	/// <summary>
	/// Waits one frame, then subtracts each frame's delta from anim_time until it reaches zero. A
	/// zero or negative length becomes 0.4 seconds. For 0.5 seconds at 60 frames per second, the
	/// loop runs about 30 frames.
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
	/// These are static, so they outlive the menu object; ResetBoostSlect returns them to NONE and
	/// 0.
	/// </summary>
	public static BoostButtonController.KIND selected_kind = BoostButtonController.KIND.NONE;
	public static int selected_boost_count = 0;


	public void OnDecideBoostCount( BoostButtonController.KIND _kind, int _boost_count ){
		selected_kind = _kind;
		selected_boost_count = _boost_count;

		// Each weapon kind plays its own shrink animation and starts the hero's boost effect.
		// NONE, or any kind without a case, only stores the values.
		switch( _kind ){
			case BoostButtonController.KIND.SWORD:
				if( null != anim_in_out ){
					anim_in_out.SetInteger( "AnimID",(int)ANIM_IN_OUT.boost_AllShrinkSword );
				}
				// ここで勇者にエフェクト表示命令を投げる
				Battle3DManager.Instance.battle_hero_manager.StartBoostEffect();
			break;

			case BoostButtonController.KIND.BOW:
				if( null != anim_in_out ){
					anim_in_out.SetInteger( "AnimID",(int)ANIM_IN_OUT.boost_AllShrinkArrow );
				}
				Battle3DManager.Instance.battle_hero_manager.StartBoostEffect();
			break;

			case BoostButtonController.KIND.MAGIC_BOOK:
				if( null != anim_in_out ){
					anim_in_out.SetInteger( "AnimID",(int)ANIM_IN_OUT.boost_AllShrinkMagic );
				}
				Battle3DManager.Instance.battle_hero_manager.StartBoostEffect();
			break;
		}
	}

	public void OnReselect( BoostButtonController.KIND _kind ){
		switch( _kind ){
			case BoostButtonController.KIND.SWORD:
				if( null != anim_in_out ){
					anim_in_out.SetInteger( "AnimID",(int)ANIM_IN_OUT.boost_AllExpandSword );
				}
			break;

			case BoostButtonController.KIND.BOW:
				if( null != anim_in_out ){
					anim_in_out.SetInteger( "AnimID",(int)ANIM_IN_OUT.boost_AllExpandArrow );
				}
			break;

			case BoostButtonController.KIND.MAGIC_BOOK:
				if( null != anim_in_out ){
					anim_in_out.SetInteger( "AnimID",(int)ANIM_IN_OUT.boost_AllExpandMagic );
				}
			break;
		}
	}

	public void ResetBoostSlect(){
		selected_kind = BoostButtonController.KIND.NONE;
		selected_boost_count = 0;
	}

	public void OnStartBattleTurn(){
		if( null != button_manager ){
			StartCoroutine( button_manager.OnStartBattleTurn() );
		}
	}

	public void OnFinishBattleTurn(){
		if( null != button_manager ){
			button_manager.OnFinishBattleTurn();
		}
	}
}
