/*
 * Transfers an account to this device. ExecCmd sends a transfer id and the old user id; unlike
 * most commands here, it has no tutorial check. When the server's error id is 0, MakeData puts the
 * three returned user ids into NwManager. It then saves those ids and the decrypted password
 * through SystemSaveDataManager.
 */
using MiniJSON;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// 引き継ぎ
/// </summary>
public class NwCmdTransferTransfer : NwCmdBase
{
    /// <summary>
    /// Holds -1 until a response is read, then the value of key "00". Only 0 causes the returned
    /// ids and password to be applied.
    /// </summary>
    public int responce_error = -1;

    /// <summary>
    /// 引き継ぎ
    /// </summary>
    /// <param name="transfer_id">引き継ぎ先ID</param>
    /// <param name="old_user_id">引き継ぎ元ID</param>
    public NwCmdRequestResult ExecCmd(string transfer_id, string old_user_id, bool _use_dafault_try_count = true)
    {
        responce_error = -1;

        Init(true, _use_dafault_try_count ? -1 : 1);

        SetStrParam("transfer_id", transfer_id);
        SetStrParam("old_user_id", old_user_id);

        Exec();

        return NwCmdRequestResult.Requested;
    }

    protected override int MakeData(JsonData data, string original = null)
    {
        Dictionary<string, object> json = MiniJSON.Json.Deserialize(original) as Dictionary<string, object>;
        Dictionary<string, object> _data = json["data"] as Dictionary<string, object>;

        NwManager nwMgr = NwManager.Instance;

        int ret = 0;

        // A nonzero error leaves the NwManager ids and the saved ids and password as they were.
        responce_error = (int)(long)_data["00"];
        if ( responce_error == 0 )
        {
            int working_int = (int)(long)_data["01"];
            Debug.Log("mkd:user_id:" + working_int);
            int working_int2 = (int)(long)_data["02"];
            Debug.Log("mkd:user_id2:" + working_int2);
            string working_string = _data["03"].ToString();
            Debug.Log("mkd:user_id3:" + working_string);
            // Key "04" is passed through NwManager.DecryptRJ256_fixed, and only the result is
            // stored.
            string working_pwd = NwManager.DecryptRJ256_fixed(_data["04"].ToString());

            // The ids in NwManager are set first. The same three values are then written through
            // SaveUserId, followed by the password.
            nwMgr.user_id = working_int;
            nwMgr.user_id2 = working_int2;
            nwMgr.user_id3 = working_string;

            SystemSaveDataManager.SaveUserId(working_int, working_int2, working_string);
            SystemSaveDataManager.SavePassword(working_pwd);
        }

        return ret;
    }
}
