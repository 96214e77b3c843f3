// Stand-in for NGUI: NGUITools (AddChild, sound volume).
using UnityEngine;

public static class NGUITools
{
    static float mGlobalVolume = 1f;

    /// <summary>Volume NGUI's own UI sounds play at (0..1).</summary>
    public static float soundVolume
    {
        get { return mGlobalVolume; }
        set { mGlobalVolume = Mathf.Clamp01(value); }
    }

    /// <summary>Instantiates prefab under parent with an identity local transform, on the parent's layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab) as GameObject;
        Attach(parent, go);
        return go;
    }

    static void Attach(GameObject parent, GameObject go)
    {
        if (go == null || parent == null) return;
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }
}
