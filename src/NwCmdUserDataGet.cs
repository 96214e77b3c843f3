/*
 * Downloads the full user state from the server and unpacks it into this object's public fields
 * without pushing any of it into the game. ExecCmd has no tutorial check and resets nothing, so
 * the fields keep earlier values, or their declared defaults, until a response is handled.
 * MakeData parses the raw response text with MiniJSON and reads the object under "data" by fixed
 * two-digit keys "00" through "45". Scalars are unboxed from long. Each list is a nested object
 * whose own entries are keyed "00", "01", and so on.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// ユーザ情報取得
/// </summary>
public class NwCmdUserDataGet : NwCmdBase
{
    /// <summary>
    /// レベル
    /// </summary>
    public int level = 0;

    /// <summary>
    /// 経験値
    /// </summary>
    public int exp = 0;

    /// <summary>
    /// 体力
    /// </summary>
    public int stamina = 0;

    /// <summary>
    /// 装備数
    /// </summary>
    public int equip_box_max = 0;

    /// <summary>
    /// ジェム
    /// </summary>
    public int gem = 0;

    /// <summary>
    /// オーブ
    /// </summary>
    public int orb = 0;

    /// <summary>
    /// メダル
    /// </summary>
    public int medal = 0;

    /// <summary>
    /// トータルメダル
    /// </summary>
    public int medal_total = 0;

    /// <summary>
    /// 無償冒険肉
    /// </summary>
    public int meat_free = 0;

    /// <summary>
    /// 有償冒険肉
    /// </summary>
    public int meat_pay = 0;

    /// <summary>
    /// ガチャ回数
    /// </summary>
    public int[] gacha_count;

    /// <summary>
    /// アイテムマスタID
    /// </summary>
    public int[] item_mst_id;

    /// <summary>
    /// アイテムユニークID
    /// </summary>
    public int[] item_unq_id;

    /// <summary>
    /// アイテム強化値
    /// </summary>
    public int[] item_exp;

    /// <summary>
    /// アイテムフラグ
    /// </summary>
    public int[] item_flag;

    /// <summary>
    /// 装備中の剣ID
    /// </summary>
    public int equip_sword_unq_id = 0;

    /// <summary>
    /// 装備中の盾ID
    /// </summary>
    public int equip_shield_unq_id = 0;

    /// <summary>
    /// 装備中の鎧ID
    /// </summary>
    public int equip_armor_unq_id = 0;

    /// <summary>
    /// 装備中の兜ID
    /// </summary>
    public int equip_helmet_unq_id = 0;

    /// <summary>
    /// クリア済みクエストID
    /// </summary>
    public string[] clear_quest;

    /// <summary>
    /// 開放済みクエストID
    /// </summary>
    public string[] open_quest;

    /// <summary>
    /// 入手済み装備品リスト
    /// </summary>
    public string[] equip_lib;

    /// <summary>
    /// 遭遇済みモンスターリスト
    /// </summary>
    public int[] monster_lib;

    /// <summary>
    /// 電話帳に登録済みの人物IDリスト
    /// </summary>
    public string[] denwa;

    /// <summary>
    /// その他のフラグ
    /// </summary>
    public int[] other_flags;

    /// <summary>
    /// クリア済みのイベントID
    /// </summary>
    public int[] cleared_event;

    /// <summary>
    /// チュートリアル中かどうか
    /// </summary>
    public bool tutorial_flag;

    /// <summary>
    /// チュートリアル進捗
    /// </summary>
    public int tutorial_progress;

    /// <summary>
    /// チュートリアルシーケンス
    /// </summary>
    public int tutorial_sequence;

    /// <summary>
    /// チュートリアル完了リスト
    /// </summary>
    public int[] tutorial_finish;

    /// <summary>
    /// 攻撃力
    /// </summary>
    public int atk;

    /// <summary>
    /// 防御力
    /// </summary>
    public int def;

    /// <summary>
    /// 会心の一撃率
    /// </summary>
    public int crt;

    /// <summary>
    /// ガッツ数
    /// </summary>
    public int guts;

    /// <summary>
    /// 体重[g]
    /// </summary>
    public int weight;

    /// <summary>
    /// ピークレベル
    /// </summary>
    public int peak_level;

    /// <summary>
    /// ピーク体重[g]
    /// </summary>
    public int peak_weight;

    /// <summary>
    /// 報酬としてもらったトータルメダルボーナス
    /// </summary>
    public int[] medal_total_bonus;

    /// <summary>
    /// セーブポイント番号
    /// </summary>
    public int g_round = 1;

    /// <summary>
    /// ニューゲーム選択番号
    /// </summary>
    public int n_game = 0;

    /// <summary>
    /// 招待設定
    /// </summary>
    public int invited = 0;

    /// <summary>
    /// キャラ名
    /// </summary>
    public string chara_name = string.Empty;

    /// <summary>
    /// BGM設定
    /// </summary>
    public int opt_bgm = 1;

    /// <summary>
    /// SE設定
    /// </summary>
    public int opt_se = 1;

    /// <summary>
    /// 通知設定
    /// </summary>
    public int opt_push = 1;

    /// <summary>
    /// 装備
    /// </summary>
    public int opt_eqp = 1;

    #region メソッド

    /// <summary>
    /// ユーザ情報取得
    /// </summary>
    /// <param name="_use_dafault_try_count"></param>
    public NwCmdRequestResult ExecCmd(bool _show_error, bool _use_dafault_try_count = true)
    {
        // Unlike most commands in this document, there is no tutorial check, so the request is
        // sent even while a tutorial is running. _show_error is passed straight through.
        Init(_show_error, _use_dafault_try_count ? -1 : 1);

        this.Exec();

        return NwCmdRequestResult.Requested;
    }

    /// <summary>
    /// データ展開
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    protected override int MakeData(JsonData data, string original = null)
    {
        int ret = 0;

        // MiniJSON returns whole numbers as boxed long, so each integer below is unboxed as long
        // before being narrowed to int. A value of another type throws InvalidCastException.
        Dictionary<string, object> json = MiniJSON.Json.Deserialize(original) as Dictionary<string, object>;
        // If "data" is missing or not an object, _data is null and the first lookup throws.
        Dictionary<string, object> _data = json["data"] as Dictionary<string, object>;

        // The name at "00" is the only scalar read as text. The values from "01" to "10" are all
        // integers.
        this.chara_name = _data["00"].ToString();
        this.level = (int)(long)_data["01"];
        this.exp = (int)(long)_data["02"];
        this.stamina = (int)(long)_data["03"];
        this.equip_box_max = (int)(long)_data["04"];
        this.gem = (int)(long)_data["05"];
        this.orb = (int)(long)_data["06"];
        this.medal = (int)(long)_data["07"];
        this.medal_total = (int)(long)_data["08"];
        this.meat_free = (int)(long)_data["09"];
        this.meat_pay = (int)(long)_data["10"];

        // work is reused for every nested list. Each list is sized by its entry count and filled
        // from keys built with {0:D2}.
        Dictionary<string, object> work;

        // For example, a gacha object with three entries gives an array of length 3 filled from
        // "00", "01" and "02". The keys must be contiguous from "00", or a lookup throws
        // KeyNotFoundException.
        work = _data["11"] as Dictionary<string, object>;
        this.gacha_count = new int[work.Count];
        for (int i = 0; i < work.Count; ++i)
        {
            string key1 = string.Format("{0:D2}", i);
            this.gacha_count[i] = (int)(long)work[key1];
        }

        // Keys "12" to "15" hold the item master ids, unique ids, exp values and flags. Each array
        // is sized independently, so its length is whatever the server sent for that key.
        work = _data["12"] as Dictionary<string, object>;
        this.item_mst_id = new int[work.Count];
        for (int i = 0; i < work.Count; ++i)
        {
            string key1 = string.Format("{0:D2}", i);
            this.item_mst_id[i] = (int)(long)work[key1];
        }

        work = _data["13"] as Dictionary<string, object>;
        this.item_unq_id = new int[work.Count];
        for (int i = 0; i < work.Count; ++i)
        {
            string key1 = string.Format("{0:D2}", i);
            this.item_unq_id[i] = (int)(long)work[key1];
        }

        work = _data["14"] as Dictionary<string, object>;
        this.item_exp = new int[work.Count];
        for (int i = 0; i < work.Count; ++i)
        {
            string key1 = string.Format("{0:D2}", i);
            this.item_exp[i] = (int)(long)work[key1];
        }

        work = _data["15"] as Dictionary<string, object>;
        this.item_flag = new int[work.Count];
        for (int i = 0; i < work.Count; ++i)
        {
            string key1 = string.Format("{0:D2}", i);
            this.item_flag[i] = (int)(long)work[key1];
        }

        // After the item lists come four plain integers: the equipped unique ids at "16" to "19".
        this.equip_sword_unq_id = (int)(long)_data["16"];
        this.equip_shield_unq_id = (int)(long)_data["17"];
        this.equip_armor_unq_id = (int)(long)_data["18"];
        this.equip_helmet_unq_id = (int)(long)_data["19"];

        // The quest lists ("20", "21"), the equipment library ("22") and the phone list ("24")
        // become string arrays through ToString. The monster library at "23" is numeric.
        work = _data["20"] as Dictionary<string, object>;
        this.clear_quest = new string[work.Count];
        for (int i = 0; i < work.Count; ++i)
        {
            string key1 = string.Format("{0:D2}", i);
            this.clear_quest[i] = work[key1].ToString();
        }

        work = _data["21"] as Dictionary<string, object>;
        this.open_quest = new string[work.Count];
        for (int i = 0; i < work.Count; ++i)
        {
            string key1 = string.Format("{0:D2}", i);
            this.open_quest[i] = work[key1].ToString();
        }

        work = _data["22"] as Dictionary<string, object>;
        this.equip_lib = new string[work.Count];
        for (int i = 0; i < work.Count; ++i)
        {
            string key1 = string.Format("{0:D2}", i);
            this.equip_lib[i] = work[key1].ToString();
        }

        work = _data["23"] as Dictionary<string, object>;
        this.monster_lib = new int[work.Count];
        for (int i = 0; i < work.Count; ++i)
        {
            string key1 = string.Format("{0:D2}", i);
            this.monster_lib[i] = (int)(long)work[key1];
        }

        // Each denwa entry is converted with ToString, so a numeric id arrives as its decimal
        // text.
        work = _data["24"] as Dictionary<string, object>;
        this.denwa = new string[work.Count];
        for (int i = 0; i < work.Count; ++i)
        {
            string key1 = string.Format("{0:D2}", i);
            this.denwa[i] = work[key1].ToString();
        }

        work = _data["25"] as Dictionary<string, object>;
        this.other_flags = new int[work.Count];
        for (int i = 0; i < work.Count; ++i)
        {
            string key1 = string.Format("{0:D2}", i);
            this.other_flags[i] = (int)(long)work[key1];
        }

        //tutorial
        this.tutorial_flag = (int)(long)_data["26"] == 0 ? false : true;
        // tutorial_flag, set just above, is true for any nonzero value at "26". Progress and
        // sequence follow at "27" and "28".
        this.tutorial_progress = (int)(long)_data["27"];
        this.tutorial_sequence = (int)(long)_data["28"];
        // The finished-tutorial list sits at "29". The cleared-event list at "30" is read after
        // it, although the cleared_event field is declared before the tutorial fields.
        work = _data["29"] as Dictionary<string, object>;
        this.tutorial_finish = new int[(int)work.Count];
        for (int i = 0; i < work.Count; ++i)
        {
            string key1 = string.Format("{0:D2}", i);
            this.tutorial_finish[i] = (int)(long)work[key1];
        }

        work = _data["30"] as Dictionary<string, object>;
        this.cleared_event = new int[work.Count];
        for (int i = 0; i < work.Count; ++i)
        {
            string key1 = string.Format("{0:D2}", i);
            this.cleared_event[i] = (int)(long)work[key1];
        }

        // The hero stats and peak values occupy keys "31" to "37", all integers.
        this.atk = (int)(long)_data["31"];
        this.def = (int)(long)_data["32"];
        this.crt = (int)(long)_data["33"];
        this.guts = (int)(long)_data["34"];
        this.weight = (int)(long)_data["35"];
        this.peak_level = (int)(long)_data["36"];
        this.peak_weight = (int)(long)_data["37"];

        // The medal bonus list at "38" is the last nested object in the response.
        work = _data["38"] as Dictionary<string, object>;
        this.medal_total_bonus = new int[(int)work.Count];
        for (int i = 0; i < work.Count; ++i)
        {
            string key1 = string.Format("{0:D2}", i);
            this.medal_total_bonus[i] = (int)(long)work[key1];
        }
  
        // Keys "39" to "45" overwrite the declared defaults: g_round (1), n_game (0), invited (0)
        // and the four opt_ settings (1).
        this.g_round = (int)(long)_data["39"];
        this.n_game = (int)(long)_data["40"];
        this.invited = (int)(long)_data["41"];
        this.opt_bgm = (int)(long)_data["42"];
        this.opt_se = (int)(long)_data["43"];
        this.opt_push = (int)(long)_data["44"];
        this.opt_eqp = (int)(long)_data["45"];

        // The return value is always 0. A malformed response surfaces as an exception from a cast
        // or lookup, not as a return code.
        return ret;
    }
    #endregion
}
