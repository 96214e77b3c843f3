/*
 * Shows one shop row: an icon created once in Awake, the given name and cost, and a purchase
 * button that calls buttonEvent.
 */
using UnityEngine;

public class ItemShopItem : MonoBehaviour
{

	public EquipIcon	icon;
	public UILabel		itemNameLabel;
	public UILabel		costLabel;
	public ButtonItem	button;


	private void Awake()
	{
		icon = EquipIcon.Generate (transform, new Vector3(-260f, 0f, 0f), 75);
	}

	public void	Set(ItemData.Row item , string itemName ,string cost,  System.Action buttonEvent)
	{
		icon.ShowItem(item.item_id, false);
		
		itemNameLabel.text = itemName;
		costLabel.text = cost;

		button.Set("購入", buttonEvent);

	}


}
