/*
 * Shows the player's equipment of one kind as a paged grid of icons, with kind tabs, a sort menu
 * and an optional multi-select checkbox mode, and adds generic in-place array sort helpers.
 * Callers configure the screen through the Init methods, which write static fields, so settings
 * must be made before Start runs and stay in place for later instances until overwritten. Awake
 * builds a fixed set of icons whose count is the page size, and Start lays out the tabs, copies
 * the initial checks and calls Func_ReloadPage. Func_ReloadPage fetches, filters and sorts the
 * items for the current tab and sort, and PageUpdate writes one page of them into the icons. Icon
 * taps go through TouchIcon or HoldIcon to the registered callbacks, and the page is then reloaded
 * so its state is redrawn.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Sorts an array in place by keys taken from each element; in the two-key versions the letters
/// give the direction of the first and second key, A ascending and D descending, and the second key
/// only breaks ties in the first. Array.Sort is not stable, so elements whose keys all compare
/// equal may end up in any order.
/// </summary>
public static class ArrayExtensions
{
	public static void SortA<TSource, TResult>(this TSource[] array, Func<TSource, TResult> selector1) where TResult : IComparable
	{
		Array.Sort(array, (x, y) => selector1 (x).CompareTo (selector1 (y)));
	}
	public static void SortD<TSource, TResult>(this TSource[] array, Func<TSource, TResult> selector1) where TResult : IComparable
	{
		// Swapping x and y in the comparison reverses the order, giving descending keys.
		Array.Sort(array, (x, y) => selector1 (y).CompareTo (selector1 (x)));
	}

	public static void SortAA<TSource, TResult>(this TSource[] array, Func<TSource, TResult> selector1, Func<TSource, TResult> selector2) where TResult : IComparable
	{
		Array.Sort(array, (x, y) => {
			int result = selector1 (x).CompareTo (selector1 (y));
			
			if (result != 0) {
				return result;
			}
			
			return selector2 (x).CompareTo (selector2 (y));
		});
	}
	/// <summary>
	/// Example with rarity as the first key and id as the second: (5,3), (3,2), (5,1) sorts to
	/// (5,1), (5,3), (3,2), because rarity descends and id ascends within equal rarity.
	/// </summary>
	public static void SortDA<TSource, TResult>(this TSource[] array, Func<TSource, TResult> selector1, Func<TSource, TResult> selector2) where TResult : IComparable
	{
		Array.Sort(array, (x, y) => {
			int result = selector1 (y).CompareTo (selector1 (x));
			
			if (result != 0) {
				return result;
			}
			
			return selector2 (x).CompareTo (selector2 (y));
		});
	}
	public static void SortDD<TSource, TResult>(this TSource[] array, Func<TSource, TResult> selector1, Func<TSource, TResult> selector2) where TResult : IComparable
	{
		Array.Sort(array, (x, y) => {
			int result = selector1 (y).CompareTo (selector1 (x));
			
			if (result != 0) {
				return result;
			}
			
			return selector2 (y).CompareTo (selector2 (x));
		});
	}
	public static void SortAD<TSource, TResult>(this TSource[] array, Func<TSource, TResult> selector1, Func<TSource, TResult> selector2) where TResult : IComparable
	{
		Array.Sort(array, (x, y) => {
			int result = selector1 (x).CompareTo (selector1 (y));
			
			if (result != 0) {
				return result;
			}
			
			return selector2 (y).CompareTo (selector2 (x));
		});
	}
}


public class Seq_EquipBox : SeqBase 
{
	public UISprite bgSprite;
	public UIGrid tabGrid;
	public UIGrid itemGrid;
	public UILabel pageText;
	public UIButton okButton;
	public UIPopupList sortList;
	public UILabel capacityLabel;

///// init //////
	private string back_sequence_name = string.Empty;

	/// <summary>
	/// Pairs one on-screen icon with the item it currently shows; the icon is fixed for the life of
	/// the screen, while the item changes on each page update and is null for an empty slot.
	/// </summary>
	public class IconData
	{
		public IconData(EquipIcon icon)
		{
			this.icon = icon;
		}
		public ItemManager.ItemRow data{ get; private set; }
		public EquipIcon icon{ get; private set; }

		/// <summary>
		/// A null item hides the icon. The gray flag is rewritten only when a gray list is passed:
		/// items whose get_timing is in the list turn gray and all others are cleared, and with no
		/// list the flag is left as it was. dispType is not read here.
		/// </summary>
		public void SetData(ItemManager.ItemRow item, ItemSortType dispType, HashSet<int> grayItemList = null)
		{
			data = item;
			if(data != null) {
				icon.ShowManagedItem(data, data.IsNew());
				icon.label.pivot = UIWidget.Pivot.Left;
				icon.label.text = "Lv." + data.nowLevel();
				if(data.IsEquipping()) {
					icon.statusLabel.SetStatus(EquipIconStatusType.Equipping);
				} else {
					icon.statusLabel.RemoveStatus(EquipIconStatusType.Equipping);
				}
			} else {
				icon.HideItem();
			}

			//グレーチェック処理
			if(grayItemList != null) {
				if(data != null && grayItemList.Contains(data.get_timing)) {
					icon.IsGray = true;
				}
				else {
					icon.IsGray = false;
				}
			}
		}
	}
	/// <summary>
	/// When set, the back button goes to this named sequence instead of the base back behaviour.
	/// </summary>
	public void SetBackSequence(string _seq_name)
	{
		back_sequence_name = _seq_name;
	}
	public override void BackButton()
	{
		if (string.IsNullOrEmpty(back_sequence_name))
			base.BackButton();
		else
			SequenceManager.Instance.ChangeSequence( back_sequence_name, false );
	}
///////////////


	protected override void Awake()
	{
		base.Awake();
		
		//アイコン生成、コールバック登録、データ割り当て用リスト追加
		Transform parentIconTransform = itemGrid.transform;
		// Three rows of maxPerLine icons; this count becomes dispList.Count, the number of items
		// per page used by the paging math. data is declared inside the loop so each tap and hold
		// closure refers to its own slot.
		for(int i = 0; i < itemGrid.maxPerLine * 3; ++i) {
			EquipIcon icon = EquipIcon.Generate_LabelIcon(parentIconTransform);
			IconData data = new IconData(icon);
			icon.Init(()=>{TouchIcon(data);}, ()=>{HoldIcon(data);}, false);
			dispList.Add(data);
		}
		itemGrid.Reposition();

		// SortButton casts each entry's position to ItemSortType and Func_ReloadPage uses the sort
		// type as an index back into this list, so the entries must stay in the same order as that
		// enum.
		sortList.items = new List<string>(new string[]{
			"新着順",
			"旧着順",
			"ID小さい順",
			"レア度高い順",
			"レベル高い順",
			"攻撃力高い順",
			"防御力高い順",
			"重い順",
		});
	}

	///////////////////////// 初期化必須 /////////////////////////
	
	/// <summary>シーンに共通してつけておく名前</summary>
	private static string statusTitle;
	/// <summary>
	/// Settings live in static fields and outlive this instance; this resets the optional lists and
	/// the no-tab message but leaves tabs, callbacks and the check limit as they were.
	/// </summary>
	public void InitSceneTitle(string title)
	{
		//必須
		statusTitle = title;

		//必須ではない
		firstCheckedItemList = null;
		hideItemList = null;
		grayItemList = null;
		nonTabMessage = null;
	}
	
	
	/// <summary>武器からなにかに指定できるボタンが押された</summary>
	private static Action<IconData> touchIconEvent;
	/// <summary>武器からの装備が長押しされた</summary>
	private static Action<IconData> holdIconEvent;
	
	///<summary>SetCheckBoxModeで登録したコールバックを反映する</summary>
	public void InitIconButton(Action<IconData> touchEvent = null, Action<IconData> holdEvent = null)
	{
		// Null callbacks make TouchIcon and HoldIcon do nothing for non-gray icons.
		touchIconEvent = touchEvent;
		holdIconEvent = holdEvent;
	}
	public void TouchIcon(IconData icon)
	{
		// Gray icons are handled first and open the detail popup instead of the callback.
		// Otherwise the item gets Check before the callback runs, and the page is reloaded
		// afterwards so changes the callback made, such as a checkbox flip, are drawn.
		if(GrayTouchEvent(icon)) return;
		
		if(touchIconEvent == null) return;
		ItemManager.ItemRow item = icon.data;
		item.Check();
		touchIconEvent(icon);
		Func_ReloadPage();
	}
	public void HoldIcon(IconData icon)
	{
		if(GrayTouchEvent(icon)) return;
		
		if(holdIconEvent == null) return;
		ItemManager.ItemRow item = icon.data;
		item.Check();
		holdIconEvent(icon);
		Func_ReloadPage();

	}
	private bool GrayTouchEvent(IconData icon)
	{
		// Takes over the tap only when a gray list is set and this icon is gray, and then returns
		// true so the caller skips its own callback.
		if(grayItemList == null || !icon.icon.IsGray) return false;
		
		ItemManager.ItemRow item = icon.data;
		item.Check();
		Pop_ItemDetail.PopupFromSeqBase().Init_CheckStatus(new ItemManager.ItemRow[]{item});
		Func_ReloadPage();
		return true;
	}
	
	
	
	/// <summary>OK時の動作</summary>
	private static Action<HashSet<int>> okButtonCallback;
	
	//以下はボタンから使用する
	public bool IsCheckBoxMode {
		get {
			// Checkbox mode is on only when Start found an initial check list and created
			// checkingItems.
			return checkingItems != null;
		}
	}
	/// <summary>複数登録するときに選択できる上限数</summary>
	private static int checkMaxCnt;
	/// <summary>初期選択するデータ(一人もいない場合のみ)</summary>
	private static HashSet<int> firstCheckedItemList = null;
	/// <summary>前回選択した選択リスト(GetCheckedList呼び出しで)</summary>
	public static HashSet<int> prevCheckedItemList = null;
	///<summary>SetCheckBoxModeで登録したコールバックを反映する</summary>
	public void InitCheckBoxMode(int maxCnt, Action<HashSet<int>> okButtonEvent, params int[] defaultCheckItems)
	{
		// Passing no default items still yields an empty, non-null set, which is what turns on
		// checkbox mode at Start. prevCheckedItemList refers to this same set object.
		firstCheckedItemList = new HashSet<int>(defaultCheckItems);
		prevCheckedItemList = firstCheckedItemList;
		
		checkMaxCnt = maxCnt;
		
		//ここはOKボタンを押されたときのコールバック
		okButtonCallback = okButtonEvent;
		
		//チェックボックスモードの場合は、さっそくイベントを上書きする
		InitIconButton((icon)=>{Func_CheckBoxFlip(icon.data);},
		               (icon)=>{Pop_ItemDetail.PopupFromSeqBase().Init_CheckStatus(new ItemManager.ItemRow[]{icon.data});});
	}
	
	
	/// <summary>WEAPON,SHIELD,ARMOR,HELM</summary>
	private static HashSet<ItemData.ITEM_KIND> useTabs;
	/// <summary>WEAPON,SHIELD,ARMOR,HELM</summary>
	private static bool[] enableTabs = new bool[]{true,true,true,true};
	/// <summary>選択されたタブをフォーカスするために</summary>
	private static ItemData.ITEM_KIND nowTab = ItemData.ITEM_KIND.EQ_WEAPON;
	/// <summary>タブ表示は不要な場合に</summary>
	private static string nonTabMessage;
	/// <summary>アイテムの並び順</summary>
	private static ItemSortType nowSort = ItemSortType.New;
	
	//以下はボタンから使用する
	/// <summary>使用可能なタブを決める</summary>
	public void InitTabs(bool isWeaponTab, bool isShieldTab, bool isArmorTab, bool isHelmTab, ItemData.ITEM_KIND firstTab = ItemData.ITEM_KIND.NONE)
	{
		useTabs = new HashSet<ItemData.ITEM_KIND>();
		if(isWeaponTab)	useTabs.Add(ItemData.ITEM_KIND.EQ_WEAPON);
		if(isShieldTab)	useTabs.Add(ItemData.ITEM_KIND.EQ_SHIELD);
		if(isArmorTab)	useTabs.Add(ItemData.ITEM_KIND.EQ_ARMOR);
		if(isHelmTab)	useTabs.Add(ItemData.ITEM_KIND.EQ_HELM);

		// If firstTab is not among the enabled tabs, nowTab becomes whichever tab the set yields
		// first; with no tabs enabled nowTab keeps its previous value. Example: with only shield
		// and helm enabled and firstTab left as NONE, one of those two is focused.
		if(!useTabs.Contains(firstTab)) {
			foreach(ItemData.ITEM_KIND tab in useTabs) {
				nowTab = tab;
				break;
			}
		}
		else {
			nowTab = firstTab;
		}
		
		// Makes every tab clickable again, so SetTabsEnable has to come after this call to take
		// effect.
		for(int i = 0; i < enableTabs.Length; i++) {
			enableTabs[i] = true;
		}
	}

	public void SetTabsEnable(bool isWeaponTab, bool isShieldTab, bool isArmorTab, bool isHelmTab)
	{
		// Indexes 0 to 3 follow the weapon, shield, armor and helm order that Start uses when
		// reading this array.
		enableTabs[0] = isWeaponTab;
		enableTabs[1] = isShieldTab;
		enableTabs[2] = isArmorTab;
		enableTabs[3] = isHelmTab;
	}
	///<summary>InitTabs代わり</summary>
	public void InitNonTabMode(ItemData.ITEM_KIND usePage, string message = null)
	{
		// An empty tab set hides all four tabs at Start and fixes the screen on usePage; a
		// non-null message also hides the capacity label and is passed to the background.
		useTabs = new HashSet<ItemData.ITEM_KIND>();
		nowTab = usePage;
		nonTabMessage = message;
	}
	private static HashSet<int> hideItemList = null;
	private static HashSet<int> grayItemList = null;
	public void InitHideItemList(List<ItemManager.ItemRow> hideItems)
	{
		// Items are matched by get_timing, not by object.
		InitHideItemList(hideItems.ConvertAll(obj=>obj.get_timing).ToArray());
	}
	public void InitGrayItemList(List<ItemManager.ItemRow> grayItems)
	{
		InitGrayItemList(grayItems.ConvertAll(obj=>obj.get_timing).ToArray());
	}
	public void InitHideItemList(params int[] hideItems)
	{
		// Hidden items are dropped before sorting and paging, while gray items stay in the list
		// but are drawn gray and open the detail popup when tapped.
		hideItemList = new HashSet<int>(hideItems);
	}
	public void InitGrayItemList(params int[] grayItems)
	{
		grayItemList = new HashSet<int>(grayItems);
	}
	protected override void Start ()
	{
		base.Start ();
		
		// The count-over-capacity label is shown only outside no-tab mode.
		if(nonTabMessage == null) capacityLabel.text = string.Format("所持装備数：{0}/{1}", ItemManager.getEquipList().Count, HeroData.userData.item_capacity);
		else capacityLabel.cachedGameObject.SetActive(false);
		
		//POPしたときのタイトルの設定
		main.Instance.ShowTopStatus(false, statusTitle);
		main.Instance.ShowBackGround(true, nonTabMessage, "H014");
		// During these two tutorial steps the back button is disabled.
		if(TutorialManager.GetSequence == TutorialManager.SEQUENCE.DO_EQUIP || TutorialManager.GetSequence == TutorialManager.SEQUENCE.DO_ENHANCE) {
			main.Instance.BackButtonEnable(false);
		}
		
		// The first four children of the tab grid are taken as weapon, shield, armor and helm in
		// that order, so the grid needs at least four children arranged that way.
		List<Transform> tabChildren = tabGrid.GetChildList();
		tabList = new Dictionary<ItemData.ITEM_KIND, UISprite>();
		tabList.Add(ItemData.ITEM_KIND.EQ_WEAPON, tabChildren[0].GetComponent<UISprite>());
		tabList.Add(ItemData.ITEM_KIND.EQ_SHIELD, tabChildren[1].GetComponent<UISprite>());
		tabList.Add(ItemData.ITEM_KIND.EQ_ARMOR, tabChildren[2].GetComponent<UISprite>());
		tabList.Add(ItemData.ITEM_KIND.EQ_HELM, tabChildren[3].GetComponent<UISprite>());
		foreach(KeyValuePair<ItemData.ITEM_KIND, UISprite> pair in tabList) {
			// useTabs must have been set by InitTabs or InitNonTabMode before Start; tabs not in
			// it are hidden.
			bool isEnable = useTabs.Contains(pair.Key);
			pair.Value.gameObject.SetActive(isEnable);
			if(isEnable) {
				int enableByUnitId = -1;
				switch(pair.Key) {
				case ItemData.ITEM_KIND.EQ_WEAPON:
					enableByUnitId = 0;
					break;
				case ItemData.ITEM_KIND.EQ_SHIELD:
					enableByUnitId = 1;
					break;
				case ItemData.ITEM_KIND.EQ_ARMOR:
					enableByUnitId = 2;
					break;
				case ItemData.ITEM_KIND.EQ_HELM:
					enableByUnitId = 3;
					break;
				}
				if(enableByUnitId >= 0) {
					UIButton button = pair.Value.gameObject.GetComponent<UIButton>();
					if(button != null) {
						// A disabled tab stays visible, but its button stops responding and it and
						// its label are tinted grey with each color channel at 0x8E/255; enabled
						// tabs are reset to white.
						button.enabled = enableTabs[enableByUnitId];
					}
					UILabel label = pair.Value.gameObject.GetComponentInChildren<UILabel>();
					if(label != null) {
						if(enableTabs[enableByUnitId]) {
							label.color = new Color(1, 1, 1, 1);
							pair.Value.color = new Color(1, 1, 1, 1);
						}
						else {
							label.color = new Color(0x8E/255f, 0x8E/255f, 0x8E/255f, 1);
							pair.Value.color = new Color(0x8E/255f, 0x8E/255f, 0x8E/255f, 1);
						}
					}
				}
			}
		}
		tabGrid.Reposition();

		//チェックボックス対策
		if(firstCheckedItemList != null) {
			// Copied into a new set so toggling checks does not change firstCheckedItemList or
			// prevCheckedItemList.
			checkingItems = new HashSet<int>(firstCheckedItemList);
		}

		Func_ReloadPage();
	}

	///////////////////////// アイコンアクション /////////////////////////

	public ItemManager.ItemRow[] Func_NowPageEnableItems()
	{
		// Collects only the filled, non-gray slots of the current page, in display order.
		List<IconData> enableDataList = new List<IconData>();
		foreach(IconData data in dispList) {
			if(data.data == null) continue;
			if(data.icon.IsGray) continue;
			enableDataList.Add(data);
		}
		return enableDataList.ConvertAll(obj=>obj.data).ToArray();
	}
	public ItemManager.ItemRow[] Func_NowPageEnableItems(ItemManager.ItemRow first)
	{
		// Rotates the page so first leads and the rest follow with wrap-around. Example: [A,B,C,D]
		// with first C gives index 2 and returns [C,D,A,B]. If first is not found the index ends
		// at Length, the first pass subtracts Length back to 0, and the order is unchanged.
		ItemManager.ItemRow[] nowPageItems = Func_NowPageEnableItems();
		int firstItemIndex = -1;
		do {
			firstItemIndex++;
		} while(firstItemIndex < nowPageItems.Length && nowPageItems[firstItemIndex] != first);
		
		ItemManager.ItemRow[] sortedItems = new ItemManager.ItemRow[nowPageItems.Length];
		for(int i = 0; i < nowPageItems.Length; ++i) {
			if(i + firstItemIndex >= nowPageItems.Length) {
				firstItemIndex -= nowPageItems.Length;
			}
			sortedItems[i] = nowPageItems[i + firstItemIndex];
		}
		return sortedItems;
	}



	///////////////////////// チェックボックス /////////////////////////

	/// <summary>既にある場合は削除して、選択可能な場合は追加する</summary>
	public bool Func_CheckBoxFlip(ItemManager.ItemRow item)
	{
		// Unchecks the item if it is already checked; otherwise adds it only while under
		// checkMaxCnt, so at the limit the call changes nothing. Returns whether the item is
		// checked afterwards.
		if(checkingItems.Contains(item.get_timing)) {
			checkingItems.Remove(item.get_timing);
		}
		else if(checkingItems.Count < checkMaxCnt) {
			checkingItems.Add(item.get_timing);
		}
		return checkingItems.Contains(item.get_timing);
	}
	public static void Func_SetPrevCheckItems(params int[] checkItems)
	{
		prevCheckedItemList = new HashSet<int>(checkItems);
	}


	///////////////////////// 各アクション /////////////////////////
	
	public void OkButton()
	{
		// prevCheckedItemList then refers to the live checkingItems set. okButtonCallback must
		// have been set by InitCheckBoxMode.
		prevCheckedItemList = checkingItems;
		okButtonCallback(checkingItems);
	}
	public void WeaponTab()
	{
		ChangeTab(ItemData.ITEM_KIND.EQ_WEAPON, nowSort);
	}
	public void ShieldTab()
	{
		ChangeTab(ItemData.ITEM_KIND.EQ_SHIELD, nowSort);
	}
	public void ArmorTab()
	{
		ChangeTab(ItemData.ITEM_KIND.EQ_ARMOR, nowSort);
	}
	public void HelmTab()
	{
		ChangeTab(ItemData.ITEM_KIND.EQ_HELM, nowSort);
	}
	
	public void PrevPage()
	{
		// Wraps from page 1 to the last page; with a single page the target equals the current
		// page and nothing is redrawn.
		int nextPage = nowPage - 1;
		if(nextPage < 1) nextPage = maxPage;
		if(nextPage != nowPage) {
			PageUpdate(nextPage);
		}
	}
	public void NextPage()
	{
		int nextPage = nowPage + 1;
		if(nextPage > maxPage) nextPage = 1;
		if(nextPage != nowPage) {
			PageUpdate(nextPage);
		}
	}
	public void SortButton()
	{
		int index = sortList.items.IndexOf(sortList.value);
		ChangeTab(nowTab, (ItemSortType)index);
	}
	
	private void ChangeTab(ItemData.ITEM_KIND kind, ItemSortType sort)
	{
		// Switching tab or sort returns to page 1; repeating the current selection does nothing.
		if(nowTab != kind || nowSort != sort) {
			nowTab = kind;
			nowSort = sort;
			nowPage = 1;
			Func_ReloadPage();
		}
	}
	
///// sub ////
	private HashSet<int> checkingItems = null;
	
	private int nowPage = 1;
	private int maxPage;
	private List<ItemManager.ItemRow> itemList = new List<ItemManager.ItemRow>();
	private List<IconData> dispList = new List<IconData>();
	private Dictionary<ItemData.ITEM_KIND, UISprite> tabList;
	
	public void Func_ReloadPage()
	{
		//1. インベントリから種類分の装備一覧を取得
		itemList = ItemManager.getItemList(nowTab);
		if(hideItemList != null) {
			List<ItemManager.ItemRow> validItemList = new List<ItemManager.ItemRow>();
			foreach(ItemManager.ItemRow data in itemList) {
				if(!hideItemList.Contains(data.get_timing)) {
					validItemList.Add(data);
				}
			}
			itemList = validItemList;
		}
		//2. 表示用に並び変える
		itemList = ItemManager.Sort(itemList, nowSort, false);
		
		//3. いくつ表示できるか判定
		maxPage = (itemList.Count - 1) / dispList.Count + 1;
		
		//4. 更新
		foreach(KeyValuePair<ItemData.ITEM_KIND, UISprite> pair in tabList) {
			if(pair.Key == nowTab) {
				// The selected tab is drawn above the others, and the background takes the tab's
				// sprite name with Tab replaced by BG.
				pair.Value.depth = 3;
				string spriteName = pair.Value.spriteName;
				bgSprite.spriteName = spriteName.Replace("Tab", "BG");
			}
			else {
				pair.Value.depth = 1;
			}
		}
		sortList.value = sortList.items[(int)nowSort];
		// Keeps the current page in range when the list has shrunk, such as after a callback
		// removed items.
		if(nowPage > maxPage) nowPage = maxPage;
		PageUpdate(nowPage);
		// OK appears only in checkbox mode with at least one item checked.
		okButton.gameObject.SetActive(IsCheckBoxMode && checkingItems.Count >= 1);
	}

	private void PageUpdate(int page)
	{
		nowPage = page;

		//アイテム数分繰り返し
		for(int i = 0; i < dispList.Count; ++i) {
			// Example with 18 slots: on page 2, slot 0 shows item 18 and slot 17 shows item 35;
			// slots past the end of the list are emptied.
			int dataIndex = (page - 1) * dispList.Count + i;//1ページ目の最初はindex:0
			if(dataIndex < itemList.Count) {
				dispList[i].SetData(itemList[dataIndex], nowSort, grayItemList);
				
				//チェックボックスモード設定
				if(IsCheckBoxMode) {
					// Gray items never get a check box, checked items always show theirs so they
					// can still be unchecked at the limit, and unchecked items show an empty box
					// only while under checkMaxCnt.
					if(dispList[i].icon.IsGray) {
						dispList[i].icon.HideCheckBox();
					}
					else if(checkingItems.Contains(itemList[dataIndex].get_timing)) {//選択済みの場合は弱制限でも消さない
						dispList[i].icon.IsChecked = true;
					}
					else if(checkingItems.Count < checkMaxCnt) {//まだ選択できるなら表示
						dispList[i].icon.IsChecked = false;
					}
					else {//もう選択できないけど、最後のひとつから外したい場合がある
						dispList[i].icon.HideCheckBox();
					}
				}
			}
			else {
				dispList[i].SetData(null, nowSort);
			}
		}
		
		itemGrid.Reposition();
		
		pageText.text = string.Format("{0}/{1}", nowPage, maxPage);
	}

	public void SortListSound()
	{
		bool isOpenState = UIPopupList.isOpen;
		// Plays se098 while the popup is open and se099 otherwise.
		SoundUtil.soundUtil.PlaySe(isOpenState ? SoundUtil.SE.se098 : SoundUtil.SE.se099, false);
	}
	
	public void SortListCloseSound()
	{
		// Plays the closing sound only if the popup is still open when this is called.
		if(!UIPopupList.isOpen) return;
		SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se099, false);
	}
}
