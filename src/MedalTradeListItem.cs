/*
 * Shows one medal trade row with an icon, the item name and the medal cost.
 */
using UnityEngine;

public class MedalTradeListItem : MonoBehaviour
{

	public EquipIcon	icon;
	public UILabel		itemNameLabel;
	public UILabel		useMedalLabel;
	public ButtonItem button;

	private void Awake()
	{
		icon = EquipIcon.Generate (transform, new Vector3(-260f, 0f, 0f), 75);
	}

	public void Set(ItemData.Row item, int item_cnt, int use_medal)
	{
		icon.ShowItem(item.item_id, false);

		itemNameLabel.text = item.item_name;
		//アイテム数対応
		if (item_cnt > 1)
		{
			// A count above one is appended, e.g. a count of 3 gives "name×3"; a count of one
			// leaves the plain name.
			itemNameLabel.text += "×" + item_cnt;
		}
		useMedalLabel.text = use_medal.ToString();
	}
}
