/*
 * Base for paged medal lists that reuse five rows. Awake builds the rows, lets the subclass fill
 * its list and wires the page arrows; Init then shows page one. Subclasses supply the data through
 * InitList, the page count through maxPage, and each row's contents through DispItem.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class MedalTrade_ListBase : MedalTradeParts {
	public UIGrid listGrid;
	public UILabel pageLabel;
	public UIButton leftArrow;
	public UIButton rightArrow;
	private int nowPage = 0;
	private List<MedalTradeListItem> dispList;

	// Use this for initialization
	protected virtual void Awake () {
		GameObject prefab = Resources.Load("Prefabs/Room/MedalTradeListItem") as GameObject;
		Transform parent = listGrid.transform;
		
		//アイテムリスト
		dispList = new List<MedalTradeListItem>();
		for(int i=0; i < 5; i++)
		{
			GameObject listItem = Instantiate(prefab) as GameObject;
			TransformUtility.SetParent(listItem.transform, parent);
			dispList.Add(listItem.GetComponent<MedalTradeListItem>());
		}
		//リストを整列する
		listGrid.Reposition();
		
		//リストの初期化
		InitList();
		
		//ページ切り替えボタン
		if (maxPage <= 1)
		{
			// maxPage is read here, which is why InitList runs first; with a single page both
			// arrows are hidden.
			leftArrow.gameObject.SetActive(false);
			rightArrow.gameObject.SetActive(false);
		} 
		else
		{
			// The lambdas read nowPage at click time, and DispPage wraps any page that falls out
			// of range.
			EventDelegate.Set(leftArrow.onClick, () => { DispPage(nowPage-1); } );
			EventDelegate.Set(rightArrow.onClick, () => { DispPage(nowPage+1); } );
		}
	}

	public override void Init()
	{
		//初期ページを表示
		DispPage(1);
	}
	
	
	protected void DispPage(int page)
	{
		// Wraps around: page 0 goes to the last page, and one past the last page goes back to 1.
		if(page <= 0) page = maxPage;
		else if(page > maxPage) page = 1;
		nowPage = page;
		
		pageLabel.text = string.Format("{0}/{1}", page, maxPage);
		
		for(int i = 0; i < 5; i++)
		{
			// Page 2 covers indices 5 to 9, so DispItem must handle indices past the end of the
			// list.
			int index = (page-1)*5+i;
			DispItem(dispList[i], index);
		}
	}
	
	protected abstract int maxPage{get;}
	
	protected abstract void InitList();
	protected abstract void DispItem(MedalTradeListItem listItem, int index);
}
