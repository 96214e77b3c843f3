/*
 * Shows one gacha box entry. The icon and name are masked while total minus remain is zero, and
 * the label next to the total shows that same difference. Only the S and SS rarities get a rarity
 * icon.
 */
using UnityEngine;

public class GachaBoxListItem : MonoBehaviour
{

	public EquipIcon	icon;
	public UILabel		itemNameLabel;
	public UILabel		remainLabel;
	public UILabel		totalLabel;
	public UISprite raritySprite;

	private void Awake()
	{
		// Creates the icon at a fixed offset, replacing any icon assigned in the inspector.
		icon = EquipIcon.Generate (transform, new Vector3(-250f, -6f, 0f), 60);
	}

	public void	Set(ItemData.Row item , int remain , int total)
	{
		if( total - remain == 0 )
		{
			icon.ShowQuestion( item.item_id );
		}
		else
		{
			icon.ShowItem(item.item_id, false);
		}
		
		// Example: with total 10 and remain 10 the difference is 0, so the name is masked and "0"
		// is shown.
		itemNameLabel.text = total - remain  == 0 ? "？？？？？？？？" : item.item_name ;
		remainLabel.text = (total - remain).ToString("d") ;
		totalLabel.text = total.ToString("d") ;

		if( null != raritySprite )
		{
			switch (item.GetRarity() )
			{
				case ItemData.Row.Rarity.N:
				{
					raritySprite.spriteName = "";
				}
				break;
				case ItemData.Row.Rarity.N_Plus:
				{
					raritySprite.spriteName = "";
				}
				break;
				case ItemData.Row.Rarity.R:
				{
					raritySprite.spriteName = "";
				}
				break;
				case ItemData.Row.Rarity.S:
				{
					raritySprite.spriteName = "icon_rareS";
				}
				break;
				case ItemData.Row.Rarity.SS:
				{
					raritySprite.spriteName = "icon_rareSS";
				}
				break;
				default :
				{
					raritySprite.spriteName = "";
				}
				break;
			}
		}

	}


}
