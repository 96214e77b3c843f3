/*
 * Fetches the gem product list and turns each response entry into a ShopInfo in shopList. ExecCmd
 * clears the list, skips the request during a tutorial, and otherwise calls Init and Exec.
 * MakeData walks the entries through the LitJson tree it receives instead of parsing the raw text
 * again.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 商品情報一覧
/// </summary>
public class NwCmdPurchaseGetlist : NwCmdBase
{
    /// <summary>
    /// ショップ情報
    /// </summary>
    public List<ShopInfo> shopList = new List<ShopInfo>();

    /// <summary>
    /// ショップ情報
    /// </summary>
    public class ShopInfo
    {
        /// <summary>
        /// id
        /// </summary>  
        public int id = -1;

        /// <summary>
        /// 品名
        /// </summary>        
        public string name = string.Empty;

        /// <summary>
        /// 購入確認文言
        /// </summary>        
        public string confirm_txt = string.Empty;

        /// <summary>
        /// ジェム獲得個数
        /// </summary>        
        public int count = -1;

        /// <summary>
        /// 値段（単位：円）
        /// </summary>        
        public int price = -1;

        /// <summary>
        /// 商品ID
        /// </summary>        
        public string product_id = string.Empty;
    }

    #region メソッド

    /// <summary>
    /// 商品情報一覧取得
    /// </summary>
    /// <param name="_use_dafault_try_count"></param>
    public NwCmdRequestResult ExecCmd(bool _use_dafault_try_count = true)
    {
        // データ初期化
        shopList.Clear();

        if (TutorialManager.IsTutorial)
        {
            return NwCmdRequestResult.NotRequested_Tutorial;
        }

        Init(true, _use_dafault_try_count ? -1 : 1);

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

        // data["data"].Count is evaluated again on each pass. Entries are looked up by two-digit
        // keys, so with 2 entries the loop reads "00" and "01", and a gap throws.
        for (int i = 0; i < data["data"].Count; i++)
        {
            string key1 = string.Format("{0:D2}", i);

            ShopInfo work = new ShopInfo();
            
            // The explicit (int) conversions on JsonData need integer values. Within an entry,
            // "03" is the gem count and "05" the product id string.
            work.id = (int)data["data"][key1]["00"];
            work.name = data["data"][key1]["01"].ToString();
            work.confirm_txt = data["data"][key1]["02"].ToString();
            work.count = (int)data["data"][key1]["03"];
            work.price = (int)data["data"][key1]["04"];
            work.product_id = data["data"][key1]["05"].ToString();

            // Entries are appended, and only ExecCmd clears shopList. A second response handled
            // without a new ExecCmd would add its entries after the first set.
            shopList.Add(work);
        }

        return ret;
    }
    #endregion
}
