/*
 * Restores a user's account data from the server using a recovery hash and applies it to the
 * running game. ExecCmd sends the hash as recover_hash unless a tutorial is running. MakeData
 * reads an error id first. Only when that id is 0 does it unpack the currency counts and five
 * index-keyed arrays, copy the gem, orb and medal values into HeroData.userData, pass the item,
 * meat and gacha data to ItemManager, and finally save status through SaveDataManager.
 */
using LitJson;

public class NwCmdRecovery : NwCmdBase
{
    /// <summary>
    /// エラーID
    /// </summary>
    public int responce_error = 0;

    /// <summary>
    /// 装備数
    /// </summary>
    public int equip_box_max = 0;

    /// <summary>
    /// ジェム
    /// </summary>
    public int gem = 0;

    /// <summary>
    /// オーブ
    /// </summary>
    public int orb = 0;

    /// <summary>
    /// メダル
    /// </summary>
    public int medal = 0;

    /// <summary>
    /// トータルメダル
    /// </summary>
    public int medal_total = 0;

    /// <summary>
    /// 無償冒険肉
    /// </summary>
    public int meat_free = 0;

    /// <summary>
    /// 有償冒険肉
    /// </summary>
    public int meat_pay = 0;

    /// <summary>
    /// ガチャ回数
    /// </summary>
    public int[] gacha_count;

    /// <summary>
    /// アイテムマスタID
    /// </summary>
    public int[] item_mst_id;

    /// <summary>
    /// アイテムユニークID
    /// </summary>
    public int[] item_unq_id;

    /// <summary>
    /// アイテム強化値
    /// </summary>
    public int[] item_exp;

    /// <summary>
    /// アイテムフラグ
    /// </summary>
    public int[] item_flag;

    #region メソッド

    /// <summary>
    /// ユーザ情報復帰
    /// </summary>
    /// <param name="_use_dafault_try_count"></param>
    public NwCmdRequestResult ExecCmd(string _hash, bool _use_dafault_try_count = true)
    {
        // The reset comes before the tutorial check, so after a skipped call responce_error also
        // reads 0.
        responce_error = 0;

        if (TutorialManager.IsTutorial)
        {
            return NwCmdRequestResult.NotRequested_Tutorial;
        }

        Init(true, _use_dafault_try_count ? -1 : 1);

        this.SetStrParam("recover_hash", _hash);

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

        // Key "00" holds the error id. Any nonzero value leaves every other field and the game
        // state untouched, so they keep the values from any earlier response.
        responce_error = (int)data["data"]["00"];

        if( responce_error == 0 )
        {
            equip_box_max = (int)data["data"]["01"];
            gem = (int)data["data"]["02"];
            orb = (int)data["data"]["03"];
            medal = (int)data["data"]["04"];
            medal_total = (int)data["data"]["05"];
            meat_free = (int)data["data"]["06"];
            meat_pay = (int)data["data"]["07"];

            // Each key from "08" to "12" is an object keyed "00", "01", and so on, and its entry
            // count sets the array length. An object with 4 entries is read at keys "00" to "03";
            // a gap in the keys throws.
            gacha_count = new int[data["data"]["08"].Count];
            for (int i = 0; i < data["data"]["08"].Count; i++)
            {
                string key1 = string.Format("{0:D2}", i);
                gacha_count[i] = (int)data["data"]["08"][key1];
            }
            item_mst_id = new int[data["data"]["09"].Count];
            for (int i = 0; i < data["data"]["09"].Count; i++)
            {
                string key1 = string.Format("{0:D2}", i);
                item_mst_id[i] = (int)data["data"]["09"][key1];
            }
            item_unq_id = new int[data["data"]["10"].Count];
            for (int i = 0; i < data["data"]["10"].Count; i++)
            {
                string key1 = string.Format("{0:D2}", i);
                item_unq_id[i] = (int)data["data"]["10"][key1];
            }
            item_exp = new int[data["data"]["11"].Count];
            for (int i = 0; i < data["data"]["11"].Count; i++)
            {
                string key1 = string.Format("{0:D2}", i);
                item_exp[i] = (int)data["data"]["11"][key1];
            }
            item_flag = new int[data["data"]["12"].Count];
            for (int i = 0; i < data["data"]["12"].Count; i++)
            {
                string key1 = string.Format("{0:D2}", i);
                item_flag[i] = (int)data["data"]["12"][key1];
            }

            // Only gem, orb, medal and medal_total are written into HeroData.userData here.
            HeroData.userData.gem = gem;
            HeroData.userData.orb = orb;
            HeroData.userData.medal = medal;
            HeroData.userData.medal_total = medal_total;

            // The argument order differs from the response key order: unique ids (key "10") come
            // before master ids (key "09"). The exp and flag arrays follow in that order.
            ItemManager.SetBackupItems(this.item_unq_id, this.item_mst_id, this.item_exp, this.item_flag);
            // Meat and gacha counts go through a separate call after the items are set. saveStatus
            // comes last, after HeroData and ItemManager hold the restored values.
            ItemManager.AjustBackupItems(this.meat_free, this.meat_pay, this.gacha_count);

            // ユーザ情報保存
            SaveDataManager.saveStatus();
        }

        return ret;
    }
    #endregion
}
