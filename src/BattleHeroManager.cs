/*
 * Controls the hero model in the 3D battle scene. Init builds the model under the Yuusya object's
 * Offset child, equips it, and attaches nine weapon boost effects. Later coroutines play the
 * attack, damage, death and win sequences with timed waits. Each sequence picks a _B animation
 * variant when an event flag is cleared, and waits out IsPause at several points. Shield, damage
 * and recover effects are spawned under a Dummy_effectPos node. The boost effect shown depends on
 * the kind and count stored on Seq_Adventure.Instance, and it is cleared at the end of each
 * attack.
 */
using UnityEngine;
using System.Collections;

public class BattleHeroManager : PauseableObject {

	/// <summary>
	/// Holds the boost effects for all three weapon kinds. Init looks up three levels of each by
	/// name inside the copy attached to the weapon node.
	/// </summary>
	public GameObject weapon_effect_prefab;

	GameObject go_root;
	Transform tr_move_root;
	Transform tr_offset;
	/// <summary>
	/// Parent for the shield, damage and recover effect copies; it is found inside the generated
	/// model.
	/// </summary>
	GameObject effect_root;

	public GameObject eff_shield_prefab;
	public GameObject eff_damage_normal_prefab;
	public GameObject eff_damage_critical_prefab;
	public GameObject eff_recover_prefab;

	ModelManager model_man;

	/// <summary>
	/// Levels 1 to 3 of the sword boost, matching the index StartBoostEffect computes; the bow and
	/// magic book sets below follow the same pattern. Any of them stays null if its name isn't
	/// found, and every use checks for that.
	/// </summary>
	GameObject go_eff_sword_root1;
	GameObject go_eff_sword_root2;
	GameObject go_eff_sword_root3;

	GameObject go_eff_bow_root1;
	GameObject go_eff_bow_root2;
	GameObject go_eff_bow_root3;

	GameObject go_eff_magic_book_root1;
	GameObject go_eff_magic_book_root2;
	GameObject go_eff_magic_book_root3;

	/// <summary>
	/// Live copies of the effect prefabs. Each Start method destroys its previous copy first, so
	/// there is at most one of each.
	/// </summary>
	GameObject go_shield_effect = null;
	GameObject go_damage_effect = null;
	GameObject go_recover_effect = null;

	public void Init( string _quest_id ){
		// 勇者検索
		go_root = Util.Find( gameObject,"Yuusya" );

		tr_move_root = go_root.transform;

		GameObject go_ofs = Util.Find( go_root, "Offset" );

		if( null != go_ofs ){
			tr_offset = go_ofs.transform;
		
			// 物生成
			model_man = ModelManager.Generate( "H002", go_ofs.transform, true, false );
		
			if( null != model_man ){
				// 装備装着するよ
				if( null != model_man.equipCtrl ){
					model_man.equipCtrl.Init( true, false );
					((ModelEquipControllerHero)model_man.equipCtrl).SetBillBoardCamera( Battle3DManager.Instance.camera_battle3D );

					if( null != weapon_effect_prefab ){
						GameObject go_weapon_node = model_man.equipCtrl.weapon_node;
						if( null != go_weapon_node ){
							// The effect prefab becomes a child of the weapon node, so its effects
							// follow the weapon.
							GameObject go_eff = NGUITools.AddChild( go_weapon_node, weapon_effect_prefab );

							go_eff_sword_root1 = Util.Find( go_eff,"eff_BuffSword01" );
							go_eff_sword_root2 = Util.Find( go_eff,"eff_BuffSword02" );
							go_eff_sword_root3 = Util.Find( go_eff,"eff_BuffSword03" );

							go_eff_bow_root1 = Util.Find( go_eff,"eff_BuffArrow01" );
							go_eff_bow_root2 = Util.Find( go_eff,"eff_BuffArrow02" );
							go_eff_bow_root3 = Util.Find( go_eff,"eff_BuffArrow03" );

							go_eff_magic_book_root1 = Util.Find( go_eff,"eff_BuffMagic01" );
							go_eff_magic_book_root2 = Util.Find( go_eff,"eff_BuffMagic02" );
							go_eff_magic_book_root3 = Util.Find( go_eff,"eff_BuffMagic03" );
						}
					}
				}

				// エフェクト位置
				effect_root = Util.Find( model_man.gameObject, "Dummy_effectPos" );

				// レイヤー
				Util.ChangeLayersRecursively( go_ofs.transform,"Battle3D" );

				// シャドーの向き
				go_ofs = Util.Find( go_ofs,"circleShadow" );
				// Only the shadow's y angle is set, to 90 degrees; x and z keep their current
				// values.
				go_ofs.transform.localEulerAngles = new Vector3( go_ofs.transform.localEulerAngles.x,90,go_ofs.transform.localEulerAngles.z );
			}
		}
	}

