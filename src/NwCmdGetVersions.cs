/*
 * Downloads the asset bundle version table and the released client version. MakeData replaces
 * AssetBundleManager.version_list with a new list of name/version pairs on each response, then
 * writes NwConfig.releaced_client_ver. MakeHashSource builds the signed string from uid, uid2,
 * cver, atime and every request parameter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

using LitJson;

public class NwCmdGetVersions : NwCmdBase {
  public NwCmdGetVersions() : base() {
  }

  public NwCmdBase.NwCmdRequestResult ExecCmd(bool _show_error, bool _check_appli_ver=false, bool _use_dafault_try_count = true) {
    // Unlike most commands, the caller controls the third Init argument here through
    // _check_appli_ver.
    Init(_show_error, (_use_dafault_try_count ? -1 : 1), _check_appli_ver);
    Exec();
    return NwCmdBase.NwCmdRequestResult.Requested;
  }

  protected override int MakeData(JsonData data, string original = null) {
    int ret = 0;
    AssetBundleManager.version_list = new List<AssetBundleManager.VersionInfo>();
    for (int i = 0; i < data["data"]["00"].Count; ++i) {
      string istr = string.Format("{0:D2}", i);
      AssetBundleManager.VersionInfo info = new AssetBundleManager.VersionInfo();
      info.name = data["data"]["00"][istr]["00"].ToString();
      info.ver  = (int)data["data"]["00"][istr]["01"];
      AssetBundleManager.version_list.Add(info);
    }
    // The value is parsed from ToString, so it is accepted whether the server sends a number or a
    // numeric string. Anything else makes int.Parse throw.
    NwConfig.releaced_client_ver = int.Parse(data["data"]["01"].ToString());
    return ret;
  }

  public override string MakeHashSource(int uid, int uid2, string cver, string atime) {
    string hash_source = "uid=" + NwManager.Encode(uid.ToString()) + "&uid2=" + NwManager.Encode(uid2.ToString()) + "&cver=" + NwManager.Encode(cver) + "&atime=" + NwManager.Encode(atime) + "&";
    hkeys = "uid,uid2,cver,atime";

    foreach (DictionaryEntry i in this.wwwParam) {
      hash_source += i.Key + "=" + NwManager.Encode(i.Value.ToString()) + "&";
      hkeys += "," + i.Key;
    }
    // Drops the trailing '&', so "...&atime=x&k=v&" becomes "...&atime=x&k=v".
    if (hash_source.Length > 0) hash_source = hash_source.Substring(0, hash_source.Length - 1);

    return hash_source;
  }
}
