/*
 * Fetches the present box list from the server and unpacks it into present_box, one Present per
 * response entry. ExecCmd empties the list first. During a tutorial it returns
 * NotRequested_Tutorial without sending; otherwise it calls Init and then Exec. MakeData parses
 * the raw response text with MiniJSON and rebuilds the list from the entries under "data".
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// プレゼントボックス
/// </summary>
public class NwCmdPresentBoxGetList : NwCmdBase
{
    /// <summary>
    /// プレゼント情報
    /// </summary>
    public List<Present> present_box = new List<Present>();
    /// <summary>
    /// プレゼント情報
    /// </summary>
    public class Present
    {
        /// <summary>
        /// id
        /// </summary>
        public int id = -1;
        /// <summary>
        /// アイテムマスターID
        /// </summary>
        public int item_mst_id = -1;
        /// <summary>
        /// アイテム個数
        /// </summary>
        public int item_count = -1;
        /// <summary>
        /// 件名
        /// </summary>
        public string title = string.Empty;
        /// <summary>
        /// 説明
        /// </summary>
        public string description = string.Empty;
        /// <summary>
        /// 受け取り期限
        /// </summary>
        public string present_date = string.Empty;
    }

    #region メソッド

    /// <summary>
    /// コマンド実行
    /// </summary>
    public NwCmdRequestResult ExecCmd(bool _show_error, bool _use_dafault_try_count = true)
    {
        // データ初期化
        present_box.Clear();

        // The list is cleared before this check, so a call made during a tutorial leaves
        // present_box empty.
        if (TutorialManager.IsTutorial)
        {
            return NwCmdRequestResult.NotRequested_Tutorial;
        }

        // Init gets -1 when _use_dafault_try_count is true and 1 otherwise; every ExecCmd in these
        // commands maps it the same way.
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

        // A new list replaces the one ExecCmd cleared, so a reference to present_box taken before
        // the response still points at the old, empty list.
        present_box = new List<Present>();
        // The original text is parsed with MiniJSON, which returns whole numbers as boxed long;
        // that is why the fields below are cast with (int)(long).
        Dictionary<string, object> json = MiniJSON.Json.Deserialize(original) as Dictionary<string, object>;
        Dictionary<string, object> _data = json["data"] as Dictionary<string, object>;

        // Entries are keyed by two-digit indices, so the keys must run from "00" to Count-1
        // without gaps. With 3 entries the keys read are "00", "01" and "02"; a gap throws
        // KeyNotFoundException.
        for (int i = 0, max = _data.Count; i < max; ++i)
        {
            Present work = new Present();

            string key1 = string.Format("{0:D2}", i);
            Dictionary<string, object> pData = _data[key1] as Dictionary<string, object>;

            work.id = (int)(long)pData["00"];
            work.item_mst_id = (int)(long)pData["01"];
            work.item_count = (int)(long)pData["02"];
            work.title = pData["03"].ToString();
            work.description = pData["04"].ToString();
            work.present_date = pData["05"].ToString();

            present_box.Add(work);
        }

        return ret;
    }

    #endregion
}
