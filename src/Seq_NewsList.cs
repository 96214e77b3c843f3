/*
 * Lists news entries in a scroll list, marks the unread ones, and opens each in a web view popup
 * when tapped. Read ids are stored in PlayerPrefs as an underscore-separated string. The static
 * helpers read that string or add one id to it, while the instance keeps a set loaded in Awake and
 * trims it on every Save.
 */
using UnityEngine;
using System.Collections.Generic;

public class Seq_NewsList : SeqBase
{
	public Transform buttonBase;

	List<NwCmdGetNews.NewsInfo> buttonData;
	HashSet<int> viewedNews;

	public static int[] viewedNewsIds()
	{
		List<int> viewedIds = new List<int>();
		// Trailing underscores left by the writers are dropped by RemoveEmptyEntries; a
		// non-numeric piece makes int.Parse throw.
		string[] viewedNews = PlayerPrefs.GetString("viewed_news_list", string.Empty).Split(new char[]{'_'}, System.StringSplitOptions.RemoveEmptyEntries);
		foreach( var item in viewedNews ) {
			viewedIds.Add(int.Parse(item));
		}
		return viewedIds.ToArray();
	}

	public static void Viewed(int _info_id)
	{
		HashSet<int> viewedNews = new HashSet<int>(viewedNewsIds());
		viewedNews.Add(_info_id);

		var viewedItem = new System.Text.StringBuilder();
		foreach( var id in viewedNews ) {
			viewedItem.Append(id);
			viewedItem.Append('_');
		}
		PlayerPrefs.SetString("viewed_news_list", viewedItem.ToString());
		PlayerPrefs.Save();
	}

	private void Save()
	{
		int[] items = new int[viewedNews.Count];
		viewedNews.CopyTo(items);
		// Ids are sorted ascending so the lowest ones are dropped first. Example: 12 stored ids
		// with a limit of 10 remove the two smallest; when removeNum is zero or negative, nothing
		// is removed.
		System.Array.Sort(items);
		int removeNum = viewedNews.Count - NwConfig.keepReadedNewsMax;
		for( int i=0; i<removeNum; ++i) {
			viewedNews.Remove(items[i]);
		}

		var viewedItem = new System.Text.StringBuilder();
		foreach( var id in viewedNews ) {
			viewedItem.Append(id);
			viewedItem.Append('_');
		}
		PlayerPrefs.SetString("viewed_news_list", viewedItem.ToString());
		PlayerPrefs.Save();
	}

	private void Load()
	{
		viewedNews = new HashSet<int>(viewedNewsIds());
	}

	protected override void Awake()
	{
		base.Awake();

		main.Instance.ShowTopStatus(false, "お知らせ");
		main.Instance.ShowBackGround(true, null, "H014");
		main.Instance.ShowBottomMenu();

		Load();

		// Uses the news list already held by the NwCmdGetNews command; no request is made here.
		buttonData = NwManager.Instance.GetCmd<NwCmdGetNews>().newsList;
		var areaSize = new Vector2(620, AspectLayout.getRoomLayoutHeight(landscape:false) - 120);
		var list = ScrollListGenerator.Generate(buttonBase.gameObject, areaSize, new Vector2(-10, -10), AspectLayout.CompareAspectFromArea((int)areaSize.y));
		list.Init(buttonData.Count, "NewsListItem", (int index, GameObject obj)=>{
			var item = obj.GetComponent<NewsListItem>();
			var data = buttonData[index];
			// The new marker shows only for ids missing from viewedNews; the tap handler hides it
			// and records and saves the id before opening the page.
			item.Set(data.title.Replace("<br>","\n"), data.time, !viewedNews.Contains(data.id), delegate {
				item.newSprite.cachedGameObject.SetActive(false);
				viewedNews.Add(data.id);
				Save();
				var window = Pop_SystemMessage.PopupForegroundMessage(Pop_SystemMessage.WindowType.Large_WebView, null);
				window.AddButton(Pop_SystemMessage.ButtonType.Yes, "閉じる", delegate {
					window.Close();
				});
				string url = WebViewManager.GetUrl(WebViewManager.KIND.INFORMATION, data.news_url);
				window.WebView(url);
			});
		});
	}
}
