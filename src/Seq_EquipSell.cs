/*
 * Builds the sale screen from the items checked in the equipment box. Start resolves each checked
 * get_timing value to an owned item, fills up to twelve icons and totals the sale price into
 * sellMoney. Tapping an icon reopens the box in check mode with the current picks. SellButton
 * confirms through the money-check screen before it grants orbs and removes the items.
 */
using UnityEngine;
using System.Collections.Generic;

public class Seq_EquipSell : SeqBase
{
	public UIGrid sellItemGrid;
	public UILabel haveOrb;
	public UIButton sellButton;

	List<ItemManager.ItemRow> sellItemList;
	int sellMoney;

	protected override void Awake()
	{
		base.Awake();
	}
	
	protected override void Start()
	{
		base.Start();

		// Copies the shared checked list. Its entries are matched against get_timing, not item_id.
		List<int> sellItems = new List<int>(Seq_EquipBox.prevCheckedItemList);

		List<ItemManager.ItemRow> myItems = ItemManager.getEquipList();
		sellItemList = new List<ItemManager.ItemRow>();
		sellMoney = 0;

		Transform parent = sellItemGrid.transform;
		// Twelve slots, the same cap that TouchIcon passes to InitCheckBoxMode. Only the first
		// twelve checked values are read, and empty slots show a question icon.
		for (int i=0; i < 12; i++){
			if (sellItems.Count > i) {
				// get_timingでitemRowを検索
				ItemManager.ItemRow item = myItems.Find(obj => obj.get_timing == sellItems[i]);

				EquipIcon icon = EquipIcon.Generate_DefaultIcon(parent);
				// item is declared in each iteration, so each long-press handler shows its own
				// item.
				icon.Init( TouchIcon, () => {
					Pop_ItemDetail.PopupFromSeqBase().Init_CheckStatus(new ItemManager.ItemRow[] { item });
				} );
				icon.ShowManagedItem(item, item.IsNew());

				sellItemList.Add (item);

				sellMoney += item.nowSellMoney();
			} else {
				EquipIcon icon = EquipIcon.Generate_DefaultIcon(parent);
				icon.Init( TouchIcon );
				icon.ShowQuestion(-1, true);
			}
		}

		haveOrb.text = string.Format("{0:#,0}個", HeroData.userData.orb);

		string text = string.Empty;
		// With nothing checked, the sell button is disabled and the confirmation can't be opened
		// with an empty list.
		if (sellItems.Count == 0) {
			text = "売りたい装備を\n選びなはれ";
			sellButton.isEnabled = false;
		}else{
			text = string.Format("オーブ\n{0}\nで引き取ってもええで", sellMoney);
		}

		main.Instance.ShowTopStatus(false, "装備売却");
		main.Instance.ShowBackGround(true, text, "H014");
	}

	public void TouchIcon() {
		ChangeSequence("EquipBox");
		Seq_EquipBox script = SequenceManager.Instance.CurSeq.GetComponent<Seq_EquipBox>();
		script.InitSceneTitle("装備売却");
		script.InitTabs(true, true, true, true);
		// Pre-checks the current picks by get_timing, allows at most 12, and the confirm callback
		// simply goes back.
		script.InitCheckBoxMode(12, hash => script.BackButton(), sellItemList.ConvertAll<int>(item => item.get_timing).ToArray());

		// 売却前なので売却金額ではなく,売れない装備がグレーアウト対象となる 09.17.14
		// 装備中も候補から外す様に修正
		List<ItemManager.ItemRow> gray_items = new List<ItemManager.ItemRow>();
		foreach (ItemManager.ItemRow euip_item in ItemManager.getEquipList()) {
			// Items with a negative sell price are grayed out, and equipped items are added to the
			// same gray list.
			if (euip_item.nowSellMoney() < 0) {
				gray_items.Add(euip_item);
			}
		}
		gray_items.AddRange(ItemManager.getEquippingItems());
		script.InitGrayItemList(gray_items);
    }

	public void SellButton() {
		ChangeSequence("MoneyCheck");
		Seq_MoneyCheck seq = SequenceManager.Instance.CurSeq as Seq_MoneyCheck;
		seq.Message(string.Format("オーブが\n{0:#,0}\n引き取るけど、\nホンマにええんやな？", sellMoney));
		seq.DetailWindow("現在のオーブ所持数", HeroData.userData.orb,
		                 "売却後のオーブ所持数", (HeroData.userData.orb + sellMoney));

		seq.AddButton(Seq_MoneyCheck.ButtonType.Yes, "お願いします", () => {
			// Orbs are added once for the whole total, then each item is removed and logged. The
			// shared checked list is cleared after saving, so the next visit starts with no picks.
			HeroData.addOrb(sellMoney);
			foreach (var item in sellItemList) {
				ItemManager.removeItem(item);
                GameLog.AddLog(GameLogType.Sell, item.item_id);
			}
			SaveDataManager.saveStatus();
			Seq_EquipBox.prevCheckedItemList.Clear();
            seq.BackSeq();
        }, SoundUtil.SE.se036);
        seq.AddButton(Seq_MoneyCheck.ButtonType.No, "お断りします", seq.BackSeq, SoundUtil.SE.SE_NA);
	}

	public override void BackButton()
	{
		Seq_KoARoom.EquipBox();
		SequenceManager.Instance.ForcePopSequence();
		SequenceManager.Instance.ForcePopSequence();
	}
}
