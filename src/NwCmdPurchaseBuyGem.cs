/*
 * Asks the server to credit gems for a store purchase and reads back the outcome. ExecCmd sends
 * the product id, gem amount and price, together with the iOS receipt and the Android signed data
 * and signature. During a tutorial it returns NotRequested_Tutorial without sending. MakeData
 * stores the error id and the new gem total.
 */
using LitJson;

/// <summary>
/// ジェム購入
/// </summary>
public class NwCmdPurchaseBuyGem : NwCmdBase
{
    /// <summary>
    /// 増加後の所持ジェム数
    /// </summary>
    public int result_gem_count = 0;

    /// <summary>
    /// エラーID
    /// </summary>
    public int result_error = 0;

    #region メソッド

    /// <summary>
    /// ジェム購入メソッド
    /// </summary>
    /// <param name="_product_id">商品ID</param>
    /// <param name="_add_gem_count">加算ジェム数</param>
    /// <param name="_price">値段</param>
    /// <param name="_use_dafault_try_count"></param>
    public NwCmdRequestResult ExecCmd(string _product_id, int _add_gem_count, int _price, string _ios_receipt, string _android_signed_data, string _android_signature, bool _use_dafault_try_count = true)
    {
        if (TutorialManager.IsTutorial)
        {
            return NwCmdRequestResult.NotRequested_Tutorial;
        }

        // The first argument is fixed to true here, unlike the commands that take _show_error from
        // the caller.
        Init(true, _use_dafault_try_count ? -1 : 1);

        SetStrParam("product_id", _product_id);
        SetIntParam("add_gem_count", _add_gem_count);
        SetIntParam("price", _price);
        SetStrParam("receipt", _ios_receipt);
        SetStrParam("signed_data", _android_signed_data);
        SetStrParam("signature", _android_signature);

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

        // Both values are read whatever the error id is, so result_gem_count is overwritten even
        // when result_error is nonzero. Key "01" holds the error and "00" the gem count.
        result_error = (int)data["data"]["01"];
        result_gem_count = (int)data["data"]["00"];

        return ret;
    }
    #endregion
}
