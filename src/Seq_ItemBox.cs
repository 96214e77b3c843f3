/*
 * Shows the held items that are not equipment as a paged grid of icons, split into two tabs by
 * item kind. Awake builds a fixed pool of icon wrappers once. Func_ReloadPage rebuilds the grouped
 * item list from ItemManager, recomputes the page count, and updates the tab depths, background
 * and sort popup. PageUpdate then fills the pool with the slice of that list for the current page.
 * Tab and sort are static, so they carry over to the next time the screen opens, while the page
 * starts at 1 on each new instance. Touching an icon checks its rows, opens a detail popup and
 * reloads the page.
 */
using System.Collections.Generic;

public class Seq_ItemBox : SeqBase
{
	public UISprite bgSprite;
	public UIGrid tabGrid;
	public UIGrid itemGrid;
	public UILabel pageText;
	public UIPopupList sortList;


	/// <summary>
	/// Static, so it starts at the enum's zero value and then keeps the last choice across
	/// instances. It is used as an index into sortList.items, so its value must stay within the
	/// eight popup entries.
	/// </summary>
	private static ItemSortType nowSort;
	/// <summary>
	/// Static and starts at 1, the quest-item tab. 0 selects event items. It is also an index into
	/// tabList.
	/// </summary>
	private static int nowTab = 1;

	// ============================== //

	// アイテム情報リスト
	public class ItemRowList
	{
		/// <summary>
		/// This is the grouping key. For MEAT and MEAT_GEM rows it is 1100 instead of the row's own
		/// id, so all of those rows share one icon.
		/// </summary>
		public int item_id;
		/// <summary>
		/// Becomes true if any row in the group reports IsNew during Func_ReloadPage.
		/// </summary>
		public bool isNew;
		public List<ItemManager.ItemRow> list;

		public ItemRowList(int item_id)
		{
			this.item_id = item_id;
			this.list = new List<ItemManager.ItemRow>();
		}
	}

	// デバッグ用追加ボタンのオブジェクト
	public UnityEngine.GameObject go_debug_button;
	public UIInput debug_addItemId;


	// ============================== //


	private int nowPage = 1;
	/// <summary>
	/// Always at least 1, even when there are no items, so the page text never shows 0 pages.
	/// </summary>
	private int maxPage;

	/// <summary>
	/// Rebuilt from scratch on every Func_ReloadPage and ordered by item_id.
	/// </summary>
	private List<ItemRowList> itemList = new List<ItemRowList>();
	/// <summary>
	/// A fixed pool created in Awake. Its Count is the page size that PageUpdate and maxPage use.
	/// </summary>
	private List<IconData> dispList = new List<IconData>();

	/// <summary>アイコンクラスラッパー</summary>
	public class IconData
	{
		/// <summary>アイコンクラス</summary>
		public EquipIcon icon { get; private set; }
		/// <summary>アイコンに対応したアイテム情報リスト</summary>
		public ItemRowList data { get; private set; }

		/// <summary>アイコンクラスラッパークラスを生成します</summary>
		/// <param name="icon">アイコンクラス</param>
		public IconData(EquipIcon icon)
		{
			this.icon = icon;
		}

		/// <summary>アイコンを非表示にします</summary>
		public void HideData()
		{
			this.icon.HideItem();
		}

		/// <summary>アイテム情報リストを登録し、アイコンを表示します</summary>
		/// <param name="list">アイテム情報リスト</param>
		public void SetData(ItemRowList list)
		{
			this.data = list;
			// The icon shows the group's id and new mark, and its label shows how many rows were
			// grouped, for example "×3".
			this.icon.ShowItem(list.item_id, list.isNew);
			this.icon.label.pivot = UIWidget.Pivot.Right;
			this.icon.label.text = "×" + list.list.Count;
		}
	}


	// ============================== //


