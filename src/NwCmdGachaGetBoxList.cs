/*
 * Fetches the gacha box contents as a list of item id, remaining count and total count. MakeData
 * ignores the LitJson data and parses the raw response text with MiniJSON. Numbers therefore
 * arrive as long and are narrowed with (int)(long).
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

using LitJson;
using MiniJSON;

public class NwCmdGachaGetBoxList : NwCmdBase {
  public class BoxInfo {
    public int item_id;
    public int remain_count;
    public int total_count;
  }
  public List<BoxInfo> boxList = new List<BoxInfo>();


  public NwCmdGachaGetBoxList() : base() {
  }

  public NwCmdBase.NwCmdRequestResult ExecCmd(bool _show_error, bool _use_dafault_try_count = true) {
    // The list is cleared before the tutorial check, so a skipped request leaves it empty.
    boxList.Clear();
    if (TutorialManager.IsTutorial) {
      return NwCmdBase.NwCmdRequestResult.NotRequested_Tutorial;
    }
    Init(_show_error, (_use_dafault_try_count ? -1 : 1), false);
    Exec();
    return NwCmdBase.NwCmdRequestResult.Requested;
  }

  protected override int MakeData(JsonData data, string original = null) {
    int ret = 0;
    Dictionary<string, object> all = Json.Deserialize(original) as Dictionary<string, object>;
    Dictionary<string, object> hoge = all["data"] as Dictionary<string, object>;
    int max = hoge.Count;
    for (int i = 0; i < max ; i++ )
    {
      BoxInfo tmp = new BoxInfo();
      // Entry i is looked up by its two-digit key, for example i = 5 gives "05". A missing key
      // throws from the Dictionary indexer.
      string istr = string.Format("{0:D2}", i);
      Dictionary<string, object> hogemkz = hoge[istr] as Dictionary<string, object>;
      tmp.item_id  = (int)(long)hogemkz["00"];
      tmp.remain_count = (int)(long)hogemkz["01"];
      tmp.total_count  = (int)(long)hogemkz["02"];
      boxList.Add( tmp );
    }

    return ret;
  }
}
