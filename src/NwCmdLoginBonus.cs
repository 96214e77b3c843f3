/*
 * Claims the login bonus and parses its status, its round and a list of bonus entries. Parsing
 * uses MiniJSON on the raw response, narrowing each long number with (int)(long). ExecCmd resets
 * status to -1 and clears the list before the tutorial check, but round is left as it was.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

using LitJson;
using MiniJSON;

public class NwCmdLoginBonus : NwCmdBase {
  public class BonusInfo {
    public int status;
    public int item_id;
    public int count;
  }
  public int status = -1;
  public int round = -1;
  public List<BonusInfo> bonusList = new List<BonusInfo>();


  public NwCmdLoginBonus() : base() {
  }

  public NwCmdBase.NwCmdRequestResult ExecCmd(bool _use_dafault_try_count = true) {
    status = -1;
    bonusList.Clear();
    if (TutorialManager.IsTutorial) {
      return NwCmdBase.NwCmdRequestResult.NotRequested_Tutorial;
    }

    // ログイン時にもらうのでエラーメッセージ表示もズレ込みを起こすので不可
    Init(false, _use_dafault_try_count ? -1 : 1, false);

    Exec();
    return NwCmdBase.NwCmdRequestResult.Requested;
  }

  protected override int MakeData(JsonData data, string original = null) {
    int ret = 0;
    Dictionary<string, object> all = Json.Deserialize(original) as Dictionary<string, object>;
    Dictionary<string, object> hoge = all["data"] as Dictionary<string, object>;

    // Keys "00" and "01" are scalars. Key "02" is an object of entries keyed "00", "01" and so on,
    // each holding a status, an item id and a count.
    status = (int)(long)hoge["00"];
    round  = (int)(long)hoge["01"];
    Dictionary<string, object> bonusData = hoge["02"] as Dictionary<string, object>;
    int max = bonusData.Count;
    for (int i = 0; i < max ; i++ )
    {
      BonusInfo tmp = new BonusInfo();
      string istr = string.Format("{0:D2}", i);
      Dictionary<string, object> hogemkz = bonusData[istr] as Dictionary<string, object>;
      tmp.status   = (int)(long)hogemkz["00"];
      tmp.item_id  = (int)(long)hogemkz["01"];
      tmp.count    = (int)(long)hogemkz["02"];
      bonusList.Add( tmp );
    }

    return ret;
  }
}
