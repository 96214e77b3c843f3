/*
 * Reports an ending to the server by sending the round number. The request is skipped during the
 * tutorial, and errors are always shown.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

using LitJson;

public class NwCmdEnding : NwCmdBase {
  public NwCmdEnding() : base() {
  }

  public NwCmdBase.NwCmdRequestResult ExecCmd(int round) {
    if (TutorialManager.IsTutorial) {
      return NwCmdBase.NwCmdRequestResult.NotRequested_Tutorial;
    }

    Init(true, -1, false);

    SetIntParam("round", round);

    Exec();
    return NwCmdBase.NwCmdRequestResult.Requested;
  }
}
