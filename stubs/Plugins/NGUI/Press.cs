// Stand-in only (no NGUI counterpart): what the host's touch input and keyboard do to NGUI objects, for the player and tests.
using System;
using System.Reflection;
using UnityEngine;

public static class NGUIHost
{
    /// <summary>
    /// Whether a tap can reach go: it exists, is active in the hierarchy and its collider (NGUI turns
    /// a button's collider off when the button is disabled) is enabled.
    /// </summary>
    public static bool CanTap(GameObject go)
    {
        if (go == null || !go.activeInHierarchy) return false;
        Collider col = go.collider;
        return col == null || col.enabled;
    }

    /// <summary>
    /// A tap on go, as NGUI's UICamera delivers it: OnPress(true), OnPress(false), then OnClick sent to
    /// every component of go (an enabled UIButton runs its onClick with UIButton.current set, a
    /// UIButtonMessage sends its message to its target or itself, a UIEventListener calls onClick(go),
    /// the object's own scripts get OnClick). Returns whether anything acted on it.
    /// </summary>
    public static bool Click(GameObject go)
    {
        if (!CanTap(go)) return false;
        bool triggered = WillAct(go, true);
        go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        if (!CanTap(go)) return triggered;
        go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        if (!CanTap(go)) return triggered;
        go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        return triggered;
    }

    /// <summary>
    /// A keyboard session on input: the field is cleared, each character of text is typed through
    /// onValidate (a char turned into 0 is dropped) up to characterLimit, firing onChange per change,
    /// then (if submit) the keyboard's Done runs onSubmit. UIInput.current is set during the callbacks.
    /// </summary>
    public static void Type(UIInput input, string text, bool submit = true)
    {
        if (input == null) throw new ArgumentNullException(nameof(input));
        UIInput.selection = input;
        try
        {
            input.Set("", true);
            if (text != null)
                foreach (char c in text) input.Insert(c);
            if (submit) input.Submit();
        }
        finally
        {
            if (UIInput.selection == input) UIInput.selection = null;
        }
    }

    // ---- what a tap will reach ----

    static readonly Assembly s_self = typeof(NGUIHost).Assembly;

    static bool WillAct(GameObject go, bool click)
    {
        foreach (Component c in go.GetComponents<Component>())
        {
            if (c == null) continue;
            switch (c)
            {
                case UIButton b:
                    if (click && b.isEnabled && EventDelegate.IsValid(b.onClick)) return true;
                    break;
                case UIButtonMessage m:
                    if (m.enabled && !string.IsNullOrEmpty(m.functionName)) return true;
                    break;
                case UIEventListener l:
                    if ((click && l.onClick != null) || l.onPress != null) return true;
                    break;
                case UIPopupList p:
                    if (click && p.enabled) return true;
                    break;
                default:
                    Type t = c.GetType();
                    if (t.Assembly == s_self || t.Assembly == typeof(GameObject).Assembly) break;
                    if ((click && HasMethod(t, "OnClick", 0)) || HasMethod(t, "OnPress", 1)) return true;
                    break;
            }
        }
        return false;
    }

    static bool HasMethod(Type type, string name, int paramCount)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (MethodInfo m in t.GetMethods(flags))
                if (m.Name == name && m.GetParameters().Length == paramCount) return true;
        return false;
    }
}