	public void StartBattle(){

		if( null != model_man ){
			model_man.StartAnim( ModelAnim.Wait );
		}

		// Wait immediately replaces the plain Wait animation started above with a battle wait
		// animation.
		Wait();

		TowerData.HeroState hero_stat = TowerData.getHeroState();
		// The shield effect shows only while at least 5 shield points remain, which is the amount
		// one hit spends in Damage.
		if( 5 <= hero_stat.shieldCount ){
			StartShieldEffect();
		}else{
			StopShieldEffect();
		}
	}

	public void Wait(){
		bool is_brave = FlagManager.IsEventCleared( "A19088" );

		if( null != model_man ){
			ModelAnim anim = ModelAnim.BattleWait;
			if( is_brave ){
				anim = ModelAnim.BattleWait_B;
			}

			model_man.StartAnim( anim );
		}
	}

	public IEnumerator Attack( int dmg, bool _is_critical ){

		// A critical attack plays its sound and holds for 0.5 seconds before the attack animation
		// starts.
		if (_is_critical) {
			SoundUtil.soundUtil.PlaySe( SoundUtil.SE.se030 );
			yield return new WaitForSeconds( 0.5f );
		}

		Battle3DManager.Instance.StartIdleCameraAnim();

		bool is_brave = FlagManager.IsEventCleared( "A19088" );

		ModelAnim _anim = ModelAnim.BattleAttack1;
		if( is_brave ){
			_anim = ModelAnim.BattleAttack1_B;
		}

		if( null != model_man ){
			model_man.StartAnim( _anim );
		}
		// Pause is only checked before each timed wait. Without a critical, the sequence takes
		// about 0.3 + 0.6 + 0.1 + 1.0 = 2.0 seconds, plus any pause.
		while(IsPause){
			yield return null;
		}
		yield return new WaitForSeconds( 0.3f );

		{
			if( null != Seq_Adventure.Instance.message_window ){
				Seq_Adventure.Instance.message_window.PutMessage( string.Format( "「エイッ！」" ) );
			}
		}
		
		while(IsPause){
			yield return null;
		}
		yield return new WaitForSeconds( 0.6f );

		// The monster's damage coroutine is started but not awaited, so the hero returns to its
		// wait pose 0.1 seconds later while the monster reacts.
		StartCoroutine( Battle3DManager.Instance.battle_monster_manager.Damage( dmg, _is_critical ) );
		while(IsPause){
			yield return null;
		}
		yield return new WaitForSeconds( 0.1f );

		Wait();
		while(IsPause){
			yield return null;
		}
		yield return new WaitForSeconds( 1.0f );

		// The boost effect lasts only for this one attack.
		StopBoostEffect();
	}

