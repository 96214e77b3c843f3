/*
 * Fetches the news list, sending the ids of news already read, and turns each returned entry into
 * a NewsInfo with id, URL, title and time. Parsing uses MiniJSON on the raw response text. The id
 * arrives as long and is narrowed with (int)(long), while the other three fields are taken with
 * ToString.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

using LitJson;
using MiniJSON;

public class NwCmdGetNews : NwCmdBase {
  public class NewsInfo {
    public int id = 0;
    public string news_url = string.Empty;
    public string title = string.Empty;
    public string time = string.Empty;
  }
  public List<NewsInfo> newsList = new List<NewsInfo>();

  public NwCmdGetNews() : base() {
  }

  public NwCmdBase.NwCmdRequestResult ExecCmd(bool _show_error,
      int[] _readed_news, bool _use_dafault_try_count = true) {
    // The list is cleared first, so a request skipped by the tutorial check leaves newsList empty.
    newsList.Clear();

    //チュートリアル中はここで終了
    if (TutorialManager.IsTutorial) {
      return NwCmdBase.NwCmdRequestResult.NotRequested_Tutorial;
    }
    Init(_show_error, (_use_dafault_try_count ? -1 : 1), false);
    SetArrayParamEx("readed_news", _readed_news);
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
      NewsInfo tmp = new NewsInfo();
      // Entries are read by two-digit keys from "00" up to Count-1, so the fourth entry is "03".
      string istr = string.Format("{0:D2}", i);
      Dictionary<string, object> hogemkz = hoge[istr] as Dictionary<string, object>;
      tmp.id         = (int)(long)hogemkz["00"];
      tmp.news_url   = hogemkz["01"].ToString();
      tmp.title      = hogemkz["02"].ToString();
      tmp.time       = hogemkz["03"].ToString();
      newsList.Add( tmp );
    }

    return ret;
  }
}
