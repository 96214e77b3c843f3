/*
 * Registers a new user. ExecCmd sends no parameters of its own. MakeData stores the three returned
 * user ids in NwManager and saves them, with the password, through SystemSaveDataManager. The
 * password arrives encrypted and is decrypted with DecryptRJ256_fixed before it is saved, and
 * NwCmdLogin later re-encrypts the saved value for its pwd parameter. There is no tutorial check
 * here.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

using LitJson;

public class NwCmdEntry : NwCmdBase {
  public bool is_debug_entry = false;

  public NwCmdEntry() : base() {
  }

  public NwCmdBase.NwCmdRequestResult ExecCmd(bool _use_dafault_try_count = true) {
    Init(true, _use_dafault_try_count ? -1 : 1, true);
    Exec();
    return NwCmdBase.NwCmdRequestResult.Requested;
  }

  protected override int MakeData(JsonData data, string original = null) {
    Debug.Log("Entry MakeData");
    NwManager mgr = NwManager.Instance;

    int user_id = (int)data["data"]["00"];
    Debug.Log("mkd:user_id:" + user_id);
    int user_id2 = (int)data["data"]["01"];
    Debug.Log("mkd:user_id2:" + user_id2);
    string user_id3 = data["data"]["02"].ToString();
    Debug.Log("mkd:user_id3:" + user_id3);
    // SavePassword is given the decrypted value, not the string the server sent.
    string password = NwManager.DecryptRJ256_fixed((string)data["data"]["03"]);
    mgr.user_id = user_id;
    mgr.user_id2 = user_id2;
    mgr.user_id3 = user_id3;
    SystemSaveDataManager.SaveUserId(user_id, user_id2, user_id3);
    SystemSaveDataManager.SavePassword(password);
    return 0;
  }

  /// <summary>
  /// Builds the string that is signed: first the four fixed fields, then every request parameter in
  /// the order wwwParam enumerates them, with the last '&amp;' cut off. For example, one parameter
  /// k gives "uid=..&amp;uid2=..&amp;cver=..&amp;atime=..&amp;k=..". hkeys lists the key names in
  /// the same order.
  /// </summary>
  public override string MakeHashSource(int uid, int uid2, string cver, string atime) {
    string hash_source = "uid=" + NwManager.Encode(uid.ToString()) + "&uid2=" + NwManager.Encode(uid2.ToString()) + "&cver=" + NwManager.Encode(cver) + "&atime=" + NwManager.Encode(atime) + "&";
    hkeys = "uid,uid2,cver,atime";

    foreach (DictionaryEntry i in this.wwwParam) {
      hash_source += i.Key + "=" + EncodeUtf8(i.Value.ToString()) + "&";
      hkeys += "," + i.Key.ToString();
    }
    if (hash_source.Length > 0) hash_source = hash_source.Substring(0, hash_source.Length - 1);

    return hash_source;
  }
}
