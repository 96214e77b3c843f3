	/*
	 * Keeps the player's inventory in static state: held item rows, a map from each item id ever
	 * obtained to the quest ids it dropped in, and a queue of pending presents. addItem turns
	 * currency kinds into HeroData counters and makes one row per unit for everything else,
	 * stamping each row with a unique get_timing drawn from HeroData.userData.item_timing_next.
	 * Equipment slots store those timings, so equipping, stat totals and capacity checks find rows
	 * by them. Save and Load move the three collections through PlayerPrefs, and the backup
	 * routines rebuild them from parallel arrays.
	 */
	using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// アイテム所持状態管理用の静的クラス。
/// </summary>
public static class ItemManager {

	/// <summary>アイテム所持状態一時保管用クラス。</summary>
	public class PresentItem {
		public int item_id;		//!< アイテムID		
		public int count;		//!< 所持数
		public string title;	//!< タイトル	
		public string desc;		//!< 説明文
		public string date;		//!< 受取時刻
	}

	/// <summary>所持アイテム一覧。</summary>
	private static List<ItemRow> haveItem = new List<ItemRow>();

	/// <summary>入手済みアイテムと、そのアイテムをドロップしたクエストID。</summary>
	private static Dictionary<int, List<string>> knownItem = new Dictionary<int, List<string>>();

	/// <summary>プレゼントアイテム一時保管データ。</summary>
	private static List<PresentItem> reservingPresent = new List<PresentItem>();

	/// <summary>アイテムデータの初期化。</summary>
	/// <param name="csv">所持アイテムの初期IDデータ(CSV形式)。</param>
	private static void loadItemCSV(string csv) {
		// A new list is assigned rather than cleared, so any list handed out earlier by
		// getItemList(type) keeps its old contents.
		haveItem = new List<ItemRow>();	// 作り直し
		
		// CSVの読み込み
		List<ItemRow> rows = CSVUtil.ToObject<ItemRow>(csv);
		// Each CSV row goes through addItem, so it gets a fresh get_timing, marks its id as known
		// and may raise the new-item alerts, the same as an item picked up in play.
		foreach(ItemRow row in rows) {
			// 初期データ追加
			addItem(row.item_id);
		}
	}
	/// <summary>アイテムマネジャの所持アイテムを保存。</summary>
	public static void Save() {
		// Only held rows are written as JSON; currency counts are not stored here because addItem
		// keeps them in HeroData.
		string json_string = JsonUtil.ToJson(haveItem, false);

		PlayerPrefs.SetString("item_json", json_string);	// 保存するのだ

		////////////////// knownItem ///////////////////
		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		// Each entry is written as the item id followed by its quest ids joined with '_', and
		// entries end with ','. Item 1200 dropped in quests "1" and "2" becomes "1200_1_2,", and
		// an id with no drops becomes "1150,". Quest ids must not contain '_' or ',' or Load
		// splits them wrongly.
		foreach(KeyValuePair<int, List<string>> kv in knownItem) {
			builder.Append(kv.Key);
			foreach(string value in kv.Value) {
				builder.Append('_');
				builder.Append(value);
			}
			builder.Append(',');
		}
		PlayerPrefs.SetString("known_item_list", builder.ToString());

		////////////////// reservingPresent ///////////////////
		string present_string = JsonUtil.ToJson(reservingPresent, false);
		// Pending presents are stored as JSON under their own key, so they survive a restart until
		// clearReservedPresent is called.
		PlayerPrefs.SetString("reserve_present_json", present_string);
	}

	/// <summary>アイテムマネジャの所持アイテムをロード。</summary>
	public static void Load() {
		// A missing key falls back to "[]", so a first run loads an empty inventory instead of
		// failing.
		string json_string = PlayerPrefs.GetString("item_json", "[]");
		haveItem = JsonUtil.ToObject<List<ItemRow>>(json_string);

		////////////////// knownItem ///////////////////
		string[] temp_strs = PlayerPrefs.GetString("known_item_list", string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
		knownItem.Clear();
		foreach(string str in temp_strs) {
			// The first token is the item id. Tokens whose text differs from it become that id's
			// quest list, so "1200_1_2" loads as key 1200 with quests "1" and "2".
			string[] keyvalue= str.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
			List<string> values = new List<string>();
			foreach(string value in keyvalue) {
				if(value == keyvalue[0])
					continue;
				values.Add(value);
			}
			// Add throws on a repeated key, so the stored text must hold each item id once, which
			// Save always writes.
			knownItem.Add(int.Parse(keyvalue[0]), values);
		}

		////////////////// reservingPresent ///////////////////
		reservingPresent.Clear();
		string present_string = PlayerPrefs.GetString("reserve_present_json", "[]");
		reservingPresent = JsonUtil.ToObject<List<PresentItem>>(present_string);

		////////////// 暫定であいてむずHP //////////////
		foreach(ItemRow row in haveItem) {
			// A row stored with level 0 is raised by addExp(0), which climbs at least to level 1
			// because LevelToExp(1) is 0. For non-equipment addExp returns at once and leaves the
			// row unchanged.
			if(row.nowLevel()==0) row.addExp(0);
			// Every held item id is made known, so rows loaded from older data that lack a known
			// entry still count as obtained.
			if(!knownItem.ContainsKey(row.item_id))
				knownItem.Add(row.item_id, new List<string>());
		}
	}

	/// <summary>アイテム所持状態を復元。</summary>
	/// <param name="backup">アイテムデータ配列。</param>
	public static void RestoreKnownItems(string[] backup) {
		// Replaces the whole known map. Entries use the format KnownItemIds produces, so the
		// output of that method can be passed straight back here.
		knownItem.Clear();
		foreach(string str in backup) {
			// Parsed the same way as in Load: the first token is the key and tokens that differ
			// from it are quest ids.
			string[] keyvalue = str.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);	// 0番目に
			List<string> values = new List<string>();
			foreach(string value in keyvalue) {
				if(value == keyvalue[0])
					continue;
				values.Add(value);
			}
			knownItem.Add(int.Parse(keyvalue[0]), values);
		}
	}
	/// <summary>バックアップアイテムデータを追加。</summary>
	public static void AddBackupItems(
		int[] unique_ids, int[] item_ids, int[] exps, int[] newflgs
	) {
		// The four arrays are parallel. Index i describes one item, and unique_ids must not be
		// longer than any of the others.
		for(int i = 0; i < unique_ids.Length; ++i) {
			// Moves the timing counter past every restored id so rows created later by addItem
			// cannot reuse one. With item_timing_next at 35 and a restored id of 40, the counter
			// becomes 41.
			if(HeroData.userData.item_timing_next <= unique_ids[i]) {
				// 被っていない時は既に入っているデータより大きいIDで上書き
				HeroData.userData.item_timing_next = unique_ids[i] + 1;
			}

			// IDが被ったアイテムは無視する(例)ネットか店で新しく獲得したアイテム)
			{
				// A held row with the same timing blocks the restore only when it is equipment. A
				// non-equipment row with that timing is kept, and the backup row is added beside
				// it.
				ItemRow row = haveItem.Find((_old) => _old.get_timing == unique_ids[i]);
				if(row != null && row.getEquipData() != null) continue;
			}

			ItemRow item = new ItemRow();
			item.item_id = item_ids[i];
			item.get_timing = unique_ids[i];
			// The int flag is cast straight to the enum, so 0 restores Unconfirmed and 1 restores
			// Confirmed.
			item.status = (ItemRow.ItemStatus)newflgs[i];
			// addExp starts from level 1 and raises the level while the added exp reaches each
			// threshold, so the stored exp alone rebuilds the level.
			item.addExp(exps[i]);

			// Marks the id as known so later pickups of the same id come in Confirmed.
			if(!knownItem.ContainsKey(item.item_id))
				knownItem.Add(item_ids[i], new List<string>());

			// 所持アイテムに追加
			haveItem.Add(item);
		}
	}
	/// <summary>バックアップアイテムデータを設定。</summary>
	public static void SetBackupItems(
		int[] unique_ids, int[] item_ids, int[] exps, int[] newflgs
	) {
		// Unlike AddBackupItems, this drops every held row first, including equipped ones, so the
		// arrays become the whole inventory.
		haveItem.Clear();	// いれるまえにStockをクリア

		// 追加
		for(int i = 0; i < unique_ids.Length; ++i) {
			// アイテム入手時に使うtimingと、バックアップデータで使っているtimingがバッティングしていないかチェック
			if(HeroData.userData.item_timing_next <= unique_ids[i]) {
				// バッティングしていなかったら既に入ってるやつより大きければいいので1増やしておく
				// 元の数値を引数に加算しているので増やしても問題なし
				HeroData.userData.item_timing_next = unique_ids[i] + 1;
			}

			// The row is built the same way as in AddBackupItems: the timing comes from the
			// backup, the status from the flag and the level from the exp.
			ItemRow item = new ItemRow();
			item.item_id = item_ids[i];
			item.get_timing = unique_ids[i];
			item.status = (ItemRow.ItemStatus)newflgs[i];
			item.addExp(exps[i]);

			if(!knownItem.ContainsKey(item.item_id))
				knownItem.Add(item_ids[i], new List<string>());

			// Rows are appended in array order, which sets the base order that getItemList
			// returns.
			haveItem.Add(item);
		}
	}
	/// <summary>所持アイテム個数を調整する。</summary>
	/// <param name="meat_free">無料の肉所持量。</param>
	/// <param name="meat_pay">ジェム肉所持量。</param>
	/// <param name="gacha_tickets">ガチャチケット量の配列。[通常][白銀][黄金][チケット]</param>
	public static void AjustBackupItems(int meat_free, int meat_pay, int[] gacha_tickets){
		// Free meat uses id 1100 and gem meat uses id 1200, the same ids addMeatItem uses.
		AjustItemCount(1100, meat_free);
		AjustItemCount(1200, meat_pay);

		{
			// Entry i of gacha_tickets is matched to the ticket id at index i of
			// getGachaTicketIds.
			int i = 0;
			foreach(int count in gacha_tickets) {
				// getGachaTicketIds builds a fresh array on each call, so it is rebuilt once per
				// ticket kind.
				AjustItemCount(ItemManager.getGachaTicketIds()[i], count);
				++i;
			}
		}
	}
	/// <summary>アイテム所持量を調整する。指定した分だけアイテムを増減させます。</summary>
	/// <param name="item_id">アイテムID。</param>
	/// <param name="count">個数。</param>
	private static void AjustItemCount(int item_id, int count) {
		// 所持数が多い場合
		while(getItemCount(item_id) > count) {
			// Removes the first held row with the id, one per pass, until the count falls to the
			// target. Holding 5 with a target of 3 removes two rows. Rows are not checked for
			// being equipped before removal.
			removeItem(haveItem.Find((item) => (item.item_id == item_id)));
		}
		// 所持数が少ない場合
		while(getItemCount(item_id) < count) {
			// Adds one row per pass, each with its own timing, until the count reaches the target.
			// A target at or below zero only removes rows.
			addItem(item_id, 1);
		}
	}

