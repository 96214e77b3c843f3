using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The hero's side of a run: the tower walk (distance, turns, encounters) and what the hero carries.
/// heroState lives for one run; towerData is the component in the Adventure sequence.
/// </summary>
public class TowerData : MonoBehaviour
{
	public class HeroState : EndingTowerManager.HeroState
	{
		public string quest_id = string.Empty;
		public int turn = 0;
		public bool canUserInput = true;
		public int swordCount, bowCount, shieldCount, magicBookCount;
		public int swordCountMax = 10, bowCountMax = 10, shieldCountMax = 10, magicBookCountMax = 10;
		public int orbCount, gemCount, medalCount, exp;
		public List<int> MonsterIdList = new List<int>();
		public List<bool> encounted_flag = new List<bool>();
		public QuestData.EncountMonsterData encount_monster;
		public List<ItemManager.ItemRow> treasure_list = new List<ItemManager.ItemRow>();
	}

	public static HeroState heroState = new HeroState();
	public static HeroState getHeroState() { return heroState; }

	public static TowerData towerData = null;

	public DungeonFukidasiManager fukidasi;
	public GameObject go_hud;

	void Awake() { towerData = this; }

	void OnDestroy() { if (towerData == this) towerData = null; }

	/// <summary>
	/// A fresh hero for the quest: monsters drawn, encounter flags cleared, counts at 0.
	/// </summary>
	public static void InitData(string _quest_id)
	{
		QuestData.Row row = QuestData.getRowData(_quest_id);
		heroState = new HeroState();
		heroState.quest_id = _quest_id;
		heroState.Distance = row.distance;
		heroState.MonsterIdList = QuestData.GetEnemyIds(_quest_id);
		heroState.encounted_flag = QuestData.MakeEncountFlag(_quest_id);
	}

	public static void addOrb(int _count, int _item_id = 0, bool _is_combo = false)
	{
		heroState.orbCount += _count * (_is_combo ? 2 : 1);
	}

	public static void addGem(int _count)
	{
		heroState.gemCount += _count;
	}

	/// <summary>
	/// Turns the hero has left to walk; 0 once the quest's whole distance is walked. In a fixed
	/// (mind) dungeon the hero does not walk and the guide may always move.
	/// </summary>
	public int getIsHeroExploring()
	{
		if (!Seq_Adventure.IsRandomDungeon) return 1;
		return (int)Math.Ceiling((heroState.Distance - heroState.DistanceNow) / QuestData.DISTANCE_PER_TURN);
	}

	/// <summary>
	/// One turn of walking: the hero moves DISTANCE_PER_TURN and meets the monster standing there,
	/// if any (monster is -1 when none).
	/// </summary>
	public QuestData.EncountMonsterData WalkTurn()
	{
		heroState.turn++;
		heroState.DistanceNow = Math.Min(heroState.Distance, heroState.DistanceNow + QuestData.DISTANCE_PER_TURN);
		QuestData.EncountMonsterData m = QuestData.getEncountMonster(heroState.quest_id, (int)heroState.DistanceNow, heroState.encounted_flag);
		if (0 <= m.index)
		{
			heroState.encounted_flag[m.index == QuestData.BOSS_INDEX ? heroState.encounted_flag.Count - 1 : m.index] = true;
		}
		heroState.encount_monster = m;
		return m;
	}

	/// <summary>
	/// The enemy types (EnemyData gen: 1 magic, 2 sword, 3 bow) of the monsters this run meets.
	/// </summary>
	public List<int> GetMonsterTypes(string _quest_id)
	{
		List<int> types = new List<int>();
		foreach (int id in heroState.MonsterIdList)
		{
			EnemyData.Row row = EnemyData.getEnemyFromIndex(id);
			if (null != row) types.Add(row.gen);
		}
		return types;
	}

	/// <summary>
	/// Back from the gem shop the continue window opens again, so the gems just bought can pay.
	/// </summary>
	public void onCloseGemShop(Action _on_finish)
	{
		GameObject go = SequenceManager.Instance.OpenPopupFromSeqBase("WindowDungeonContinue", Vector3.zero);
		Pop_DungeonContinue pop = (null == go) ? null : go.GetComponent<Pop_DungeonContinue>();
		if (null != pop) pop.Init(_on_finish);
		else if (null != _on_finish) _on_finish();
	}

	public void ShowHud(bool _show)
	{
		if (null != go_hud) go_hud.SetActive(_show);
	}

	public static string SaveTemporary()
	{
		return LitJson.JsonMapper.ToJson(heroState);
	}

	public static void LoadTemporary(string _json)
	{
		heroState = LitJson.JsonMapper.ToObject<HeroState>(_json);
	}
}
