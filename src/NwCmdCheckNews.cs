/*
 * Asks the server for news status, sending the ids of news already read, and stores the returned
 * news URL, its id, a present flag and the newest news id in public fields. ExecCmd clears those
 * fields before the tutorial check, so a caller whose request is skipped still sees an empty URL
 * and zeros.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

using LitJson;

public class NwCmdCheckNews : NwCmdBase {
  public string news_url = string.Empty;
  public int news_url_id;
  public int is_present;
  public int newest_id;

  public NwCmdCheckNews() : base() {
  }

  public NwCmdBase.NwCmdRequestResult ExecCmd(bool _show_error, int[] _readed_news, bool _use_dafault_try_count = true) {
    news_url = string.Empty;
    news_url_id = 0;
    is_present = 0;
    newest_id = 0;

    //チュートリアル中はここで終了
    if (TutorialManager.IsTutorial) {
      return NwCmdBase.NwCmdRequestResult.NotRequested_Tutorial;
    }
    // -1 asks Init for the default try count and 1 for a single attempt.
    Init(_show_error, (_use_dafault_try_count ? -1 : 1), false);
    SetArrayParamEx("readed_news", _readed_news);
    Exec();
    return NwCmdBase.NwCmdRequestResult.Requested;
  }

  protected override int MakeData(JsonData data, string original = null) {
    int ret = 0;

    news_url = data["data"]["00"].ToString();
    is_present = (int)data["data"]["01"];
    newest_id = (int)data["data"]["02"];
    // Keys "01", "02" and "03" hold is_present, newest_id and news_url_id.
    news_url_id = (int)data["data"]["03"];
    return ret;
  }
}
