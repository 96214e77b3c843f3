/*
 * Keeps device-level settings in PlayerPrefs. A Data object is loaded lazily from JSON on first
 * access of SystemData and written back whole by every Save* setter. Separate keys hold a
 * password, a pending communication hash, daily quest clear dates and a JSON list of purchases.
 * Each write is followed by PlayerPrefs.Save so it reaches storage at once. Purchase entries are
 * read, changed and written back as a whole list on each add or delete.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 端末ごとのシステムデータ(ユーザーID, オプション, 周回, 通信・課金の途中データ)の保存.
/// ゲームデータ(SaveDataManager)とは別のキーで PlayerPrefs に保存する.
/// </summary>
public static class SystemSaveDataManager
{
	public class Data
	{
		public int user_id;
		public int user_id2;
		public string user_id3 = string.Empty;
		public int bgm = 1;
		public int se = 1;
		public int push_notifi = 1;
		public int equip = 1;
		public int invited;
		public int game_round = 1;          // 今の周回(1周目から)
		public int select_new_game;         // タイトルで新しいゲームを選べるか
		public int ending_comm_pending;     // エンディング通知が済んでいないか
	}

	public class PurchaseInfo
	{
		public string product_id;
		public string receipt;
		public string signed_data;
		public string signature;
		public int gem_count;
		public int price;
	}

	public class PurchaseInfoList
	{
		public List<PurchaseInfo> info_list = new List<PurchaseInfo>();
	}

	const string KEY_SYSTEM = "system_json";
	const string KEY_PASSWORD = "system_password";
	const string KEY_COMM_HASH = "system_comm_hash";
	const string KEY_DAILY_QUEST = "system_daily_quest_";
	const string KEY_PURCHASE = "system_purchase_json";
	const string KEY_SUSPEND = "system_suspend";

	static Data system_data;

	/// <summary>
	/// Loaded once and cached. A missing or empty key gives a new Data with its field defaults,
	/// such as bgm, se and game_round at 1. Later writes to KEY_SYSTEM made outside this class are
	/// not reread.
	/// </summary>
	public static Data SystemData {
		get {
			if (system_data == null) {
				string json = PlayerPrefs.GetString(KEY_SYSTEM, string.Empty);
				system_data = (json.Length > 0) ? JsonUtil.ToObject<Data>(json) : new Data();
			}
			return system_data;
		}
	}

	/// <summary>
	/// Serializes the whole cached object, so a setter's change is written together with any other
	/// field changes not yet saved.
	/// </summary>
	static void Save()
	{
		PlayerPrefs.SetString(KEY_SYSTEM, JsonUtil.ToJson(SystemData));
		PlayerPrefs.Save();
	}

	public static void SaveUserId(int user_id, int user_id2, string user_id3)
	{
		SystemData.user_id = user_id;
		SystemData.user_id2 = user_id2;
		SystemData.user_id3 = user_id3;
		Save();
	}

	/// <summary>
	/// Besides saving, this applies the new value to the sound volumes at once through
	/// ResumeSoundVolume.
	/// </summary>
	public static void SaveBgm(int bgm)
	{
		SystemData.bgm = bgm;
		Save();
		ResumeSoundVolume();
	}

	public static void SaveSe(int se)
	{
		SystemData.se = se;
		Save();
		ResumeSoundVolume();
	}

	public static void SavePushNotifi(int push) { SystemData.push_notifi = push; Save(); }
	public static void SaveEquip(int equip) { SystemData.equip = equip; Save(); }
	public static void SaveInvite(int invited) { SystemData.invited = invited; Save(); }
	public static void SaveGameRound(int round) { SystemData.game_round = round; Save(); }
	public static void SaveNewGame(int select_new_game) { SystemData.select_new_game = select_new_game; Save(); }
	public static void SaveEndingPending(int pending) { SystemData.ending_comm_pending = pending; Save(); }

	/// <summary>
	/// 新しい周回を始めた時. round は新しい周回数
	/// </summary>
	public static void IncrementGameRound(int round)
	{
		SaveGameRound(round);
	}

	public static void SaveResetSelectNewGame()
	{
		SaveNewGame(0);
	}

	/// <summary>
	/// オプションの BGM/SE の ON/OFF を音量に反映する
	/// </summary>
	public static void ResumeSoundVolume()
	{
		// Jingle volume follows the bgm setting, since Data has no separate jingle field.
		SoundUtil.setBgmVolume(SystemData.bgm);
		SoundUtil.setJingleVolume(SystemData.bgm);
		SoundUtil.setSeVolume(SystemData.se);
	}

	public static void SavePassword(string password)
	{
		PlayerPrefs.SetString(KEY_PASSWORD, password);
		PlayerPrefs.Save();
	}

	public static string LoadPassword()
	{
		return PlayerPrefs.GetString(KEY_PASSWORD, string.Empty);
	}

	/// <summary>
	/// 通信途中のハッシュ. 残っていれば前回の通信が終わっていないので起動時に回復する
	/// </summary>
	public static void SaveCommHash(string hash)
	{
		PlayerPrefs.SetString(KEY_COMM_HASH, hash);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Only checks whether the key exists, so a hash saved as an empty string still counts as
	/// pending until DeleteCommHash runs.
	/// </summary>
	public static bool CheckCommHash()
	{
		return PlayerPrefs.HasKey(KEY_COMM_HASH);
	}

	public static string GetCommHash()
	{
		return PlayerPrefs.GetString(KEY_COMM_HASH, string.Empty);
	}

	public static void DeleteCommHash()
	{
		PlayerPrefs.DeleteKey(KEY_COMM_HASH);
		PlayerPrefs.Save();
	}

	public static void SaveDailyQuest(int index, string cleared_date)
	{
		// The key is the prefix plus the index; for example, index 3 gives "system_daily_quest_3".
		// An index with no saved date reads back as an empty string.
		PlayerPrefs.SetString(KEY_DAILY_QUEST + index, cleared_date);
		PlayerPrefs.Save();
	}

	public static string GetDailyQuestClearDate(int index)
	{
		return PlayerPrefs.GetString(KEY_DAILY_QUEST + index, string.Empty);
	}

	public static void DeleteSuspendData()
	{
		PlayerPrefs.DeleteKey(KEY_SUSPEND);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// 付与が済んでいない課金の記録
	/// </summary>
	public static void SavePurchaseInfo(string product_id, string receipt, string signed_data, string signature, int gem_count, int price)
	{
		// Appends without looking for an existing entry, so saving the same purchase twice leaves
		// two entries.
		PurchaseInfoList list = LoadPurchaseInfoList();
		list.info_list.Add(new PurchaseInfo {
			product_id = product_id, receipt = receipt, signed_data = signed_data,
			signature = signature, gem_count = gem_count, price = price
		});
		SavePurchaseInfoList(list);
	}

	public static PurchaseInfoList LoadPurchaseInfoList()
	{
		string json = PlayerPrefs.GetString(KEY_PURCHASE, string.Empty);
		return (json.Length > 0) ? JsonUtil.ToObject<PurchaseInfoList>(json) : new PurchaseInfoList();
	}

	public static void DeletePurchaseInfo_ios(string receipt)
	{
		PurchaseInfoList list = LoadPurchaseInfoList();
		// Removes every entry whose receipt matches, not only the first. An unmatched receipt
		// leaves the list unchanged, but the list is still rewritten.
		list.info_list.RemoveAll(pi => pi.receipt == receipt);
		SavePurchaseInfoList(list);
	}

	public static void DeletePurchaseInfo_android(string signed_data)
	{
		PurchaseInfoList list = LoadPurchaseInfoList();
		list.info_list.RemoveAll(pi => pi.signed_data == signed_data);
		SavePurchaseInfoList(list);
	}

	static void SavePurchaseInfoList(PurchaseInfoList list)
	{
		PlayerPrefs.SetString(KEY_PURCHASE, JsonUtil.ToJson(list));
		PlayerPrefs.Save();
	}
}
