/*
 * Receives the selected presents from the present box. It sends the chosen box ids with the
 * current orb, medal, meat, ticket and item state, plus a gem total that is sent for logging.
 * MakeData stores the server's value from key "00" in result_gem. The request hash is kept through
 * SystemSaveDataManager.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Linq;

using LitJson;

public class NwCmdPresentBoxGetItem : NwCmdBase {
  /// <summary>
  /// Stays -1 until a response is parsed. It is reset at the start of ExecCmd, before the tutorial
  /// check.
  /// </summary>
  public int result_gem = -1;

  public NwCmdPresentBoxGetItem() : base() {
  }

  //_get_box_id 選択してﾌﾟﾚｾﾞﾝﾄを受けとったPresentBoxのId
  public NwCmdBase.NwCmdRequestResult ExecCmd(int[] _get_box_id, List<Seq_PresentBox.PresentData> datas , bool _use_dafault_try_count = true) {
    result_gem = -1;
    if (TutorialManager.IsTutorial) {
      return NwCmdBase.NwCmdRequestResult.NotRequested_Tutorial;
    }
    int[] b_id          = _get_box_id;
    int orb             = HeroData.userData.orb;
    int medal           = HeroData.userData.medal;
    int medal_total     = HeroData.userData.medal_total;
    int meat_free       = ItemManager.getMeatItemCnt(false);
    int meat_pay        = ItemManager.getMeatItemCnt(true);
    int[] g_cnt         = ItemManager.getGachaTicketCounts();
    List<ItemManager.ItemRow> itemlist  = ItemManager.getItemList();
    // These are parallel arrays built in one order from one item list, so index k in each one
    // describes the same item.
    int[] i_m_id        = itemlist.ConvertAll<int>(delegate(ItemManager.ItemRow item){ return item.item_id; }).ToArray();
    int[] i_u_id        = itemlist.ConvertAll<int>(delegate(ItemManager.ItemRow item){ return item.get_timing; }).ToArray();
    int[] i_exp         = itemlist.ConvertAll<int>(delegate(ItemManager.ItemRow item){ return item.exp; }).ToArray();
    int[] i_flag        = itemlist.ConvertAll<int>(delegate(ItemManager.ItemRow item){ return (int)item.status; }).ToArray();
    // Sums the counts of presents whose item kind is GEM. For example, gem presents of 50 and 30
    // plus one other item give 80. The total is 0 when none of them are gems.
    int gem             = 0;
    foreach(Seq_PresentBox.PresentData one in datas){
      if (ItemData.IdToKind(one.item_id) == ItemData.ITEM_KIND.GEM){
        gem += one.count;
      }
    }

    Init(true, (_use_dafault_try_count ? -1 : 1), false);
    //コマンド用
    SetArrayParamEx("b_id", b_id);
    SetIntParam("orb", orb);
    SetIntParam("medal", medal);
    SetIntParam("medal_total", medal_total);
    SetIntParam("meat_free", meat_free);
    SetIntParam("meat_pay", meat_pay);
    SetArrayParamEx("g_cnt", g_cnt);
    SetArrayParamEx("i_m_id", i_m_id);
    SetArrayParamEx("i_u_id", i_u_id);
    SetArrayParamEx("i_exp", i_exp);
    SetArrayParamEx("i_flag", i_flag);
    //ログ用
    SetIntParam("gem", gem);
    Exec();
    return NwCmdBase.NwCmdRequestResult.Requested;
  }

  protected override int MakeData(LitJson.JsonData data, string original = null) {
    int ret = 0;

    result_gem    = (int)data["data"]["00"];

    return ret;
  }

  public override void SaveHash() {
    SystemSaveDataManager.SaveCommHash(hash);
  }
  public override void DeleteHash() {
    SystemSaveDataManager.DeleteCommHash();
  }
}
