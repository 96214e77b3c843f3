/*
 * Sends the cleared quest IDs, the opened quest IDs and the cleared event IDs as a second
 * user-data update. It uses the same tutorial check and the same Init, parameter and Exec order as
 * the first-part command. MakeData adds nothing before the base class.
 */
using UnityEngine;

/// <summary>
/// V2 ユーザーデータ登録(2)
/// </summary>
public class NwCmdUserDataUpdateV2P2 : NwCmdBase
{
    /// <summary>
    /// リクエスト用コマンド実行
    /// </summary>
    /// <param name="_show_error">エラーメッセージ表示するかどうか</param>
    /// <param name="_use_dafault_try_count">デフォルトのリトライ回数を使用するかどうか</param>
    /// <returns>リクエスト結果</returns>
    public NwCmdRequestResult ExecCmd(bool _show_error, bool _use_dafault_try_count = true)
    {
        if(TutorialManager.IsTutorial)
        {
            return NwCmdRequestResult.NotRequested_Tutorial;
        }

        string[]    clr_qst = FlagManager.Quest.backupClearQuestIds(); // クリア済みのクエストID
        // Quest IDs are strings, while the cleared event IDs below are integers.
        string[]    opn_qst = FlagManager.Quest.backupOpenQuestIds();  // 挑戦したことのあるクエストID

        int []clr_evt = FlagManager.backupEventCleared(); // クリア済みイベント

        //
        // リクエスト作成
        // 初期化
        # region Init

        // セッションID与えるなど
        Init(_show_error, ( _use_dafault_try_count ? -1 : 1 )
                );

        // パラメータ
        SetStringArrayParam("clr_qst", clr_qst, true);
        // Sent with the same string-array call and flag as the first-part command.
        SetStringArrayParam("opn_qst", opn_qst, true);
        SetArrayParamEx("clr_evt", clr_evt);

        # endregion

        // リクエスト実行
        Exec();

        // Means only that Exec was called.
        return NwCmdRequestResult.Requested;
    }

    /// <summary>
    /// アプリ側から送られたデータをWebAPIの仕様に合わせて代入する
    /// </summary>
    /// <param name='data'>
    /// 起動要求時に送られたデータ
    /// </param>
    protected override int MakeData(LitJson.JsonData data, string original = null)
    {
        // Unlike the first part, no presents or log are cleared here.
        return base.MakeData(data);
    }


}
