/*
 * Keeps an in-memory queue of game events such as sales, merges, evolutions, purchases and item
 * gains, saved to PlayerPrefs as JSON under one key. Load must run before any other call, because
 * the queue exists only after it. AddLog queues entries, GetLog turns each one into a readable
 * line through ToString, and Clear empties the queue. Nothing here removes old entries except
 * Clear.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class GameLog{
	public static void Load()
	{
		// A missing key falls back to "[]", which gives an empty queue.
		log = new Queue<LogData>(JsonUtil.ToObject<List<LogData>>(UnityEngine.PlayerPrefs.GetString("log_data", "[]")));
	}
	
	public static void Save()
	{
		UnityEngine.PlayerPrefs.SetString("log_data", JsonUtil.ToJson(new List<LogData>(log), false));
	}
	
	public static void AddLog(GameLogType type, int delete_item_id, int upgrade_item_id = -1, bool isRareOnly = true)
	{
		//売却と合成はレア3以上のもののみを記録する
		if (!isRareOnly || (int)ItemData.getRowData(delete_item_id).GetRarity() >= 3) {
			LogData data = new LogData{
				type = type,
				upgrade_item = upgrade_item_id,
				delete_item = delete_item_id,
				string_param = string.Empty,
				time = DateTime.Now
			};
			log.Enqueue (data);
			Debug.Log ("addlog : "+ToString(data));
		}
	}
	
	/// <summary>
	/// Has no rarity filter; the two ints and the string are stored in the item fields and
	/// string_param, and ToString reads them based on the type.
	/// </summary>
	public static void AddLog(GameLogType type, int int_parameter_1, int int_parameter_2, string string_parameter)
	{
		LogData data = new LogData{
			type = type,
			upgrade_item = int_parameter_1,
			delete_item = int_parameter_2,
			string_param = string_parameter,
			time = DateTime.Now
		};
		log.Enqueue (data);
		Debug.Log ("addlog : "+ToString(data));
	}

	public static string[] GetLog()
	{
		List<string> temp = new List<string> ();
		foreach (LogData data in log) {
			temp.Add (ToString (data));
		}
		return temp.ToArray ();
	}
	
	public static void Clear()
	{
		log.Clear ();
	}

	/// <summary>
	/// Which field holds what depends on the type: for gacha, upgrade_item is the gacha id and
	/// delete_item the count; for the box types they are the item id and the amount.
	/// </summary>
	private static string ToString(LogData data)
	{
		switch (data.type) {
			case GameLogType.Sell:
				return string.Format ("{0} : {1}を売却", data.time, GetItemName (data.delete_item));
			case GameLogType.Composition:
				return string.Format ("{0} : {1}を{2}に合成", data.time, GetItemName(data.delete_item), GetItemName(data.upgrade_item));
			case GameLogType.EvolutionA:
				return string.Format ("{0} : {1}は{2}に進化", data.time, GetItemName(data.delete_item), GetItemName(data.upgrade_item));
			case GameLogType.EvolutionB:
				return string.Format ("{0} : {1}を{2}の進化素材に", data.time, GetItemName(data.delete_item), GetItemName(data.upgrade_item));
			case GameLogType.OverWrite:
				return string.Format ("{0} : サーバーデータ受け取り時に{1}を{2}で上書き", data.time, GetItemName(data.delete_item), GetItemName(data.upgrade_item));
			case GameLogType.BuyGemStart:
				return string.Format ("{0} : ジェム購入開始[プロダクトID={1}]", data.time, data.string_param );
			case GameLogType.BuyGemFinish:
				// Result codes are 0 for done, 1 for error and 2 for cancelled; any other value is
				// shown with its number.
				return string.Format ("{0} : ジェム購入終了[結果={1}]", data.time,
					(data.upgrade_item==0)?"完了" :
					(data.upgrade_item==1)?"エラー" :
					(data.upgrade_item==2)?"キャンセル" :
					("不明("+data.upgrade_item.ToString("d")+")")
 				);
			case GameLogType.StartGacha:
				return string.Format ("{0} : ID{1}のガチャを{2}回まわした", data.time, data.upgrade_item.ToString("d"), data.delete_item.ToString("d"));
			case GameLogType.UseMeat:
				return string.Format ("{0} : 肉を{1}個使用", data.time, data.upgrade_item.ToString("d") );
			case GameLogType.AddEquipItem:
				return string.Format ("{0} : 装備BOXにレア3以上のアイテム追加[ID={1}  {2}個]", data.time, data.upgrade_item.ToString("d"), data.delete_item.ToString("d") );
			case GameLogType.AddPresentBoxItem:
				return string.Format ("{0} : プレゼントBOXにアイテム追加[ID={1}  {2}個]", data.time, data.upgrade_item.ToString("d"), data.delete_item.ToString("d") );
			case GameLogType.GetPresentBoxItem:
				return string.Format ("{0} : プレゼントBOXからアイテム取得[ID={1}  {2}個]", data.time, data.upgrade_item.ToString("d"), data.delete_item.ToString("d") );
			case GameLogType.AddItemBoxItem:
				return string.Format ("{0} : アイテムBOXにアイテム追加[ID={1}  {2}個]", data.time, data.upgrade_item.ToString("d"), data.delete_item.ToString("d") );
			case GameLogType.GetPresentBoxItemRecov:
				return string.Format ("{0} : プレゼントBOXからアイテム取得(リカバー)[ID={1}  {2}個]", data.time, data.upgrade_item.ToString("d"), data.delete_item.ToString("d") );
			case GameLogType.AddEquipItemRecov:
				return string.Format ("{0} : 装備BOXにレア3以上のアイテム追加(リカバー)[ID={1}  {2}個]", data.time, data.upgrade_item.ToString("d"), data.delete_item.ToString("d") );
			case GameLogType.AddItemBoxItemRecov:
				return string.Format ("{0} : アイテムBOXにアイテム追加(リカバー)[ID={1}  {2}個]", data.time, data.upgrade_item.ToString("d"), data.delete_item.ToString("d") );
			// Unknown types give an empty line instead of throwing.
			default:
				return string.Empty;
		}
	}
	
	private static string GetItemName(int item_id)
	{
		return ItemData.getRowData (item_id).item_name;
	}
		
	/// <summary>
	/// Null until Load; Save, AddLog, GetLog and Clear all depend on it.
	/// </summary>
	private static Queue<LogData> log;

	public class LogData
	{
		public DateTime time;
		public GameLogType type;
		public int upgrade_item;
		public int delete_item;
		public string string_param;
	}
}