	/// <summary>アイテムリストに追加。</summary>
	/// <param name="item_id">アイテムID</param>
	/// <param name="count">所持数</param>
	public static ItemRow addItem(int item_id, int count = 1) {
		// The kind is read from the id alone, before any row exists.
		ItemData.ITEM_KIND type = ItemData.IdToKind(item_id);
		// row_data is read here but not used later in this method.
		ItemData.Row row_data = ItemData.getRowData(item_id);
		switch(type) {
		case ItemData.ITEM_KIND.ORB:
			// Currency kinds only raise a HeroData counter and create no row, so callers get null
			// back for them.
			HeroData.addOrb(count);
			return null;

		case ItemData.ITEM_KIND.MEDAL:
			HeroData.addMedal(count);
			return null;

		case ItemData.ITEM_KIND.GEM:
			HeroData.addGem(count);
			return null;

		// 通常アイテムは個数分だけ入れる
		default:
			// A count of n recurses to add n-1 rows first and then adds one more, so the returned
			// row is the last one made and has the highest timing. Because the first row marks the
			// id known, only that first row of a new id comes in Unconfirmed and the rest come in
			// Confirmed.
			if(count > 1)
				addItem(item_id, count - 1);

			ItemData.EquipData equip_data = ItemData.getEquipData(item_id);
			ItemRow row = new ItemRow();
			row.item_id = item_id;
			// Takes the current counter value and then increments it, so each row gets a timing
			// that no earlier row has.
			row.get_timing = HeroData.userData.item_timing_next++;
			if(equip_data != null) {
				// New equipment starts at its data's minimum level, with exp set to match that
				// level.
				row.setLevelExp(equip_data.min_level);
			}

			// 入手済み
			if(knownItem.ContainsKey(item_id)) {
				row.status = ItemManager.ItemRow.ItemStatus.Confirmed;
			}
			// 入手したこと無い
			else {
				if(equip_data != null) {
					// A first-time item raises the equipment box or item box alert, depending on
					// whether it has equip data, and then the bottom menu is refreshed.
					FlagManager.SetOtherFlag(OtherFlagList.NewAlert_EquipBox, true);
				} else {
					FlagManager.SetOtherFlag(OtherFlagList.NewAlert_ItemBox, true);
				}
				main.Instance.UpdateBottomMenu();
				row.status = ItemManager.ItemRow.ItemStatus.Unconfirmed;
				// Both meat kinds are marked known together. Getting either one makes the other
				// count as known too, so a later pick-up of the other kind comes in Confirmed. A
				// kind that is already a key keeps its existing entry.
				if(type == ItemData.ITEM_KIND.MEAT || type == ItemData.ITEM_KIND.MEAT_GEM) {
					if(!knownItem.ContainsKey(1100)) knownItem.Add(1100, new List<string>());
					if(!knownItem.ContainsKey(1200)) knownItem.Add(1200, new List<string>());
				} else {
					// Add is only reached when the id is not yet a key, so it cannot hit a
					// duplicate.
					knownItem.Add(item_id, new List<string>());
				} 
			}
			
			// The row is appended only after its status and known entry are set.
			haveItem.Add(row);	// 突然出現したものを入れる

			return row;
		}
	}

	/// <summary>肉をアイテムマネージャに追加する。</summary>
	/// <param name="isGemMeat">trueなら有料肉を追加</param>
	/// <returns>入手した新規アイテムデータ。</returns>
	public static ItemRow addMeatItem(bool isGemMeat) {
		if(isGemMeat){
			// The pickup is logged before the row is created, with a count of 1.
			GameLog.AddLog(GameLogType.AddItemBoxItem, 1200, 1, string.Empty);
			return addItem(1200, 1);
		} else {
			GameLog.AddLog(GameLogType.AddItemBoxItem, 1100, 1, string.Empty);
			return addItem(1100, 1);
		}
	}

	/// <summary>肉を１つ消費する</summary>
	public static void useMeatItem() {
		// 無料の肉から消費する
		List<ItemManager.ItemRow> get = getItemList(ItemData.ITEM_KIND.MEAT);
		if(get.Count > 0) {
			// Free meat is used up before gem meat. get[0] is the earliest held free meat row in
			// list order.
			removeItem(get[0]);
		} else {
			get = getItemList(ItemData.ITEM_KIND.MEAT_GEM);
			removeItem(get[0]);
			
		}
	}
	
	/// <summary>所持している肉アイテムの数を取得。(酒場用)</summary>
	public static int getMeatItemCnt() {
		// Counts free and gem meat rows together.
		return getMeatItems().Count;
	}