	public IEnumerator Damage( int dmg, bool _is_critical ){

		// シールド消費
		TowerData.HeroState hero_stat = TowerData.getHeroState();

		// A hit spends 5 shield points whenever at least 5 remain, even if it does no damage. For
		// example, 12 becomes 7 and the effect stays, while 9 becomes 4 and the effect stops.
		if (5 <= hero_stat.shieldCount) {
			hero_stat.shieldCount -= 5;
			if (4 >= hero_stat.shieldCount) {
				StopShieldEffect();
				if (0 > hero_stat.shieldCount) {
					hero_stat.shieldCount = 0;
				}
			}
			TowerHUD.towerHUD.setPowerUp ();
		}
		
		if( 0 < dmg){
			StartDamageEffect( _is_critical );

			bool is_brave = FlagManager.IsEventCleared( "A19088" );

			ModelAnim _anim = ModelAnim.BattleDamage1;
			if( is_brave ){
				_anim = ModelAnim.BattleDamage1_B;
			}

			if( null != model_man ){
				model_man.StartAnim( _anim );
			}

			// ダメージの時間を保持する変数
			float anim_sec = 0.0f;
			
			// SE
			if( _is_critical ){
				SoundUtil.soundUtil.PlaySe( SoundUtil.SE.se025 );
			}else{
				SoundUtil.soundUtil.PlaySe( SoundUtil.SE.se012 );
			}

			Battle3DManager.Instance.StartDamageCameraAnim();

			// テキスト
			if( null != Seq_Adventure.Instance.message_window ){
				if( _is_critical ){
					Seq_Adventure.Instance.message_window.PutMessage( string.Format( "クリティカルヒット！" ) );
				}
				
				yield return new WaitForSeconds( 0.3f );
				anim_sec += 0.3f;

				Seq_Adventure.Instance.message_window.PutMessage( string.Format( "{0}のダメージ", dmg ) );
				                                                          
				yield return new WaitForSeconds( 0.3f );
				anim_sec += 0.3f;

				Seq_Adventure.Instance.message_window.PutMessage( string.Format( "「ぐっ！　い…痛い！」" ) );                                                         
			}
			
			// The guts gauge is animated down by the damage amount in a separate coroutine.
			StartCoroutine( TowerHUD.towerHUD.animGutsGauge( -dmg ) );
			
			// 気合ゲージが変わったから攻撃力ボードも変える
			TowerHUD.towerHUD.setPowerUp ();

			// This wait makes the damage pose last 1.3 seconds in total. With a message window,
			// anim_sec reaches 0.6 and this wait is 0.7; without one, this wait is the full 1.3.
			yield return new WaitForSeconds( 1.3f - anim_sec );
			while(IsPause){
				yield return null;
			}
			Wait();

			StopDamageEffect();
		}else{
			// Zero or negative damage counts as a miss. It plays a different sound, shows two
			// messages 0.3 seconds apart when a window exists, and then waits 0.5 seconds after
			// any pause.
			SoundUtil.soundUtil.PlaySe( SoundUtil.SE.se031 );

			if( null != Seq_Adventure.Instance.message_window ){
				Seq_Adventure.Instance.message_window.PutMessage( string.Format( "ミス！" ) );

				yield return new WaitForSeconds( 0.3f );

				Seq_Adventure.Instance.message_window.PutMessage( string.Format( "「た、助かった…」" ) );                                                         
			}

			while(IsPause){
				yield return null;
			}
			yield return new WaitForSeconds( 0.5f );
		}
	}

	public IEnumerator Death(){

		if( null != model_man ){
			bool is_brave = FlagManager.IsEventCleared( "A19088" );

			ModelAnim _anim = ModelAnim.BattleDead;
			if( is_brave ){
				_anim = ModelAnim.BattleDead_B;
			}

			model_man.StartAnim( _anim );

			while( IsPause )
			{
				yield return null;
			}

			// Returns once the death animation's first cycle has finished; with no model, it
			// returns at once.
			while( model_man.IsPlayingFirstCycleAnimNow ){
				yield return null;
			}
		}
	}

	public IEnumerator Win(){
		if( null != model_man ){
			Wait();

			while( IsPause )
			{
				yield return null;
			}
			
			// Same wait as Death, but on the battle wait animation.
			while( model_man.IsPlayingFirstCycleAnimNow ){
				yield return null;
			}
		}
	}

	public Vector3 GetPosition(){
		return tr_offset.localPosition;
	}

	public void StartBoostEffect(){
		// 一旦全エフェクトを非表示にする
		StopBoostEffect();

		BoostButtonController3.KIND selected_kind = Seq_Adventure.Instance.selected_kind;
		int selected_boost_count = Seq_Adventure.Instance.selected_boost_count;
		// The stored boost count is turned into a level index. Only levels 1 to 3 show an effect;
		// NONE or any other index leaves every boost effect hidden.
		int selected_index = BoostButtonManager3.GetIndexFromBoostCount( selected_boost_count);

		// 処理始まり
		switch( selected_kind ){
		case BoostButtonController3.KIND.SWORD:
			switch( selected_index ){
			case 1:
				if( null != go_eff_sword_root1 ){
					go_eff_sword_root1.SetActive( true );
				}
				// The sound depends only on the level, not on the weapon kind, and plays even when
				// that effect object wasn't found.
				SoundUtil.soundUtil.PlaySe( SoundUtil.SE.se052 );
				break;

			case 2:
				if( null != go_eff_sword_root2 ){
					go_eff_sword_root2.SetActive( true );
				}
				SoundUtil.soundUtil.PlaySe( SoundUtil.SE.se053 );
				break;
			
			case 3:
				if( null != go_eff_sword_root3 ){
					go_eff_sword_root3.SetActive( true );
				}
				SoundUtil.soundUtil.PlaySe( SoundUtil.SE.se054 );
				break;
			}
		break;
		
		case BoostButtonController3.KIND.BOW:
			switch( selected_index ){
			case 1:
				if( null != go_eff_bow_root1 ){
					go_eff_bow_root1.SetActive( true );
				}
				SoundUtil.soundUtil.PlaySe( SoundUtil.SE.se052 );
				break;
			
			case 2:
				if( null != go_eff_bow_root2 ){
					go_eff_bow_root2.SetActive( true );
				}
				SoundUtil.soundUtil.PlaySe( SoundUtil.SE.se053 );
				break;
			
			case 3:
				if( null != go_eff_bow_root3 ){
					go_eff_bow_root3.SetActive( true );
				}
				SoundUtil.soundUtil.PlaySe( SoundUtil.SE.se054 );
				break;
			}
		break;
		
		case BoostButtonController3.KIND.MAGIC_BOOK:
			switch( selected_index ){
			case 1:
				if( null != go_eff_magic_book_root1 ){
					go_eff_magic_book_root1.SetActive( true );
				}
				SoundUtil.soundUtil.PlaySe( SoundUtil.SE.se052 );
				break;
			
			case 2:
				if( null != go_eff_magic_book_root2 ){
					go_eff_magic_book_root2.SetActive( true );
				}
				SoundUtil.soundUtil.PlaySe( SoundUtil.SE.se053 );
				break;
			
			case 3:
				if( null != go_eff_magic_book_root3 ){
					go_eff_magic_book_root3.SetActive( true );
				}
				SoundUtil.soundUtil.PlaySe( SoundUtil.SE.se054 );
				break;
			}
		break;
		}
	}

