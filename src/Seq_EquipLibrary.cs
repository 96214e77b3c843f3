/*
 * Shows a paged equipment catalogue with four kind tabs and a name search. Awake builds one fixed
 * pool of icon slots and opens the weapon tab. Tab, search and paging calls then pass through
 * ChangeTab, ReloadPage and PageUpdate, which share nowTab, nowSearch, nowPage, maxPage and the
 * filtered itemList. ReloadPage rebuilds and filters the list and recomputes the page count, while
 * PageUpdate only rebinds the existing slots to one slice of that list. Two debug toggles reveal
 * every item or swap in the full item list, and each is followed by a reload.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Seq_EquipLibrary : SeqBase
{
	public UISprite bgSprite;
	public UIGrid tabGrid;
	public UIGrid itemGrid;

	public UILabel searchText;
	public UILabel pageText;

	Dictionary<ItemData.ITEM_KIND, UISprite> tabList;

	ItemData.ITEM_KIND nowTab;
	string nowSearch;
	int nowPage;
	int maxPage;

	/// <summary>
	/// Pairs one pooled icon with the row it currently shows. A null row hides the icon, and an
	/// unknown item shows as a question mark unless debug_allOpen is set.
	/// </summary>
	class IconData
	{
		public IconData(EquipIcon icon){
			this.icon = icon;
		}
		public EquipIcon icon {get; private set;}
		public ItemData.Row data {get; private set;}

		public void SetData(ItemData.Row equip, bool debug_allOpen = false){
			data = equip;
			if (data != null){
				if (debug_allOpen || ItemManager.IsKnownItem(data.item_id)) {
					icon.ShowItem(equip.item_id, false);
				}
				else {
					icon.ShowQuestion(equip.item_id, false);
				}
			}
			else {
				icon.HideItem();
			}
		}
	}

	public GameObject[] go_debug_buttons;

	List<ItemData.Row> itemList = new List<ItemData.Row>();
	List<IconData> dispList = new List<IconData>();

	/// <summary>
	/// Passed to SetData on every page update so that all entries display as known.
	/// </summary>
	bool allOpen = false;

	/// <summary>
	/// When set, ReloadPage replaces the kind list with getItemList(false), and TouchIcon skips
	/// Flip on the detail popup.
	/// </summary>
	bool allItemMode = false;

	protected override void Awake()
	{
		base.Awake();
		if (NwConfig.is_debug_mode) {
			foreach (GameObject go in go_debug_buttons) {
				if (null != go) {
					go.SetActive(true);
				}
			}
		}


		// NONE differs from every tab kind, so the WeaponTab call at the end of Awake passes
		// ChangeTab's change check and loads the first page.
		nowTab = ItemData.ITEM_KIND.NONE;
		searchText.text = string.Empty;
		nowSearch = string.Empty;
		nowPage = 1;

		// アイコン生成
		Transform parent = itemGrid.transform;
		// Three rows of maxPerLine slots make one page, and dispList.Count is the page size used
		// by the paging math; for example, 4 per line gives 12 slots.
		for (int i = 0; i < itemGrid.maxPerLine * 3; i++) {
			EquipIcon icon = EquipIcon.Generate_DefaultIcon(parent);
			var work = new IconData(icon);
			// work is declared inside the loop body, so each lambda captures its own slot.
			icon.Init(() => TouchIcon(work));
			dispList.Add(work);
		}

		itemGrid.Reposition();

		main.Instance.ShowTopStatus(false, "装備図鑑");
		main.Instance.ShowBackGround(true, null, "H014");

        // Tab sprites are taken by child order, so the tab grid's first four children must be
        // weapon, shield, armor and helm, in that order.
        if (tabList == null)
        {
            List<Transform> tList = tabGrid.GetChildList();
            tabList = new Dictionary<ItemData.ITEM_KIND, UISprite>();
            tabList.Add(ItemData.ITEM_KIND.EQ_WEAPON, tList[0].GetComponent<UISprite>());
            tabList.Add(ItemData.ITEM_KIND.EQ_SHIELD, tList[1].GetComponent<UISprite>());
            tabList.Add(ItemData.ITEM_KIND.EQ_ARMOR, tList[2].GetComponent<UISprite>());
            tabList.Add(ItemData.ITEM_KIND.EQ_HELM, tList[3].GetComponent<UISprite>());
        }
        WeaponTab();
    }

    void TouchIcon(IconData icon){
		// Looks the row up again by item_id and opens the detail popup with that single row.
		ItemData.Row itemRow = ItemData.getRowData(icon.data.item_id);
		var popup = Pop_ItemDetail.PopupFromSeqBase();
		popup.Init_Library(new ItemData.Row[] { itemRow });
		if (allItemMode == false)
		{
			popup.Flip();
		}
	}

	public void WeaponTab() {
		ChangeTab(ItemData.ITEM_KIND.EQ_WEAPON, nowSearch);
	}
	public void ShieldTab() {
		ChangeTab(ItemData.ITEM_KIND.EQ_SHIELD, nowSearch);
	}
	public void ArmorTab() {
		ChangeTab(ItemData.ITEM_KIND.EQ_ARMOR, nowSearch);
	}
	public void HelmTab() {
		ChangeTab(ItemData.ITEM_KIND.EQ_HELM, nowSearch);
	}

	/// <summary>
	/// Wraps from page 1 to maxPage. With a single page the new page equals the current one, so
	/// nothing is redrawn.
	/// </summary>
	public void PrevPage() {
		var newPage = nowPage - 1;
		if (newPage < 1) {
			newPage = maxPage;
		}
		if (newPage != nowPage) {
			PageUpdate (newPage);
		}
	}
	public void NextPage() {
		var newPage = nowPage + 1;
		if (newPage > maxPage) {
			newPage = 1;
		}
		if (newPage != nowPage) {
			PageUpdate (newPage);
		}
	}

	public void SearchButton() {
		ChangeTab(nowTab, searchText.text);
	}

	/// <summary>
	/// The label is always reset to search. The list is reloaded only when the tab or the search
	/// text changed, and the page goes back to 1 in that case.
	/// </summary>
	void ChangeTab (ItemData.ITEM_KIND kind, string search) {
		searchText.text = search;
		if (nowTab != kind || nowSearch != search) {
			nowTab = kind;
			nowSearch = search;
			nowPage = 1;
			ReloadPage();
		}
	}

	public void ReloadPage(){
		// Any other kind, such as NONE, leaves itemList as it was.
		switch (nowTab) {
		case ItemData.ITEM_KIND.EQ_WEAPON:
			itemList = ItemData.getArmsList().ConvertAll<ItemData.Row>(src => ItemData.getRowData (src.item_id));
			break;
		case ItemData.ITEM_KIND.EQ_ARMOR:
			itemList = ItemData.getArmorList().ConvertAll<ItemData.Row>(src => ItemData.getRowData (src.item_id));
			break;
		case ItemData.ITEM_KIND.EQ_SHIELD:
			itemList = ItemData.getShieldList().ConvertAll<ItemData.Row>(src => ItemData.getRowData (src.item_id));
			break;
		case ItemData.ITEM_KIND.EQ_HELM:
			itemList = ItemData.getHelmList().ConvertAll<ItemData.Row>(src => ItemData.getRowData (src.item_id));
			break;
		}

		if (allItemMode == true){
			itemList = ItemData.getItemList(false);
		}

		// 検索の絞込み
		var newList = new List<ItemData.Row>();
		foreach (var item in itemList)
		{
			ItemData.Row itemRow = ItemData.getRowData(item.item_id);
			// An empty search matches every name, because Contains with an empty string is true.
			// Rows whose get_timing is 100 are always left out.
			if (itemRow.item_name.Contains(nowSearch) && itemRow.get_timing != 100)
			{
				newList.Add(item);
			}
		}
		itemList = newList;

		// Rounds up, with a floor of one page: with 12 slots, 0 items gives (-1)/12+1 = 1 because
		// C# integer division truncates toward zero, 12 items give 1 and 13 give 2.
		maxPage = (itemList.Count - 1) / dispList.Count + 1;

		// Tab
		foreach (var pair in tabList) {
			if (pair.Key == nowTab) {
				pair.Value.depth = 3;
				string spriteName = pair.Value.spriteName;
				bgSprite.spriteName = spriteName.Replace("Tab", "BG");
			} else {
				pair.Value.depth = 1;
			}
		}

		PageUpdate(nowPage);
	}

	void PageUpdate(int page) {
		nowPage = page;
		for (int i=0; i < dispList.Count; i++) {
			// 配置に対するデータのインデックス
			var dataIndex = (page - 1) * dispList.Count + i;
			if (dataIndex < itemList.Count) {
				dispList [i].SetData (itemList [dataIndex], allOpen);
			} else {
				dispList [i].SetData (null);
			}
		}
		pageText.text = string.Format ("{0}/{1}", nowPage, maxPage);
	}

	//==============================
	// Debug
	
	public void Debug_OpenClose() {
		_debug_OpenClose ();
	}

	void _debug_OpenClose () {
		allOpen = !allOpen;
		ReloadPage ();
	}

	public void Debug_ItemLib() {
		allItemMode = !allItemMode;
		ReloadPage ();
	}
}