	/// <summary>所持している肉アイテムの一覧を取得。</summary>
	public static List<ItemManager.ItemRow> getMeatItems() {
		List<ItemManager.ItemRow> meat_items = new List<ItemRow>();
		foreach(ItemRow row in haveItem) {
			ItemData.ITEM_KIND kind = row.getKindType();
			// Matches both meat kinds in one pass, in the order the rows are held.
			if(kind == ItemData.ITEM_KIND.MEAT || kind == ItemData.ITEM_KIND.MEAT_GEM) {
				meat_items.Add(row);
			}
		}
		return meat_items;
	}
	/// <summary>所持している肉の数を取得。</summary>
	/// <param name="paymeat">trueの時ジェムで購入した肉の個数</param>
	public static int getMeatItemCnt(bool paymeat) {
		// Counts only one kind, chosen by paymeat: gem meat when true, free meat when false.
		return getMeatItems(paymeat).Count;
	}
	/// <summary>所持している肉を取得。</summary>
	/// <param name="paymeat">trueの時ジェムで購入した肉のデータを取得</param>
	public static List<ItemManager.ItemRow> getMeatItems(bool paymeat) {
		List<ItemManager.ItemRow> meat_items = new List<ItemRow>();
		// Each branch scans every held row and keeps those of the single kind chosen by paymeat.
		if(paymeat) {
			foreach(ItemRow row in haveItem) {
				ItemData.ITEM_KIND kind = row.getKindType();
				if( kind == ItemData.ITEM_KIND.MEAT_GEM) {
					meat_items.Add(row);
				}
			}
		} else {
			foreach(ItemRow row in haveItem) {
				ItemData.ITEM_KIND kind = row.getKindType();
				if( kind == ItemData.ITEM_KIND.MEAT) {
					meat_items.Add(row);
				}
			}
		}
		return meat_items;
	}

	/// <summary>指定したアイテムIDと一致する個数を取得。
	/// データセット済みのキャストを行うことにより、複数種類のアイテム個数を取得可能。
	/// </summary>
	/// <returns>アイテムの数。</returns>
	/// <param name="item_id">アイテムID。:ex) (ItemData.ID.GEM) or (100) or ((int)ItemTable.ID.EQ_WEAPON_SWORD)</param>
	public static int getItemCount(int item_id) {
		// Counts held rows with exactly this id, so currency ids give 0 because addItem never
		// makes rows for them.
		return haveItem.Count(item => (item.item_id == item_id));
	}
	/// <summary> ガチャチケットに対応するアイテムIDを取得。 </summary>
	public static int[] getGachaTicketIds() {
		// The order of these ids sets the index used by AjustBackupItems, getGachaTicketCounts and
		// getGachaTicketIndex.
		int[] ids = new int[] {
			7000,
			7100,
			7200,
			7300,
		};
		return ids;
	}
	/// <summary>ガチャチケットの個数を取得。</summary>
	/// <returns>アイテムの数。</returns>
	public static int[] getGachaTicketCounts() {
		// The counts come back in the same order as getGachaTicketIds.
		int[] ids = getGachaTicketIds();
		List<int> counts = new List<int>();
		foreach(int id in ids) {
			counts.Add(haveItem.Count(item => (item.item_id == id)));
		}
		return counts.ToArray();
	}
	/// <summary>
	/// Returns the position of the id in getGachaTicketIds, or -1 when the id is not a gacha
	/// ticket.
	/// </summary>
	public static int getGachaTicketIndex(int item_id) {
		int[] ids = getGachaTicketIds();
		for(int i = 0; i < ids.Length; ++i) {
			if(ids[i]==item_id) {
				return i;
			}
		}
		return -1;
	}
	/// <summary>アイテムの所持数上限に達するか判定。</summary>
	/// <param name="item_id">アイテムID</param>
	/// <param name="add_count">追加する個数</param>
	/// <returns>TRUEで上限を超える</returns>
	public static bool isItemCountOver(int item_id, int add_count) {
		bool ret = false;
		ItemData.ITEM_KIND kind = ItemData.IdToKind(item_id);
		// Currency kinds are checked against a limit of 999999999 counted over every row of that
		// kind. Other items are limited to 99 rows of the same id.
		if(kind == ItemData.ITEM_KIND.GEM || kind == ItemData.ITEM_KIND.ORB || kind == ItemData.ITEM_KIND.MEDAL) {
			int item_count = haveItem.Count(item => (ItemData.IdToKind(item.item_id) == kind));
			if(999999999 < (item_count + add_count)) {
				ret = true;
			}
		} else {
			int item_count = haveItem.Count(item => (item.item_id == item_id));
			// Holding 98 of an item and adding 2 gives 100, which is over 99, so this returns
			// true.
			if(99 < (item_count + add_count)) {
				ret = true;
			}
		}
		return ret;
	}

	/// <summary>アイテムリストから削除。</summary>
	/// <param name="item">所持してるやつ</param>
	public static void removeItem(ItemRow item) {
		// List.Remove takes out the first reference equal to item and does nothing when item is
		// not held. Equip slots still point at its timing afterwards.
		haveItem.Remove(item);
	}

	/// <summary>入手済みアイテム情報を文字列で返す。</summary>
	/// <returns>(ex) new string[]{"1100_1", "1150", "1200_1_2", ...}</returns>
	public static string[] KnownItemIds() {
		List<string> ids = new List<string>();
		foreach(KeyValuePair<int, List<string>> kv in knownItem) {
			// Each entry is the id followed by its quest ids joined with '_', matching the format
			// RestoreKnownItems reads.
			string item = kv.Key.ToString();
			foreach(string value in kv.Value) {
				item += '_' + value;
			}
			ids.Add(item);
		};
		return ids.ToArray();
	}

	/// <summary>獲得済みアイテムか判定。</summary>
	/// <param name="item_id">アイテムID。</param>
	public static bool IsKnownItem(int item_id) {
		// Being known means the id was obtained at some point, even if no rows of it are held now.
		return(knownItem.ContainsKey(item_id));
	}
	/// <summary>アイテムドロップ情報の登録を行う。</summary>
	/// <param name="quest_id">クエストID。</param>
	/// <param name="item_id">アイテムID。</param>
	public static void DropItem(string quest_id, int item_id) {
		// Drops are only recorded for ids that are already known, and each quest id is stored at
		// most once per item.
		if(!IsKnownItem(item_id))
			return;
		if(IsDropItem(quest_id, item_id))
			return;

		knownItem[item_id].Add(quest_id);
	}
	/// <summary>ドロップ判定。</summary>
	/// <param name="quest_id">クエストID。</param>
	/// <param name="item_id">アイテムID。</param>
	public static bool IsDropItem(string quest_id, int item_id) {
		if(!IsKnownItem(item_id))
			return false;
		// Only known ids can have a recorded drop, so an unknown id returns false without a
		// dictionary lookup.
		return knownItem[item_id].Contains(quest_id);
	}

	/// <summary> 所持している い~し シリーズを取得。 </summary>
	public static List<int> KnownSeriesIds() {
		// Collects each distinct series of known equipment in dictionary order. Non-equipment ids
		// give null equip data and are skipped.
		List<int> series = new List<int>();
		foreach(KeyValuePair<int, List<string>> kv in knownItem) {
			int item_id = kv.Key;
			ItemData.EquipData data = ItemData.getEquipData(item_id);
			if(data != null && !series.Contains(data.series)) {
				series.Add(data.series);
			}
		}
		return series;
	}

	/// <summary>　プレゼントアイテムの一時保存データに追加　</summary>
	/// <param name="item_id"> アイテムID </param>
	/// <param name="count"> 個数 </param>
	/// <param name="title"> 獲得報酬箱用見出し </param>
	/// <param name="description"> 獲得報酬箱用説明文 </param>
	public static void addPresentData(int item_id, int count, string title, string description) {
		// The timestamp uses local time in year/month/day hour:minute:second form and is stored as
		// text.
		reservingPresent.Add(new PresentItem {
			item_id = item_id,
			count = count,
			title = title,
			desc = description,
			date = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")
		});

		//ここだけプレゼントボックスフラグ立てなきゃだめなのだ
		FlagManager.SetOtherFlag(OtherFlagList.NewAlert_Present, true);
	}

