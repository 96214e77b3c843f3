/*
 * Passes boost choices from BoostButtonManager3 to callbacks without building any menu objects.
 * StartMenu stores the callbacks and initialises the button manager. Each decision or reset is
 * written to Seq_Adventure.Instance, where BattleHeroManager.StartBoostEffect reads the kind and
 * count. FinishMenu only hides the count labels.
 */
using UnityEngine;
using System.Collections;

public class BattleBoostMenuManager3 : MonoBehaviour{

	BoostButtonManager3 button_manager = null;
	
	public delegate void onDecideBoostCount( BoostButtonController3.KIND _kind, int _boost_count );
	public delegate void onResetBoostCount();
	
	onDecideBoostCount on_decide_boost_count;
	onResetBoostCount on_reset_boost_count;
	
	private static BattleBoostMenuManager3 instance = null;
	public static BattleBoostMenuManager3 Instance { get { return instance; } }

	private void Awake()
	{
		instance = this;
		button_manager = gameObject.GetComponent<BoostButtonManager3>();
	}
	
	private void OnDestroy()
	{
		instance = null;
	}

	private void Update()
	{
	}

	/// <summary>
	/// No menu root is created here; Init only stores the callbacks and initialises the button
	/// manager found in Awake.
	/// </summary>
	void Init( onDecideBoostCount _on_decide_boost_count, onResetBoostCount _on_reset_boost_count )
	{
		on_decide_boost_count = _on_decide_boost_count;
		on_reset_boost_count = _on_reset_boost_count;

		if( null != button_manager ){
			button_manager.Init( this );
		}
	}

	public void StartMenu( onDecideBoostCount _on_decide_boost_count, onResetBoostCount _on_reset_boost_count ){
		Init( _on_decide_boost_count,_on_reset_boost_count );
	}
	
	public void FinishMenu(){
		if( null != button_manager ){
			button_manager.HideAllCountLabel ();
		}
	}
	
	/// <summary>
	/// A zero or negative anim_time becomes 0.4 seconds, and the wait always lasts at least one
	/// frame.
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
	
	public void OnDecideBoostCount( BoostButtonController3.KIND _kind, int _boost_count ){
		Seq_Adventure.Instance.selected_kind = _kind;
		Seq_Adventure.Instance.selected_boost_count = _boost_count;
		
		if( null != on_decide_boost_count ){
			on_decide_boost_count (_kind, _boost_count );
		}
	}
	
	public void OnReselect( BoostButtonController3.KIND _kind ){
	}
	
	/// <summary>
	/// The stored selection is cleared before the reset callback runs, so a boost effect started
	/// afterwards only hides every effect.
	/// </summary>
	public void ResetBoostSlect(){
		
		Seq_Adventure.Instance.selected_kind = BoostButtonController3.KIND.NONE;
		Seq_Adventure.Instance.selected_boost_count = 0;

		Debug.Log ( "  !!!!!!!!  called ResetBoostSlect()" );	
		if( null != on_reset_boost_count ){
			on_reset_boost_count ();
		}
	}
}
