// Stand-in for NGUI: UIPanel (alpha, depth, clip region) and SpringPanel (moves a panel toward a target position).
using UnityEngine;

public class UIPanel : UIRect
{
    [SerializeField] float mAlpha = 1f;
    [SerializeField] int mDepth = 0;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    /// <summary>The clip rectangle: center x, y, then width and height.</summary>
    public Vector4 baseClipRegion;

    /// <summary>How far the clip rectangle is moved (a scroll view moves it against the content).</summary>
    public Vector2 clipOffset;
}

public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public static SpringPanel current;

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    protected virtual void Update()
    {
        Transform t = transform;
        Vector3 before = t.localPosition;
        float f = 1f - Mathf.Exp(-strength * Time.deltaTime);
        Vector3 after = before + (target - before) * f;
        if ((after - target).sqrMagnitude < 0.01f)
        {
            after = target;
            enabled = false;
        }
        t.localPosition = after;
        if (!enabled && onFinished != null)
        {
            current = this;
            onFinished();
            current = null;
        }
    }

    /// <summary>Starts (or retargets) the spring on go toward the local position pos.</summary>
    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}
