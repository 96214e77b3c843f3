/*
 * Fetches the item shop list and fills shopList with one ShopInfo per response entry. ExecCmd
 * clears the list and, outside a tutorial, calls Init and Exec. MakeData parses the raw response
 * with MiniJSON and appends each entry found under "data".
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// アイテム情報一覧
/// </summary>
public class NwCmdShopGetlist : NwCmdBase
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
        /// アイテムマスターID
        /// </summary>
        public int item_id = -1;
        /// <summary>
        /// 個数
        /// </summary>
        public int count = -1;
        /// <summary>
        /// 値段
        /// </summary>
        public int price = -1;
    }

    #region メソッド

    /// <summary>
    /// アイテム情報一覧取得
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

        // The original text is parsed with MiniJSON, which returns whole numbers as boxed long;
        // hence the (int)(long) casts below.
        Dictionary<string, object> json = MiniJSON.Json.Deserialize(original) as Dictionary<string, object>;
        Dictionary<string, object> _data = json["data"] as Dictionary<string, object>;

        // Count is read once. Entry keys must be contiguous two-digit strings starting at "00", so
        // 5 entries are read as "00" to "04", and a gap throws KeyNotFoundException.
        for (int i = 0, max = _data.Count; i < max; ++i)
        {
            ShopInfo work = new ShopInfo();

            string key1 = string.Format("{0:D2}", i);
            Dictionary<string, object> pData = _data[key1] as Dictionary<string, object>;

            // Within an entry, "03" is the item master id, "04" the count and "05" the price. Each
            // must be a whole number, or the unbox throws.
            work.id = (int)(long)pData["00"];
            work.name = pData["01"].ToString();
            work.confirm_txt = pData["02"].ToString();
            work.item_id = (int)(long)pData["03"];
            work.count = (int)(long)pData["04"];
            work.price = (int)(long)pData["05"];

            // Entries are appended to the list ExecCmd cleared. The list object itself is kept
            // rather than replaced, so references to shopList stay current.
            shopList.Add(work);
        }

        return ret;
    }
    #endregion
}
