/*
 * Shows one floor item's icon in a dungeon room. Item id 800 is shown as a switch: its base and
 * effect are turned on and the icon cycles through six item icons. Any other id shows its own icon
 * with the switch base hidden and the effect off.
 */
using UnityEngine;
using System.Collections;

public class DungeonRoomFloorItemController : MonoBehaviour {
	public UISprite sp_item;
	public GameObject go_eff;
	public GameObject go_switch;
	
	public void SetItem(int _item_id) {
		if(null != go_eff) {
			go_eff.SetActive(false);
		}
		if(null != sp_item) {
			// Stops any running cycle first so it cannot overwrite the new icon. It is started by
			// name so that it can be stopped by name.
			StopCoroutine("SwitchAnim");
			if(800 == _item_id) {
				StartCoroutine("SwitchAnim");
				if(null != go_eff) {
					go_eff.SetActive(true);
				}
				// The effect stays on only for the switch because it was turned off at the top.
				ShowSwitchBase(true);
			} else {
				sp_item.spriteName = ItemData.GetIconSpriteName(_item_id);
				ShowSwitchBase(false);
			}
		}
	}
	
	public void ShowSwitchBase(bool _show) {
		if(null != go_switch) {
			go_switch.SetActive(_show);
		}
	}
	
	private IEnumerator SwitchAnim() {
		ItemData.DUNGEON_ITEM_ID[] item_ids = new ItemData.DUNGEON_ITEM_ID[] {
				ItemData.DUNGEON_ITEM_ID.SWORD,
				ItemData.DUNGEON_ITEM_ID.BOW,
				ItemData.DUNGEON_ITEM_ID.MAGIC_BOOK,
				ItemData.DUNGEON_ITEM_ID.SHIELD,
				ItemData.DUNGEON_ITEM_ID.GUTS_RECOVER_S,
				ItemData.DUNGEON_ITEM_ID.ORB,
		};
		int index = 0;
		while(true) {
			sp_item.spriteName = ItemData.GetIconSpriteName((int)item_ids[index]);
			index++;
			// Wraps the index so that after ORB (index 5) it goes to 6 % 6 = 0 and starts again at
			// SWORD.
			index %= item_ids.Length;
			yield return new WaitForSeconds(0.2f);
		}
	}
}