	/// <summary> 所持しているプレゼント用アイテムIDを配列で取得する。 </summary>
	/// <returns> プレゼントアイテムのID配列。 </returns>
	public static int[] getPresentIds() {
		// This and the getters below each return one field of every pending present in queue
		// order, so the same index in each array describes the same present.
		return reservingPresent.ConvertAll<int>(new Converter<PresentItem, int>((PresentItem item) => { return item.item_id; })).ToArray();
	}
	/// <summary> 所持しているプレゼント用アイテムの個数を配列で取得する。 </summary>
	/// <returns> プレゼントアイテムの個数配列。 </returns>
	public static int[] getPresentCounts() {
		return reservingPresent.ConvertAll<int>(new Converter<PresentItem, int>((PresentItem item) => { return item.count; })).ToArray();
	}
	/// <summary> 所持しているプレゼント用アイテムのタイトルを配列で取得する。 </summary>
	/// <returns> プレゼントアイテムのタイトル配列。 </returns>
	public static string[] getPresentTitles() {
		return reservingPresent.ConvertAll<string>(new Converter<PresentItem, string>((PresentItem item) => { return item.title; })).ToArray();
	}
	/// <summary> 所持しているプレゼント用アイテムの説明文を配列で取得する。 </summary>
	/// <returns> プレゼントアイテムの説明文配列。 </returns>
	public static string[] getPresentDescriptions() {
		return reservingPresent.ConvertAll<string>(new Converter<PresentItem, string>((PresentItem item) => { return item.desc; })).ToArray();
	}
	/// <summary> 所持しているプレゼント用アイテムの獲得時刻を配列で取得する。 </summary>
	/// <returns> プレゼントアイテムの獲得時刻配列。 </returns>
	public static string[] getPresentDates() {
		return reservingPresent.ConvertAll<string>(new Converter<PresentItem, string>((PresentItem item) => { return item.date; })).ToArray();
	}

	/// <summary> 一時保存している獲得後アイテムをクリア(獲得報酬箱で受け取りの処理をした時に使用) </summary>
	public static void clearReservedPresent() {
		// Clears only the queue; it grants nothing, so the caller must deliver the items before
		// calling this.
		reservingPresent.Clear();
	}

	/// <summary>アイテムの所持容量が限界を超えていないか判定。</summary>
	/// <returns>超えていれば真。</returns>
	public static bool IsCapacityOver() {
		// Only equipment rows count toward the box capacity.
		return ItemManager.getEquipList().Count > HeroData.userData.item_capacity;
	}
	/// <summary>アイテムの所持容量が限界を超えていればメッセージを表示。</summary>
	/// <param name="resolved">超えていないか購入した場合に呼ばれます。</param>
	/// <returns>超えていた場合、メッセージを表示したウィンドウ。</returns>
	public static Pop_SystemMessage OpenCapacityOverWindow(System.Action resolved = null, System.Action ignored = null) {
		// なんか処理が長いからまとめて関数化とかした
		if(ItemManager.getEquipList().Count <= HeroData.userData.item_capacity) {
			// When the box is within capacity, resolved runs at once and no window is created, so
			// callers must accept a null return.
			if(resolved != null) resolved();
			return null;
		}

		return Pop_SystemMessage.PopupForegroundMessage(
		  Pop_SystemMessage.WindowType.Small_Warning, // 定型のやつ使用
		  delegate(Pop_SystemMessage _window) {
			// Capacity is checked again when the window is built, because it may have changed
			// after the first check.
			if(ItemManager.getEquipList().Count > HeroData.userData.item_capacity) {
				// WindowType.Small_Warning後のメッセージ設定
				_window.Message(
					  "装備BOXが一杯です。"
					  , "ジェムを使って装備BOXを拡張しますか？"
					  , "BOX容量\n"
						+ ItemManager.getEquipList().Count
						+ "/" + HeroData.userData.item_capacity
				  );
				// The Yes button opens the shop and leaves this window open.
				_window.AddButton(
					  Pop_SystemMessage.ButtonType.Yes    // ボタンのタイプを指定
					  , "拡張する"     // ボタンに書きたい文章
					  , delegate() {  // ボタンを押したときの処理

							// 課金BOX購入へ
							Pop_ItemShop.PopupShopPage(false, null);
					}
					, SoundUtil.SE.SE_NA
				  );
				_window.AddButton(
					  Pop_SystemMessage.ButtonType.No
					  , "閉じる"
					  , delegate() {
							// The window is closed first and ignored runs only after the window
							// reference compares equal to null, so the callback starts after the
							// window is gone.
							_window.Close();

							if(ignored != null) {
								main.Instance.StartCoroutine(IEnums.WaitFlag(
									()=>{ 
										return _window == null;
									},
									ignored));
							}
					}
					, SoundUtil.SE.SE_NA
				  );
			} else {
				// If capacity was freed before the window was built, the window closes itself and
				// resolved runs once it is gone.
				_window.Close();

				// 拡張したいができていたので、開いていた枠を繋ぐと言う意味では成功してる
				if(resolved != null)
					main.Instance.StartCoroutine(IEnums.WaitFlag(
						()=>{ 
							return _window == null;
						},
						resolved));
			}
		}
		);
	}
	/// <summary>
	/// Works like OpenCapacityOverWindow but checks meat stamina against use_meat. The eat button
	/// eats meat rows, syncs with the server and reopens itself to check again.
	/// </summary>
	public static Pop_SystemMessage OpenMeatEatWindow(int use_meat, System.Action resolved = null, System.Action ignored = null) {
		// なんか処理が長いからまとめて関数化とかした
		if(HeroData.userData.meat_stamina >= use_meat) {
			// Enough stamina calls resolved at once and returns null without opening a window.
			if(resolved != null) resolved();
			return null;
		}

		return Pop_SystemMessage.PopupForegroundMessage(
		  Pop_SystemMessage.WindowType.Small_Warning, // 定型のやつ使用
		  delegate(Pop_SystemMessage _window) {
			if(HeroData.userData.meat_stamina >= use_meat) {
				_window.Close();

				// 肉が足りていたので、開いていた枠を繋ぐと言う意味では成功してる
				if(resolved != null)
					main.Instance.StartCoroutine(IEnums.WaitFlag(
						() => {
							return _window == null;
						},
						resolved));
			}
			// 肉アイテムを持っていなかったら
			if(getMeatItemCnt() == 0) {
				// WindowType.Small_Warning後のメッセージ設定
				_window.Message(
					  "肉が足りません。"
					  , "ジェムを使って肉を購入しますか？"
					  ,  (use_meat - HeroData.userData.meat_stamina)
						+ "個必要\n"
						+  getMeatItemCnt()
						+ "個所持"
				  );
				_window.AddButton(
					  Pop_SystemMessage.ButtonType.Yes    // ボタンのタイプを指定
					  , "購入する"     // ボタンに書きたい文章
					  , delegate() {  // ボタンを押したときの処理
							// With no meat rows held, the Yes button only opens the shop.
							Pop_ItemShop.PopupShopPage(false, null);
					}
					, SoundUtil.SE.SE_NA
				  );
				_window.AddButton(
					  Pop_SystemMessage.ButtonType.No
					  , "やめとく"
					  , delegate() {
							// ignored runs only after the closed window reference compares equal
							// to null.
							_window.Close();

							if(ignored != null) {
								main.Instance.StartCoroutine(IEnums.WaitFlag(
									() => {
										return _window == null;
									},
									ignored));
							}
						}
					, SoundUtil.SE.SE_NA
				  );

			} else {
				// WindowType.Small_Warning後のメッセージ設定
				_window.Message(
					  "肉が足りません。"
					  , "肉を食べて肉を回復しますか？"
					  ,  (use_meat - HeroData.userData.meat_stamina)
						+ "個必要\n"
						+  getMeatItemCnt()
						+ "個所持"
				  );
				_window.AddButton(
					  Pop_SystemMessage.ButtonType.Yes    // ボタンのタイプを指定
					  , "食べる"     // ボタンに書きたい文章
					  , delegate() {  // ボタンを押したときの処理
							// Eats only as many rows as are needed or held, whichever is smaller.
							// With use_meat 5, stamina 2 and 2 meat held, need_eat is 3 and
							// eat_num is 2.
							int need_eat = use_meat - HeroData.userData.meat_stamina;
							int meatCnt = getMeatItemCnt();
							int eat_num = (need_eat > meatCnt) ? meatCnt : need_eat;
							// 食べます
							for(int i = 0; i < eat_num; ++i) {
								useMeatItem();
							}

							//肉消費ログ
							GameLog.AddLog(GameLogType.UseMeat, eat_num, -1, string.Empty);

							// The negative count is passed on to HeroData.eatMeat after the rows
							// have already been removed.
							HeroData.eatMeat(-eat_num);
							// サーバと同期する。
							NwCmdUserDataUpdateV2P1 cmd = NwManager.Instance.GetCmd<NwCmdUserDataUpdateV2P1>();
							// The second update command is started only after the first one
							// succeeds, so the two syncs run in order.
							cmd.SetCallBack(new NwSuccessCallback(() => {
								// 肉の回復時間同期完了したら今度はお金を同期する
								NwCmdUserDataUpdateV2P2 cmdPt2 = NwManager.Instance.GetCmd<NwCmdUserDataUpdateV2P2>();
								cmdPt2.SetCallBack(
									new NwSuccessCallback(() => {
										// ユーザー情報更新とお金の更新が完了したらもう一回やって肉が足りてたらOKでもどる
										_window.Close();
										// The window reopens whether or not the sync worked, so
										// the stamina check runs again. If stamina is now enough,
										// that call runs resolved.
										OpenMeatEatWindow(use_meat, resolved, ignored);

										}
									)
									, new NwFailedCallback((NetworkError err) => {
										// 失敗したら開き直す
										_window.Close();
										OpenMeatEatWindow(use_meat, resolved, ignored);
										}
									)
								);
								// false is passed to ExecCmd for both commands in this chain.
								cmdPt2.ExecCmd(false);
							})
							, new NwFailedCallback((NetworkError err) => {
								// 通信エラー発生
								_window.Close();
								OpenMeatEatWindow(use_meat, resolved, ignored);
								}
							)
							);
							cmd.ExecCmd(false);
						}
					, SoundUtil.SE.SE_NA
				  );
				_window.AddButton(
					  Pop_SystemMessage.ButtonType.No
					  , "やめとく"
					  , delegate() {
							_window.Close();
							// ignored runs only after this window is gone.
							if(ignored != null) {
								main.Instance.StartCoroutine(IEnums.WaitFlag(
									() => {
										return _window == null;
									},
									ignored));
							}
						}
					, SoundUtil.SE.SE_NA
				  );
			}
		}
		);
	}

