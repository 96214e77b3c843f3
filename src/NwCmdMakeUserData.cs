/*
 * Uploads the player's whole local state to the server in one request. This covers profile and
 * stats from HeroData; items, tickets and the present box from ItemManager; quest and event flags;
 * known monsters; the game log; tutorial progress; medal bonuses; and options from
 * SystemSaveDataManager. Every value is read before Init and then sent as an int, int-array or
 * string-array parameter. Once a response arrives, MakeData clears the reserved presents and the
 * game log and saves status before deferring to the base parsing. There is no tutorial check,
 * because the tutorial state is itself part of the upload.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Linq;

public class NwCmdMakeUserData : NwCmdBase {

  public NwCmdMakeUserData() : base() {
  }

  public NwCmdBase.NwCmdRequestResult ExecCmd() {
    string chara_name    = HeroData.userData.name;
    int level            = HeroData.userData.level;
    int exp              = HeroData.userData.exp;
    int stamina          = HeroData.userData.meat_stamina;
    int equip_box_max    = HeroData.userData.item_capacity;
    int orb              = HeroData.userData.orb;
    int medal            = HeroData.userData.medal;
    int medal_total      = HeroData.userData.medal_total;
    int meat_free        = ItemManager.getMeatItemCnt(false);
    int meat_pay         = ItemManager.getMeatItemCnt(true);
    int[] g_cnt                   = ItemManager.getGachaTicketCounts();
    List<ItemManager.ItemRow> itemlist  = ItemManager.getItemList();
    // The four item arrays come from the same list in the same order, so index k in each one
    // describes the same item. For example, rows (id 10, timing 3) and (id 11, timing 4) give
    // i_m_id {10, 11} and i_u_id {3, 4}.
    int[] i_m_id                  = itemlist.ConvertAll<int>(delegate(ItemManager.ItemRow item){ return item.item_id; }).ToArray();
    int[] i_u_id                  = itemlist.ConvertAll<int>(delegate(ItemManager.ItemRow item){ return item.get_timing; }).ToArray();
    int[] i_exp                   = itemlist.ConvertAll<int>(delegate(ItemManager.ItemRow item){ return item.exp; }).ToArray();
    int[] i_flag                  = itemlist.ConvertAll<int>(delegate(ItemManager.ItemRow item){ return (int)item.status; }).ToArray();
    int equip_sword_unq_id        = HeroData.userData.arms;
    int equip_shield_unq_id       = HeroData.userData.shield;
    int equip_armor_unq_id        = HeroData.userData.armor;
    int equip_helmet_unq_id       = HeroData.userData.helm;

    // Quest lists, the item library, the log, present titles, descriptions and dates, and phone
    // ids are string arrays. They go through SetStringArrayParam with true as the third argument.
    string[] clr_qst              = FlagManager.Quest.backupClearQuestIds();
    string[] opn_qst              = FlagManager.Quest.backupOpenQuestIds();
    string[] eqp_lib              = ItemManager.KnownItemIds();
    int[] mnst_lib                = Seq_MonsterLibrary.KnownMonsterIds();
    string[] log                  = GameLog.GetLog(); 
    int[] pb_i_m_id               = ItemManager.getPresentIds();
    int[] pb_cnt                  = ItemManager.getPresentCounts();
    string[] pb_ttl               = ItemManager.getPresentTitles();
    string[] pb_dsc               = ItemManager.getPresentDescriptions();
    string[] pb_date              = ItemManager.getPresentDates();
    string[] denwa                = CharacterData.backupPhoneIds(); 
    int[] o_flags                 = FlagManager.backupOtherFlgs();  
    int[] clr_evt                 = FlagManager.backupEventCleared();
    // The tutorial flag is sent as 1 or 0, together with progress, sequence and the finished list.
    int t_flag                    = TutorialManager.status.is_tutorial ? 1 : 0;
    int t_prgrs                   = TutorialManager.status.progress;
    int t_seq                     = TutorialManager.status.sequence;
    int[] t_fin                   = TutorialManager.status.is_finish.ToArray();
    int atk                       = HeroData.userData.atk;
    int def                       = HeroData.userData.def;
    int crt                       = HeroData.userData.crt;
    int guts                      = HeroData.userData.hero_guts_max;
    int weight                    = HeroData.userData.weight;
    int peak_level                = HeroData.userData.peak_level;
    int peak_weight               = HeroData.userData.peak_weight;
    int[] medal_total_bonus_ids   = MedalData.GetReceiptedTotalBonus();
    int game_round                = SystemSaveDataManager.SystemData.game_round;
    int select_new_game           = SystemSaveDataManager.SystemData.select_new_game;
    int invited                   = SystemSaveDataManager.SystemData.invited;
    int opt_bgm                   = SystemSaveDataManager.SystemData.bgm;
    int opt_se                    = SystemSaveDataManager.SystemData.se;
    int opt_push                  = SystemSaveDataManager.SystemData.push_notifi;
    int opt_eqp                   = SystemSaveDataManager.SystemData.equip;

    // Always shows errors and uses the default try count (-1); no caller argument changes this.
    Init(true, -1, false);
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
    SetArrayParamEx("g_cnt", g_cnt);
    SetArrayParamEx("i_m_id", i_m_id);
    SetArrayParamEx("i_u_id", i_u_id);
    SetArrayParamEx("i_exp", i_exp);
    SetArrayParamEx("i_flag", i_flag);
    SetIntParam("equip_sword_unq_id", equip_sword_unq_id);
    SetIntParam("equip_shield_unq_id", equip_shield_unq_id);
    SetIntParam("equip_armor_unq_id", equip_armor_unq_id);
    SetIntParam("equip_helmet_unq_id", equip_helmet_unq_id);
    SetStringArrayParam("clr_qst", clr_qst, true);
    SetStringArrayParam("opn_qst", opn_qst, true);
    SetStringArrayParam("eqp_lib", eqp_lib, true);
    SetArrayParamEx("mnst_lib", mnst_lib);
    SetStringArrayParam("log", log, true);
    SetArrayParamEx("pb_i_m_id", pb_i_m_id);
    SetArrayParamEx("pb_cnt", pb_cnt);
    SetStringArrayParam("pb_ttl", pb_ttl, true);
    SetStringArrayParam("pb_dsc", pb_dsc, true);
    SetStringArrayParam("pb_date", pb_date, true);
    SetStringArrayParam("denwa", denwa, true);
    SetArrayParamEx("o_flags", o_flags);
    SetArrayParamEx("clr_evt", clr_evt);
    SetIntParam("t_flag", t_flag);
    SetIntParam("t_prgrs", t_prgrs);
    SetIntParam("t_seq", t_seq);
    SetArrayParamEx("t_fin", t_fin);
    SetIntParam("atk", atk);
    SetIntParam("def", def);
    SetIntParam("crt", crt);
    SetIntParam("guts", guts);
    SetIntParam("weight", weight);
    // Several parameter names differ from the local names: peak_level is sent as p_level,
    // peak_weight as p_weight, game_round as g_round and select_new_game as n_game.
    SetIntParam("p_level", peak_level);
    SetIntParam("p_weight", peak_weight);
    SetArrayParamEx("medal_total_bonus_ids", medal_total_bonus_ids);
    SetIntParam("g_round", game_round);
    SetIntParam("n_game", select_new_game);
    SetIntParam("invited", invited);
    SetIntParam("opt_bgm", opt_bgm);
    SetIntParam("opt_se", opt_se);
    SetIntParam("opt_push", opt_push);
    SetIntParam("opt_eqp", opt_eqp);
    Exec();

    return NwCmdBase.NwCmdRequestResult.Requested;
  }

  /// <summary>
  /// Runs only after a response. Reserved presents and the log are cleared at this point, after
  /// they have been sent, and then status is saved. base.MakeData receives only data, so its
  /// original argument takes the default null.
  /// </summary>
  protected override int MakeData(LitJson.JsonData data, string original = null) {
    // すべて送るコマンドはセーブデータ全送りとゲームログとプレゼントボックス
    ItemManager.clearReservedPresent();
    GameLog.Clear();
    SaveDataManager.saveStatus();
    return base.MakeData(data);
  }
}
