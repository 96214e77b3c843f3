// Stand-in for NGUI: UIInput (text field with validator, character limit, onChange/onSubmit).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public delegate char OnValidate(string text, int charIndex, char addedChar);

    public enum InputType { Standard, AutoCorrect, Password }

    /// <summary>The input whose onChange/onSubmit/onValidate is running (null otherwise).</summary>
    public static UIInput current;
    /// <summary>The input that has the keyboard focus (set by the host's typing helper).</summary>
    public static UIInput selection;

    public UILabel label;
    public InputType inputType = InputType.Standard;
    public int characterLimit = 0;
    public OnValidate onValidate;
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] protected string mValue = "";
    [SerializeField] protected string mDefaultText = "";

    /// <summary>Text shown by the label while the value is empty.</summary>
    public string defaultText
    {
        get { return mDefaultText; }
        set
        {
            mDefaultText = value ?? "";
            UpdateLabel();
        }
    }

    /// <summary>Setting the value runs it through the validator and the character limit; onChange runs if it changed.</summary>
    public string value
    {
        get { return mValue; }
        set { Set(value, true); }
    }

    public void Set(string text, bool notify)
    {
        text = Validate(text ?? "");
        if (text == mValue) return;
        mValue = text;
        UpdateLabel();
        if (notify) ExecuteOnChange();
    }

    /// <summary>Passes each character through onValidate (a 0 result drops it) and stops at characterLimit.</summary>
    public string Validate(string val)
    {
        if (string.IsNullOrEmpty(val)) return "";
        StringBuilder sb = new StringBuilder(val.Length);
        foreach (char c0 in val)
        {
            char c = c0;
            if (onValidate != null) c = CallValidator(sb.ToString(), sb.Length, c);
            if (c != 0) sb.Append(c);
            if (characterLimit > 0 && sb.Length >= characterLimit) break;
        }
        return sb.ToString();
    }

    /// <summary>Types one character at the end, as a key press would: validator, then limit, then onChange.</summary>
    public bool Insert(char c)
    {
        if (characterLimit > 0 && mValue.Length >= characterLimit) return false;
        if (onValidate != null) c = CallValidator(mValue, mValue.Length, c);
        if (c == 0) return false;
        mValue += c;
        UpdateLabel();
        ExecuteOnChange();
        return true;
    }

    /// <summary>Runs onSubmit with UIInput.current set to this input.</summary>
    public void Submit()
    {
        if (current != null) return;
        current = this;
        try { EventDelegate.Execute(onSubmit); }
        finally { current = null; }
    }

    protected void ExecuteOnChange()
    {
        if (current != null) return;
        current = this;
        try { EventDelegate.Execute(onChange); }
        finally { current = null; }
    }

    char CallValidator(string text, int index, char c)
    {
        UIInput prev = current;
        current = this;
        try { return onValidate(text, index, c); }
        finally { current = prev; }
    }

    public void UpdateLabel()
    {
        if (label == null) return;
        string shown = string.IsNullOrEmpty(mValue) ? mDefaultText : mValue;
        if (inputType == InputType.Password && !string.IsNullOrEmpty(mValue)) shown = new string('*', mValue.Length);
        label.text = shown;
    }

    protected virtual void Start()
    {
        UpdateLabel();
    }
}
