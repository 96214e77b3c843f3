// Stand-in only (no NGUI counterpart): what the host's touch input and keyboard do to NGUI objects, for the player and tests.
using System;
using System.Collections.Generic;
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

    /// <summary>Finds nameOrPath under root (see Find) and taps it; false when not found or nothing acted.</summary>
    public static bool Click(GameObject root, string nameOrPath)
    {
        return Click(Find(root, nameOrPath));
    }

    /// <summary>Taps the object the component is on (e.g. a UIButton field of a screen).</summary>
    public static bool Click(Component c)
    {
        return c != null && Click(c.gameObject);
    }

    /// <summary>Touch down (true) or up (false) on go without a click: sends OnPress(pressed), so buttons show Pressed while held.</summary>
    public static bool Press(GameObject go, bool pressed)
    {
        if (!CanTap(go)) return false;
        bool triggered = WillAct(go, false);
        go.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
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

    /// <summary>The keyboard's Done on input: runs its onSubmit with UIInput.current set.</summary>
    public static void Submit(UIInput input)
    {
        if (input == null) throw new ArgumentNullException(nameof(input));
        input.Submit();
    }

    /// <summary>Opens the popup list and picks item (runs onChange if it changes the value). False if item is not one of its items.</summary>
    public static bool Choose(UIPopupList list, string item)
    {
        if (list == null || !list.items.Contains(item)) return false;
        list.Show();
        list.value = item;
        list.Close();
        return true;
    }

    /// <summary>
    /// The first object (depth-first, root included, inactive ones too) whose name is nameOrPath, or
    /// whose path ends with it ("Window/Buttons/OK" matches an OK under Buttons under Window). Null if none.
    /// </summary>
    public static GameObject Find(GameObject root, string nameOrPath)
    {
        if (root == null || string.IsNullOrEmpty(nameOrPath)) return null;
        string[] parts = nameOrPath.Trim('/').Split('/');
        Stack<Transform> stack = new Stack<Transform>();
        stack.Push(root.transform);
        while (stack.Count > 0)
        {
            Transform t = stack.Pop();
            if (t == null) continue;
            if (Matches(t, parts, root.transform)) return t.gameObject;
            for (int i = t.childCount - 1; i >= 0; i--) stack.Push(t.GetChild(i));
        }
        return null;
    }

    /// <summary>Find, then the component T on the object found (null if either is missing).</summary>
    public static T Find<T>(GameObject root, string nameOrPath) where T : Component
    {
        GameObject go = Find(root, nameOrPath);
        return go != null ? go.GetComponent<T>() : null;
    }

    static bool Matches(Transform t, string[] parts, Transform root)
    {
        for (int i = parts.Length - 1; i >= 0; i--)
        {
            if (t == null || t.name != parts[i]) return false;
            if (i > 0)
            {
                if (t == root) return false;
                t = t.parent;
            }
        }
        return true;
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
