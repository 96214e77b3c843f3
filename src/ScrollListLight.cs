using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 縦スクロールのリスト(ScrollListGenerator が Prefabs/UI_Scroll/ScrollList から作る).
/// 行は Prefabs/UI_Scroll/(行の名前) を view の下に上から並べる. 行の高さは行の中で一番高い UIWidget の高さ.
/// スクロールは view を上へ動かし, その分 panel の clipOffset を戻す(NGUI のスクロールと同じ).
/// </summary>
public class ScrollListLight : MonoBehaviour
{
	public UIPanel panel;			// 切り抜きパネル(view に付いている)
	public GameObject view;			// 行の親. スクロールで動く
	public UIProgressBar bar;		// スクロールバー
	public UIPanel bar_panel;

	GameObject prefab;
	Action<int, GameObject> on_create;
	Dictionary<int, GameObject> items = new Dictionary<int, GameObject>();
	Dictionary<int, GameObject> broken = new Dictionary<int, GameObject>();
	float content_height;
	float base_y;

	/// <summary>
	/// count 行を作り, 行ごとに on_create(番号, 行) を呼ぶ. 全部作ったら on_finish
	/// </summary>
	public void Init(int count, string item_name, Action<int, GameObject> _on_create, Action on_finish = null)
	{
		InitMutableMode(0, item_name, _on_create);
		int height = 0;
		foreach (UIWidget w in prefab.GetComponentsInChildren<UIWidget>(true)) {
			height = Mathf.Max(height, w.height);
		}
		for (int i = 0; i < count; i++) {
			AddItem(false, height);
		}
		if (on_finish != null) {
			on_finish();
		}
	}

	/// <summary>
	/// 行を AddItem で1行ずつ足していくリスト. offset は先頭の行の上の余白
	/// </summary>
	public void InitMutableMode(int offset, string item_name, Action<int, GameObject> _on_create)
	{
		prefab = Resources.Load("Prefabs/UI_Scroll/" + item_name) as GameObject;
		on_create = _on_create;
		content_height = offset;
		base_y = view.transform.localPosition.y;
	}

	/// <summary>
	/// 高さ height の行を末尾に足す. scroll なら末尾までスクロールする
	/// </summary>
	public void AddItem(bool scroll, int height)
	{
		int index = items.Count;
		GameObject obj = NGUITools.AddChild(view, prefab);
		obj.transform.localPosition = new Vector3(0f, ViewTop() - content_height - height / 2f, 0f);
		content_height += height;
		items.Add(index, obj);
		on_create(index, obj);
		if (scroll) {
			ScrollToLast();
		}
	}

	public Dictionary<int, GameObject> GetItemObjects()
	{
		return items;
	}

	/// <summary>
	/// 表示領域の高さ. local が false なら親の座標での高さ
	/// </summary>
	public float GetViewHeight(bool local = true)
	{
		float h = panel.baseClipRegion.w;
		return local ? h : h * transform.localScale.y;
	}

	/// <summary>
	/// 行をリストから外して parent の下に移す(見た目の位置はそのまま). visible_only なら見えている行だけ.
	/// ListContinue で戻す
	/// </summary>
	public Dictionary<int, GameObject> ListBreak(Transform parent, bool visible_only = true)
	{
		broken = new Dictionary<int, GameObject>();
		float top = ViewTop() - ScrollPosition();
		float bottom = top - GetViewHeight();
		foreach (var pair in items) {
			float y = pair.Value.transform.localPosition.y;
			if (!visible_only || (y > bottom && y < top)) {
				broken.Add(pair.Key, pair.Value);
			}
		}
		foreach (var pair in broken) {
			pair.Value.transform.parent = parent;
		}
		return broken;
	}

	public void ListContinue()
	{
		foreach (var pair in broken) {
			pair.Value.transform.parent = view.transform;
		}
		broken = new Dictionary<int, GameObject>();
	}

	/// <summary>
	/// すぐにスクロールする(正で先の行の方へ)
	/// </summary>
	public void AddScrollPosition(float add)
	{
		view.transform.localPosition += new Vector3(0f, add, 0f);
		panel.clipOffset -= new Vector2(0f, add);
	}

	public void ScrollToTop()
	{
		SpringTo(0f);
	}

	/// <summary>
	/// 末尾の行が見える所へスクロールする. add はさらに先へ送る量
	/// </summary>
	public void ScrollToLast(float add = 0f)
	{
		SpringTo(Mathf.Max(0f, content_height - GetViewHeight()) + add);
	}

	public void SetDepth(int depth)
	{
		SetDepth(depth, depth);
	}

	public void SetDepth(int depth, int bar_depth)
	{
		panel.depth = depth;
		bar_panel.depth = bar_depth;
	}

	void SpringTo(float position)
	{
		Vector3 p = view.transform.localPosition;
		SpringPanel.Begin(view, new Vector3(p.x, base_y + position, p.z), 13f);
	}

	float ViewTop()
	{
		return panel.baseClipRegion.y + GetViewHeight() / 2f;
	}

	float ScrollPosition()
	{
		return view.transform.localPosition.y - base_y;
	}

	void LateUpdate()
	{
		float max = content_height - GetViewHeight();
		bar.value = (max > 0f) ? Mathf.Clamp(ScrollPosition() / max, 0f, 1f) : 0f;
	}
}