	protected override void Awake()
	{
		base.Awake();

		// DEBUG用アイテム追加ボタン
		if(NwConfig.is_debug_mode && null != go_debug_button)
		{
			go_debug_button.SetActive(true);
		}

		// アイテムBOXのアイコン初期化
		var tf = this.itemGrid.transform;
		// The pool holds three rows of the grid's line width. With maxPerLine 5 that gives 15
		// icons per page.
		for(var i=0; i<this.itemGrid.maxPerLine * 3; ++i)
		{
			// アイコンを生成してアイテム情報リストのラッパークラスに格納
			var icon = EquipIcon.Generate_LabelIcon(tf);
			// Each lambda captures its own wrapper, so a touch reports whatever group that icon
			// holds after the latest PageUpdate.
			var data = new IconData(icon);

			// アイコンのボタン情報を設定
			icon.Init(() =>
			{
				this.TouchIcon(data);
			}, null);

			// 格納した情報を表示リストに格納
			this.dispList.Add(data);
		}

		// グリッドを再配置
		this.itemGrid.Reposition();


		// ソートボタンのリストを設定
		this.sortList.items = new List<string> {
			"新着順",
			"旧着順",
			"ID小さい順",
			"レア度高い順",
			"レベル高い順",
			"攻撃力高い順",
			"防御力高い順",
			"重い順",
		};
	}

	protected override void Start()
	{
		base.Start();

		main.Instance.ShowTopStatus(false, "アイテムBOX");
		main.Instance.ShowBackGround(true, null, "H014");

		// Only the first two children are used: index 0 is the event tab and index 1 the quest
		// tab, matching nowTab. tabList must be filled before Func_ReloadPage, which loops over
		// it.
		var nowList = this.tabGrid.GetChildList();
		this.tabList = new List<UISprite>();
		this.tabList.Add(nowList[0].GetComponent<UISprite>());
		this.tabList.Add(nowList[1].GetComponent<UISprite>());
		this.tabGrid.Reposition();

		Func_ReloadPage();
	}

	/// <summary>アイテムアイコンタッチ時のイベント</summary>
	/// <param name="icon">対象アイテム情報リストのラッパークラス</param>
	public void TouchIcon(IconData icon)
	{
		// アイテム情報ページを開く、情報取得
		ItemRowList row = icon.data;
		// Every row in the touched group gets Check, and the reload at the end rebuilds isNew from
		// IsNew.
		foreach(var item in row.list){ item.Check(); }
		var info = Pop_ItemDetail.PopupFromSeqBase();
		// The detail popup shows master data for the group key, so the meat group shows id 1100.
		info.Init_Library(new ItemData.Row[]{ ItemData.getRowData(icon.data.item_id) });
		info.detail.AddButton(EquipDetail.ButtonType.OK, "確認", null);

		// アイテムBOXのページ更新
		Func_ReloadPage();
	}


	public void EventTab() { ChangeTab(0, nowSort); }
	public void ItemTab() { ChangeTab(1, nowSort); }

	public void PrevPage()
	{
		// Wraps around, so going back from page 1 lands on maxPage. With a single page newPage
		// equals nowPage and nothing is redrawn.
		var newPage = nowPage - 1;
		if(newPage < 1) { newPage = maxPage; }
		if(newPage != nowPage) { this.PageUpdate(newPage); }
	}

	public void NextPage()
	{
		var newPage = nowPage + 1;
		// Wraps from the last page back to page 1.
		if(maxPage < newPage) { newPage = 1; }
		if(newPage != nowPage) { this.PageUpdate(newPage); }
	}

	public void SortButton()
	{
		// The popup's visible text is turned back into an index and cast to ItemSortType, so the
		// string list order in Awake must match the enum order.
		this.ChangeTab(nowTab, (ItemSortType)sortList.items.IndexOf(sortList.value));
	}

	/// <summary>並び順・表示アイテム種別が変更されたときに呼ばれます</summary>
	/// <param name="kind">{0: イベントアイテム、1: クエストアイテム}</param>
	/// <param name="sort"></param>
	private void ChangeTab(int kind, ItemSortType sort)
	{
		// Does nothing when both values are unchanged. Otherwise it resets to page 1 before
		// reloading.
		if(nowTab != kind || nowSort != sort)
		{
			nowTab = kind;
			nowSort = sort;
			nowPage = 1;
			Func_ReloadPage();
		}
	}


