/*
 * Shows the next reached cumulative medal bonus and claims it. Init builds the icons once, takes
 * the first reached bonus, and shows the equipment panel or the item panel depending on whether
 * the gift id has equipment data. BackButton sends the claim. On success it grants and saves the
 * item, then returns to this screen while the medal alert flag is still on, or goes to the trade
 * list otherwise. On failure it sends the player back to the title.
 */
using UnityEngine;
public class MedalTrade_TotalBonus : MedalTradeParts 
{
	private bool isInitialized = false;
	private MedalData.RowTotalBonus nowBonus;
	public EquipDetailStatus equipStatus;
	public EquipDetailStatus itemStatus;
	private bool is_click_get_button = false;

	public override void Init()
	{
		if(! isInitialized)
		{
			itemStatus.IconGenerate( new Vector3(-285f, -50f, 0f), 160);
			equipStatus.IconGenerate( new Vector3(-285f, -50f, 0f), 160);
			isInitialized = true;

		}
		nowBonus = MedalData.getReachingTotalBonus(true)[0];
		
		// The [ffdd68]…[-] markup colours the medal count.
		main.Instance.ShowBackGround(true, string.Format("通算[ffdd68]{0}[-]枚の\n褒美を授けるぞよ", nowBonus.total_medal), "H009", null, null, 0, null, false);
		main.Instance.ShowBottomMenu(true, false);
		
		int gift_id = int.Parse(nowBonus.total_gift);
		ItemData.EquipData erow = ItemData.getEquipData(gift_id);
		if( null != erow )
		{
			itemStatus.gameObject.SetActive(false);
			equipStatus.gameObject.SetActive(true);
			equipStatus.Init(gift_id);
		}
		else 
		{
			itemStatus.gameObject.SetActive(true);
			equipStatus.gameObject.SetActive(false);
			itemStatus.Init(gift_id);
			
			//アイテム数対応
			if(nowBonus.count >= 2)
			itemStatus.itemName.text += ("×" + nowBonus.count);
		}
		
		// Re-arms the claim guard for each bonus shown.
		is_click_get_button = false;
	}
	
	public override void BackButton()
	{
		// Ignores repeated presses, so only one claim request is sent per Init.
		if ( is_click_get_button ) return ;
		
		is_click_get_button = true;
		
		//通信開始
		NwCmdMedalGetTotalBonus nwcmd = NwManager.Instance.GetCmd<NwCmdMedalGetTotalBonus>();
		nwcmd.SetCallBack(
			()=>{
				//報酬をGETする処理
				ItemData.Row item = MedalData.receiveTotalItem(nowBonus);
				
				//セーブ
				SaveDataManager.saveStatus();
				
				if (FlagManager.GetOtherFlag(OtherFlagList.NewAlert_Medal) == true)
				{
					parent.Change(Seq_MedalTradeList.Status.TotalBonus);
				} 
				else
				{
					parent.Change(Seq_MedalTradeList.Status.TradeList);
				}
			} ,
			(error)=>{
				//失敗
				WarningManager.Instance.PopupWarning(string.Empty, "通信できませんでした。\nタイトル画面に戻ります"
				                                     , 0, true,(a)=> main.Instance.ToTitle());
			}
		);
		nwcmd.ExecCmd(true, nowBonus.total_id, true);
	}
}
