/// <summary>
/// Push通知
/// </summary>
public class NwCmdUpdatePushNotify : NwCmdBase
{
    #region メソッド

    /// <summary>
    /// コマンド実行
    /// </summary>
    public NwCmdRequestResult ExecCmd(string _device_token, string _registration_id, bool _use_dafault_try_count = true)
    {
        if ( TutorialManager.IsTutorial)
        {
            return NwCmdRequestResult.NotRequested_Tutorial;
        }

        // Error display is off for this command, while the others pass true or the caller's
        // _show_error.
        Init(false, _use_dafault_try_count ? -1 : 1);

        SetStrParam("dev_token", _device_token);
        SetStrParam("reg_id", _registration_id);
        // The current push setting from SystemSaveDataManager is sent as enable, alongside both
        // tokens. This class adds no MakeData override.
        SetIntParam("enable", SystemSaveDataManager.SystemData.push_notifi);

        Exec();

        return NwCmdRequestResult.Requested;
    }
    #endregion
}
