/*
 * Uploads a snapshot of the local game state to the server. ExecCmd returns NotRequested_Tutorial
 * during a tutorial. Otherwise it first reads every value from HeroData, ItemManager, FlagManager,
 * TutorialManager, MedalData, CharacterData, GameLog and SystemSaveDataManager, then calls Init,
 * sets each value as a request parameter, and calls Exec. MakeData then clears the reserved
 * presents and the game log, saves status, and returns what the base MakeData returns.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 引き継ぎコード用データ
/// </summary>
public class NwCmdUserDataUpdate : NwCmdBase
{
    #region メソッド

    /// <summary>
    /// ユーザ情報更新
    /// </summary>
    /// <param name="_use_dafault_try_count"></param>
    public NwCmdRequestResult ExecCmd(bool _show_error, bool _use_dafault_try_count = true)
    {
        // The check comes before any state is read, so a skipped call reads nothing from the game.
        if (TutorialManager.IsTutorial)
        {
            return NwCmdRequestResult.NotRequested_Tutorial;
        }

        // 送信データ

        string chara_name = HeroData.userData.name;

        int level = HeroData.userData.level;
        int exp = HeroData.userData.exp;
        int stamina = HeroData.userData.meat_stamina;
        int equip_box_max = HeroData.userData.item_capacity;
        int orb = HeroData.userData.orb;
        int medal = HeroData.userData.medal;
        int medal_total = HeroData.userData.medal_total;
        int meat_free = ItemManager.getMeatItemCnt(false);
        int meat_pay = ItemManager.getMeatItemCnt(true);

        int[] gacha_count = ItemManager.getGachaTicketCounts();

        // One item list feeds four parallel arrays, so index i in each array describes the same
        // item. With two items, each of the four arrays has length 2.
        List<ItemManager.ItemRow> itemList = ItemManager.getItemList();
        int[] item_mst_id = itemList.ConvertAll((ItemManager.ItemRow item) => { return item.item_id; }).ToArray();
        // The value sent as the item unique id is the item's get_timing.
        int[] item_unq_id = itemList.ConvertAll((ItemManager.ItemRow item) => { return item.get_timing; }).ToArray();
        int[] item_exp = itemList.ConvertAll((ItemManager.ItemRow item) => { return item.exp; }).ToArray();
        // status is cast to int for sending. NwCmdRecovery and NwCmdUserDataGet read these flags
        // back as plain integers.
        int[] item_flag = itemList.ConvertAll((ItemManager.ItemRow item) => { return (int)item.status; }).ToArray();

        int equip_sword_unq_id = HeroData.userData.arms;
        int equip_shield_unq_id = HeroData.userData.shield;
        int equip_armor_unq_id = HeroData.userData.armor;
        int equip_helmet_unq_id = HeroData.userData.helm;

        string[] clear_quest = FlagManager.Quest.backupClearQuestIds();
        string[] open_quest = FlagManager.Quest.backupOpenQuestIds();

        string[] equip_lib = ItemManager.KnownItemIds();
        int[] monster_lib = Seq_MonsterLibrary.KnownMonsterIds();

        // The log read here is emptied by GameLog.Clear in MakeData, once the response is handled.
        string[] log = GameLog.GetLog();

        // The five present arrays come from separate ItemManager calls and are sent side by side
        // under the pb_ keys.
        int[] pb_item_mst_id = ItemManager.getPresentIds();
        int[] pb_item_count  = ItemManager.getPresentCounts();
        string[] pb_title    = ItemManager.getPresentTitles();
        string[] pb_description   = ItemManager.getPresentDescriptions();
        string[] pb_date          = ItemManager.getPresentDates();

        string[] denwa = CharacterData.backupPhoneIds();
        int[] other_flgs = FlagManager.backupOtherFlgs();
        int[] cleared_event = FlagManager.backupEventCleared();

        //tutorial
        int t_flag = TutorialManager.status.is_tutorial ? 1 : 0;
        // t_flag, set just above, turns is_tutorial into 1 or 0. NwCmdUserDataGet maps any nonzero
        // value back to true.
        int t_prgrs = TutorialManager.status.progress;
        int t_seq = TutorialManager.status.sequence;
        int[] t_fin = TutorialManager.status.is_finish.ToArray();

        int atk = HeroData.userData.atk;
        int def = HeroData.userData.def;
        int crt = HeroData.userData.crt;
        int guts = HeroData.userData.hero_guts_max;
        int weight = HeroData.userData.weight;
        int p_level = HeroData.userData.peak_level;
        int p_weight = HeroData.userData.peak_weight;
        int[] medal_total_bonus_ids = MedalData.GetReceiptedTotalBonus();

        // These settings come from SystemSaveDataManager.SystemData rather than from HeroData.
        int g_round = SystemSaveDataManager.SystemData.game_round;
        int n_game = SystemSaveDataManager.SystemData.select_new_game;
        int invited = SystemSaveDataManager.SystemData.invited;
        int opt_bgm = SystemSaveDataManager.SystemData.bgm;
        int opt_se = SystemSaveDataManager.SystemData.se;
        int opt_push = SystemSaveDataManager.SystemData.push_notifi;
        int opt_eqp = SystemSaveDataManager.SystemData.equip;

        // Init runs only after every value has been gathered, and every Set*Param call follows it,
        // the same order as in every ExecCmd here.
        Init(_show_error, _use_dafault_try_count ? -1 : 1);

        SetStrParam("chara_name", chara_name);

        SetIntParam("level", level);
        SetIntParam("exp", exp);
        SetIntParam("stamina", stamina);
        SetIntParam("equip_box_max", equip_box_max);
        SetIntParam("orb", orb);
        SetIntParam("medal", medal);
        SetIntParam("medal_total", medal_total);
        SetIntParam("meat_free", meat_free);
        SetIntParam("meat_pay", meat_pay);
        // Integer arrays go through SetArrayParamEx. String arrays go through SetStringArrayParam
        // with true as the third argument.
        SetArrayParamEx("g_cnt", gacha_count);
        SetArrayParamEx("i_m_id", item_mst_id);
        SetArrayParamEx("i_u_id", item_unq_id);
        SetArrayParamEx("i_exp", item_exp);
        SetArrayParamEx("i_flag", item_flag);
        SetIntParam("equip_sword_unq_id", equip_sword_unq_id);
        SetIntParam("equip_shield_unq_id", equip_shield_unq_id);
        SetIntParam("equip_armor_unq_id", equip_armor_unq_id);
        SetIntParam("equip_helmet_unq_id", equip_helmet_unq_id);
        SetStringArrayParam("clr_qst", clear_quest, true);
        SetStringArrayParam("opn_qst", open_quest, true);
        SetStringArrayParam("eqp_lib", equip_lib, true);
        SetArrayParamEx("mnst_lib", monster_lib);
        SetStringArrayParam("log", log, true);
        SetArrayParamEx("pb_i_m_id", pb_item_mst_id);
        SetArrayParamEx("pb_cnt", pb_item_count);
        SetStringArrayParam("pb_ttl", pb_title, true);
        SetStringArrayParam("pb_dsc", pb_description, true);
        SetStringArrayParam("pb_date", pb_date, true);
        SetStringArrayParam("denwa", denwa, true);
        SetArrayParamEx("o_flags", other_flgs);
        SetArrayParamEx("clr_evt", cleared_event);
        SetIntParam("t_flag", t_flag);
        SetIntParam("t_prgrs", t_prgrs);
        SetIntParam("t_seq", t_seq);
        SetArrayParamEx("t_fin", t_fin);
        SetIntParam("atk", atk);
        SetIntParam("def", def);
        SetIntParam("crt", crt);
        SetIntParam("guts", guts);
        SetIntParam("weight", weight);
        SetIntParam("p_level", p_level);
        SetIntParam("p_weight", p_weight);

        SetArrayParamEx("medal_total_bonus_ids", medal_total_bonus_ids);

        SetIntParam("g_round", g_round);
        SetIntParam("n_game", n_game);
        SetIntParam("invited", invited);
        SetIntParam("opt_bgm", opt_bgm);
        SetIntParam("opt_se", opt_se);
        SetIntParam("opt_push", opt_push);
        SetIntParam("opt_eqp", opt_eqp);

        Exec();

        return NwCmdRequestResult.Requested;
    }

    /// <summary>
    /// Only data is passed on to base.MakeData; original is not forwarded.
    /// </summary>
    protected override int MakeData(JsonData data, string original = null)
    {
        // These clears run while the response is handled, not when the request is sent. The next
        // snapshot therefore starts with an empty log.
        ItemManager.clearReservedPresent();
        GameLog.Clear();

        // ユーザ情報保存
        SaveDataManager.saveStatus();

        // saveStatus runs after both clears. The result is whatever the base MakeData returns for
        // data.
        return base.MakeData(data);
    }

    #endregion
}
