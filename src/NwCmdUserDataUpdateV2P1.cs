/*
 * Gathers the hero's stats, equipment box contents, equipped items, collection lists, adventure
 * log, unclaimed presents, tutorial state, play-through counters and option settings into one
 * update request. ExecCmd first reads every value from the static managers, then calls Init, then
 * sets each parameter, and calls Exec last. During the tutorial nothing is built or sent. When a
 * response is handled, MakeData clears the reserved presents and the game log and saves status,
 * and only then passes the data to the base class.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// V2 ユーザーデータ登録(1)
/// </summary>
public class NwCmdUserDataUpdateV2P1 : NwCmdBase
{
    /// <summary>
    /// リクエスト用コマンド実行
    /// </summary>
    /// <param name="_show_error">エラーメッセージ表示するかどうか</param>
    /// <param name="_use_dafault_try_count">デフォルトのリトライ回数を使用するかどうか</param>
    /// <returns>リクエスト結果</returns>
    public NwCmdRequestResult ExecCmd(bool _show_error, bool _use_dafault_try_count = true)
    {
        // チュートリアルのときはリクエストを投げない
        if(TutorialManager.IsTutorial)
        {
            // Returning here skips Init and Exec entirely, so no request exists for this call.
            return NwCmdRequestResult.NotRequested_Tutorial;
        }

        // 現在のデータを用意する
        string chara_name      = HeroData.userData.name; ///< キャラクターの名前
        int    level           = HeroData.userData.level; ///< レベル
        int    exp             = HeroData.userData.exp;   ///< 経験値
        // The meat_stamina field is what goes out under the "stamina" key.
        int    stamina         = HeroData.userData.meat_stamina;   ///< スタミナ
        // item_capacity is sent under the key "equip_box_max", not under its own name.
        int    item_capacity   = HeroData.userData.item_capacity; ///< アイテムを持てる数

        int orb    = HeroData.userData.orb;         ///< オーブ
        int medal  = HeroData.userData.medal;       ///< メダル所持数
        int medal_total = HeroData.userData.medal_total; ///< メダル総獲得数

        //// 肉関係
        int meat_free = ItemManager.getMeatItemCnt(false); ///< 無料肉アイテム
        // Free and paid meat counts come from the same call and differ only in the boolean
        // argument.
        int meat_pay  = ItemManager.getMeatItemCnt(true);  ///< 有料肉アイテム

        //
        // 装備箱
        //
        int[] g_cnt_ary = ItemManager.getGachaTicketCounts();  ///< ガチャチケット所持数

        // アイテム
        List<ItemManager.ItemRow> item_list = ItemManager.getItemList(); 

        // All four arrays are built from the same item_list in the same order, so index i of each
        // refers to the same item. Reordering one conversion without the others would misalign
        // them. An empty list gives four empty arrays.
        int[] i_m_id_ary = item_list.ConvertAll(item => item.item_id)    .ToArray();
        // The item's get_timing value is what is sent under "i_u_id".
        int[] i_u_id_ary = item_list.ConvertAll(item => item.get_timing) .ToArray();
        int[] i_exp_ary  = item_list.ConvertAll(item => item.exp)        .ToArray();
        // The status enum goes out as its integer value.
        int[] i_flag_ary = item_list.ConvertAll(item => (int)item.status).ToArray();


        //
        // 装備あるけど箱に戻ってないも 
        //
        int sword_unq_id  = HeroData.userData.arms;   ///< 剣
        // Equipped items are sent as four separate values, apart from the box arrays above.
        int shield_unq_id = HeroData.userData.shield; ///< 盾
        int armor_unq_id  = HeroData.userData.armor;  ///< よろい
        int helmet_unq_id = HeroData.userData.helm;   ///< ヘルメット

        // 装備アイテムの取得済みID
        string[] eqp_lib = ItemManager.KnownItemIds();

        // モンスターの取得済みID
        int[] mnst_lib  = Seq_MonsterLibrary.KnownMonsterIds();
        
        // 冒険録
        string[] log = GameLog.GetLog();

        // 受け取ってないプレゼント
        int[]    pb_i_m_id = ItemManager.getPresentIds();     // プレゼントボックスのアイテムマスタid
        // The present data goes out as five separate arrays, one entry per present in each.
        int[]    pb_cnt    = ItemManager.getPresentCounts();  // プレゼントボックスのアイテムカウント
        string[] pb_ttl    = ItemManager.getPresentTitles();        // プレゼントボックスのタイトル
        string[] pb_dsc    = ItemManager.getPresentDescriptions(); // プレゼントボックスのメッセージ
        string[] pb_date   = ItemManager.getPresentDates();    // プレゼントボックスの受取日時

        string[] denwa   = CharacterData.backupPhoneIds();   // ＜☆おためし＞電話帳

        int[]    o_flags = FlagManager.backupOtherFlgs(); // その他のフラグ

        /// チュートリアル状態
        int t_flag   = TutorialManager.status.is_tutorial ? 1 : 0; ///< チュートリアル中のときは 1
        int t_prgrs  = TutorialManager.status.progress;            ///< 0: シーケンス  1: 戦闘  2: Web  -1: 最終的に成功
        int t_seq    = TutorialManager.status.sequence;            ///< 現在のチュートリアルシーケンス番号
        int[] t_fin  = TutorialManager.status.is_finish.ToArray(); ///< 0: 終わってない  1: 終わってる

        int atk      = HeroData.userData.atk; // 攻撃力
        int def      = HeroData.userData.def; // 防御力
        int crt      = HeroData.userData.crt; // 会心率
        int hero_guts_max = HeroData.userData.hero_guts_max; // 最大生命力
        int weight        = HeroData.userData.weight;        // 体重

        int peak_level  = HeroData.userData.peak_level;  // 最大レベル
        int peak_weight = HeroData.userData.peak_weight; // 最高体重

        
        // IDs of the total-medal bonuses already received, sent as "medal_total_bonus_ids".
        int[] id_ary = MedalData.GetReceiptedTotalBonus();

        int game_round   = SystemSaveDataManager.SystemData.game_round; // 現在の周回
        int select_new_game = SystemSaveDataManager.SystemData.select_new_game; // 新しいゲームを開始したか否か
        // All three play-through values are sent as plain integers, under "g_round", "n_game" and
        // "invited".
        int invited = SystemSaveDataManager.SystemData.invited; // 招待コードを入力したか

        int opt_bgm    = SystemSaveDataManager.SystemData.bgm;  ///< BGMオプション
        int opt_se     = SystemSaveDataManager.SystemData.se;   ///< SEオプション
        int opt_push   = SystemSaveDataManager.SystemData.push_notifi; ///< push通知オプション
        int opt_eqp    = SystemSaveDataManager.SystemData.equip;///< 装備使用オプション


        //
        // リクエスト作成
        // 初期化
        # region Init

        // セッションID与えるなど
        Init(_show_error, ( _use_dafault_try_count ? -1 : 1 )
           );

        // パラメータ
        SetStrParam("chara_name", chara_name);
        // Init has already run with -1 when the default retry count is wanted and 1 otherwise, and
        // every parameter is set after it. The server keys are these strings, not the local names;
        // for example item_capacity goes out as "equip_box_max".
        SetIntParam("level", level);
        SetIntParam("exp", exp);
        SetIntParam("stamina", stamina);
        SetIntParam("equip_box_max", item_capacity);

        SetIntParam("orb", orb);
        SetIntParam("medal", medal);
        SetIntParam("medal_total", medal_total);

        SetIntParam("meat_free", meat_free);
        SetIntParam("meat_pay", meat_pay);

        // 装備箱
        SetArrayParamEx("g_cnt", g_cnt_ary);
        // Integer arrays use SetArrayParamEx, while string arrays below use SetStringArrayParam
        // with true.
        SetArrayParamEx("i_m_id", i_m_id_ary);
        SetArrayParamEx("i_u_id", i_u_id_ary);
        SetArrayParamEx("i_exp", i_exp_ary);
        SetArrayParamEx("i_flag", i_flag_ary);

        // 装備
        SetIntParam("equip_sword_unq_id", sword_unq_id);
        SetIntParam("equip_shield_unq_id", shield_unq_id);
        SetIntParam("equip_armor_unq_id", armor_unq_id);
        SetIntParam("equip_helmet_unq_id", helmet_unq_id);

        // 装備・モンスター図鑑
        SetStringArrayParam("eqp_lib", eqp_lib, true);
        // Monster library IDs are integers, unlike the string equipment IDs just before.
        SetArrayParamEx("mnst_lib", mnst_lib);

        // ログ
        SetStringArrayParam("log", log , true);

        // プレゼント
        SetArrayParamEx("pb_i_m_id", pb_i_m_id);
        SetArrayParamEx("pb_cnt", pb_cnt);
        SetStringArrayParam("pb_ttl", pb_ttl, true);
        SetStringArrayParam("pb_dsc", pb_dsc, true);
        SetStringArrayParam("pb_date", pb_date, true);

        // Phone book IDs are sent as a string array like the other text lists.
        SetStringArrayParam("denwa", denwa, true);

        // フラグ関連
        SetArrayParamEx("o_flags", o_flags);

        SetIntParam("t_flag", t_flag);
        SetIntParam("t_prgrs", t_prgrs);
        SetIntParam("t_seq", t_seq);
        SetArrayParamEx("t_fin", t_fin);

        SetIntParam("atk", atk);
        SetIntParam("def", def);
        SetIntParam("crt", crt);
        // hero_guts_max is sent under the shorter key "guts".
        SetIntParam("guts", hero_guts_max);
        SetIntParam("weight", weight);

        SetIntParam("p_level", peak_level);
        // Peak level and weight go out as "p_level" and "p_weight".
        SetIntParam("p_weight", peak_weight);

        SetArrayParamEx("medal_total_bonus_ids", id_ary);

        SetIntParam("g_round", game_round);
        SetIntParam("n_game", select_new_game);
        SetIntParam("invited", invited);

        SetIntParam("opt_bgm", opt_bgm);
        SetIntParam("opt_se", opt_se);
        SetIntParam("opt_push", opt_push);
        SetIntParam("opt_eqp", opt_eqp);
        # endregion

        // リクエスト実行
        Exec();

        // Returned once Exec has been called; it does not report whether the server accepted the
        // data.
        return NwCmdRequestResult.Requested;
    }

    /// <summary>
    /// アプリ側から送られたデータをWebAPIの仕様に合わせて代入する
    /// </summary>
    /// <param name='data'>
    /// 起動要求時に送られたデータ
    /// </param>
    protected override int MakeData(LitJson.JsonData data, string original = null)
    {
        //プレゼントボックスのリセット
        ItemManager.clearReservedPresent();

        //ゲームログもここでリセット
        GameLog.Clear ();

        //ハンドルなども
        SaveDataManager.saveStatus ();

        // The clears and save run before the base class handles the data, and its return value is
        // passed back unchanged.
        return base.MakeData(data);
    }


}
