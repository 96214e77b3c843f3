/*
 * Sends a medal count together with a snapshot of the present box (ids, counts, titles,
 * descriptions and dates). After the response, MakeData clears the reserved presents and saves
 * status before the base parsing. SaveHash and DeleteHash keep the request hash through
 * SystemSaveDataManager.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

using LitJson;

public class NwCmdMedalGetItem : NwCmdBase {

  public NwCmdMedalGetItem() : base() {
  }

  public NwCmdBase.NwCmdRequestResult ExecCmd(bool _show_error, int _medal_count, bool _use_dafault_try_count = true) {
    if (TutorialManager.IsTutorial) {
      return NwCmdBase.NwCmdRequestResult.NotRequested_Tutorial;
    }
    // The present arrays are read before the tutorial check, since Init comes only after all of
    // them are gathered.
    int[] pb_i_m_id     = ItemManager.getPresentIds();
    int[] pb_cnt        = ItemManager.getPresentCounts();
    string[] pb_ttl     = ItemManager.getPresentTitles();
    string[] pb_dsc     = ItemManager.getPresentDescriptions();
    string[] pb_date    = ItemManager.getPresentDates();
    Init(_show_error, (_use_dafault_try_count ? -1 : 1), false);
    SetArrayParamEx("pb_i_m_id", pb_i_m_id);
    SetArrayParamEx("pb_cnt", pb_cnt);
    SetStringArrayParam("pb_ttl", pb_ttl, true);
    SetStringArrayParam("pb_dsc", pb_dsc, true);
    SetStringArrayParam("pb_date", pb_date, true);
    SetIntParam("medal", _medal_count);
    Exec();
    return NwCmdBase.NwCmdRequestResult.Requested;
  }

  protected override int MakeData(LitJson.JsonData data, string original = null) {
    ItemManager.clearReservedPresent();
    SaveDataManager.saveStatus();
    // base.MakeData receives only data, so original defaults to null there.
    return base.MakeData(data);
  }

  public override void SaveHash() {
    SystemSaveDataManager.SaveCommHash( hash );
  }
  public override void DeleteHash() {
    SystemSaveDataManager.DeleteCommHash();
  }
}