	/// <summary>アイテムリストを取得。</summary>
	public static List<ItemRow> getItemList() {
		// Returns a copy, so callers can reorder or filter it without changing the held list,
		// though the rows are the same objects.
		return new List<ItemRow>(haveItem);
	}
	/// <summary>アイテムリストを取得。</summary>
	public static List<ItemRow> getItemList(ItemData.ITEM_KIND type) {
		// The kind is worked out from each row's id, and FindAll returns a new list.
		return haveItem.FindAll(depend_item => (ItemData.IdToKind(depend_item.item_id) == type));
	}
	/// <summary>装備アイテムリストのみを取得。</summary>
	public static List<ItemRow> getEquipList() {
		List<ItemRow> ret =new List<ItemRow>();
		foreach(ItemRow item in haveItem) {
			// A row counts as equipment when its id has equip data.
			if(item.getEquipData() != null) {
				ret.Add(item);
			}
		}
		return ret;
	}
	/// <summary>NEW件数を取得。</summary>
	public static List<ItemRow> getNewItemList() {
		List<ItemRow> new_items = new List<ItemRow>();
		foreach(ItemRow row in haveItem) {
			// A row counts as new when its timing is at or above
			// HeroData.userData.item_timing_new_border. This has nothing to do with the Confirmed
			// or Unconfirmed status.
			if(row.get_timing >= HeroData.userData.item_timing_new_border) {
				new_items.Add(row);
			}
		}
		return new_items;
	}
	/// <summary>NEW件数を取得。(ガチャ用)</summary>
	/// <returns></returns>
	public static List<ItemRow> getNewItemListGacha() {
		// The filter is the same timing-border rule as getNewItemList.
		List<ItemRow> new_items = new List<ItemRow>();
		foreach(ItemRow row in haveItem) {
			if(row.get_timing >= HeroData.userData.item_timing_new_border) {
				new_items.Add(row);
			}
		}
		return new_items;
	}

	/// <summary>
	/// 装備中の武器。
	/// </summary>
	public static ItemRow EquipWeapon {
		get {
			// Returns null when no held row has the timing stored in the weapon slot.
			return getEquippingItem(ItemData.ITEM_KIND.EQ_WEAPON);
		}
		set {
			// 武器でないアイテムを設定しようとした場合
			if(value.getKindType() != ItemData.ITEM_KIND.EQ_WEAPON) {
				// A value of the wrong kind is logged and ignored, and the slot keeps its old
				// item.
				Debug.LogError("["+value.get_timing+"]" + value.getKindType() + "は武器ではありません。");
				return;
			}
			// setEquippingItem also checks that the row is held and marks it Confirmed.
			setEquippingItem(value);
		}
	}
	/// <summary>
	/// 装備中の鎧。
	/// </summary>
	public static ItemRow EquipArmor {
		get {
			// The row is found by the armor slot's stored timing.
			return getEquippingItem(ItemData.ITEM_KIND.EQ_ARMOR);
		}
		set {
			// 鎧でないアイテムを設定しようとした場合
			if(value.getKindType() != ItemData.ITEM_KIND.EQ_ARMOR) {
				// A value that is not armor is logged and left unequipped.
				Debug.LogError("[" + value.get_timing + "]" + value.getKindType() + "は鎧ではありません。");
				return;
			}
			setEquippingItem(value);
		}
	}
	/// <summary>
	/// 装備中の楯。
	/// </summary>
	public static ItemRow EquipShield {
		get {
			// The row is found by the shield slot's stored timing.
			return getEquippingItem(ItemData.ITEM_KIND.EQ_SHIELD);
		}
		set {
			// 楯でないアイテムを設定しようとした場合
			if(value.getKindType() != ItemData.ITEM_KIND.EQ_SHIELD) {
				// A value that is not a shield is logged and left unequipped.
				Debug.LogError("[" + value.get_timing + "]" + value.getKindType() + "は楯ではありません。");
				return;
			}
			setEquippingItem(value);
		}
	}
	/// <summary>
	/// 装備中の兜。
	/// </summary>
	public static ItemRow EquipHelm {
		get {
			// The row is found by the helm slot's stored timing.
			return getEquippingItem(ItemData.ITEM_KIND.EQ_HELM);
		}
		set {
			// 兜でないアイテムを設定しようとした場合
			if(value.getKindType() != ItemData.ITEM_KIND.EQ_HELM) {
				// A value that is not a helm is logged and left unequipped.
				Debug.LogError("[" + value.get_timing + "]" + value.getKindType() + "は兜ではありません。");
				return;
			}
			setEquippingItem(value);
		}
	}
	
	/// <summary>
	/// 装備中のシリーズを取得。(装備シリーズが不揃いならnull)
	/// </summary>
	/// <value></value>
	public static ItemData.SeriesData EquippingSeries {
		get {
			// Reads the series of all four slots, so it expects every slot to hold equipment.
			int series1 = EquipWeapon.getEquipData().series;
			int series2 = EquipArmor.getEquipData().series;
			int series3 = EquipShield.getEquipData().series;
			int series4 = EquipHelm.getEquipData().series;
			if(series1 == series2 &&
				series2 == series3 &&
				series3 == series4) {
				// A bonus series exists only when all four series numbers match.
				return ItemData.getSeriesData(series1);
			}
			return null;
		}
	}

