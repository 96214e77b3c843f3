/*
 * Submits an invite code and exposes the server's result code. There is no tutorial check.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

using LitJson;

public class NwCmdInvite : NwCmdBase {
  /// <summary>
  /// -1 means no response has been parsed since the last ExecCmd. Otherwise it holds data key "00".
  /// </summary>
  public int responce_error = -1;

  public NwCmdInvite() : base() {
  }

  public NwCmdBase.NwCmdRequestResult ExecCmd(string invite_code, bool _use_dafault_try_count = true) {
    responce_error = -1;
    Init(true, (_use_dafault_try_count ? -1 : 1), false);
    SetStrParam("invite_code", invite_code);
    Exec();
    return NwCmdBase.NwCmdRequestResult.Requested;
  }

  protected override int MakeData(JsonData data, string original = null) {
    int ret = 0;
    responce_error = (int)data["data"]["00"];
    return ret;
  }
}
