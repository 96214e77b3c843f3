/*
 * Asks the server to spend gems for a given scene and reads back an error id and the resulting gem
 * count. ExecCmd also sends equip_box_max and meat_pay, and it skips the request during a
 * tutorial. The SaveHash and DeleteHash overrides store and remove the inherited hash through
 * SystemSaveDataManager.
 */
using LitJson;

public class NwCmdUseGem : NwCmdBase
{
    /// <summary>
    /// エラーID
    /// </summary>
    public int responce_error = -1;

    /// <summary>
    /// 現在のジェム数
    /// </summary>
    public int responce_gem_count = -1;

    #region メソッド

    /// <summary>
    /// ジェム消費メソッド
    /// </summary>
    /// <param name="_scene">使用する画面</param>
    /// <param name="_use_gem_count">消費するジェム数</param>
    /// <param name="_use_dafault_try_count"></param>
    public NwCmdRequestResult ExecCmd(int _scene, int _use_gem_count, int _equip_box_max, int _meat_pay, bool _use_dafault_try_count = true)
    {
        // Only the error id is reset here. responce_gem_count keeps its previous value until a
        // successful response replaces it.
        responce_error = -1;

        if (TutorialManager.IsTutorial)
        {
            return NwCmdRequestResult.NotRequested_Tutorial;
        }

        Init(true, _use_dafault_try_count ? -1 : 1);

        SetIntParam("scene", _scene);
        SetIntParam("use_gem_count", _use_gem_count);
        SetIntParam("equip_box_max", _equip_box_max);
        SetIntParam("meat_pay", _meat_pay);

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

        responce_error = (int)data["data"]["00"];
        // On a nonzero error, responce_gem_count is not touched, so it still holds -1 or the count
        // from an earlier success.
        if (responce_error == 0)
        {
            responce_gem_count = (int)data["data"]["01"];
        }

        return ret;
    }

    /// <summary>
    /// ハッシュ値保存 
    /// </summary>
    public override void SaveHash()
    {
        // システムデータには、ハッシュ値以外にユーザーIDなどもある
        SystemSaveDataManager.SaveCommHash(this.hash);
    }

    /// <summary>
    /// ハッシュ値削除 
    /// </summary>
    public override void DeleteHash()
    {
        // システムデータには、ハッシュ値以外にユーザーIDなどもある
        SystemSaveDataManager.DeleteCommHash();
    }
    #endregion
}
