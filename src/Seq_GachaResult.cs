using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows the drawn items as a grid of icons with their rarity labels. It plays a jingle for the top
/// rarity and opens the detail popup for the first item, whose background click fires once the
/// white fade-in ends. Both buttons that accept the result return to the gacha menu.
/// </summary>
public class Seq_GachaResult : SeqBase
{
    public UIGrid itemGrid;

	List<ItemManager.ItemRow> itemList = new List<ItemManager.ItemRow>();

	#region 初期化

	protected override void Awake()
	{
		base.Awake();

		//アイコンと名前を生成
		itemList = ItemManager.getNewItemListGacha();
		//意図して順番を作るなら、最初にIDでソート
		itemList = ItemManager.Sort(itemList, ItemSortType.ID);
		//次に、レアリティでソートしておき
		itemList = ItemManager.Sort(itemList, ItemSortType.Rare);

		Transform parent = itemGrid.transform;

		for (int i = 0; i < itemList.Count; i++)
		{
            // One icon per drawn item; tapping opens the detail popup for that icon's item.
            EquipIcon icon = EquipIcon.Generate_LabelIcon(parent);
            icon.ShowManagedItem(itemList[i], itemList[i].IsNew());
			icon.Init(() => TouchIcon(icon.nowStatus),null,false);
            icon.label.pivot = UIWidget.Pivot.Center;
            icon.label.text = itemList[i].getItemData().GetRarity().ToString();
        }
		itemGrid.Reposition();
	}
    
	protected override void Start()
	{
		base.Start();

		main.Instance.ShowTopStatus(false, "ガチャ結果一覧");

        //とりあえず、決め打ちで対応
        switch (itemList[0].getItemData().GetRarity())
        {
            case ItemData.Row.Rarity.R:
                SoundUtil.soundUtil.PlayJingle(SoundUtil.JINGLE.jingle001);
                break;
            case ItemData.Row.Rarity.S:
            case ItemData.Row.Rarity.SS:
                SoundUtil.soundUtil.PlayJingle(SoundUtil.JINGLE.jingle002);
                break;
            default: break;
        }

		Pop_ItemDetail popup = TouchIcon(itemList[0]);

		StartCoroutine(IEnums.WaitTime(0.5f, () => {}));

		FadeManager.Instance.Fade(FadeManager.FadeType.FADE_IN_WHITE, () =>
		{
			// After the 1.0-second fade, the popup's background click handlers run.
			EventDelegate.Execute(popup.backGround.onClick);
		}, 1.0f);
	}

	#endregion

	public Pop_ItemDetail TouchIcon(ItemManager.ItemRow item, bool isFlip = false)
	{
		Pop_ItemDetail popup = Pop_ItemDetail.PopupFromSeqBase();

		// The popup starts at the list entry whose get_timing matches the item, so the list can be
		// paged.
		EquipDetail detail = popup.Init_NowStatusAndFlavor(itemList.FindIndex(obj => obj.get_timing == item.get_timing), itemList.ToArray());

		// With two or more items a list button is added beside the accept button; a single item
		// gets only an OK button.
		if (itemList.Count >= 2)
		{
            detail.AddButton(EquipDetail.ButtonType.FOUR_3, "一覧", null);

			detail.AddButton(EquipDetail.ButtonType.FOUR_4, "納得", (icon) =>
			{
				detail.Close();

				BackButton();
			});

        }else
        {
            detail.AddButton(EquipDetail.ButtonType.OK, "納得", (icon) =>
            {
                detail.Close();
                BackButton();
            });
        }

		if (isFlip)
		{
			popup.Flip();
		}

		return popup;
	}

    public override void BackButton()
    {
		ChangeSequence("GachaMenu");
    }
}