	/// <summary>
	/// 装備アイテムを設定。
	/// </summary>
	/// <param name="equip">装備アイテム。</param>
	public static void setEquippingItem(ItemRow equip) {
		// Compares references, so an equal-looking row that is not in the held list is refused.
		if(!haveItem.Contains(equip)) {
			Debug.LogError("["+equip.get_timing+"]所有していないアイテムを装備しようとしています。");
			return;
		}
		equip.Check(); // 装備したら未確認ではなくする

		switch(ItemData.IdToKind(equip.item_id)) {
		case ItemData.ITEM_KIND.EQ_WEAPON:
			// Slots store the row's timing rather than the row itself, which ties equipping to
			// get_timing staying unique.
			HeroData.userData.arms = equip.get_timing;
			break;

		case ItemData.ITEM_KIND.EQ_ARMOR:
			HeroData.userData.armor = equip.get_timing;
			break;
		case ItemData.ITEM_KIND.EQ_SHIELD:
			HeroData.userData.shield = equip.get_timing;
			break;
		case ItemData.ITEM_KIND.EQ_HELM:
			HeroData.userData.helm = equip.get_timing;
			break;
			
		default:
			Debug.LogError("[" + equip.get_timing + "]"+ equip.getKindType()+"は装備ではありません。");
			break;
		}
		
		// The top status display is refreshed after the slot changes.
		main.Instance.UpdateTopStatus();
	}
	/// <summary>
	/// 指定した部位の現在装備しているアイテムデータを返す。
	/// </summary>
	/// <returns>装備アイテム。</returns>
	public static ItemRow getEquippingItem(ItemData.ITEM_KIND type) {
		// Without user data there are no slots, so every lookup returns null.
		if(HeroData.userData == null) return null; // 何かの事情で勇者がいない時は装備が無い。
		int timing = 0;
		switch(type) {
		case ItemData.ITEM_KIND.EQ_WEAPON:
			timing = HeroData.userData.arms;
			break;
		case ItemData.ITEM_KIND.EQ_ARMOR:
			timing = HeroData.userData.armor;
			break;
		case ItemData.ITEM_KIND.EQ_SHIELD:
			timing = HeroData.userData.shield;
			break;
		case ItemData.ITEM_KIND.EQ_HELM:
			timing = HeroData.userData.helm;
			break;

		default:
			Debug.LogWarning(type+"は装備ではありません。");
			return null;
		}
		// Find returns null when no held row has the stored timing.
		return haveItem.Find(item => (item.get_timing == timing));
	}
	/// <summary>
	/// 現在装備しているアイテムリストを返す。
	/// </summary>
	/// <returns>装備アイテムリスト。</returns>
	public static List<ItemRow> getEquippingItems() {
		// The list is always in the order weapon, shield, armor, helm, and an empty slot appears
		// as null.
		return new List<ItemRow>(new ItemRow[4] { EquipWeapon, EquipShield, EquipArmor, EquipHelm });
	}
	/// <summary>
	/// 装備パラメーターを計算。
	/// </summary>
	/// <returns>合計値。</returns>
	public static int calcEquippingParam(
		Func<ItemRow, int>         equipState,
		Func<ItemData.SeriesData, int> seriesState
	) {
		int add = 0;
		List<ItemRow> items = getEquippingItems();
		ItemData.SeriesData series = EquippingSeries;
		items.ForEach((obj) => {
			add += equipState(obj);
		});
		// The series value is a percentage bonus. Equipment adding up to 200 with a series value
		// of 50 gives 200 × 1.5 = 300, and the result is capped at 999.
		if(series != null) add = (int)(add * (seriesState(series) / 100f + 1f));
		return Mathf.Min(999, add);
	}
	/// <summary>
	/// 指定した装備パラメータ合計を計算。
	/// </summary>
	/// <param name="items">計算したい装備リスト。</param>
	/// <returns>合計値。</returns>
	public static int calcEquippingParam(
		List<ItemRow> items,
		Func<ItemRow, int> equipState,
		Func<ItemData.SeriesData, int> seriesState
	) {
		int add = 0;
		// An empty list gives 0.
		if(0 < items.Count) {
			ItemData.SeriesData series = null;
			// id holds the first item's series and becomes -1 at the first mismatch, so the bonus
			// applies only when every listed item shares one series.
			int id = items[0].getEquipData().series;
			for(int i = 1; i < items.Count; ++i) {
				if(id != items[i].getEquipData().series) {
					id = -1;	// ダメだった
					break;
				}
			}
			// getSeriesData is only called for a real series id; -1 means there is no bonus.
			if(0 <= id) series = ItemData.getSeriesData(id);
			items.ForEach((obj) => {
				add += equipState(obj);
			});
			if(series != null) add = (int)(add * (seriesState(series) / 100f + 1f));
		}
		return Mathf.Min(999, add);
	}
	/// <summary>
	/// 装備パラメーターに基礎パラメータを加算して計算。
	/// </summary>
	/// <returns>合計値。</returns>
	public static float calcEquippingParam(
		Func<ItemRow, int>         equipState,
		Func<ItemData.SeriesData, int> seriesState,
		float hero_param
	) {
		float ret = 0;
		int add = 0;
		List<ItemRow> items = getEquippingItems();
		ItemData.SeriesData series = EquippingSeries;
		items.ForEach((obj) => {
			add += equipState(obj);
		});
		
		// The hero's base value is added before the series percentage is applied, so the bonus
		// scales both parts. The result is capped at 999 but not rounded.
		if(series != null) ret = (add + hero_param) * (seriesState(series) / 100f + 1f);
		else               ret = add + hero_param;
		return Mathf.Min(999f, ret);
	}

	/// <summary>
	/// 装備パラメーターガッツを計算。
	/// </summary>
	/// <returns>合計値。</returns>
	public static int calcEquippingParamGuts(
		Func<ItemRow, int>         equipState,
		Func<ItemData.SeriesData, int> seriesState
	) {
		int add = 0;
		List<ItemRow> items = getEquippingItems();
		ItemData.SeriesData series = EquippingSeries;
		items.ForEach((obj) => {
			add += equipState(obj);
		});
		{ // シリーズガッツは%じゃないのでダイレクトに足し算する
			// Here the series value is added as a flat amount, and the total is not capped.
			if(series != null) add += seriesState(series);
		}
		return add;
	}

	/// <summary>ソートタイプに応じて指定した配列をソートします。</summary>
	/// <param name="src">ソートしたい元の配列。</param>
	/// <param name="sortType">アイテムソートタイプ。</param>
	/// <param name="flip">降順でソートする場合はTRUE。</param>
	/// <returns>ソートした配列。元の配列は変更しないので受け取った値を使用してください。</returns>
	public static List<ItemRow> Sort(
		List<ItemRow> src,
		ItemSortType sortType,
		bool         flip = false)
	{
		// OrderBy sorts ascending and keeps the original order for equal keys. Descending sorts
		// use negated keys, and flip negates the key again.
		IEnumerable<ItemRow> sorted = src.OrderBy(item => getSortGravity(item, sortType, flip));
		return new List<ItemRow>(sorted);
	}
	/// <summary>ソート重力を取得。</summary>
	private static int getSortGravity(ItemRow item, ItemSortType sortType, bool flip) {
		int g;
		switch(sortType) {
		// New uses the negated timing so the most recent pickup sorts first. Old_Test uses the
		// plain timing so the oldest sorts first.
		case ItemSortType.New:      g = -item.get_timing;      break;
		case ItemSortType.Old_Test: g = item.get_timing;      break;
		case ItemSortType.ID:       g = item.item_id;          break;
		// The stat keys are negated so that higher rarity, level or stat comes first unless flip
		// is set.
		case ItemSortType.Rare:     g = -item.getItemData().rarity;  break;
		case ItemSortType.Lv:       g = -item.nowLevel();      break;
		case ItemSortType.Atk:      g = -item.nowAtk();        break;
		case ItemSortType.Def:      g = -item.nowDef();        break;
		case ItemSortType.Weight:   g = -item.nowWeight();     break;
		// An unhandled sort type throws instead of returning an unsorted list.
		default: throw new NotImplementedException("[" + sortType + "]のアイテムソート処理は未実装です。");
		}
		// Negating the key reverses the whole order. Ties stay in their original order because
		// OrderBy is stable.
		if(flip) g = -g;
		return g;
	}



