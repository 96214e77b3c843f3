/*
 * Handles one boost button in a menu gated by BattleBoostMenuManager2.MenuEnable. Awake derives
 * the index from the digits in the object name (99 when there are none), and Init sets the kind
 * and callbacks. Each frame, Update shows the kind's sprite and a white label when the hero holds
 * at least boost_count[index] items of that kind, and otherwise the base sprite and a black label.
 * SetSelectView also scales the button to 1.5 while selected. Press and click callbacks fire only
 * while is_enabled holds and enough items are held.
 */
using System;
using UnityEngine;

public class BoostButtonController2 : MonoBehaviour
{
	public bool is_enabled = false;
	
	public enum KIND
	{
		NONE,
		SWORD,
		BOW,
		MAGIC_BOOK,
	}
	private KIND kind = KIND.NONE;

	// Button numbers from the button names: 0-3 choose a count, a name without digits is 99.
	public enum BTN_NO
	{
		select_0 = 0, select_1 = 1, select_2 = 2, select_3 = 3, book_close = 4, cancel = 5, book_open = 99,
	}
	
	public delegate void OnClickButton(KIND _kind, int _index);
	public OnClickButton on_click_button = null;
	
	public delegate void OnPressButton(KIND _kind, int _index);
	public OnPressButton on_press_button = null;
	
	private UISprite sp_button;
	private UILabel label_count;
	
	//! 押されたインデックス
	private int index = -1;
	
	//! スプライトネーム　無効(0乾燥) ソード(1選択) ボウ(2選択) マジックブック(3選択) の順
	private string[] sp_name = new string[] {"boost_number_DZ", "boost_sword_DZ", "boost_arrow_DZ", "boost_magic_DZ" };
	
	//! ブーストボタンでーたテーブル
	public static int[] boost_count = new int[] {0, 5, 10, 20};
	
	void Awake()
	{
		System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9]");
		string str = regex.Replace(gameObject.name, string.Empty);
		// "Select2" gives 2; a name with no digits gives 99.
		if (false == int.TryParse(str, out index))
		{
			index = 99;
		}
		
		// Every index except 0 and 99 looks for a child label, including 4 and 5.
		if (0 != (int)index && 99 != index)
		{
			label_count = gameObject.GetComponentInChildren<UILabel>();
		}
		
		sp_button = gameObject.GetComponent<UISprite>();
	}

	void Update()
	{
		// 無効モード以外ならば
		if (KIND.NONE != kind && 0 <= (int)kind && sp_name.Length > (int)kind)
		{
			// Only 0–3 index boost_count. For example, with 7 swords, index 1 (needs 5) shows the
			// sword sprite and a white label, while index 2 (needs 10) shows the base sprite and a
			// black label.
			if (0 <= index && 3 >= index)
			{
				// ボタン個数が足りていそうでないならば
				if (boost_count[index] <= GetPossessionItemCount())
				{
					if (null != label_count)
					{
						label_count.color = new Color(1f, 1f, 1f, 1.0f);
					}
					if (null != sp_button)
					{
						// Because this runs every frame, any sprite set by SetSelectView is
						// overwritten on the next Update for indices 0–3; only the scale change
						// persists.
						sp_button.spriteName = sp_name[(int)kind];
					}
				}
				else
				{
					if (null != label_count)
					{
						label_count.color = new Color(0f, 0f, 0f, 1.0f);
					}
					if (null != sp_button)
					{
						sp_button.spriteName = sp_name[0];
					}
				}
			}
		}
	}
	
	public void Init(KIND _kind, OnClickButton _on_click_button, OnPressButton _on_press_button)
	{
		kind = _kind;
		on_click_button = _on_click_button;
		on_press_button = _on_press_button;
	}
	
	public void Activate(bool _activate)
	{
		is_enabled = _activate;
	}
	
	// 選択時や選択解除時の見た目を実行
	public void SetSelectView(bool _select)
	{
		if (_select)
		{
			if (null != sp_button && 0 <= (int)kind && sp_name.Length > (int)kind)
			{
				sp_button.spriteName = sp_name[(int)kind];
				// A 1.5 scale marks the selection, and deselecting restores 1.
				sp_button.cachedTransform.localScale = new Vector3(1.5f, 1.5f, 1.0f);
			}
		}
		else
		{
			if (null != sp_button)
			{
				sp_button.spriteName = sp_name[(int)0];
				sp_button.cachedTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			}
		}
	}
	
	private int GetPossessionItemCount()
	{
		int ret = 0;
		switch (kind)
		{
		case KIND.SWORD:
			ret = TowerData.getHeroState().swordCount;
			break;
		case KIND.BOW:
			ret = TowerData.getHeroState().bowCount;
			break;
		case KIND.MAGIC_BOOK:
			ret = TowerData.getHeroState().magicBookCount;
			break;
		}
		return ret;
	}
	
	void OnClick()
	{
		if (false == BattleBoostMenuManager2.MenuEnable)
		{
			return;
		}
		
		// Clicks check indices 1–3 and presses check 0–3; index 0 costs nothing, so it is never
		// blocked.
		if (1 <= index && 3 >= index)
		{
			if (boost_count[index] > GetPossessionItemCount())
			{
				return;
			}
		}
		if (is_enabled)
		{
			if (null != on_click_button)
			{
				on_click_button(kind, index);
			}
		}
	}
	
	void OnPress(bool isDown)
	{
		if (false == BattleBoostMenuManager2.MenuEnable)
		{
			return;
		}
		
		if (is_enabled)
		{
			if (isDown)
			{
				if (0 <= index && 3 >= index)
				{
					// 選択されたから見た目を変える
					if (boost_count[index] > GetPossessionItemCount())
					{
						// Returning here also skips on_press_button, so the callback does not fire
						// when too few items are held.
						return;
					}
					SetSelectView(true);
				}
				if (null != on_press_button)
				{
					on_press_button(kind, index);
				}
			}
			else
			{
				if (0 <= index && 3 >= index)
				{
					// 選択から外されたから見た目を元に戻す
					if (boost_count[index] > GetPossessionItemCount())
					{
						// A release with too few items keeps the enlarged scale.
						return;
					}
					SetSelectView(false);
				}
			}
		}
	}
}
