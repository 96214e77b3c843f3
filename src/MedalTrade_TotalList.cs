/*
 * Lists all cumulative medal bonuses five per page, marks the ones already claimed, and switches
 * to the trade list or back to the room.
 */
using UnityEngine;
using System.Collections.Generic;
public class MedalTrade_TotalList : MedalTrade_ListBase
{
	public UILabel totalMedal;
	private List<MedalData.RowTotalBonus> bonusList;

	protected override void Awake()
	{
		base.Awake();
		
		// The label's inspector text is used as the format string, so it must contain {0} for the
		// total medal count.
		totalMedal.text = string.Format(totalMedal.text, HeroData.userData.medal_total);
		
	}
	
	protected override void InitList()
	{
		bonusList = new List<MedalData.RowTotalBonus>(MedalData.total_bonus_list);
	}
	
	public override void Init()
	{
		base.Init();
		
		main.Instance.ShowBackGround(true, null, "H014");
	}

	public override void BackButton()
	{
		parent.ChangeSequence("MyRoom");
	}
	
	public void TradeButton()
	{
		parent.Change(Seq_MedalTradeList.Status.TradeList);
	}
	
	/// <summary>
	/// With integer division, 12 entries give 11/5+1 = 3 pages, and an empty list gives 1.
	/// </summary>
	protected override int maxPage{get{ return (bonusList.Count-1)/5+1; }}
	
	
	protected override void DispItem(MedalTradeListItem listItem, int index)
	{
		if(bonusList.Count <= index){ listItem.gameObject.SetActive(false); return; }
		listItem.gameObject.SetActive(true);
		
		MedalData.RowTotalBonus bonus = bonusList[index];
		ItemData.Row item = ItemData.getRowData(int.Parse(bonus.total_gift));
		listItem.Set(item, bonus.count ,bonus.total_medal);
		
		string buttonName = "説明";
		string spriteName = "button04_Red_DZ";
		// Claimed bonuses show a blue "済" button and the rest a red "説明" button; both open the
		// detail popup.
		if(MedalData.IsReceiptedTotalBonus(bonus)){ buttonName = "済"; spriteName = "button04_Blue_DZ"; }
		
		// bonus and item are captured per row, so each button describes its own entry.
		listItem.button.Set(buttonName, () => {
			EquipDetail pop = Pop_ItemDetail.PopupFromSeqBase().Init_LibraryNonFlavor(true, item);
			
			//アイテム数対応
			if(bonus.count >= 2)
				pop.nowStatus.itemName.text += ("×" + bonus.count);
		},false , spriteName );
	}
}