	/// <summary> い~し シリーズの一覧を取得する。(入手情報のないシリーズも含む) </summary>
	public static List<ItemSeries> GetSeriesList() {
		// One entry is made for every defined series, so series with nothing held still appear
		// with null slots.
		List<ItemSeries> list = new List<ItemSeries>();
		ItemData.SeriesData[] datas = ItemData.getSeriesDatas();
		foreach(ItemData.SeriesData data in datas) {
			ItemSeries series = new ItemSeries();
			series.series_id = data.series;
			list.Add(series);

			// Every held row is scanned once for each series.
			foreach(ItemRow item in haveItem) {
				ItemData.EquipData equip = item.getEquipData();
				if(equip != null && series.series_id == equip.series) {
					switch(item.getEquipKind()) {
					case ItemData.ITEM_KIND.EQ_WEAPON:
						// For each slot, the held item with the largest item_id in that series
						// wins. When ids are equal, the first row found is kept.
						if(series.weapon == null || series.weapon.item_id < item.item_id) {
							series.weapon = new ItemInfo {
								row_data = item,
								item_id = item.item_id,
								get_timing = item.get_timing,
								weight = item.nowWeight()
							};
						}
						break;

					case ItemData.ITEM_KIND.EQ_ARMOR:
						if(series.armor == null || series.armor.item_id < item.item_id) {
							series.armor = new ItemInfo {
								row_data = item,
								item_id = item.item_id,
								get_timing = item.get_timing,
								weight = item.nowWeight()
							};
						}
						break;

					case ItemData.ITEM_KIND.EQ_SHIELD:
						if(series.shield == null || series.shield.item_id < item.item_id) {
							series.shield = new ItemInfo {
								row_data = item,
								item_id = item.item_id,
								get_timing = item.get_timing,
								weight = item.nowWeight()
							};
						}
						break;

					case ItemData.ITEM_KIND.EQ_HELM:
						if(series.helmet == null || series.helmet.item_id < item.item_id) {
							series.helmet = new ItemInfo {
								row_data = item,
								item_id = item.item_id,
								get_timing = item.get_timing,
								weight = item.nowWeight()
							};
						}
						break;
					}
				}
			}
		}
		return list;
	}

	/// <summary>アイテム１コ分のクラス。</summary>
	public class ItemRow {
		/// <summary>
		/// Together with get_timing, this identifies a row: item_id says what the item is and
		/// get_timing says which copy.
		/// </summary>
		public int item_id;
		/// <summary>経験値。</summary>
		public int exp;

		/// <summary>入手時のタイミング</summary>
		public int get_timing;

		/// <summary>確認状態。</summary>
		public ItemStatus status;
		/// <summary>
		/// The numeric values are the flags passed to the backup routines.
		/// </summary>
		public enum ItemStatus {
			Unconfirmed = 0,
			Confirmed = 1,
		}

		/// <summary>レベル。</summary>
		public int level = 1;

		/// <summary>
		/// setEquippingItem calls this when a row is equipped.
		/// </summary>
		public void Check() {
			this.status = ItemStatus.Confirmed;
		}
		/// <summary>
		/// Only the status is checked, not the new-item timing border that getNewItemList uses.
		/// </summary>
		public bool IsNew() {
			return status == ItemStatus.Unconfirmed;
		}
		/// <summary>アイテムの種類を取得。</summary>
		public ItemData.ITEM_KIND getKindType() {
			return ItemData.IdToKind(item_id);
		}

		/// <summary>現在のステータスを保存。</summary>
		/// <returns>ステータスを記録したクラス。</returns>
		public EquipStatusBuf getNowStatusBuf() {
			// Takes a snapshot of the current stats, so later level changes do not affect it.
			return new EquipStatusBuf(this);
		}
		/// <summary>経験値追加。</summary>
		/// <param name="exp">経験値。</param>
		/// <returns>レベルアップしたなら、レベルアップ数</returns>
		public int addExp(int exp) {
			// Non-equipment never gains exp or levels.
			if(getEquipData() == null) return 0;
			// 経験値を追加
			this.exp += exp;
			// レベルアップしていたら
			if(!IsMaxLevel() && nowExp() >= LevelToExp(nowLevel() + 1)) {
				// Raises the level one step and recurses with 0 to test the next threshold,
				// counting each step in the result. From level 1 with 0 exp, adding 250 passes 100
				// (level 2) and 201 (level 3) but not 301, so it returns 2 when the max level is
				// above 3.
				this.level++;
				return addExp(0) + 1;
			} else {
				// Once no further level is reached, exp is capped at the exp for the max level.
				int max_exp = LevelToExp(getEquipData().max_level);
				// 限界値を超えないようにする
				if(this.exp > max_exp)
					this.exp = max_exp;
				// The top display is refreshed only if this row is in an equip slot.
				if(IsEquipping()) {
					main.Instance.UpdateTopStatus();
				}
				return 0;
			}
		}
		/// <summary>レベルを元に経験値を計算する。</summary>
		private int LevelToExp(int lv) {
			// Exp needed for a level is round(lv³ / 49.7 + (lv - 1) × 100). Level 1 needs 0, level
			// 2 needs 100 and level 10 needs 920.
			return (int)(Mathf.Round(Mathf.Pow(lv, 3) / 49.7f + (lv - 1) * 100f));
		}
		/// <summary>レベルを設定し、経験値を合わせて置く。</summary>
		/// <param name="lv"></param>
		public void setLevelExp(int lv){
			if(getEquipData() == null) return;
			// The level is clamped to between 1 and the max level, and exp is set to the threshold
			// for that level.
			this.level = Mathf.Clamp(lv, 1, getEquipData().max_level);
			this.exp = LevelToExp(level);

			if(IsEquipping()) {
				main.Instance.UpdateTopStatus();
			}
		}
		/// <summary>装備したトキの経験値を取る</summary>
		/// <returns>装備したトキの経験値</returns>
		public int nowExp() {
			return this.exp;
		}
		/// <summary>次の経験値まで</summary>
		/// <returns>次の経験値</returns>
		public int nextExp() {
			// At max level there is no next threshold, so this returns 0.
			if(IsMaxLevel()) return 0;
			int lv = nowLevel();

			return LevelToExp(lv + 1);
		}
		/// <summary>次の経験値に必要な経験値数</summary>
		/// <returns>次の経験値</returns>
		public int restExp() {
			// Never negative. At max level it is 0.
			return Mathf.Max(nextExp() - nowExp(), 0);
		}
		/// <summary>現在のレベルを返却</summary>
		/// <returns>現在のレベル</returns>
		public int nowLevel() {
			// レベルと経験値は別々に持つ
			return this.level;
		}
		/// <summary>
		/// データから現在のグラフィックを補正付きで取得
		/// </summary>
		/// <returns>指定したグラフィックの現在値</returns>
		private int getNowValue(Func<ItemData.EquipData, int> min, Func<ItemData.EquipData, int> max) {
			// Equip data is needed here, so these stat getters only work on equipment.
			ItemData.EquipData equip = getEquipData();
			// Stats are interpolated linearly between the min and max values. The fraction is
			// (level - min_level) / (max_level - min_level): with min_level 1 and max_level 10, level 5
			// gives 4/9 of the way from min to max. This requires equip data, so it throws for
			// non-equipment.
			if(nowLevel() <= equip.min_level) {
				return min(equip);
			} else if(IsMaxLevel()) {
				return max(equip);
			} else {
				return (int)Mathf.Round(Mathf.Lerp(
				  min(equip),
				  max(equip),
				  (nowLevel() - (float)equip.min_level) / ((float)equip.max_level - equip.min_level)));
			}
		}
		/// <summary>
		/// attack返却
		/// </summary>
		/// <returns>attack</returns>
		public int nowAtk() {    return getNowValue((equip) => equip.atk_min,    (equip) => equip.atk_max);    }
		/// <summary>
		/// defence返却
		/// </summary>
		/// <returns>defence</returns>
		public int nowDef() {    return getNowValue((equip) => equip.def_min,    (equip) => equip.def_max);    }
		/// <summary>
		/// critical返却
		/// </summary>
		/// <returns>critical</returns>
		public int nowCrt() {    return getNowValue((equip) => equip.crt_min,    (equip) => equip.crt_max);    }
		/// <summary>
		/// guts返却
		/// </summary>
		/// <returns>guts</returns>
		public int nowGuts() {   return getNowValue((equip) => equip.guts_min,   (equip) => equip.guts_max);   }
		/// <summary>
		/// weight返却
		/// </summary>
		/// <returns>weight</returns>
		public int nowWeight() { return getNowValue((equip) => equip.weight_min, (equip) => equip.weight_max); }
		/// <summary>
		/// 付与経験値返却
		/// </summary>
		/// <returns>付与経験値</returns>
		public int nowGiveExp() {
			// 付与されるEXPの計算式は(経験値*0.01 + 100) * (重量*0.2+1)
			return (int)((nowExp() * 0.01f + 100) * (nowWeight() * 0.2f + 1));
			}

