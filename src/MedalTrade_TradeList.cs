/*
 * Lists the medal exchange offers five per page. Each row's button opens a detail popup with an
 * exchange button that sends the request and, on success, grants the item and refreshes the medal
 * count.
 */
using UnityEngine;
using System.Collections.Generic;
public class MedalTrade_TradeList : MedalTrade_ListBase 
{
	private List<MedalData.RowBonus> bonusList;


	protected override void InitList()
	{
		bonusList = new List<MedalData.RowBonus>(MedalData.bonus_list);
	}
	
	public override void Init()
	{
		base.Init();
		
		main.Instance.ShowBackGround(true, "どのアイテムと\n交換するのかえ？", "H009");
		main.Instance.ShowBottomMenu();
	}
	
	public override void BackButton()
	{
		parent.ChangeSequence("MyRoom");
	}

	public void TotalButton()
	{
		parent.Change(Seq_MedalTradeList.Status.TotalList);
	}
	
	protected override int maxPage{get{ return (bonusList.Count-1)/5+1; }}
	
	
	protected override void DispItem(MedalTradeListItem listItem, int index)
	{
		if(bonusList.Count <= index){ listItem.gameObject.SetActive(false); return; }
		listItem.gameObject.SetActive(true);
		
		MedalData.RowBonus bonus = bonusList[index];
		ItemData.Row item = ItemData.getRowData(int.Parse(bonus.swap_gift));
		listItem.Set(item, bonus.count ,bonus.swap_medal);
		listItem.button.Set("説明", () => {
			EquipDetail detail = Pop_ItemDetail.PopupFromSeqBase().Init_LibraryNonFlavor(true, item);
			
			//アイテム数対応
			if(bonus.count >= 2)
				detail.nowStatus.itemName.text += ("×" + bonus.count);
			
			// On success, the item is granted, the parent refreshes the medal count and the popup
			// closes. On failure, a warning returns the player to the title and the popup also
			// closes. The request carries the player's current medal count.
			detail.AddButton(EquipDetail.ButtonType.YES, string.Format("{0}枚と交換する",bonus.swap_medal), (icon)=> {
				//通信開始
				NwCmdMedalGetItem nwcmd = NwManager.Instance.GetCmd<NwCmdMedalGetItem>();
				nwcmd.SetCallBack(
					()=>{

						//報酬をGETする処理
						MedalData.receiveMedalItem(bonus);
						
						parent.MedalUpdate();
						
						detail.Close();
					} ,
					(error)=>{
						//失敗
						
						WarningManager.Instance.PopupWarning(string.Empty, "通信できませんでした。\nタイトル画面に戻ります"
						                                     , 0, true,(n)=> main.Instance.ToTitle());
						
						detail.Close();
					}
				);
				//メダル枚数を渡す
				nwcmd.ExecCmd(true , HeroData.userData.medal, true);
			} ,
				(icon) => {
				// Returns a message when the cost exceeds the medals held and null otherwise: with
				// 30 needed and 20 held, the message is returned.
				if(bonus.swap_medal > HeroData.userData.medal) return "メダルが足りません";
				else return null;
			} , SoundUtil.SE.SE_NON );
			// A second button closes without exchanging.
			detail.AddButton(EquipDetail.ButtonType.NO, "やめとく");
		},false );
	}

}
