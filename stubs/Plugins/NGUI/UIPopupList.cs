// Stand-in for NGUI: UIPopupList (drop-down choice) and UIProgressBar/UISlider (0..1 value).
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : UIWidgetContainer
{
    /// <summary>The popup list whose onChange is running (null otherwise).</summary>
    public static UIPopupList current;
    static UIPopupList mOpened;

    public List<string> items = new List<string>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] string mSelectedItem;

    /// <summary>Whether some popup list is showing its choices.</summary>
    public static bool isOpen { get { return mOpened != null; } }

    public bool isShowing { get { return mOpened == this; } }

    /// <summary>The chosen item; setting a different one runs onChange.</summary>
    public string value
    {
        get { return mSelectedItem; }
        set
        {
            if (mSelectedItem == value) return;
            mSelectedItem = value;
            if (current != null) return;
            current = this;
            try { EventDelegate.Execute(onChange); }
            finally { current = null; }
        }
    }

    /// <summary>Opens the list of choices.</summary>
    public void Show() { if (enabled && items.Count > 0) mOpened = this; }

    /// <summary>Closes the list of choices.</summary>
    public void Close() { if (mOpened == this) mOpened = null; }

    // A tap opens the list, a second tap closes it (as NGUI's popup does).
    void OnClick()
    {
        if (isShowing) Close();
        else Show();
    }

    void OnDisable() { Close(); }
}

public class UIProgressBar : UIWidgetContainer
{
    /// <summary>The bar whose onChange is running (null otherwise).</summary>
    public static UIProgressBar current;

    public UIWidget foregroundWidget;
    public int numberOfSteps = 0;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] protected float mValue = 1f;

    /// <summary>0..1 (snapped to numberOfSteps when set); a change runs onChange.</summary>
    public float value
    {
        get
        {
            if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
            return mValue;
        }
        set
        {
            float before = this.value;
            mValue = Mathf.Clamp01(value);
            float after = this.value;
            if (foregroundWidget is UIBasicSprite sprite && sprite.type == UIBasicSprite.Type.Filled) sprite.fillAmount = after;
            if (before != after && current == null)
            {
                current = this;
                try { EventDelegate.Execute(onChange); }
                finally { current = null; }
            }
        }
    }
}

public class UISlider : UIProgressBar { }
