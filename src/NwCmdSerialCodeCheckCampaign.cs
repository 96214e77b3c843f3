/*
 * Asks the server whether campaign code-delivery information exists for this user and keeps the
 * returned status code in result. ExecCmd resets result, sends no parameters and skips the request
 * during a tutorial. MakeData parses the raw text with MiniJSON and reads key "00".
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// コード発送情報が存在するかチェック(キャンペーン用)
/// </summary>
public class NwCmdSerialCodeCheckCampaign : NwCmdBase
{
    /// <summary>
    /// 0:完了, 1:キャンペーン未適用ユーザ(FDユーザ), 2:すでに登録済のシリアルコード
    /// </summary>
    public int result = -1;

    #region メソッド

    /// <summary>
    /// コマンド実行
    /// </summary>
    public NwCmdRequestResult ExecCmd(bool _show_error, bool _use_dafault_try_count = true)
    {
        // -1 is outside the codes listed for result, so it shows that no response has been read
        // since this call began.
        result = -1;

        if (TutorialManager.IsTutorial)
        {
            return NwCmdRequestResult.NotRequested_Tutorial;
        }

        Init(_show_error, _use_dafault_try_count ? -1 : 1);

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

        result = (int)(long)_data["00"];

        return ret;
    }

    #endregion
}
