/*
 * Drives the enemy model in the 3D battle. Init1st must run to completion first: it sets
 * monster_data and waits for the asset bundle callback. Init then builds the model under the
 * Offset node, swaps its textures from the loaded bundle and unloads the bundle. Attack, Damage
 * and Death are coroutines that set the Animator's animID, play sounds and effects, and wait on
 * IsPause between timed steps, so a pause stretches each sequence. Damage also lowers the
 * encountered monster's HP in TowerData and refreshes the HUD.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleMonsterManager : PauseableObject
{
	private GameObject go_root;
	private Transform tr_move_root;
	private Transform tr_offset;
	private GameObject effect_root;
	public EnemyData.Row monster_data = null;
	private Animator anim;

	private int monster_id = -1;
	
	public GameObject eff_slash1_prefab;
	public GameObject eff_slash2_prefab;
	
	public GameObject eff_sword1_prefab;
	public GameObject eff_sword2_prefab;

	public GameObject eff_bow1_prefab;
	public GameObject eff_bow2_prefab;

	public GameObject eff_magic_book1_prefab;
	public GameObject eff_magic_book2_prefab;

	private bool is_load_ab = false;
	/// <summary>
	/// Callback passed to LoadAb; it ignores the id and only releases the wait loop in Init1st.
	/// </summary>
	private void wait_ab_load(string id) { is_load_ab = true; }

	public IEnumerator Init1st(int _monster_id)
	{
		// モンスターIDをもらう
		monster_id = _monster_id;
		monster_data = EnemyData.getEnemyFromIndex(monster_id);

		// モンスターをロードする
		is_load_ab = false;
		// The flag is cleared before LoadAb so an earlier load cannot end the wait early; if the
		// callback never runs, the loop below keeps waiting.
		MonsterDataLoaderManager.Instance.LoadAb(monster_data.data_num, this.wait_ab_load);
		// ロード待ち
		while (!is_load_ab)
		{
			yield return null;
		}
		yield return null;
	}

	/// <summary>
	/// Builds the model from monster_data set by Init1st, not from its own _monster_id parameter,
	/// so Init1st must have finished first.
	/// </summary>
	public void Init(int _monster_id)
	{
		// ルートオブジェクトを取る
		go_root = Util.Find(gameObject, "Monster", true);
		tr_move_root = go_root.transform;

		// オフセットオブジェクトを取る
		GameObject go_offset = Util.Find(go_root, "Offset", true);
		if (null != go_offset)
		{
			tr_offset = go_offset.transform;
			
			// オフセットオブジェクトの子供のモンスターをすべて消す
			for (int i = go_offset.transform.childCount - 1; i >= 0; i--)
			{
				DestroyImmediate(go_offset.transform.GetChild(i).gameObject);
			}

			// 指定したモンスターを子供にすべて生成する
			go_offset = NGUITools.AddChild(go_offset, Resources.Load("Prefabs/Adventure/Tower/Battle/Monster/" + monster_data.data_num) as GameObject);
			
			// ベース差し替え
			{
				MeshRenderer[] array_mr = go_offset.GetComponentsInChildren<MeshRenderer>();
				foreach (MeshRenderer mr in array_mr)
				{
					foreach (Material mat in mr.materials)
					{
						string name = mat.name;
						// Materials whose names contain "Shadow" keep their texture. Others are
						// looked up in the bundle by material name with Unity's " (Instance)"
						// suffix removed; for example "Body (Instance)" becomes "Body".
						if (0 > name.IndexOf("Shadow"))
						{
							name = name.Replace(" (Instance)", string.Empty);

							Texture texture = MonsterDataLoaderManager.Instance.GetObject(monster_data.data_num, name) as Texture;
							mat.mainTexture = texture;
						}
					}
				}
			}
			// The bundle is unloaded only after every texture has been assigned, so all lookups
			// must come before this line.
			MonsterDataLoaderManager.Instance.UnloadAb(monster_data.data_num);
			
			if (null != go_offset)
			{
				Util.ChangeLayersRecursively(go_offset.transform, "Battle3D");

				// アニメーターコンポーネントを取得
				anim = go_offset.GetComponentInChildren<Animator>();
				
				// Damage parents its hit effects under this node.
				effect_root = Util.Find(go_root, "Dummy_effectPos", true);
			}
		}
	}

	// 目線
	public int GetCameraAngle()
	{
		string[] arrayName;
		int ret = 1;
		if (null != anim)
		{
			arrayName = anim.gameObject.name.Split('_');
			if (arrayName[1] == "M")
			{
				ret = 1;
			}
			else if (arrayName[1] == "L")
			{
				ret = 2;
			}
		}
		return ret;
	}

	public void StartBattle()
	{
	}

	/// <summary>
	/// A critical hit first plays its sound and waits 0.5 s. The coroutine then sets animID 202,
	/// and after 0.5 s starts the hero's damage. It returns to animID 201 after a further 0.1 s and
	/// finishes with a 1 s hold.
	/// </summary>
	public IEnumerator Attack(int dmg, bool _is_critical)
	{
		Battle3DManager.Instance.StartIdleCameraAnim();
		
		if (_is_critical)
		{
			SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se030, false);
			yield return new WaitForSeconds(0.5f);
		}
			
		if (null != anim)
		{
			anim.SetInteger("animID", 202);
		}
		
		while (IsPause) yield return null;
		
		yield return new WaitForSeconds(0.5f);
		
		// The hero's Damage runs alongside this coroutine, which does not wait for it to end.
		StartCoroutine(Battle3DManager.Instance.battle_hero_manager.Damage(dmg, _is_critical));
			
		while (IsPause) yield return null;

		yield return new WaitForSeconds(0.1f);

		if (null != anim)
		{
			anim.SetInteger("animID", 201);
		}
		
		while (IsPause) yield return null;
		
		yield return new WaitForSeconds(1.0f);
	}
	
	/// <summary>
	/// For dmg &gt; 0, it spawns a slash effect chosen by criticality, plus an attribute effect and
	/// sound picked by the selected boost kind and index. It then plays the hit sound, sets animID
	/// 204, posts messages and applies the HP loss. For dmg &lt;= 0 it shows a miss only.
	/// </summary>
	public IEnumerator Damage(int dmg, bool _is_critical)
	{
		if (dmg > 0)
		{
			BoostButtonController3.KIND boost_kind = Seq_Adventure.Instance.selected_kind;
			int boost_count = Seq_Adventure.Instance.selected_boost_count;
			
			// Only indices 2 and 3 pick an attribute effect below; any other value leaves prefab
			// null and adds no sound.
			int boost_index = BoostButtonManager3.GetIndexFromBoostCount(boost_count);
			
			// エフェクト生成
			GameObject prefab = _is_critical ? eff_slash2_prefab : eff_slash1_prefab;
			GameObject go_eff_slash = NGUITools.AddChild(effect_root, prefab);
			Util.ChangeLayersRecursively(go_eff_slash.transform, "Battle3D");
			
			prefab = null;
			GameObject go_eff_attr = null;
			switch (boost_kind)
			{
			case BoostButtonController3.KIND.SWORD:
				switch (boost_index)
				{
				case 2:
					prefab = eff_sword1_prefab;
					SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se061, false);
					break;
				case 3:
					prefab = eff_sword2_prefab;
					SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se062, false);
					break;
				}
				break;
			case BoostButtonController3.KIND.BOW:
				switch (boost_index)
				{
				case 2:
					prefab = eff_bow1_prefab;
					SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se065, false);
					break;
				case 3:
					prefab = eff_bow2_prefab;
					SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se066, false);
					break;
				}
				break;
			case BoostButtonController3.KIND.MAGIC_BOOK:
				switch (boost_index)
				{
				case 2:
					prefab = eff_magic_book1_prefab;
					SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se063, false);
					break;
				case 3:
					prefab = eff_magic_book2_prefab;
					SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se064, false);
					break;
				}
				break;
			}
			
			if (null != prefab)
			{
				go_eff_attr = NGUITools.AddChild(effect_root, prefab);
				Util.ChangeLayersRecursively(go_eff_attr.transform, "Battle3D");
				
				// This extra 0.2 s pause happens only when an attribute effect was spawned.
				yield return new WaitForSeconds(0.2f);
			}
			
			if (_is_critical)
			{
				SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se022, false);
			} else {
				SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se011, false);
			}
			
			if (null != anim)
			{
				anim.SetInteger("animID", 204);
			}
			
			Battle3DManager.Instance.StartDamageCameraAnim();

			// 与えたダメージ表示
			if (null != Seq_Adventure.Instance.message_window)
			{
				if (_is_critical)
				{
					Seq_Adventure.Instance.message_window.PutMessage(string.Format("クリティカルヒット！"));
				}
				// The critical message appears 0.3 s before the damage message; without a
				// critical, the damage message still waits 0.3 s.
				yield return new WaitForSeconds(0.3f);
				Seq_Adventure.Instance.message_window.PutMessage(string.Format("{0}のダメージ", dmg));

			}
			// HP即時反映
			StartCoroutine(Battle3DManager.Instance.animGutsGauge(TowerData.getHeroState().encount_monster.hp, -dmg));
			TowerData.getHeroState().encount_monster.hp -= dmg;
			TowerHUD.towerHUD.setStatus();

			while (IsPause) yield return null;
			
			yield return new WaitForSeconds(0.5f);
			
			bool is_brave = FlagManager.IsEventCleared("A19088");
			
			ModelAnim _anim = ModelAnim.BattleWait;
			// Once event A19088 is cleared, the monster returns to BattleWait_B instead of
			// BattleWait.
			if (is_brave)
			{
				//! 特殊イベント「勇者ボレドル」
				_anim = ModelAnim.BattleWait_B;
			}
	
			if (null != anim)
			{
				anim.SetInteger("animID", (int)_anim);
			}
	
			// Effects are destroyed only at the end of the hit branch; the miss branch creates
			// none.
			if (null != go_eff_slash) Destroy(go_eff_slash);
			if (null != go_eff_attr) Destroy(go_eff_attr);
		} else {
			// 与えたダメージ表示
			SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se031, false);
			if (null != Seq_Adventure.Instance.message_window)
			{
				Seq_Adventure.Instance.message_window.PutMessage(string.Format("ミス！"));

			}
			
			while (IsPause) yield return null;
			
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	public IEnumerator Death()
	{
		if (null != anim)
		{
			// Sets death animation 206, then waits out any pause and 0.5 s.
			anim.SetInteger("animID", 206);
		}
		
		while (IsPause) yield return null;
		
		yield return new WaitForSeconds(0.5f);
	}

	public Vector3 GetPosition()
	{
		// tr_offset is assigned only in Init when an Offset node exists; until then this
		// dereferences null.
		return tr_offset.localPosition;
	}
}
