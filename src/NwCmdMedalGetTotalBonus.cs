/*
 * Sends a total bonus id together with a snapshot of the present box. The present arrays are read
 * before Init. MakeData clears the reserved presents and saves status before handing data to the
 * base parsing. Unlike NwCmdMedalGetItem, this command leaves the hash handling to NwCmdBase.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

using LitJson;

public class NwCmdMedalGetTotalBonus : NwCmdBase {

  public NwCmdMedalGetTotalBonus() : base() {
  }

  public NwCmdBase.NwCmdRequestResult ExecCmd(bool _show_error, int _bonus_id, bool _use_dafault_try_count = true) {
    if (TutorialManager.IsTutorial) {
      return NwCmdBase.NwCmdRequestResult.NotRequested_Tutorial;
    }
    int[] pb_i_m_id     = ItemManager.getPresentIds();
    int[] pb_cnt        = ItemManager.getPresentCounts();
    string[] pb_ttl     = ItemManager.getPresentTitles();
    string[] pb_dsc     = ItemManager.getPresentDescriptions();
    string[] pb_date    = ItemManager.getPresentDates();
    Init(_show_error, (_use_dafault_try_count ? -1 : 1), false);
    SetIntParam("total_bonus_id", _bonus_id);
    SetArrayParamEx("pb_i_m_id", pb_i_m_id);
    SetArrayParamEx("pb_cnt", pb_cnt);
    SetStringArrayParam("pb_ttl", pb_ttl, true);
    SetStringArrayParam("pb_dsc", pb_dsc, true);
    SetStringArrayParam("pb_date", pb_date, true);
    Exec();
    return NwCmdBase.NwCmdRequestResult.Requested;
  }

  protected override int MakeData(LitJson.JsonData data, string original = null) {
    ItemManager.clearReservedPresent();
    SaveDataManager.saveStatus();
    return base.MakeData(data);
  }
}
