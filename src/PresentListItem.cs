/*
 * Shows one present row: an icon created in Awake and marked when isNew, plus the name and title.
 * Set leaves the medal label and the button untouched.
 */
using UnityEngine;

public class PresentListItem : MonoBehaviour
{

	public EquipIcon	icon;
	public UILabel		itemNameLabel;
	public UILabel		useMedalLabel;
	public UILabel		titleLabel;
	public ButtonItem button;

	private void Awake()
	{
		icon = EquipIcon.Generate (transform, new Vector3(-260f, 0f, 0f), 75);
	}

	public void Set(ItemData.Row item, string item_name , string title, bool isNew)
	{
		icon.ShowItem(item.item_id, isNew);

		itemNameLabel.text = item_name;
		titleLabel.text = title;

	}
}
