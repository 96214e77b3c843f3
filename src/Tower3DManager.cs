using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The tower view of a run: the field scrolling under the hero, the hero, and the monster met.
/// </summary>
public class Tower3DManager : MonoBehaviour
{
	static Tower3DManager instance = null;
	public static Tower3DManager Instance { get { return instance; } }

	public Camera camera_tower3D;
	public TowerFieldManager tower_field_manager;
	public TowerHeroManager tower_hero_manager;
	public TowerMonsterManager tower_monster_manager;
	public TowerFadePanelManager fade_man;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this) instance = null;
	}

	/// <summary>
	/// Sets the quest's field and puts the hero where the run stands.
	/// </summary>
	public IEnumerator Init(string _quest_id)
	{
		QuestData.Row quest = QuestData.getRowData(_quest_id);
		TowerBgData.RowBg bg = TowerBgData.getRowBgData(quest.bg_id);
		TowerFieldManager.SettingData field = new TowerFieldManager.SettingData() {
			quest_type = quest.quest_type, bg_id = quest.bg_id, distance = quest.distance,
			belt_L0_speed = bg.L0_speed, belt_L1_speed = bg.L1_speed, belt_L2_speed = bg.L2_speed, belt_L3_speed = bg.L3_speed, belt_L4_speed = bg.L4_speed,
		};
		if (null != tower_field_manager) {
			yield return StartCoroutine(tower_field_manager.Init1st(new List<TowerFieldManager.SettingData>() { field }));
			tower_field_manager.Init(camera_tower3D, quest.bg_id);
		}
		if (null != tower_hero_manager) {
			tower_hero_manager.camera_tower3D = camera_tower3D;
			tower_hero_manager.Init("H002", quest.distance, false, new TowerHeroManager.Positions(2.5f, 2.5f, 0.5f, -5.5f), 1, true, true);
		}
		ForwordHero();
	}

	/// <summary>
	/// Brings the field and the hero to the distance the hero has walked.
	/// </summary>
	public void ForwordHero()
	{
		TowerData.HeroState hs = TowerData.getHeroState();
		if (null != tower_field_manager) {
			float d = (float)hs.DistanceNow - (float)(hs.Distance - tower_field_manager.RemainDistance);
			if (0f < d) tower_field_manager.ForwordScroll(d, 1);
		}
		if (null != tower_hero_manager) tower_hero_manager.ForwordHero((float)hs.DistanceNow, (float)hs.Distance);
	}

	/// <summary>
	/// A monster is met: the flash, and the monster stands in front of the hero until the fight.
	/// </summary>
	public IEnumerator Encount(int _monster)
	{
		if (null != fade_man) fade_man.StartEncountFlash();
		if (null != tower_monster_manager) tower_monster_manager.ShowMonster(_monster);
		yield return new WaitForSeconds(TowerFadePanelManager.FLASH_DURATION);
		if (null != fade_man) fade_man.EndEncountFlash();
	}
}
