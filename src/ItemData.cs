/*
 * Holds the game's item tables in static dictionaries keyed by item id, or by series number for
 * set bonuses. The load methods fill them from CSV text through CSVUtil.ToObject, and the static
 * lookups return null for unknown keys. Each dictionary stays null until its own loader runs, so
 * loading must come before any lookup. Item kind comes only from the id's numeric range, through
 * IdToKind, and getEquipData uses that kind to pick one of the four equipment tables. The
 * component instance applies picked-up dungeon items to hero, teacher and HUD state and plays HUD
 * icon tweens, while static helpers compute guts, set-bonus, boost and stat-fluctuation values
 * from equipped items and game config.
 */
#define CSV_STREAM

#region using statements

using UnityEngine;
using System;
using System.Collections.Generic;

#endregion // using statements

/// <summary>
/// アイテムデータ
/// </summary>
public class ItemData : MonoBehaviour
{
    #region consts

    /// <summary>
    /// Divisor that turns an ITEM_START_ID value into its ITEM_KIND value in IdToKind; every start
    /// id is 100 times its kind, e.g. 700 / 100 = 7 = KEY.
    /// </summary>
    private const int KIND_VOLUME = 100;

    #endregion consts

    #region static variable

    /// <summary>
    /// Base item rows keyed by item_id; null until loadCSV runs, and every lookup on it needs that
    /// load first.
    /// </summary>
    private static Dictionary<int, Row> data_list;                      // アイテムデータベース
    /// <summary>
    /// Each equipment table is keyed by item_id and created only by its own loader; getEquipData
    /// picks one of them by the id's kind, so an id is found only in the table that matches its
    /// range.
    /// </summary>
    private static Dictionary<int, ArmsData> armsData;                  // 武器データベース
    private static Dictionary<int, ArmorData> armorData;                // 鎧データベース
    private static Dictionary<int, ShieldData> shieldData;              // 盾データベース
    private static Dictionary<int, HelmData> helmData;                  // 兜データベース
    // セットアイテムデータベース
    private static Dictionary<int, SeriesData> seriesData;
    
    #endregion static variable

    #region enum

    /// <summary>
    /// アイテム種類
    /// </summary>
    public enum ITEM_KIND
    {
        EMPTY = -1,         // 空欄
        /// <summary>
        /// IdToKind returns NONE for any id that matches no start value, including 0, negative ids
        /// and ids below 100.
        /// </summary>
        NONE = 0,           // なし
        SHIELD = 1,
        SWORD = 2,
        BOW = 3,
        MAGIC_BOOK = 4,
        GUTS_RECOVER = 5,   //ガッツ回復
        HAMMER = 6,
        KEY = 7,
        SHOES = 8,
        TREASURE_BOX = 9,   //宝箱
        /// <summary>
        /// IdToKind never produces EMPTY or TBOX_CLOSE, because no ITEM_START_ID value divided by
        /// 100 gives -1 or 17.
        /// </summary>
        TBOX_CLOSE = 17,    //取った(開けた)後の状態
        ORB = 10,
        MEAT = 11,
        MEAT_GEM = 12,
        MEDAL = 13,
        GEM = 14,           //ジェム
        MAP = 15,	        //マッピングアイテム
        EQUIP_BOX = 16,     //アイテムボックス

        EVENT = 20,

        TICKET = 70,
        COLLECTION = 80,

        /// <summary>
        /// These four kinds are the only ones getEquipData maps to a table: weapon, shield, helm
        /// and armor.
        /// </summary>
        EQ_WEAPON = 100,
        EQ_SHIELD = 200,
        EQ_HELM = 300,
        EQ_ARMOR = 400,
    }

    /// <summary>
    /// アイテムIDスタート
    /// </summary>
    public enum ITEM_START_ID
    {
        /// <summary>
        /// Each value must stay 100 times the matching ITEM_KIND value, because IdToKind divides it
        /// by KIND_VOLUME to get the kind.
        /// </summary>
        SHIELD = 100,
        SWORD = 200,
        BOW = 300,
        MAGIC_BOOK = 400,
        GUTS_RECOVER = 500,
        HAMMER = 600,
        KEY = 700,
        SHOES = 800,
        TREASURE_BOX = 900,
        ORB = 1000,
        MEAT = 1100,
        MEAT_GEM = 1200,
        MEDAL = 1300,
        GEM = 1400,			//ジェム
        MAP = 1500,			//マッピングアイテム
        EQUIP_BOX = 1600,   //アイテムボックス

        EVENT = 2000,

        TICKET = 7000,
        COLLECTION = 8000,

        EQ_WEAPON = 10000,
        EQ_SHIELD = 20000,
        EQ_HELM = 30000,
        EQ_ARMOR = 40000,

        /// <summary>
        /// MAX takes part in IdToKind like the others: ids from 50000 to 99999 divide to exactly 1
        /// against it and yield (ITEM_KIND)500, which has no name in ITEM_KIND.
        /// </summary>
        MAX = 50000,
    }

    /// <summary>
    /// アイテムIDエンド
    /// </summary>
    public enum ITEM_END_ID
    {
        /// <summary>
        /// IdToKind does not read these upper bounds; it works from ITEM_START_ID alone.
        /// </summary>
        SHIELD = 199,
        SWORD = 299,
        BOW = 399,
        MAGIC_BOOK = 499,
        GUTS_RECOVER = 599,
        HAMMER = 699,
        KEY = 799,
        SHOES = 899,
        TREASURE_BOX = 999,
        ORB = 1099,
        MEAT = 1199,
        MEAT_GEM = 1299,
        MEDAL = 1399,
        GEM = 1499,			//ジェム
        MAP = 1599,			//マッピングアイテム
        EQUIP_BOX = 1999,   //アイテムボックス

        EVENT = 6999,

        TICKET = 7999,
        COLLECTION = 9999,

        /// <summary>
        /// Each equipment range spans 10000 ids, e.g. weapons run from 10000 to 19999.
        /// </summary>
        EQ_WEAPON = (int)ITEM_START_ID.EQ_WEAPON + 9999,
        EQ_SHIELD = (int)ITEM_START_ID.EQ_SHIELD + 9999,
        EQ_HELM = (int)ITEM_START_ID.EQ_HELM + 9999,
        EQ_ARMOR = (int)ITEM_START_ID.EQ_ARMOR + 9999,
    }

