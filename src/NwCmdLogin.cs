/*
 * Logs in with the saved credentials. ExecCmd copies the three saved user ids into NwManager,
 * encrypts the saved password and sends it as pwd. MakeData maps the server's result code to the
 * value it returns. On any other code it reads the invite count and apply flag. MakeHashSource
 * signs uid, uid2, cver, atime and every request parameter.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

using LitJson;

public class NwCmdLogin : NwCmdBase {
  public int invite_count;
  public int is_apply;

  public NwCmdLogin() : base() {
  }

  public NwCmdBase.NwCmdRequestResult ExecCmd(bool _show_error) {
    Init(_show_error, -1, false);

    NwManager mgr = NwManager.Instance;
    mgr.user_id = SystemSaveDataManager.SystemData.user_id;
    mgr.user_id2 = SystemSaveDataManager.SystemData.user_id2;
    mgr.user_id3 = SystemSaveDataManager.SystemData.user_id3;

    // uid3とパスワードとハッシュが有効か確かめるコマンドを呼ぶ
    string hash_source_password = SystemSaveDataManager.LoadPassword();
    string crypto_password = NwManager.EncryptRJ256_fixed(hash_source_password); // 暗号化
    SetStrParam("pwd", crypto_password);
    Exec();
    return NwCmdBase.NwCmdRequestResult.Requested;
  }

  protected override int MakeData(JsonData data, string original = null) {
    int ret = 0;
    int result = (int)data["data"]["00"];
    // The codes are remapped: 101 becomes 110, 102 becomes 9999, and 100 passes through unchanged.
    // Any other code returns 0 and fills invite_count and is_apply; on the three listed codes
    // those fields keep their earlier values.
    if (result == 101) {
      ret = 110;
    } else if (result == 102) {
      ret = 9999;
    } else if (result == 100) {
      ret = 100;
    } else {
      invite_count = (int)data["data"]["02"];
      is_apply = (int)data["data"]["03"];
    }

    return ret;
  }

  public override string MakeHashSource(int uid, int uid2, string cver, string atime) {
    string hash_source = "uid=" + NwManager.Encode(uid.ToString()) + "&uid2=" + NwManager.Encode(uid2.ToString()) + "&cver=" + NwManager.Encode(cver) + "&atime=" + NwManager.Encode(atime) + "&";
    hkeys = "uid,uid2,cver,atime";

    foreach (DictionaryEntry i in this.wwwParam) {
      hash_source += i.Key + "=" + NwManager.Encode(i.Value.ToString()) + "&";
      hkeys += "," + i.Key;
    }
    if (hash_source.Length > 0) hash_source = hash_source.Substring(0, hash_source.Length - 1);

    return hash_source;
  }
}
