/*
 * Fills one row of an equipment series list. It looks up the series name and comment, and takes a
 * rarity tier from the first arms entry in that series. It then sorts the series into one of four
 * states, based on whether all four pieces exist and whether their combined weight fits the hero's
 * limit. The state decides whether the name is masked, which text colours are used, and which
 * single button in go_buttons is shown. Set must run before OnClickEquip, because the click hands
 * the stored series to the callback saved in Set.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipSeriesListItem : MonoBehaviour
{

	public UILabel		itemNameLabel;
	public UILabel		itemDescriptionTitleLabel;
	public UILabel		itemDescriptionLabel;
	public UISprite		raritySprite;

	/// <summary>
	/// Holds one button object per STATE value, indexed by the enum's integer value; only the entry
	/// matching the current state is activated.
	/// </summary>
	public GameObject[] go_buttons = new GameObject[(int)STATE.MAX];
	private System.Action<ItemManager.ItemSeries>	on_equip;
	private ItemManager.ItemSeries					item_series;

	private enum STATE
	{
		UNKNOWN = 0,
		LESS =1,
		HEAVY =2,
		OK=3,
		MAX,
	
	}

	
	public void	Set( ItemManager.ItemSeries item , bool _known , System.Action<ItemManager.ItemSeries> _on_equip)
	{
		item_series = item;
		on_equip = _on_equip;
		
		ItemData.SeriesData series_data = ItemData.getSeriesData( item.series_id );
		
		//レア度計算
		int rare = 0;
		List<ItemData.ArmsData> arms = ItemData.getArmsList();
		foreach( ItemData.ArmsData a in arms )
		{
				
			if( a.series == item.series_id )
			{
				// Every three rarity steps make one tier: rarity 7 gives (7-1)/3 = 2, the S icon,
				// and rarity 1 to 3 gives 0 (N). If no arms entry matches, rare stays 0.
				rare = ( a.rarity - 1 ) / 3;
				break;
			}

			
		}

		STATE puton_state = STATE.MAX;
		//状態判定１
		if( item.weapon == null || item.armor == null || item.shield == null || item.helmet == null )
		{
			if( _known )
			{
				puton_state = STATE.LESS;
			}
			else
			{
				puton_state = STATE.UNKNOWN;
			}
		}
		else if( HeroData.userData.weight  < item.weapon.weight + item.armor.weight + item.shield.weight + item.helmet.weight )
		{
			puton_state = STATE.HEAVY;
		}
		else
		{
			puton_state = STATE.OK;
		}
		
		
		
		if( puton_state == STATE.UNKNOWN )
		{
			//名前を？にする
			itemNameLabel.text = "？？？？？？";
			
			itemDescriptionLabel.color = new Color(0.5f,0.5f,0.5f,1.0f);
			itemDescriptionTitleLabel.color = new Color(0.5f,0.5f,0.5f,1.0f);
		}
		else
		{
			
			itemNameLabel.text = series_data.name ;
			itemDescriptionLabel.color = new Color(0.3f,0.2f,0.1f,1.0f);
			itemDescriptionTitleLabel.color = new Color(0.3f,0.2f,0.1f,1.0f);

		}
		itemDescriptionLabel.text = series_data.comment ;
		
		
		if( null != raritySprite )
		{	
			switch( rare )
			{
				case 0:
				{
					raritySprite.spriteName = "icon_rareN";
				}
				break;
				case 1:
				{
					raritySprite.spriteName = "icon_rareR";
				}
				break;
				case 2:
				{
					raritySprite.spriteName = "icon_rareS";
				}
				break;
				case 3:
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

			if( puton_state == STATE.UNKNOWN )
			{
				raritySprite.color = new Color(0.4f,0.4f,0.4f,1.0f);
			}
			else
			{
				raritySprite.color = new Color(1.0f,1.0f,1.0f,1.0f);
			}
		}

		for( int i = 0 ; i < go_buttons.Length ; ++ i)
		{
			if( i == (int)puton_state )
			{
				go_buttons[i].SetActive(true);
			}
			else
			{
				go_buttons[i].SetActive(false);
			}
		}

	}


	public void OnClickEquip()
	{
		// Does nothing until Set has stored both the series and the callback.
		if( null != on_equip && null != item_series)
		{
			on_equip.Invoke( item_series );
		}
	}
}