    /// <summary>
    /// 消耗品アイテムのIDです。
    /// </summary>
    public enum CONSUMPTION_ITEM_ID
    {
        /// <summary>
        /// KEY and CANDLE lie below 100, so IdToKind maps them to NONE rather than to
        /// ITEM_KIND.KEY.
        /// </summary>
        KEY = 2,   // ダンジョン内の通常キー
        CANDLE = 3,	// タワー体験版に追加 41マップでキー破壊

        /// <summary>
        /// MEAT and MEAT_GEM are the first ids of their ranges, 1100 and 1200.
        /// </summary>
        MEAT = (int)ItemData.ITEM_START_ID.MEAT + 0,
        MEAT_GEM = (int)ItemData.ITEM_START_ID.MEAT_GEM + 0,
    }
    
    /// <summary>
    /// ダンジョンアイテムのIDです。
    /// </summary>
    public enum DUNGEON_ITEM_ID
    {
        NONE = 0,
        /// <summary>
        /// Each entry is a concrete item id inside its kind's start range, so IdToKind maps it back
        /// to that kind, e.g. SWORD is 200 and gives ITEM_KIND.SWORD.
        /// </summary>
        SHIELD = (int)ItemData.ITEM_START_ID.SHIELD + 0, // ガード
        SWORD = (int)ItemData.ITEM_START_ID.SWORD + 0,   // ソード
        BOW = (int)ItemData.ITEM_START_ID.BOW + 0,       // ボウ
        MAGIC_BOOK = (int)ItemData.ITEM_START_ID.MAGIC_BOOK + 0, // マジックブック

        // from ver.1.06 ガッツ回復7と9のみ
        GUTS_RECOVER_S = (int)ItemData.ITEM_START_ID.GUTS_RECOVER + 0,
		/// <summary>
		/// GUTS_RECOVER_L is 501; getItemEffect compares against it to send the pickup to the
		/// big-heart counter instead of restoring guts.
		/// </summary>
		GUTS_RECOVER_L = (int)ItemData.ITEM_START_ID.GUTS_RECOVER + 1, // from ver.3.1 Tower

        HAMMER = (int)ItemData.ITEM_START_ID.HAMMER + 0,
        /// <summary>
        /// KEY, KEY_I and KEY_H equal 700, 701 and 702, the literal ids that getItemEffect tests in
        /// its KEY case.
        /// </summary>
        KEY = (int)ItemData.ITEM_START_ID.KEY + 0,       // ドラニラキー
        KEY_I = (int)ItemData.ITEM_START_ID.KEY + 1,     // アイアンキー
        KEY_H = (int)ItemData.ITEM_START_ID.KEY + 2,     // マインドキー
        SHOES = (int)ItemData.ITEM_START_ID.SHOES + 0,
        ORB = (int)ItemData.ITEM_START_ID.ORB + 0,
		/// <summary>
		/// ORB and ORB_A share the value 1000, so both names refer to the same item.
		/// </summary>
		ORB_A = (int)ItemData.ITEM_START_ID.ORB + 0, // オーブAランダム
		ORB_B = (int)ItemData.ITEM_START_ID.ORB + 1, // オーブBランダム
		ORB_C = (int)ItemData.ITEM_START_ID.ORB + 2, // オーブCランダム
		ORB_D = (int)ItemData.ITEM_START_ID.ORB + 3, // オーブDランダム
        /// <summary>
        /// GEM is 1401, the second id of the 1400 range.
        /// </summary>
        GEM = (int)ItemData.ITEM_START_ID.GEM + 1,       // ジェム ボロ

        MAP = (int)ItemData.ITEM_START_ID.MAP + 0,
    }

    /// <summary>
    /// アイテムレベルを定義
    /// </summary>
    public class Row
    {
        /// <summary>
        /// Key of data_list; loadCSV cannot accept a second row with the same item_id.
        /// </summary>
        public int item_id;
        public string item_name;
        public int rarity;          // レアリティ
        /// <summary>
        /// getItemEffect reads param1 as the guts restored by a guts recovery item and as the medal
        /// amount of a medal item.
        /// </summary>
        public int param1;          // タイプによって変わるパラメータ
        public int param2;          // タイプによって変わるパラメータ
        public string icon_spr_name;
        public int get_timing;      // 入手タイミングによって分ける
        public string comment;      //アイテム説明文
        public enum Rarity
        {
            Error = 0,
            N = 1,
            N_Plus = 2,
            R = 3,
            S = 4,
            SS = 5,
        }
        /// <summary>
        /// Plain cast: a rarity outside 0 to 5 gives an unnamed Rarity value rather than an error.
        /// </summary>
        public Rarity GetRarity() { return (Rarity)rarity; }      
    }
    
    /// <summary>
    /// 装備品アイテムデータ
    /// </summary>
    public class EquipData
    {
        /// <summary>
        /// Key of the equipment table this row loads into; its range also decides what type
        /// returns.
        /// </summary>
        public int item_id;
        public string item_name;
        /// <summary>
        /// Set number looked up in the series table; GetEquipItemSerias counts only positive values
        /// as a set.
        /// </summary>
        public int series;

        public int rarity;      // レアリティ

        public int sell;        // 売値

        public int min_level;           // 合成前の最低レベル

        public int max_level;           // 合成済みの最大レベル

        public int exp_table;           // 経験値テーブル
        public int give_exp;            // D以下のレアリティのく素材経験値

        public int guts_min;            // ガッツ最低値
        public int guts_max;            // ガッツ最大値

        public int atk_min;             // 攻撃力最低値
        public int atk_max;             // 攻撃力最大値

        public int def_min;             // 防御力最低値
        public int def_max;             // 防御力最大値

        public int crt_min;             // クリティカル発生率最低値
        public int crt_max;             // クリティカル発生率最大値

        public int weight_min;          // 重さ最低値
        public int weight_max;          // 重さ最大値

        public int effect;              // 特殊効果

        public int evo_next;            // レアリティ進化先装備品ID

        public string evo_item_id; //字第素材情報
        public int evo_money; //字第必要金額

        public string model_name;       // モデル名

        /// <summary>
        /// Recomputed from item_id through IdToKind on every access, so it is one of the EQ_ kinds
        /// only for ids in those ranges.
        /// </summary>
        public ITEM_KIND type
        {
            get { return ItemData.IdToKind(this.item_id); }
        }

        /// <summary>
        /// Returns null when the series table has no entry for this series; the series table must
        /// already be loaded.
        /// </summary>
        public ItemData.SeriesData getSeriesData()
        {
            return ItemData.getSeriesData(this.series);
        }

    }