	public void StopBoostEffect(){

		// 剣系
		if( null != go_eff_sword_root1 ){
			go_eff_sword_root1.SetActive( false );
		}

		if( null != go_eff_sword_root2 ){
			go_eff_sword_root2.SetActive( false );
		}

		if( null != go_eff_sword_root3 ){
			go_eff_sword_root3.SetActive( false );
		}

		// 弓系
		if( null != go_eff_bow_root1 ){
			go_eff_bow_root1.SetActive( false );
		}

		if( null != go_eff_bow_root2 ){
			go_eff_bow_root2.SetActive( false );
		}

		if( null != go_eff_bow_root3 ){
			go_eff_bow_root3.SetActive( false );
		}

		// 魔法書系
		if( null != go_eff_magic_book_root1 ){
			go_eff_magic_book_root1.SetActive( false );
		}

		if( null != go_eff_magic_book_root2 ){
			go_eff_magic_book_root2.SetActive( false );
		}

		if( null != go_eff_magic_book_root3 ){
			go_eff_magic_book_root3.SetActive( false );
		}
	}

	public void StartShieldEffect(){
		// 一旦シールドエフェクトを消す
		StopShieldEffect();
		
		// The shield copy persists until StopShieldEffect; StartBattle and Damage switch it on or
		// off according to the shield count.
		go_shield_effect = NGUITools.AddChild( effect_root, eff_shield_prefab );
		Util.ChangeLayersRecursively( go_shield_effect.transform, "Battle3D" );
	}

	public void StopShieldEffect(){
		// 一旦起動してたら殺しに行く
		if( null != go_shield_effect ){
			// Destroy takes effect at the end of the frame, but the field is cleared now so later
			// null checks treat the effect as gone.
			Destroy( go_shield_effect );
			go_shield_effect = null;
		}
	}

	public void StartDamageEffect( bool _is_critical ){
		// 一旦ダメージエフェクトを消す
		StopDamageEffect();

		GameObject selected_effect = _is_critical ? eff_damage_critical_prefab : eff_damage_normal_prefab;

		go_damage_effect = NGUITools.AddChild( effect_root, selected_effect );
		Util.ChangeLayersRecursively( go_damage_effect.transform, "Battle3D" );
	}

	public void StopDamageEffect(){
		// 起動してたら消す
		if( null != go_damage_effect ){
			Destroy( go_damage_effect );
			go_damage_effect = null;
		}
	}

	public void StartRecoverEffect(){
		// 一旦回復エフェクトを消す
		StopRecoverEffect();

		go_recover_effect = NGUITools.AddChild( effect_root, eff_recover_prefab );
		Util.ChangeLayersRecursively( go_recover_effect.transform, "Battle3D" );

		// The recover effect removes itself 1.5 seconds after it starts.
		StartCoroutine( waitRecoverEffect() );
	}

	IEnumerator waitRecoverEffect(){
		yield return new WaitForSeconds( 1.5f );
		StopRecoverEffect();
	}

	public void StopRecoverEffect(){
		// 起動してたら消す
		if( null != go_recover_effect ){
			Destroy( go_recover_effect );
			go_recover_effect = null;
		}
	}
}
