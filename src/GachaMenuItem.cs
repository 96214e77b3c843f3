/*
 * Binds one gacha menu button: the sprite and the button's normal sprite get the same name, and
 * the button's click handlers are replaced by the given action.
 */
using UnityEngine;

public class GachaMenuItem : MonoBehaviour
{
	public UISprite sprite;
	public UIButton button;

	public void Set(string sprite_name, System.Action action)
	{
		sprite.spriteName = sprite_name;
		button.normalSprite = sprite_name;

		EventDelegate.Set (button.onClick, () => {
			action.Invoke ();
		});
	}

}