    /// <summary>
    /// 武器
    /// </summary>
    public class ArmsData : EquipData
    {
        // 武器はEquipData経由でアクセスする
    }

    /// <summary>
    /// 鎧
    /// </summary>
    public class ArmorData : EquipData
    {
    }

    /// <summary>
    /// 盾
    /// </summary>
    public class ShieldData : EquipData
    {
    }

    /// <summary>
    /// 兜
    /// </summary>
    public class HelmData : EquipData
    {
    }

    /// <summary>
    /// セットアイテムデータ
    /// </summary>
    public class SeriesData
    {
        /// <summary>
        /// Key used by loadSeriesCSV; each series number may appear only once.
        /// </summary>
        public int series;
        public string name;
        /// <summary>
        /// Percentage added to the equipment guts total in GetEquipItemGutsRate when every slot
        /// belongs to this set.
        /// </summary>
        public int guts;
        public int atk;
        public int def;
        public int crt;
        public int weight;
        public int special;     //特殊効果 複数同時発動型
        public int sp_target;   //特殊効果 単発発動型  対象
        public int sp_param1;   //特殊効果 単発発動型  パラメータ
        public string comment;  //説明文
    }

    #endregion enum

    #region singleton
    /// <summary>
    /// Set by Awake; stays null until an ItemData component has woken, and a later Awake replaces
    /// it.
    /// </summary>
    private static ItemData instance = null;
    public static ItemData Instance {
        get {
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    #endregion singleton

    #region アイテム

    #region load data

    /// <summary>
    /// CSVを読み込んでデータベースを作る
    /// </summary>
    /// <param name="csv"></param>
    public static void loadCSV(string csv)
    {
        // Replaces the whole table on each call, so a reload drops rows that are missing from the
        // new CSV.
        data_list = new Dictionary<int, Row>();

        List<Row> tmp_list = CSVUtil.ToObject<Row>(csv);
        foreach (Row row in tmp_list)
        {
            // Dictionary.Add throws ArgumentException on a repeated item_id, which ends the load
            // with only the rows added so far.
            data_list.Add(row.item_id, row);
        }
    }

    #endregion load data

    #region データ取得

    /// <summary>
    /// レベルデータを取得
    /// </summary>
    /// <param name="item_id"></param>
    /// <returns></returns>
    public static Row getRowData(int item_id)
    {
        Row row = null;
        // TryGetValue leaves row null for an unknown id, so callers get null rather than an
        // exception.
        data_list.TryGetValue(item_id, out row);
        return row;
    }

    /// <summary>
    /// データベースのIDを配列に展開して返す
    /// </summary>
    /// <returns></returns>
    public static int[] getIds()
    {
        // Copies the keys into a new array, so later changes to the table do not affect it; the
        // order follows the dictionary's enumeration.
        int[] array = new int[data_list.Keys.Count];
        data_list.Keys.CopyTo(array, 0);
        return array;
    }

    /// <summary>
    /// DB全件リストを返します
    /// </summary>
    /// <returns></returns>
    public static List<Row> getItemList(bool andEquip)
    {
        // With andEquip true, every row is returned in a new list.
        if (andEquip)
        {
            return new List<Row>(data_list.Values);
        }
        else
        {
            List<Row> resultList = new List<ItemData.Row>();
            List<Row> fullList = new List<ItemData.Row>(data_list.Values);
            foreach (Row row in fullList)
            {
                // A row is left out when getEquipData finds it in an equipment table. For ids
                // outside the equipment ranges getEquipData returns null without touching those
                // tables, so only rows in equipment ranges need their table loaded.
                if (null == getEquipData(row.item_id))
                {
                    resultList.Add(row);
                }
            }
            return resultList;
        }
    }

    #endregion データ取得

    #endregion アイテム

    #region 装備品

    #region 武器 load data

    /// <summary>
    /// CSVを読み込んでデータベースを作る
    /// </summary>
    /// <param name="csv"></param>
    public static void loadArmsCSV(string csv)
    {
        // Same pattern as loadCSV: a fresh table on each call, and a repeated item_id makes Add
        // throw.
        armsData = new Dictionary<int, ArmsData>();

        List<ArmsData> tmp_list = CSVUtil.ToObject<ArmsData>(csv);
        foreach (ArmsData data in tmp_list)
        {
            armsData.Add(data.item_id, data);
        }
    }

    #endregion 武器 load data

    #region 武器 データ取得

    /// <summary>
    /// 武器データ取得
    /// </summary>
    /// <param name="item_id"></param>
    /// <returns></returns>
    public static ArmsData getArmsData(int item_id)
    {
        ArmsData data = null;
        // Null for ids that are not in the weapon table, including every non-weapon id.
        armsData.TryGetValue(item_id, out data);
        return data;
    }

    /// <summary>
    /// 武器リスト取得
    /// </summary>
    public static List<ArmsData> getArmsList()
    {
        // A new list on each call; callers may reorder or trim it without changing the table,
        // though the data objects in it are shared.
        List<ArmsData> dataList = new List<ArmsData>(armsData.Values);
        return dataList;
    }
    #endregion 武器 データ取得

    #region 鎧 load data

    /// <summary>
    /// CSVを読み込んでデータベースを作る
    /// </summary>
    /// <param name="csv"></param>
    public static void loadArmorCSV(string csv)
    {
        // Same load pattern as the weapon table, for armor.
        armorData = new Dictionary<int, ArmorData>();

        List<ArmorData> tmp_list = CSVUtil.ToObject<ArmorData>(csv);
        foreach (ArmorData data in tmp_list)
        {
            armorData.Add(data.item_id, data);
        }
    }
    #endregion 鎧 load data

    #region 鎧 データ取得

    /// <summary>
    /// 鎧データ取得
    /// </summary>
    /// <param name="item_id"></param>
    /// <returns></returns>
    public static ArmorData getArmorData(int item_id)
    {
        ArmorData data = null;
        // Null for ids that are not in the armor table.
        armorData.TryGetValue(item_id, out data);
        return data;
    }

    /// <summary>
    /// 鎧リスト取得
    /// </summary>
    public static List<ArmorData> getArmorList()
    {
        List<ArmorData> dataList = new List<ArmorData>(armorData.Values);
        return dataList;
    }
    #endregion 鎧 データ取得

    #region 盾 load data

    /// <summary>
    /// CSVを読み込んでデータベースを作る
    /// </summary>
    /// <param name="csv"></param>
    public static void loadShieldCSV(string csv)
    {
        // Same load pattern, for shields.
        shieldData = new Dictionary<int, ShieldData>();

        List<ShieldData> tmp_list = CSVUtil.ToObject<ShieldData>(csv);
        foreach (ShieldData data in tmp_list)
        {
            shieldData.Add(data.item_id, data);
        }
    }
    #endregion 盾 load data

    #region 盾 データ取得

    /// <summary>
    /// 盾データ取得
    /// </summary>
    /// <param name="item_id"></param>
    /// <returns></returns>
    public static ShieldData getShieldData(int item_id)
    {
        ShieldData data = null;
        // Null for ids that are not in the shield table.
        shieldData.TryGetValue(item_id, out data);
        return data;
    }

    /// <summary>
    /// 盾リスト取得
    /// </summary>
    public static List<ShieldData> getShieldList()
    {
        List<ShieldData> dataList = new List<ShieldData>(shieldData.Values);
        return dataList;
    }
    #endregion 盾 データ取得

    #region 兜 load data

    /// <summary>
    /// CSVを読み込んでデータベースを作る
    /// </summary>
    /// <param name="csv"></param>
    public static void loadHelmCSV(string csv)
    {
        // Same load pattern, for helms.
        helmData = new Dictionary<int, HelmData>();

        List<HelmData> tmp_list = CSVUtil.ToObject<HelmData>(csv);
        foreach (HelmData data in tmp_list)
        {
            helmData.Add(data.item_id, data);
        }
    }
    #endregion 兜 load data

    #region 兜 データ取得

    /// <summary>
    /// 兜データ取得
    /// </summary>
    /// <param name="item_id"></param>
    /// <returns></returns>
    public static HelmData getHelmData(int item_id)
    {
        HelmData data = null;
        // Null for ids that are not in the helm table.
        helmData.TryGetValue(item_id, out data);
        return data;
    }

    /// <summary>
    /// 兜リスト取得
    /// </summary>
    public static List<HelmData> getHelmList()
    {
        List<HelmData> dataList = new List<HelmData>(helmData.Values);
        return dataList;
    }
    #endregion 兜 データ取得


    #region 装備品アイテム共通データ取得

    /// <summary>
    /// 装備品アイテムデータ取得
    /// 注：ItemID の存在チェックは行いません。
    /// </summary>
    /// <param name="item_id"></param>
    /// <returns></returns>
    public static EquipData getEquipData(int item_id)
    {
        EquipData ret = null;

        // The kind comes from the id's range alone; for 10005 it is EQ_WEAPON, so only the weapon
        // table is searched.
        ITEM_KIND kind = IdToKind(item_id);
        switch (kind)
        {
            case ITEM_KIND.EQ_WEAPON:
                ret = getArmsData(item_id);
                break;
            case ITEM_KIND.EQ_ARMOR:
                ret = getArmorData(item_id);
                break;
            case ITEM_KIND.EQ_SHIELD:
                ret = getShieldData(item_id);
                break;
            case ITEM_KIND.EQ_HELM:
                ret = getHelmData(item_id);
                break;
        }
        // Any non-equipment kind leaves ret null, and so does an equipment-range id that is
        // missing from its table.
        return ret;
    }


    /// <summary>
    /// Get special item type.
    /// </summary>
    /// <param name="item_id"></param>
    /// <returns></returns>
    public static bool isSpEquipItem(int item_id)
    {
        // A fixed list of sixteen ids, checked by linear search; the result does not depend on the
        // loaded tables.
        int[] item_list = new int[] {18001,18002,18003,		// Sword
									28001,28002,28003,		// Bow
									38001,38002,38003,		// Book
									48001,48002,48003,		// Shield
									19000,
									29000,
									39000,
									49000,
									};

        bool ret = false;
        foreach (int a_id in item_list)
        {
            if (a_id == item_id)
            {
                ret = true;
                break;
            }
        }
        return ret;
    }

#endregion 装備品アイテム共通データ取得
#endregion 装備品

    #region セットアイテム

    #region セットアイテム load data
    /// <summary>
    /// CSVを読み込んでデータベースを作る
    /// </summary>
    /// <param name="csv"></param>
    public static void loadSeriesCSV(string csv)
    {
        // Keyed by series number rather than item id; a repeated series makes Add throw.
        seriesData = new Dictionary<int, SeriesData>();

        List<SeriesData> tmp_list = CSVUtil.ToObject<SeriesData>(csv);
        foreach (SeriesData data in tmp_list)
        {
            seriesData.Add(data.series, data);
        }
    }

    #endregion セットアイテム load data


    #region セットアイテム データ取得
    /// <summary>
    /// セットアイテムデータを受け取ります
    /// </summary>
    /// <param name="series"></param>
    /// <returns></returns>
    public static SeriesData getSeriesData(int series)
    {
        SeriesData data = null;
        // Null when the series number has no entry, including the -1 that GetEquipItemSerias
        // returns for no set.
        seriesData.TryGetValue(series, out data);
        return data;
    }

    /// <summary>
    /// セットアイテムデータをすべて受け取ります
    /// </summary>
    /// <returns></returns>
    public static SeriesData[] getSeriesDatas()
    {
        // Snapshot array of all set entries, in dictionary enumeration order.
        SeriesData[] array = new SeriesData[ItemData.seriesData.Values.Count];
        ItemData.seriesData.Values.CopyTo(array, 0);
        return array;
    }

    /// <summary>
    /// セットアイテムの数を返します
    /// </summary>
    /// <returns></returns>
    public static int getSeriesCount()
    {
        // Number of entries loaded by the last loadSeriesCSV call.
        return ItemData.seriesData.Count;
    }

    #endregion セットアイテム データ取得

    #endregion セットアイテム

    #region アイテムスイッチ

    /// <summary>
    /// アイテムの効果を判別して、処理を実行する
    /// </summary>
    /// <param name="item_id"></param>
    public int getItemEffect(int item_id, bool is_combo)
    {
        // Counts pickups turned into orbs by the deck-limit overflow; only the four weapon kinds
        // change it, and it is the method's return value.
        int count_orb = 0;
        // An id with no row in data_list has no effect and returns 0.
        Row data = ItemData.getRowData(item_id);
        if (data != null)
        {
            ITEM_KIND kind = ItemData.IdToKind(item_id);
            TowerData.HeroState hero_state = TowerData.getHeroState();
            TeacherData.AdventureTeacherData teach_data = TeacherData.adventureTeacherData;
            switch (kind)
            {
                //「ソード」「ボウ」「シールド」「マジックブック」「オーブ」 デッキ合計数上限を超えたらオーブ化して追加
                case ITEM_KIND.SWORD:
                    // A combo pickup adds 2 instead of 1. Any excess over the max is clamped off
                    // and added as orbs: with count 9, max 10 and a combo, the count becomes 11,
                    // overflow is 1, the count goes back to 10 and one orb is added.
                    hero_state.swordCount += (1 + (is_combo ? 1 : 0));
                    if (hero_state.swordCountMax < hero_state.swordCount)
                    {
                        count_orb = hero_state.swordCount - hero_state.swordCountMax;
                        hero_state.swordCount = hero_state.swordCountMax;
                        TowerData.addOrb(count_orb);
                    }
                    break;
                case ITEM_KIND.BOW:
                    // Same overflow rule as swords, applied to bowCount.
                    hero_state.bowCount += (1 + (is_combo ? 1 : 0));
                    if (hero_state.bowCountMax < hero_state.bowCount)
                    {
                        count_orb = hero_state.bowCount - hero_state.bowCountMax;
                        hero_state.bowCount = hero_state.bowCountMax;
                        TowerData.addOrb(count_orb);
                    }
                    break;
                case ITEM_KIND.SHIELD:
                    // Same overflow rule. After clamping, 5 or more shields start the hero's
                    // shield effect, the same threshold at which GetDungeonShieldBonus switches to
                    // shield_eff.
                    hero_state.shieldCount += (1 + (is_combo ? 1 : 0));
                    if (hero_state.shieldCountMax < hero_state.shieldCount)
                    {
                        count_orb = hero_state.shieldCount - hero_state.shieldCountMax;
                        hero_state.shieldCount = hero_state.shieldCountMax;
                        TowerData.addOrb(count_orb);
                    }
                    if (5 <= hero_state.shieldCount)
                    {
                        Battle3DManager.Instance.battle_hero_manager.StartShieldEffect();
                    }
                    break;
                case ITEM_KIND.MAGIC_BOOK:
                    // Same overflow rule, applied to magicBookCount.
                    hero_state.magicBookCount += (1 + (is_combo ? 1 : 0));
                    if (hero_state.magicBookCountMax < hero_state.magicBookCount)
                    {
                        count_orb = hero_state.magicBookCount - hero_state.magicBookCountMax;
                        hero_state.magicBookCount = hero_state.magicBookCountMax;
                        TowerData.addOrb(count_orb);
                    }
                    break;
                //「ハンマー」    上限までは3うけとって,DUNGEON_HUDのカウンター表示と連動させる
                case ITEM_KIND.HAMMER:
                    {
                        // Hammers ignore is_combo and add one only while below the cap; at the cap
                        // the pickup has no effect, no HUD update and no sound.
                        if (teach_data.hammerCount < teach_data.hammerCountMax)
                        {
                            teach_data.hammerCount++;
                            DungeonHUD.dungeonHUD.SetStatus(); // ステータス確定処理
                            SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se126, false);
                        }
                    }
                    break;
                //「ダンジョンアイテムの鍵」
                case ITEM_KIND.KEY:
                    // The key ids 700, 701 and 702 each raise their own counter up to their own
                    // cap; other ids in the 700 range do nothing.
                    if (item_id == 700)
                    {//「ダンジョンアイテムの鍵」 ;上限は3   DUNGEON_HUDのカウンター表示と連動させる
                        if (teach_data.keyCount < teach_data.keyCountMax)
                        {
                            teach_data.keyCount++;
                            DungeonHUD.dungeonHUD.SetStatus(); // ステータス確定処理
                            SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se126, false);
                        }
                    }
                    else if (item_id == 701)
                    {//「アイアンキー」 ;上限は1    DUNGEON_HUDのカウンター表示と連動させる
                        if (teach_data.keyIronCount < teach_data.keyIronCountMax)
                        {
                            teach_data.keyIronCount++;
                            DungeonHUD.dungeonHUD.SetStatus(); // ステータス確定処理
                            SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se126, false);
                        }
                    }
                    else if (item_id == 702)
                    {//「マインドキー」   上限は1    DUNGEON_HUDのカウンター表示と連動させる
                        if (teach_data.keyMindCount < teach_data.keyMindCountMax)
                        {
                            teach_data.keyMindCount++;
                            DungeonHUD.dungeonHUD.SetStatus(); // ステータス確定処理
                            SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se126, false);
                        }
                    }
                    break;
                //「シューズ」
                case ITEM_KIND.SHOES:
                    // Shoes have no pickup effect here.
                    break;
                //「ガッツ回復」 繰り返し取ることが出来るが回りくどいガッツインクリメント 
                case ITEM_KIND.GUTS_RECOVER:
                    // Guts recovery does nothing while the hero's guts is 0 or less.
                    if (HeroData.userData.guts > 0)
                    {
						// The large recovery item raises BigHeartCount up to its cap instead of
						// restoring guts, and it ignores is_combo.
						if (item_id == (int)DUNGEON_ITEM_ID.GUTS_RECOVER_L) {
							if( teach_data.BigHeartCount < teach_data.BigHeartCountMax )
							{
								teach_data.BigHeartCount++;
								DungeonHUD.dungeonHUD.SetStatus();
							}
						} else {
							// Other recovery items restore param1 guts, doubled on a combo: a
							// param1 of 10 gives 20. The amount goes to the guts display
							// controller and to a gauge animation coroutine run on main.Instance.
							int val = data.param1;
							if (is_combo) { val *= 2; }
							SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se124, false);
							DungeonGutsIncDecDispController.Instance.GetGuts(val, false, false);
							main.Instance.StartCoroutine(TowerHUD.towerHUD.animGutsGauge(val));
							// The recover effect plays only while a battle is running.
							if (Battle3DManager.IsBattle) { Battle3DManager.Instance.battle_hero_manager.StartRecoverEffect(); }
						}
                    }
                    break;
                //時間がたつと1ずつ増える  ;数値はDUNGEON_HUDのカウンター表示と連動させる
                case ITEM_KIND.ORB:
                    // Orbs pass the item id and combo flag to TowerData.addOrb, one orb per
                    // pickup, and then refresh the HUD.
                    TowerData.addOrb(1, item_id, is_combo);
                    DungeonHUD.dungeonHUD.SetStatus();
                    break;
                // ジェム
                case ITEM_KIND.GEM:
                    // Gems add a fixed 25, whatever the row's params.
                    TowerData.addGem(25);
                    break;
                // メダル: param1 medals, added to the hero at the result
                case ITEM_KIND.MEDAL:
                    hero_state.medalCount += data.param1;
                    break;
                // 地図
                case ITEM_KIND.MAP:
                    // The map flag is set even when no mini map manager exists; the rooms and
                    // teacher position are redrawn only when one does.
                    TeacherData.HaveMap = true;
                    if (null != Seq_Adventure.Instance.mini_map_man)
                    {
                        Seq_Adventure.Instance.mini_map_man.ReInitRooms();
                        Seq_Adventure.Instance.mini_map_man.SetTeacherPos(TeacherData.TeachF, TeacherData.TeachRoomX, TeacherData.TeachRoomY, TeacherData.TeachPosX, TeacherData.TeachPosY);
                    }
                    break;
                default:
                    break;
            }
        }
        return count_orb;
    }

    public int getItemEffect2(int item_id)
    {
        // getItemEffect2 never changes count_orb, so it returns 0 for every id; its only effect is
        // the icon tween.
        int count_orb = 0;
        Row data = ItemData.getRowData(item_id);
        if (data != null)
        {
            ITEM_KIND kind = ItemData.IdToKind(item_id);
            TowerData.HeroState hero_state = TowerData.getHeroState();
            switch (kind)
            {
                //「ソード」「ボウ」「シールド」「マジックブック」 所持数が上限未満ならアイコンを拡縮させる
                case ITEM_KIND.SWORD:
                    // The icon pulses only while the count is below its max, that is, while a
                    // pickup can still be added without turning into orbs.
                    if (hero_state.swordCount < hero_state.swordCountMax)
                    {
                        GameObject go_icon = TowerHUD.towerHUD.GetSwordCountIcon();
                        // ScaleTo loops ping-pong toward 1.2 with no end of its own. The
                        // one-second ValueTo on this object works as a timer, and when it
                        // completes it calls onFinishIconScale with the icon, which stops the
                        // loop.
                        iTween.ScaleTo(go_icon, iTween.Hash("x", 1.2, "y", 1.2, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuad, "looptype", iTween.LoopType.pingPong));
                        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 1, "time", 1.0f,
                            "onupdate", "iconScale", "oncomplete", "onFinishIconScale", "oncompletetarget", this.gameObject, "oncompleteparams", go_icon));
                    }
                    break;
                case ITEM_KIND.BOW:
                    if (hero_state.bowCount < hero_state.bowCountMax)
                    {
                        // Same pulse as for swords, on the bow count icon.
                        GameObject go_icon = TowerHUD.towerHUD.GetBowCountIcon();
                        iTween.ScaleTo(go_icon, iTween.Hash("x", 1.2, "y", 1.2, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuad, "looptype", iTween.LoopType.pingPong));
                        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 1, "time", 1.0f,
                            "onupdate", "iconScale", "oncomplete", "onFinishIconScale", "oncompletetarget", this.gameObject, "oncompleteparams", go_icon));
                    }
                    break;
                case ITEM_KIND.SHIELD:
                    if (hero_state.shieldCount < hero_state.shieldCountMax)
                    {
                        // Same pulse, on the shield count icon.
                        GameObject go_icon = TowerHUD.towerHUD.GetShieldCountIcon();
                        iTween.ScaleTo(go_icon, iTween.Hash("x", 1.2, "y", 1.2, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuad, "looptype", iTween.LoopType.pingPong));
                        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 1, "time", 1.0f,
                            "onupdate", "iconScale", "oncomplete", "onFinishIconScale", "oncompletetarget", this.gameObject, "oncompleteparams", go_icon));
                    }
                    break;
                case ITEM_KIND.MAGIC_BOOK:
                    if (hero_state.magicBookCount < hero_state.magicBookCountMax)
                    {
                        // Same pulse, on the magic book count icon.
                        GameObject go_icon = TowerHUD.towerHUD.GetMagicBookCountIcon();
                        iTween.ScaleTo(go_icon, iTween.Hash("x", 1.2, "y", 1.2, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuad, "looptype", iTween.LoopType.pingPong));
                        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 1, "time", 1.0f,
                            "onupdate", "iconScale", "oncomplete", "onFinishIconScale", "oncompletetarget", this.gameObject, "oncompleteparams", go_icon));
                    }
                    break;
                //「ハンマー」
                case ITEM_KIND.HAMMER:
                    // The remaining kinds give no icon feedback.
                    break;
                //「ダンジョンアイテムの鍵」
                case ITEM_KIND.KEY:
                    break;
                //「シューズ」
                case ITEM_KIND.SHOES:
                    break;
                //「ガッツ回復」
                case ITEM_KIND.GUTS_RECOVER:
                    break;
                // オーブ
                case ITEM_KIND.ORB:
                    break;
                // ジェム
                case ITEM_KIND.GEM:
                    break;
                // 地図
                case ITEM_KIND.MAP:
                    break;
                default:
                    break;
            }
        }
        return count_orb;
    }

    /// <summary>
    /// Named as the timer tween's onupdate target; it receives the per-frame value and ignores it.
    /// </summary>
    void iconScale(float _val)
    {
    }

    void onFinishIconScale(GameObject _go)
    {
        // Stops every iTween on the icon and resets its scale to 1, so the pulse never leaves the
        // icon enlarged; a null icon is skipped.
        if (null != _go)
        {
            iTween.Stop(_go);
            _go.transform.localScale = Vector3.one;
        }
    }

    #endregion アイテムスイッチ

    #region utility

    /// <summary>
    /// UIに表示する際のスプライト名を受け取ります。
    /// </summary>
    /// <param name="_item_id"></param>
    /// <returns></returns>
    public static string GetIconSpriteName(int _item_id)
    {
        // Reads the row without a null check, so an id missing from data_list throws
        // NullReferenceException; callers must pass loaded ids.
        ItemData.Row data = ItemData.getRowData(_item_id);
        return data.icon_spr_name;
    }

    /// <summary>
    /// 名前を受け取ります。
    /// </summary>
    /// <param name="_item_id"></param>
    /// <returns></returns>
    public static string GetItemName(int _item_id)
    {
        // Same precondition as GetIconSpriteName.
        ItemData.Row data = ItemData.getRowData(_item_id);
        return data.item_name;
    }

    /// <summary>
    /// アイテムIDから種別を受け取ります。
    /// </summary>
    /// <param name="_item_id"></param>
    /// <returns></returns>
    public static ItemData.ITEM_KIND IdToKind(int _item_id)
    {
        // Stays NONE when no start value matches.
        ItemData.ITEM_KIND ret = ItemData.ITEM_KIND.NONE;

        // Enum.GetValues lists the start values in ascending order and every match overwrites ret,
        // so the result comes from the largest start value that divides the id to exactly 1. For
        // 701, 600 also gives 1, but 700 comes later and gives KEY; 800 and above give 0. For
        // 10005 the last match is 10000, which gives EQ_WEAPON.
        foreach (int val in System.Enum.GetValues(typeof(ItemData.ITEM_START_ID)))
        {
            if ((_item_id / val) == 1)
            {
                ret = (ItemData.ITEM_KIND)(val / KIND_VOLUME);
            }
        }
        return ret;
    }

    /// <summary>
    /// レアを宝箱のレアリティに翻訳する
    /// N      → ノーマル
    /// N_Plus → R
    /// R      → S
    /// S      → SS
    /// </summary>
    /// <param name="_item_rarity"></param>
    /// <returns></returns>
    public static int ItemRareToTreasureRare(int _item_rarity)
    {
        // Indexed by rarity minus 1, so rarities 1 to 5 map to 1, 1, 2, 3, 3: R (3) reads index 2
        // and gives 2. A rarity of 0 or above 5 falls outside the table and throws
        // IndexOutOfRangeException.
        int[] rarity_table = new int[] { 1, 1, 2, 3, 3 };     // 宝箱レア1～3

        return rarity_table[_item_rarity - 1];
    }

    /// <summary>
    /// 装備している全ての装備アイテムのガッツ補正値の合計の記載されています。
    /// </summary>
    public static float GetEquipItemGutsRate()
    {
        // ガッツ補正値の合計
        int total_guts = ItemManager.EquipWeapon.nowGuts() + ItemManager.EquipArmor.nowGuts() + ItemManager.EquipShield.nowGuts() + ItemManager.EquipHelm.nowGuts();

        // セットアイテムボーナスの計算
        int series = ItemData.GetEquipItemSerias();
        // The set bonus applies only when GetEquipItemSerias reports a positive series, which
        // means all four slots share it.
        if (0 < series)
        {
            SeriesData series_data = ItemData.getSeriesData(series);
            if (null != series_data)
            {
                total_guts += series_data.guts;
            }
        }

        // Guts values are percentages: a total of 15 gives a multiplier of 1.15, and a negative
        // total gives less than 1.
        return 1f + (float)total_guts / 100f;
    }

    /// <summary>
    /// 装備データ、セットアイテムデータから、セットアイテムが発動しているかどうかを返します
    /// </summary>
    /// <returns></returns>
    public static int GetEquipItemSerias()
    {
        // Starts at -1. The weapon's series is taken first, and each other slot must then hold an
        // item of the same positive series, or the result is reset to -1.
        int series = -1;

        // Each slot is looked up in its own type's table, so an id that is not in that table
        // counts as an empty slot and cancels the set.
        ItemData.ArmsData armsdata = ItemData.getArmsData(ItemManager.EquipWeapon.item_id);
        ItemData.ArmorData armordata = ItemData.getArmorData(ItemManager.EquipArmor.item_id);
        ItemData.ShieldData shielddata = ItemData.getShieldData(ItemManager.EquipShield.item_id);
        ItemData.HelmData helmdata = ItemData.getHelmData(ItemManager.EquipHelm.item_id);

        if (null != armsdata)
        {
            series = armsdata.series;
        }

        if (null != armordata)
        {
            // The empty branch keeps series. Once series is -1, the 0 < series test fails for
            // every later slot, so it stays -1; a weapon with series 0 also ends at -1.
            if (0 < series && series == armordata.series)
            {
            }
            else
            {
                series = -1;
            }
        }
        else
        {
            series = -1;
        }

        if (null != shielddata)
        {
            if (0 < series && series == shielddata.series)
            {
            }
            else
            {
                series = -1;
            }
        }
        else
        {
            series = -1;
        }

        if (null != helmdata)
        {
            if (0 < series && series == helmdata.series)
            {
            }
            else
            {
                series = -1;
            }
        }
        else
        {
            series = -1;
        }

        return series;
    }

    /// <summary>
    /// ダンジョンのシールドボーナスです
    /// </summary>
    /// <returns></returns>
    public static float GetDungeonShieldBonus()
    {
        TowerData.HeroState hero_state = TowerData.getHeroState();

        // Below 5 shields the multiplier is 1.0; from 5 on, the configured shield_eff is used.
        return (5 > hero_state.shieldCount) ? 1.0f : HeroData.gameConfig.shield_eff;
    }

    /// <summary>
    /// ブーストによるダメージ補正値を返します
    /// </summary>
    /// <returns></returns>
    public static float GetDungeonBoost(int _enemy_type, bool decrement_item)
    {
        float damage = 1.0f;

        BoostButtonController3.KIND boost_kind = Seq_Adventure.Instance.selected_kind;
        int boost_count = Seq_Adventure.Instance.selected_boost_count;

        // ON/OFFに分けて、どのブーストが設定されているかで補正が変わる配列
        float[] off_array = new float[] { 1, 1, 1, 1 };
        // Index 0 of both tables stays 1, the multiplier for no boost; indices 1 to 3 come from
        // config for the three boost tiers.
        float[] on_array = new float[] { 1, 1, 1, 1 };

        // オフブースト補正値
        off_array[1] = HeroData.gameConfig.boost_eff_5_off;
        off_array[2] = HeroData.gameConfig.boost_eff_10_off;
        off_array[3] = HeroData.gameConfig.boost_eff_20_off;

        // オンブースト補正値
        on_array[1] = HeroData.gameConfig.boost_eff_5_on;
        on_array[2] = HeroData.gameConfig.boost_eff_10_on;
        on_array[3] = HeroData.gameConfig.boost_eff_20_on;

        // Picks the tier: 0 when the selected count is 0, otherwise the first tier whose
        // BoostButtonController3.boost_count threshold is at least the count, else tier 3. A count
        // equal to boost_count[1] picks tier 1, and a count above boost_count[2] picks tier 3.
        int index = boost_count == 0 ? 0 : BoostButtonController3.boost_count[1] >= boost_count ? 1 :
             BoostButtonController3.boost_count[2] >= boost_count ? 2 : 3;

        // 各ブーストの所持数を取得
        TowerData.HeroState hero_state = TowerData.getHeroState();

        // A weapon boost applies only when the hero holds at least the selected count; otherwise
        // the multiplier is 1 and nothing is spent.
        switch (boost_kind)
        {
            case BoostButtonController3.KIND.SWORD:
                if (boost_count <= hero_state.swordCount)
                {
                    // Enemy type 2 gets the sword's on value; any other type gets the off value.
                    if (_enemy_type == 2)
                    {
                        damage = on_array[index];
                    }
                    else
                    {
                        damage = off_array[index];
                    }
                    // With decrement_item true the selected count is spent, so two calls with true
                    // spend it twice; passing false only reads the multiplier.
                    if (decrement_item) { hero_state.swordCount -= boost_count; }
                }
                else
                {
                    damage = 1.0f;
                }
                break;
            case BoostButtonController3.KIND.BOW:
                if (boost_count <= hero_state.bowCount)
                {
                    // Bows take the on value against enemy type 3.
                    if (_enemy_type == 3)
                    {
                        damage = on_array[index];
                    }
                    else
                    {
                        damage = off_array[index];
                    }
                    if (decrement_item) { hero_state.bowCount -= boost_count; }
                }
                else
                {
                    damage = 1.0f;
                }
                break;
            case BoostButtonController3.KIND.MAGIC_BOOK:
                if (boost_count <= hero_state.magicBookCount)
                {
                    // Magic books take the on value against enemy type 1.
                    if (_enemy_type == 1)
                    {
                        damage = on_array[index];
                    }
                    else
                    {
                        damage = off_array[index];
                    }
                    if (decrement_item) { hero_state.magicBookCount -= boost_count; }
                }
                else
                {
                    damage = 1.0f;
                }
                break;
            case BoostButtonController3.KIND.NONE:
                damage = 1.0f;
                break;
        }

        // Any kind not handled above keeps the starting 1.0.
        return damage;
    }

    /// <summary>
    /// 指定された種類の敵に対して、弱点ブーストを使用･所持しているか調べて 使用･所持していたら true を返す
    /// </summary>
    /// <param name="_enemy_type"></param>
    /// <returns></returns>
    public static bool IsBoostMatch(int _enemy_type)
    {
        // Uses the same matching as GetDungeonBoost, without the multiplier or spending. It
        // returns true only for sword against type 2, bow against 3 or magic book against 1, and
        // only when enough of that item is held; a selected count of 0 with a matching type also
        // gives true.
        bool ret = false;

        BoostButtonController3.KIND boost_kind = Seq_Adventure.Instance.selected_kind;
        int boost_count = Seq_Adventure.Instance.selected_boost_count;
        TowerData.HeroState hero_state = TowerData.getHeroState();

        switch (boost_kind)
        {
            case BoostButtonController3.KIND.SWORD:
                if ((boost_count <= hero_state.swordCount) && (_enemy_type == 2))
                {
                    ret = true;
                }
                break;
            case BoostButtonController3.KIND.BOW:
                if ((boost_count <= hero_state.bowCount) && (_enemy_type == 3))
                {
                    ret = true;
                }
                break;
            case BoostButtonController3.KIND.MAGIC_BOOK:
                if ((boost_count <= hero_state.magicBookCount) && (_enemy_type == 1))
                {
                    ret = true;
                }
                break;
        }

        return ret;
    }

    /// <summary>
    /// 指定の敵タイプの弱点武器を返します 無ければNONE
    /// </summary>
    /// <param name="_enemy_type"></param>
    /// <returns></returns>
    public static BoostButtonController3.KIND GetEnemyWeakWeapon(int _enemy_type)
    {
        BoostButtonController3.KIND ret = BoostButtonController3.KIND.NONE;

        // Any enemy type other than the three checked here gives NONE.
        if (_enemy_type == FighterData.EnemyType.SWORD)
        {
            ret = BoostButtonController3.KIND.SWORD;
        }
        else if (_enemy_type == FighterData.EnemyType.BOW)
        {
            ret = BoostButtonController3.KIND.BOW;
        }
        else if (_enemy_type == FighterData.EnemyType.MAGIC)
        {
            ret = BoostButtonController3.KIND.MAGIC_BOOK;
        }

        return ret;
    }

    /// <summary>
    /// 攻撃力の揺らぎ幅を返します
    /// </summary>
    /// <returns></returns>
    public static int GetHeroAttackFluctuationWidth( int _attack)
    {
        // Every step is written to the Unity log on each call.
        Debug.Log("  ++++ 攻撃力の揺らぎ");

        Debug.Log("       勇者攻撃力=" + _attack.ToString());

        float fluctuation = HeroData.gameConfig.attack_fluctuation;

        Debug.Log("       揺らぎ係数=" + fluctuation.ToString());

        // The widest swing scales with the stat: the attack times the configured coefficient.
        float max_fluctuation = _attack * fluctuation;

        Debug.Log("       最大揺らぎ幅=" + max_fluctuation.ToString());

        // Random.Range with float arguments can return either end, so value lies between 0 and
        // max_fluctuation + 1; an attack of 200 with a coefficient of 0.1 gives 0 to 21.
        float value = UnityEngine.Random.Range(0, max_fluctuation + 1);

        Debug.Log("       揺らぎ幅=" + value.ToString());

        // 揺らぎ幅が 0～1の場合は 確定で1
        if ((0 < value) && (1 > value)) { value = 1; }

        Debug.Log("       補正後揺らぎ幅=" + value.ToString());

        // Rolls strictly between 0 and 1 were raised to 1 above, so any nonzero roll gives at
        // least 1. The cast then truncates, e.g. 13.7 becomes 13, and only an exact 0 stays 0.
        return (int)value;
    }

    /// <summary>
    /// 防御力の揺らぎを返します
    /// </summary>
    /// <returns></returns>
    public static int GetHeroDefenceFluctuationWidth( int _defence)
    {
        Debug.Log("  ++++ 防御力の揺らぎ");

        Debug.Log("       勇者防御力=" + _defence.ToString());

        float fluctuation = HeroData.gameConfig.defence_fluctuation;

        Debug.Log("       揺らぎ係数=" + fluctuation.ToString());

        // Same rule as the attack width, using the defence stat and defence_fluctuation.
        float max_fluctuation = _defence * fluctuation;

        Debug.Log("       最大揺らぎ幅=" + max_fluctuation.ToString());

        float value = UnityEngine.Random.Range(0, max_fluctuation + 1);

        Debug.Log("       揺らぎ幅=" + value.ToString());

        // 揺らぎ幅が 0～1の場合は 確定で1
        if ((0 < value) && (1 > value)) { value = 1; }

        Debug.Log("       補正後揺らぎ幅=" + value.ToString());

        return (int)value;
    }

    #endregion utility

    // End Class
}
