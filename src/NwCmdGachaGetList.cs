/*
 * Declares a server command that adds nothing to NwCmdBase beyond a constructor.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

using LitJson;

public class NwCmdGachaGetList : NwCmdBase {
  public NwCmdGachaGetList() : base() {
  }
}
