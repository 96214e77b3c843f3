/*
 * Fetches the ids of limited quests as strings, parsing the raw response text with MiniJSON rather
 * than the LitJson data.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

using LitJson;
using MiniJSON;

public class NwCmdLimitedQuestGet : NwCmdBase {
  public string[] limited_quest;

  public NwCmdLimitedQuestGet() : base() {
  }

  public NwCmdBase.NwCmdRequestResult ExecCmd(bool _show_error, bool _use_dafault_try_count = true) {
    // Reset to an empty array, so after ExecCmd it is never null, even when the tutorial check
    // skips the request.
    limited_quest = new string[0];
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
    limited_quest = new string[max];
    for (int i = 0; i < max ; i++ )
    {
      string istr = string.Format("{0:D2}", i);
      // Keys run from "00" to Count-1. The (string) cast throws InvalidCastException if an entry
      // is not a JSON string.
      limited_quest[i] = (string)hoge[istr];
    }

    return ret;
  }
}
