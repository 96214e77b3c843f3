/*
 * Runs a gacha draw on the server and parses the drawn items. ExecCmd logs a StartGacha entry,
 * then sends the gacha id, draw count, gem count, remaining medals, ticket counts and HeroData's
 * next item unique-id offset. MakeData fills the result arrays only when the response code is 0.
 * It logs one AddEquipItem entry per drawn item and sets is_new_item when any master id is unknown
 * to ItemManager. SaveHash and DeleteHash store and remove the request hash through
 * SystemSaveDataManager.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

using LitJson;
using MiniJSON;

public class NwCmdGachaDo : NwCmdBase {
  /// <summary>
  /// Stays -1 until a response is parsed. ExecCmd resets it before every request, including one the
  /// tutorial check skips.
  /// </summary>
  public int responce_error = -1;
  public int[] result_get_item_id;
  public int result_gem_count;
  public int[] result_item_mst_id;
  public int[] result_item_unq_id;
  public int[] result_item_exp;
  public int[] result_item_flag;
  public bool is_new_item = false;

  /// <summary>
  /// The gacha id of the latest request, used for the StartGacha log entry.
  /// </summary>
  private int gacha_id_for_log = 0;

  public NwCmdGachaDo() : base() {
  }

  public NwCmdBase.NwCmdRequestResult ExecCmd(Seq_GachaMenu.GachaInfo _gacha_data, int _count, int _use_gem, int _rest_medal, int[] _rest_ticket, bool _use_dafault_try_count = true) {
    responce_error = -1;
    if (TutorialManager.IsTutorial) {
      return NwCmdBase.NwCmdRequestResult.NotRequested_Tutorial;
    }

    int gacha_id              = _gacha_data.id;
    gacha_id_for_log = gacha_id;
    int count                 = _count;
    int gem_count             = _use_gem;
    int medal_count           = _rest_medal;
    int[] ticket_count        = _rest_ticket;
    int item_unq_id_offset    = HeroData.userData.item_timing_next;
    is_new_item = false;
    GameLog.AddLog(GameLogType.StartGacha, gacha_id_for_log, count, string.Empty);
    Init(true, _use_dafault_try_count ? -1 : 1, false);
    SetIntParam("gacha_id"          , gacha_id);
    SetIntParam("count"             , count);
    SetIntParam("gem_count"         , gem_count);
    SetIntParam("medal_count"       , medal_count);
    SetArrayParamEx("g_cnt"          , ticket_count);
    SetIntParam("item_unq_id_offset", item_unq_id_offset);
    Exec();
    return NwCmdBase.NwCmdRequestResult.Requested;
  }

  protected override int MakeData(JsonData data, string original = null) {
    int ret = 0;

    responce_error    = (int)data["data"]["00"];
    // On a nonzero code, neither the result arrays nor result_gem_count are assigned, so they keep
    // what a previous call left.
    if (responce_error == 0) {

    result_get_item_id = new int[data["data"]["01"].Count];
    for (int j = 0; j < data["data"]["01"].Count; j++) {
      // Entries are keyed by two-digit index: j = 0 gives "00" and j = 12 gives "12". The loop
      // expects keys from 00 to Count-1 with no gaps.
      string jstr = string.Format("{0:D2}", j);
      result_get_item_id[j] = (int)data["data"]["01"][jstr];
      GameLog.AddLog(GameLogType.AddEquipItem, result_get_item_id[j], 1, string.Empty);
    }

    result_gem_count    = (int)data["data"]["02"];

    result_item_mst_id = new int[data["data"]["03"].Count];
    for (int j = 0; j < data["data"]["03"].Count; j++) {
      string jstr = string.Format("{0:D2}", j);
      result_item_mst_id[j] = (int)data["data"]["03"][jstr];
      // One unknown master id is enough to set is_new_item, which ExecCmd cleared to false.
      if ( !ItemManager.IsKnownItem( result_item_mst_id[j] ) ) {
        is_new_item = true;
      }
    }
    result_item_unq_id = new int[data["data"]["04"].Count];
    for (int j = 0; j < data["data"]["04"].Count; j++) {
      string jstr = string.Format("{0:D2}", j);
      result_item_unq_id[j] = (int)data["data"]["04"][jstr];
    }
    result_item_exp = new int[data["data"]["05"].Count];
    for (int j = 0; j < data["data"]["05"].Count; j++) {
      string jstr = string.Format("{0:D2}", j);
      result_item_exp[j] = (int)data["data"]["05"][jstr];
    }
    result_item_flag = new int[data["data"]["06"].Count];
    for (int j = 0; j < data["data"]["06"].Count; j++) {
      string jstr = string.Format("{0:D2}", j);
      result_item_flag[j] = (int)data["data"]["06"][jstr];
    }

    }

    return ret;
  }

  /// <summary>
  /// Stores this command's hash with SaveCommHash, and DeleteHash below removes it with
  /// DeleteCommHash.
  /// </summary>
  public override void SaveHash() {
    SystemSaveDataManager.SaveCommHash(hash);
  }
  public override void DeleteHash() {
    SystemSaveDataManager.DeleteCommHash();
  }
}
