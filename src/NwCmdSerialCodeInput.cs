/*
 * Submits a serial code to the server and keeps the returned status code in result. ExecCmd resets
 * result to -1, skips the request during a tutorial, and sends the code as serial_code. MakeData
 * parses the raw response with MiniJSON and reads key "00".
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// コード使用申請
/// </summary>
public class NwCmdSerialCodeInput : NwCmdBase
{
    /// <summary>
    /// 0:完了, 1:対象外シリアルコード, 2:申請済、申請可能数オーバー, 3:受取済
    /// </summary>
    public int result = -1;

    #region メソッド

    /// <summary>
    /// コマンド実行
    /// </summary>
    public NwCmdRequestResult ExecCmd(string _serial_code, bool _use_dafault_try_count = true)
    {
        result = -1;

        if (TutorialManager.IsTutorial)
        {
            return NwCmdRequestResult.NotRequested_Tutorial;
        }

        Init(true, _use_dafault_try_count ? -1 : 1);

        SetStrParam("serial_code", _serial_code);

        Exec();

        return NwCmdRequestResult.Requested;
    }

    /// <summary>
    /// データ展開
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    protected override int MakeData(JsonData data, string original = null)
    {
        int ret = 0;

        Dictionary<string, object> json = MiniJSON.Json.Deserialize(original) as Dictionary<string, object>;
        Dictionary<string, object> _data = json["data"] as Dictionary<string, object>;

        // MiniJSON returns whole numbers as boxed long, so the value is unboxed as long and then
        // narrowed to int. A value of any other type throws InvalidCastException.
        result = (int)(long)_data["00"];

        return ret;
    }

    #endregion
}
