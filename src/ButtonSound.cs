/*
 * Plays the chosen sound effect through SoundUtil.soundUtil when an incoming hover, press or click
 * message matches the selected trigger. Nothing plays while this component or the sibling UIButton
 * is disabled.
 */
using UnityEngine;

public class ButtonSound : MonoBehaviour {
    public enum Trigger {
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnPress,
        OnRelease
    }
    public Trigger trigger;

    public SoundUtil.SE se_id = SoundUtil.SE.OK;
    UIButton _button;

    /// <summary>
    /// Looks up UIButton lazily and caches it. If there is no button, it logs a warning and reports
    /// enabled, so the sound still plays.
    /// </summary>
    bool buttonEnabled {
        get {
            if (_button == null) {
                _button = GetComponent<UIButton> ();
            }
            if (_button == null) {
                Debug.LogWarning ("button is not found");
                return true;
            }
            return _button.enabled;
        }
    }

    void OnHover (bool isOver) {
        if (!enabled || !buttonEnabled) return;
        // && binds tighter than ||, so this matches a hover enter under OnMouseOver or a hover
        // leave under OnMouseOut.
        if (isOver && trigger == Trigger.OnMouseOver || !isOver && trigger == Trigger.OnMouseOut) {
            SoundUtil.soundUtil.PlaySe (se_id);
        }
    }

    void OnPress (bool isPressed) {
        if (!enabled || !buttonEnabled) return;
        if (isPressed && trigger == Trigger.OnPress|| !isPressed && trigger == Trigger.OnRelease) {
            SoundUtil.soundUtil.PlaySe (se_id);
        }
    }

    void OnClick () {
        if (!enabled || !buttonEnabled) return;
        if (trigger == Trigger.OnClick) {
            SoundUtil.soundUtil.PlaySe (se_id);
        }
    }

}
