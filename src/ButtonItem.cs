/*
 * Sets up one NGUI button row: it renames the object and label, sets enabled state, toggles the
 * alert marker and can swap the displayed sprite.
 */
using System;
using UnityEngine;

public class ButtonItem : MonoBehaviour
{
    public UIButton button;
    public UISprite sprite;
    public UILabel label;
    public UISprite alert;

    public void Set(string name, Action buttonEvent, bool isAlert = false, string sprite_name = null, bool is_enable = true)
    {
        this.name = name;
        label.text = name;
        button.isEnabled = is_enable;

        // EventDelegate.Set replaces any earlier click handler, so a reused item keeps only the
        // latest callback.
        EventDelegate.Set(button.onClick, () => { buttonEvent(); });
        if (alert)
        {
            alert.cachedGameObject.SetActive(isAlert);
        }

        if (sprite_name != null)
        {
            if (sprite == null)
            {
                sprite = button.tweenTarget.GetComponent<UISprite>();
                if (sprite == null)
                {
                    sprite = button.GetComponent<UISprite>();
                }
            }
            sprite.spriteName = sprite_name;
            // When the sprite sits on the button's own object, normalSprite is also updated so the
            // button's state changes return to the new sprite.
            if (button.gameObject == sprite.cachedGameObject)
            {
                button.normalSprite = sprite_name;
            }
        }
    }
}