		/// <summary>現在の売値を取得。</summary>
		public int nowSellMoney() {
			// The sell price comes from the equip data and does not depend on level.
			return getEquipData().sell;
		}
		/// <summary>現在の強化金額を取得。</summary>
		/// <param name="_add_num">加算値</param>
		public int nowEnhanceCost(int _add_num) {
			// Cost grows with level. At level 3, with item_need_orb 10 and _add_num 2, the cost is
			// 60.
			int need_orb_per_lv = HeroData.gameConfig.item_need_orb;
			return nowLevel() * need_orb_per_lv * _add_num;
		}

		/// <summary>対応するアイテムデータ取得。</summary>
		public ItemData.Row getItemData() {
			return ItemData.getRowData(this.item_id);
		}
		/// <summary>対応する装備データ取得。(装備でないならnull)</summary>
		private ItemData.EquipData cashed_equip_data = null;
		public ItemData.EquipData getEquipData() {
			// Only a found result is cached; a null result is fetched again on each call.
			if(cashed_equip_data == null)
				cashed_equip_data = ItemData.getEquipData(this.item_id);
			return cashed_equip_data;
		}

		/// <summary>キャッシュ済みの装備タイプ。</summary>
		private ItemData.ITEM_KIND cashed_equip_kind = ItemData.ITEM_KIND.EMPTY;

		/// <summary>
		/// Returns one of the four slot kinds, or NONE for non-equipment. EMPTY is only the "not
		/// yet worked out" marker.
		/// </summary>
		public ItemData.ITEM_KIND getEquipKind() {
			
			// The kind comes from the id, which is assumed not to change after the first call.
			if(cashed_equip_kind == ItemData.ITEM_KIND.EMPTY) {
				switch(ItemData.IdToKind(item_id)) {
				case ItemData.ITEM_KIND.EQ_WEAPON: cashed_equip_kind = ItemData.ITEM_KIND.EQ_WEAPON; break;
				case ItemData.ITEM_KIND.EQ_ARMOR:  cashed_equip_kind = ItemData.ITEM_KIND.EQ_ARMOR;  break;
				case ItemData.ITEM_KIND.EQ_SHIELD: cashed_equip_kind = ItemData.ITEM_KIND.EQ_SHIELD; break;
				case ItemData.ITEM_KIND.EQ_HELM:   cashed_equip_kind = ItemData.ITEM_KIND.EQ_HELM;   break;
				default:                              cashed_equip_kind = ItemData.ITEM_KIND.NONE;      break;
				}
			}
			return cashed_equip_kind;
		}
		/// <summary>装備中か判定。</summary>
		public bool IsEquipping() {
			bool ret = false;
			// The row is equipped if its timing matches any of the four slots.
			ret |= (this.get_timing == HeroData.userData.arms);
			ret |= (this.get_timing == HeroData.userData.armor);
			ret |= (this.get_timing == HeroData.userData.shield);
			ret |= (this.get_timing == HeroData.userData.helm);
			return ret;
		}
		/// <summary>現在のレベルがMAXかどうかをチェックする。</summary>
		/// <returns>MAXレベルの時にtrue、比べて低い時にfalseを返す。</returns>
		public bool IsMaxLevel() {
			return getEquipData().max_level <= nowLevel();
		}
		/// <summary>
		/// コストオーバーかどうかをチェックする
		/// </summary>
		/// <returns>コストがマイナスになるときTrue</returns>
		public bool IsCostOver() {
			// Works out the total weight as if this item replaced the one now in its slot. With a
			// max of 50, current weight 45, equipped item 10 and this item 12, the result is 47,
			// which is not over.
			int weight = HeroData.getNowWeight() - ItemManager.getEquippingItem(getEquipData().type).nowWeight();
			return (HeroData.getMaxWeight() < weight + nowWeight());
		}

		/// <summary>進化後のアイテムデータを取得</summary>
		/// <returns>進化後のアイテムデータ</returns>
		public ItemData.EquipData EvolNextItem() {
			ItemData.EquipData nowItemData = getEquipData();
			// The next item comes from the evo_next field of this item's equip data.
			return ItemData.getEquipData(nowItemData.evo_next);
		}
		/// <summary>進化に必要なアイテムを取得</summary>
		/// <returns>進化に必要なアイテムの配列</returns>
		public ItemData.Row[] EvolUseItems() {
			List<ItemData.Row> items = new List<ItemData.Row>();

			ItemData.EquipData nowItemData = getEquipData();

			// evo_item_id holds pairs of item id and count joined with '_'. "500_2_600_1" gives
			// two rows of item 500 and one of item 600.
			string[] keyvalue = nowItemData.evo_item_id.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
			for(int i = 0; i < keyvalue.Length; i += 2) {
				int item_id = int.Parse(keyvalue[i]);
				for(int j = 0; j < int.Parse(keyvalue[i + 1]); ++j) {
					items.Add(ItemData.getRowData(item_id));
				}
			}
			return items.ToArray();
		}
	}
	/// <summary>装備ステータスだけをコピーする為だけのやつ</summary>
	public struct EquipStatusBuf {
		public int level;
		public int exp;
		public int atk;
		public int def;
		public int crt;
		public int guts;
		public int weight;
		public EquipStatusBuf(ItemRow row) {
			// Non-equipment gives an all-zero snapshot.
			if(row.getEquipData() == null) {
				level = exp = atk = def = crt = guts = weight = 0;
				return;
			}
			level = row.nowLevel();
			exp = row.nowExp();
			atk = row.nowAtk();
			def = row.nowDef();
			crt = row.nowCrt();
			guts = row.nowGuts();
			weight = row.nowWeight();
		}
	}

	/// <summary>見た目用の単純なクラス。</summary>
	public class ItemInfo {
		public int item_id;
		public int get_timing;
		/// <summary>重量。</summary>
		public int weight;
		/// <summary>
		/// The held row the info was built from, so the screen can act on the actual item.
		/// </summary>
		public ItemRow row_data;
	}
	/// <summary>見た目用の単純なクラス。シリーズで合ってる奴並べ</summary>
	public class ItemSeries {
		public int series_id;
		/// <summary>
		/// A slot is null when no held item of that series fills it.
		/// </summary>
		public ItemInfo weapon;
		public ItemInfo shield;
		public ItemInfo armor;
		public ItemInfo helmet;
	}
}