	/// <summary>
	/// アイテムBOXのページを更新します
	/// </summary>
	public void Func_ReloadPage()
	{
		// 所持アイテムリスト
		var list_have = new List<ItemManager.ItemRow>();
		foreach(var row in ItemManager.getItemList())
		{
			// Rows that have equip data are left out, so equipment never appears here.
			if(null == row.getEquipData())
			{
				list_have.Add(row);
			}
		}

		var list_filted = new List<ItemManager.ItemRow>();
		// Tab 0 keeps only COLLECTION kinds and tab 1 keeps every other kind. Any other value
		// leaves the list unfiltered.
		switch(nowTab)
		{
		case 0:
			// イベントアイテム
			foreach(var item in list_have)
			{
				if(item.getKindType() == ItemData.ITEM_KIND.COLLECTION)
				{
					list_filted.Add(item);
				}
			}
			list_have = list_filted;
			break;

		case 1:
			// クエストアイテム
			foreach(var item in list_have)
			{
				if(item.getKindType() != ItemData.ITEM_KIND.COLLECTION)
				{
					list_filted.Add(item);
				}
			}
			list_have = list_filted;
			break;
		}

		// 同じアイテムを管理するためのリストを作成し、アレンジり済みアイテムリストを格納
		this.itemList.Clear();
		foreach(var item in list_have)
		{
			var item_id = item.item_id;
			switch(item.getKindType())
			{
			case ItemData.ITEM_KIND.MEAT:
			case ItemData.ITEM_KIND.MEAT_GEM:
				// MEAT and MEAT_GEM are folded into one group keyed 1100.
				item_id = 1100;
				break;
			}
			// A linear search per row that finds the existing group for this key, or creates one.
			var info = this.itemList.Find((obj) => obj.item_id == item_id);
			if(null == info)
			{
				info = new ItemRowList(item_id);
				this.itemList.Add(info);
			}
			info.list.Add(item);
			info.isNew |= item.IsNew();
		}

		// ID順に並び替える
		this.itemList.Sort((left, right) => left.item_id - right.item_id);

		// Example: 20 groups with 15 icons gives (19/15)+1 = 2. With 0 groups, -1/15 truncates to
		// 0, giving 1.
		this.maxPage = ((this.itemList.Count - 1) / this.dispList.Count) + 1;

		// タブの表示を変更
		for(var i=0; i<tabList.Count; ++i)
		{
			if(i == nowTab)
			{
				tabList[i].depth = 3;

				// 背景を変更
				var newName = tabList[i].spriteName;
				// The background sprite name comes from the active tab's sprite name by replacing
				// "Tab" with "BG" and "Long" with "Equip".
				bgSprite.spriteName = newName.Replace("Tab", "BG").Replace("Long", "Equip");
			}
			else
			{
				tabList[i].depth = 1;
			}
		}

		// プルダウンの表示を変更
		sortList.value = sortList.items[(int)nowSort];

		// 管理しているアイテム数が変更になった時に、ページが足りていない場合最後のページに変更
		if(nowPage > maxPage) { nowPage = maxPage; }
		// ページアップデート
		this.PageUpdate(nowPage);
	}

	private List<UISprite> tabList;

	/// <summary>ページを変更したときに呼ばれます</summary>
	/// <param name="page">新しいページ数</param>
	private void PageUpdate(int page)
	{
		this.nowPage = page;

		for(var i = 0; i < dispList.Count; ++i)
		{
			// Example: page 2 with 15 icons maps slot 0 to list index 15. Slots beyond the list
			// end are hidden.
			var index = (page - 1) * dispList.Count + i;

			if(index < itemList.Count)
			{
				// アイテム情報を1つ取得
				dispList[i].SetData(itemList[index]);
			}
			else
			{
				// リストの終端まで来たらアイコンを非表示
				dispList[i].HideData();
			}
		}
		itemGrid.Reposition();

		// Displayed as current over total, for example "2/3".
		this.pageText.text = string.Format("{0}/{1}", this.nowPage, this.maxPage);
	}


	// ============================== //
	// デバッグ用


	public void Debug_AddItem()
	{
		int item_id;
		// Adds one item only when the text parses as an int and master data exists for that id.
		// The status is saved whichever branch runs.
		if(int.TryParse(debug_addItemId.value, out item_id))
		{
			if(null != ItemData.getRowData(item_id))
			{
				ItemManager.addItem(item_id, 1);
				Func_ReloadPage();
			}
			else
			{
				UnityEngine.Debug.LogWarning("[" + item_id + "]はitem.csvに存在しないIDです。");
			}
		}
		else
		{
			UnityEngine.Debug.LogWarning("[" + debug_addItemId.value + "]は数値じゃないです。");
		}

		SaveDataManager.saveStatus();
	}
}
