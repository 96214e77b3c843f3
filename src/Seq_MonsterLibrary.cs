/*
 * Shows a paged monster guide in which every row with a nonzero guide_flag gets a slot. A slot is
 * drawn in full when the player has met a monster sharing its data_num, and as a question-mark
 * placeholder otherwise. Encounters go into a static id set that Save and Load write to and read
 * from PlayerPrefs, whether or not this screen is open. Awake builds a fixed pool of icons and the
 * known list once. ReloadPage rebuilds the filtered, sorted entry list and the page count, and
 * PageUpdate maps the current page onto the icon pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class Seq_MonsterLibrary : SeqBase
{
	public UIGrid itemGrid;
	public UILabel searchText;
	public UILabel pageText;

	string nowSearch;
	int nowPage;
	int maxPage;

	List<EnemyData.Row> itemList = new List<EnemyData.Row>();
	List<EnemyData.Row> knownList = new List<EnemyData.Row>();
	/// <summary>
	/// Fixed pool of icon slots created in Awake; its Count is the page size used by every page
	/// calculation.
	/// </summary>
	List<IconData> dispList = new List<IconData>();

	private class IconData
	{
		public EnemyData.Row	data { get; private set; }
		public MonsterIcon		icon { get; private set; }

		public IconData(MonsterIcon icon)
		{
			this.icon = icon;
		}

		/// <summary>
		/// A null row hides the slot; otherwise know chooses between the full picture and the
		/// placeholder.
		/// </summary>
		public void SetData(EnemyData.Row data, bool know = false)
		{
			this.data = data;
			if( data != null ) {
				if( know ) {
					icon.ShowItem(data);
				}
				else {
					icon.ShowQuestion(data, false);
				}
			}
			else {
				icon.HideItem();
			}
		}
	}

	public GameObject[] go_debug_buttons;

	/// <summary>
	/// monster_id values the player has met, shared by every instance and kept across screens.
	/// </summary>
	static HashSet<int> knownMonster = new HashSet<int>();

	public static void Save()
	{
		// Each id is followed by a comma, so the string always ends with one; Load drops that
		// empty piece through RemoveEmptyEntries.
		var item = new System.Text.StringBuilder();
		foreach( var id in knownMonster ) {
			item.Append(id);
			item.Append(',');
		}
		Debug.Log( "monster_lib : " + item.ToString() );
		PlayerPrefs.SetString("known_monster_list", item.ToString());
	}

	public static void Load() {
		// Ids are added to the current set without clearing it first; a non-numeric piece makes
		// int.Parse throw.
		string[] ids = PlayerPrefs.GetString("known_monster_list", string.Empty).Split(new char[]{','}, System.StringSplitOptions.RemoveEmptyEntries);
		foreach( var item in ids ) {
			knownMonster.Add(int.Parse(item));
		}
	}

	public static void EncountMonster(int id__not_monster_id)
	{
		// Looks the row up through getEnemyFromIndex and records that row's monster_id, not the
		// argument itself.
		knownMonster.Add(EnemyData.getEnemyFromIndex(id__not_monster_id).monster_id);
	}

	public static void EncountMonster(EnemyData.Row enemy)
	{
		knownMonster.Add(enemy.monster_id);
	}

	public static int[] KnownMonsterIds()
	{
		return new List<int>(knownMonster).ToArray();
	}

	public static void RestoreKnownMonsterIds(int[] backup)
	{
		// Replaces the whole set; duplicate ids in backup collapse into one.
		knownMonster = new HashSet<int>(backup);
	}

	public static List<EnemyData.Row> getOpenEnemys(bool debug_allOpen = false) {
		List<EnemyData.Row> data_list = EnemyData.data_list;
		bool exist_known;
		List<EnemyData.Row> openEnemys = new List<EnemyData.Row>();
		List<EnemyData.Row> sameBaseEnemys = new List<EnemyData.Row>();
		foreach( var item in data_list ) {
			if( item.guide_flag != 0 ) {
				sameBaseEnemys.Add(item);
			}
		}
		// An entry is open when any row with the same data_num has a known monster_id. Example:
		// the entry has data_num 5, rows for monsters 10 and 11 also have data_num 5, and 11 is
		// known, so the entry is listed. With debug_allOpen every entry is open as long as
		// data_list has rows.
		foreach( var baseInfo in sameBaseEnemys ) {
			exist_known = false;
			List<EnemyData.Row> openEnemy = new List<EnemyData.Row>();
			foreach( var item in data_list ) {
				if( debug_allOpen || ( item.data_num == baseInfo.data_num && knownMonster.Contains(item.monster_id) ) ) {
					openEnemy.Add(item);
				}
			}
			exist_known = openEnemy.Count > 0;
			if( exist_known ) {
				openEnemys.Add(baseInfo);
			}
		}
		return openEnemys;
	}

	public static List<EnemyData.Row> getAllLibEnemys() {
		List<EnemyData.Row> data_list = EnemyData.data_list;
		List<EnemyData.Row> openEnemys = new List<EnemyData.Row>();
		foreach( var item in data_list ) {
			if( item.guide_flag != 0 ) {
				openEnemys.Add(item);
			}
		}
		return openEnemys;
	}

	bool allOpen = false;

	protected override void Awake()
	{
		base.Awake ();

		if( NwConfig.is_debug_mode ) {
			foreach( var item in go_debug_buttons ) {
				if( null != item ) {
					item.SetActive(true);
				}
			}
		}

		searchText.text = string.Empty;
		nowSearch = string.Empty;
		nowPage = 1;
		// knownList is computed only here and in Debug_OpenClose, so encounters recorded while the
		// screen is open do not change the icons.
		knownList = getOpenEnemys();
		var icon_prefab = Resources.Load<GameObject>("Prefabs/Common/MonsterIcon");
		// Page size is three grid rows, for example 15 icons when maxPerLine is 5.
		int dispNum = itemGrid.maxPerLine * 3;
		for( int i=0; i<dispNum; ++i ) {
			var icon = ( Instantiate(icon_prefab) as GameObject ).GetComponent<MonsterIcon>();
			icon.Init(TouchIcon);
			dispList.Add(new IconData(icon));
			itemGrid.AddChild(icon.transform);
		}
		itemGrid.Reposition();

		main.Instance.ShowTopStatus(false, "モンスター図鑑");
		main.Instance.ShowBackGround(true, null, "H014");

		ReloadPage();
	}

	public void TouchIcon(MonsterIcon self)
	{
		IconData iconData = dispList.Find((obj) => { return self == obj.icon; });
		var enemy = iconData.data;
		Pop_MonsterDetail.PopupFromSeqBase(enemy);
	}

	public void PrevPage()
	{
		int page = nowPage - 1;
		// Pages wrap around; with a single page the target equals nowPage and nothing is redrawn.
		if( page < 1 ) page = maxPage;
		if( page != nowPage ) {
			PageUpdate(page);
		}
	}

	public void NextPage()
	{
		int page = nowPage + 1;
		if( page > maxPage ) page = 1;
		if( page != nowPage ) {
			PageUpdate(page);
		}
	}

	public void SearchButtonTest()
	{
		if( searchText.text == "ん" ) {
			nowSearch = string.Empty;
		}
		else {
			nowSearch = "ん";
		}
		ReloadPage();
	}

	public void ReloadPage()
	{
		searchText.text = nowSearch;

		itemList = getAllLibEnemys();
		if( nowSearch != string.Empty ) {
			var _itemList = new List<EnemyData.Row>();
			foreach( var item in itemList ) {
				// Plain substring match on monster_name against the current search string.
				if( item.monster_name.Contains(nowSearch) ) {
					_itemList.Add(item);
				}
			}
			itemList = _itemList;
		}
		// Sorts by ascending guide_flag; List.Sort is not stable, so rows with equal guide_flag
		// have no fixed order.
		itemList.Sort(delegate (EnemyData.Row left, EnemyData.Row right) {
			return left.guide_flag - right.guide_flag;
		});

		// Ceiling division with at least one page. With 15 icons, 0 entries give (-1)/15+1 = 0+1 =
		// 1, 30 give 29/15+1 = 2, and 31 give 30/15+1 = 3.
		maxPage = (itemList.Count - 1) / dispList.Count + 1;

		// Keeps the current page valid when a search shrinks the list.
		if( nowPage > maxPage ) nowPage = maxPage;

		PageUpdate(nowPage);
	}

	private void PageUpdate(int page)
	{
		nowPage = page;

		for( int i=0; i<dispList.Count; ++i) {
			// Example: page 2 with 15 slots starts at index 15, and slots past the end of the list
			// are hidden.
			int index = ((page - 1) * dispList.Count) + i;
			if( index < itemList.Count ) {
				dispList[i].SetData(itemList[index], knownList.Contains(itemList[index]));
			}
			else {
				dispList[i].SetData(null);
			}
		}

		pageText.text = string.Format("{0}/{1}", nowPage, maxPage);
	}

	public void Debug_OpenClose()
	{
		allOpen = !allOpen;
		// Recomputes which entries count as known; while allOpen is set, all of them do.
		knownList = getOpenEnemys(allOpen);
		ReloadPage();
	}
}
