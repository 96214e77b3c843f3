/*
 * Sends a support inquiry with phone, OS, mail address and message text. Only the mail address is
 * encrypted, with EncryptRJ256_fixed. There is no tutorial check, and errors are always shown.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

using LitJson;

public class NwCmdInquiry : NwCmdBase {
  public NwCmdInquiry() : base() {
  }

  public NwCmdBase.NwCmdRequestResult ExecCmd(string _phone, string _os, string _mail_address, string _inquiry, bool _use_dafault_try_count = true) {
    Init(true, (_use_dafault_try_count ? -1 : 1), false);

    SetStrParam("phone", _phone);
    SetStrParam("os", _os);
    SetStrParam("mail_address", NwManager.EncryptRJ256_fixed(_mail_address));
    SetStrParam("inquiry", _inquiry);

    Exec();
    return NwCmdBase.NwCmdRequestResult.Requested;
  }
}
