// Stand-in for NGUI: UIWidget (color/alpha, depth, size, pivot, SetRect) and the sprite/texture widgets.
using UnityEngine;

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth = 0;

    /// <summary>How many times the widget was marked as changed (stand-in bookkeeping).</summary>
    public int changeCount { get; private set; }

    public Color color
    {
        get { return mColor; }
        set { if (mColor != value) { mColor = value; MarkAsChanged(); } }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set
        {
            if (mColor.a != value)
            {
                mColor.a = value;
                MarkAsChanged();
            }
        }
    }

    public virtual Pivot pivot
    {
        get { return mPivot; }
        set { if (mPivot != value) { mPivot = value; MarkAsChanged(); } }
    }

    public int depth
    {
        get { return mDepth; }
        set { if (mDepth != value) { mDepth = value; MarkAsChanged(); } }
    }

    public int width
    {
        get { return mWidth; }
        set { if (value < 0) value = 0; if (mWidth != value) { mWidth = value; OnResize(); MarkAsChanged(); } }
    }

    public int height
    {
        get { return mHeight; }
        set { if (value < 0) value = 0; if (mHeight != value) { mHeight = value; OnResize(); MarkAsChanged(); } }
    }

    public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

    /// <summary>Pivot as a fraction of the size: (0,0) bottom-left to (1,1) top-right.</summary>
    public Vector2 pivotOffset
    {
        get
        {
            switch (mPivot)
            {
                case Pivot.TopLeft: return new Vector2(0f, 1f);
                case Pivot.Top: return new Vector2(0.5f, 1f);
                case Pivot.TopRight: return new Vector2(1f, 1f);
                case Pivot.Left: return new Vector2(0f, 0.5f);
                case Pivot.Right: return new Vector2(1f, 0.5f);
                case Pivot.BottomLeft: return new Vector2(0f, 0f);
                case Pivot.Bottom: return new Vector2(0.5f, 0f);
                case Pivot.BottomRight: return new Vector2(1f, 0f);
                default: return new Vector2(0.5f, 0.5f);
            }
        }
    }

    protected virtual void OnResize() { }

    /// <summary>
    /// NGUI's MarkAsChanged flags the widget so its panel rebuilds the geometry; here it only adds
    /// one to changeCount, and nothing is drawn.
    /// </summary>
    public virtual void MarkAsChanged() { changeCount++; }

    /// <summary>Rounds the local position to whole pixels (subclasses also snap their size).</summary>
    public virtual void MakePixelPerfect()
    {
        Vector3 pos = cachedTransform.localPosition;
        pos.x = Mathf.Round(pos.x);
        pos.y = Mathf.Round(pos.y);
        pos.z = Mathf.Round(pos.z);
        cachedTransform.localPosition = pos;
    }

    /// <summary>Places the widget so that its bottom-left corner is at (x, y) with the given size.</summary>
    public void SetRect(float x, float y, float width, float height)
    {
        Vector2 po = pivotOffset;
        float fx = x + width * po.x;
        float fy = y + height * po.y;
        int w = Mathf.FloorToInt(width + 0.5f);
        int h = Mathf.FloorToInt(height + 0.5f);
        if (po.x == 0.5f) w = (w >> 1) << 1;
        if (po.y == 0.5f) h = (h >> 1) << 1;

        Vector3 pos = cachedTransform.localPosition;
        pos.x = Mathf.Floor(fx + 0.5f);
        pos.y = Mathf.Floor(fy + 0.5f);
        cachedTransform.localPosition = pos;
        this.width = w;
        this.height = h;
    }
}

public abstract class UIBasicSprite : UIWidget
{
    public enum Type { Simple, Sliced, Tiled, Filled, Advanced }

    [SerializeField] protected Type mType = Type.Simple;
    [SerializeField] protected float mFillAmount = 1f;

    /// <summary>
    /// NGUI stores the type and marks the sprite only when the new type differs; this setter marks
    /// it as changed on every assignment, even of the type it already has.
    /// </summary>
    public virtual Type type { get { return mType; } set { mType = value; MarkAsChanged(); } }

    public float fillAmount
    {
        get { return mFillAmount; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (mFillAmount != v) { mFillAmount = v; MarkAsChanged(); }
        }
    }
}

public class UISprite : UIBasicSprite
{
    [SerializeField] string mSpriteName;

    public string spriteName
    {
        get { return mSpriteName; }
        set { if (mSpriteName != value) { mSpriteName = value; MarkAsChanged(); } }
    }

    /// <summary>No atlas pixels exist here: the size is kept and only the position is rounded.</summary>
    public override void MakePixelPerfect() { base.MakePixelPerfect(); }
}

public class UITexture : UIBasicSprite
{
    [SerializeField] Texture mTexture;

    public Texture mainTexture
    {
        get { return mTexture; }
        set { if (mTexture != value) { mTexture = value; MarkAsChanged(); } }
    }

    /// <summary>Sizes the widget to its texture, when it has one.</summary>
    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        if (mTexture != null && mTexture.width > 0 && mTexture.height > 0)
        {
            width = mTexture.width;
            height = mTexture.height;
        }
    }
}
