/*
 * Drives the startup data load as coroutines. The bundle loaders wait for AssetBundleManager and
 * copy its error flag. coMasterDataLoad waits for MasterDataLoader, gathers every table's text,
 * hands each one to its static loader, fills the per-quest dungeon maps and finally loads the
 * sound list. DataInitialize chains the first bundle and the master data, and skips the master
 * data if the bundle failed. GetMasterDataItemCount equals the number of callbacks
 * coMasterDataLoad makes, one per table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//============================================================
// データ管理クラス
// アセットバンドル(マスターデータ, BGM)をNwCmdGetVersionsのバージョンで読み込み、
// マスターデータの各テーブルをそれぞれの読み込み先に渡す
//============================================================
public class DataManager : MonoBehaviour
{
	public bool is_load_error = false;

	// マスターデータのテーブル名 (アセットバンドル内のファイル名)
	static readonly string[] master_tables = {
		"item", "arms", "armor", "shield", "helm", "series",
		"quest", "quest_ex", "bg", "random_map", "dungeon_event",
		"event", "enemy", "enemy2", "level", "config",
		"medal_bonus", "medal_total_bonus", "monologue", "phone", "remember",
		"staff_roll", "help", "slot", "switch", "area", "character", "tower_bg",
	};

	// 1st アセットバンドル: マスターデータ1つとBGM(bgm_name の2番目から)
	public int GetAssetBundleItemCount()
	{
		return BgmDataLoaderManager.bgm_name.Length;
	}

	public int Get2ndAssetBundleItemCount()
	{
		// The second bundle reports no items to count.
		return 0;
	}

	public int GetMasterDataItemCount()
	{
		return master_tables.Length;
	}

	public bool isExistAllAssetBundle()
	{
		return AssetBundleManager.Instance.IsExist1stFiles() && AssetBundleManager.Instance.IsExist2ndFiles();
	}

	public IEnumerator co1stAssetBundleLoad(Action _on_loaded_one = null)
	{
		// Yielding the started coroutine suspends this one until the load finishes, so the error
		// flag read on the next line is final.
		yield return StartCoroutine(AssetBundleManager.Instance.Load1stFiles(_on_loaded_one));
		is_load_error = AssetBundleManager.Instance.is_load_error;
	}

	public IEnumerator co2ndAssetBundleLoad(Action _on_loaded_one = null)
	{
		yield return StartCoroutine(AssetBundleManager.Instance.Load2ndFiles(_on_loaded_one));
		is_load_error = AssetBundleManager.Instance.is_load_error;
	}

	// マスターデータ読み込み
	public IEnumerator coMasterDataLoad(Action _on_loaded_one = null)
	{
		// Cleared so that a retry does not keep an earlier failure.
		is_load_error = false;
		MasterDataLoader loader = MasterDataLoader.Instance;
		loader.LoadAB();
		// Polls once per frame. An error ends the wait, and this method sets is_load_error only if
		// a table below then comes back missing.
		while (!loader.IsLoaded && !loader.IsError)
		{
			yield return null;
		}

		Dictionary<string, string> csv = new Dictionary<string, string>();
		foreach (string name in master_tables)
		{
			TextAsset text = loader.GetObject(name) as TextAsset;
			if (null == text)
			{
				Debug.LogWarning("MasterData [" + name + "] is not found.");
				is_load_error = true;
				// All texts are gathered before any loader runs, so a missing table leaves the
				// earlier data untouched. The callback has already fired for the tables that came
				// before it.
				yield break;
			}
			csv[name] = text.text;
			if (_on_loaded_one != null)
			{
				_on_loaded_one();
			}
		}

		ItemData.loadCSV(csv["item"]);
		ItemData.loadArmsCSV(csv["arms"]);
		ItemData.loadArmorCSV(csv["armor"]);
		ItemData.loadShieldCSV(csv["shield"]);
		ItemData.loadHelmCSV(csv["helm"]);
		ItemData.loadSeriesCSV(csv["series"]);
		QuestData.loadCSV(csv["quest"], csv["quest_ex"]);
		QuestData.loadBgMasterCSV(csv["bg"]);
		MapData.loadRandomMap(csv["random_map"]);
		MapData.loadDungeonEvent(csv["dungeon_event"]);
		EventData.loadCSV(csv["event"]);
		EnemyData.loadCSV(csv["enemy"]);
		EnemyData.loadCSV2(csv["enemy2"]);
		HeroData.loadLevelCSV(csv["level"]);
		HeroData.loadConfigCSV(csv["config"]);
		MedalData.loadBonusCSV(csv["medal_bonus"]);
		MedalData.loadTotalBonusCSV(csv["medal_total_bonus"]);
		MonologueData.loadCSV(csv["monologue"]);
		PhoneData.loadCSV(csv["phone"]);
		RememberData.loadCSV(csv["remember"]);
		Seq_Ending.loadStaffRollCSV(csv["staff_roll"]);
		Seq_Help.loadCSV(csv["help"]);
		SlotManager.loadSlotCSV(csv["slot"]);
		SlotManager.loadSwitchCSV(csv["switch"]);
		AreaData.loadCSV(csv["area"]);
		CharacterData.loadCSV(csv["character"]);
		TowerBgData.loadCSV(csv["tower_bg"]);

		// 固定ダンジョンのマップ: クエストごとに "map_クエストID" を、そのクエストの id で
		MapData.resetMap();
		// Relies on QuestData.loadCSV above having filled the quest rows.
		foreach (QuestData.Row quest in QuestData.getRows())
		{
			// The asset name uses quest_id.rawString, while the map is stored under quest.id.
			// Quests with no such asset get no fixed map.
			TextAsset map = loader.GetObject("map_" + quest.quest_id.rawString) as TextAsset;
			if (null != map)
			{
				MapData.loadMap(quest.id, map.text);
			}
		}

		SoundUtil.soundUtil.SoundListLoad();
	}

	// データの再読み込み
	public IEnumerator DataInitialize()
	{
		yield return StartCoroutine(co1stAssetBundleLoad());
		// The second bundle is not loaded on this path.
		if (!is_load_error)
		{
			yield return StartCoroutine(coMasterDataLoad());
		}
	}
}
