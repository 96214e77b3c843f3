// Stand-in for NGUI: button components (UIButtonColor, UIButton, UIButtonMessage, UIImageButton) and UIEventListener.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour { }

/// <summary>Tints the tween target's widget by state (instantly here, NGUI fades it).</summary>
public class UIButtonColor : UIWidgetContainer
{
    public enum State { Normal, Hover, Pressed, Disabled }

    [SerializeField] GameObject mTweenTarget;
    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = Color.grey;

    protected Color mDefaultColor = Color.white;
    protected State mState = State.Normal;
    protected bool mInitDone;
    protected UIWidget mWidget;

    /// <summary>The object whose widget is tinted; the button's own object unless set.</summary>
    public GameObject tweenTarget
    {
        get { return mTweenTarget != null ? mTweenTarget : gameObject; }
        set { mTweenTarget = value; if (mInitDone) OnInit(); }
    }

    public State state
    {
        get { return mState; }
        set { SetState(value, false); }
    }

    public Color defaultColor
    {
        get
        {
            if (!mInitDone) OnInit();
            return mDefaultColor;
        }
        set
        {
            if (!mInitDone) OnInit();
            mDefaultColor = value;
            SetState(mState, true);
        }
    }

    public virtual bool isEnabled
    {
        get { return enabled; }
        set { enabled = value; }
    }

    protected virtual void Awake()
    {
        if (!mInitDone) OnInit();
    }

    protected virtual void OnInit()
    {
        mInitDone = true;
        GameObject t = tweenTarget;
        mWidget = t != null ? t.GetComponent<UIWidget>() : null;
        if (mWidget != null) mDefaultColor = mWidget.color;
    }

    public virtual void SetState(State state, bool instant)
    {
        if (!mInitDone) OnInit();
        mState = state;
        if (mWidget == null) return;
        switch (state)
        {
            case State.Hover: mWidget.color = hover; break;
            case State.Pressed: mWidget.color = pressed; break;
            case State.Disabled: mWidget.color = disabledColor; break;
            default: mWidget.color = mDefaultColor; break;
        }
    }

    /// <summary>
    /// Only press is handled in this stub, while NGUI's UIButtonColor also reacts to hover,
    /// drag-over and selection. Here the Hover state is reached only through SetState or the state
    /// property.
    /// </summary>
    protected virtual void OnPress(bool isPressed)
    {
        if (!isEnabled) return;
        SetState(isPressed ? State.Pressed : State.Normal, false);
    }
}

public class UIButton : UIButtonColor
{
    /// <summary>The button whose onClick is running (null otherwise).</summary>
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();
    public string hoverSprite;
    public string pressedSprite;
    public string disabledSprite;

    [SerializeField] string mNormalSprite;
    UISprite mSprite;

    /// <summary>A button is enabled when the component and its collider are (NGUI toggles the collider).</summary>
    public override bool isEnabled
    {
        get
        {
            if (!enabled) return false;
            Collider col = collider;
            return col == null || col.enabled;
        }
        set
        {
            if (isEnabled == value) return;
            Collider col = collider;
            if (col != null)
            {
                col.enabled = value;
            }
            else enabled = value;
            SetState(value ? State.Normal : State.Disabled, false);
        }
    }

    public string normalSprite
    {
        get
        {
            if (!mInitDone) OnInit();
            return mNormalSprite;
        }
        set
        {
            if (!mInitDone) OnInit();
            mNormalSprite = value;
            if (mSprite != null && mState == State.Normal) mSprite.spriteName = value;
        }
    }

    protected override void OnInit()
    {
        base.OnInit();
        mSprite = GetComponent<UISprite>();
        if (mSprite != null && string.IsNullOrEmpty(mNormalSprite)) mNormalSprite = mSprite.spriteName;
    }

    public override void SetState(State state, bool instant)
    {
        base.SetState(state, instant);
        if (mSprite == null) return;
        string sp;
        switch (state)
        {
            case State.Hover: sp = string.IsNullOrEmpty(hoverSprite) ? mNormalSprite : hoverSprite; break;
            case State.Pressed: sp = pressedSprite; break;
            case State.Disabled: sp = disabledSprite; break;
            default: sp = mNormalSprite; break;
        }
        if (!string.IsNullOrEmpty(sp)) mSprite.spriteName = sp;
    }

    protected virtual void OnClick()
    {
        if (current == null && isEnabled)
        {
            current = this;
            try { EventDelegate.Execute(onClick); }
            finally { current = null; }
        }
    }
}

/// <summary>Sends functionName to target (or to its own object) when tapped.</summary>
public class UIButtonMessage : MonoBehaviour
{
    /// <summary>
    /// Only OnClick, OnPress and OnRelease ever send in this stub, because it handles just click
    /// and press events. NGUI's UIButtonMessage also handles hover and double-click, so
    /// OnMouseOver, OnMouseOut and OnDoubleClick work there.
    /// </summary>
    public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }

    public GameObject target;
    public string functionName;
    public Trigger trigger = Trigger.OnClick;
    public bool includeChildren = false;

    void OnClick()
    {
        if (enabled && trigger == Trigger.OnClick) Send();
    }

    void OnPress(bool isPressed)
    {
        if (!enabled) return;
        if ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease)) Send();
    }

    internal void Send()
    {
        if (string.IsNullOrEmpty(functionName)) return;
        if (target == null) target = gameObject;
        if (includeChildren)
        {
            foreach (Transform t in target.GetComponentsInChildren<Transform>())
                t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}

/// <summary>A sprite button whose enabled state lives in its collider.</summary>
public class UIImageButton : MonoBehaviour
{
    public UISprite target;
    public string normalSprite;
    public string pressedSprite;
    public string disabledSprite;

    public bool isEnabled
    {
        get
        {
            if (!enabled) return false;
            Collider col = collider;
            return col == null || col.enabled;
        }
        set
        {
            Collider col = collider;
            if (col != null) col.enabled = value;
            else enabled = value;
            UpdateImage();
        }
    }

    void Awake()
    {
        if (target == null) target = GetComponentInChildren<UISprite>();
    }

    void UpdateImage()
    {
        if (target == null) return;
        string sp = isEnabled ? normalSprite : disabledSprite;
        if (!string.IsNullOrEmpty(sp)) target.spriteName = sp;
    }

    void OnPress(bool pressed)
    {
        if (!isEnabled || target == null) return;
        string sp = pressed ? pressedSprite : normalSprite;
        if (!string.IsNullOrEmpty(sp)) target.spriteName = sp;
    }
}

/// <summary>Per-object event callbacks (UIEventListener.Get(go).onClick = ...).</summary>
public class UIEventListener : MonoBehaviour
{
    /// <summary>
    /// This stub has only onClick and onPress and no static Get, unlike NGUI's UIEventListener,
    /// which also has Get (returning the object's listener, adding one if needed) and delegates for
    /// hover, select, drag and other events.
    /// </summary>
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);

    public VoidDelegate onClick;
    public BoolDelegate onPress;

    void OnClick() { if (onClick != null) onClick(gameObject); }
    void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
}
