// Stand-in for NGUI: UIRect, the base of widgets and panels (cached game object/transform, alpha, anchors).
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    /// <summary>One side's anchor: a target, a relative position on it and an absolute pixel offset.</summary>
    [System.Serializable]
    public class AnchorPoint
    {
        public float relative = 0f;
        public int absolute = 0;

        public AnchorPoint() { }
        public AnchorPoint(float relative) { this.relative = relative; }
    }

    public AnchorPoint topAnchor = new AnchorPoint(1f);

    public GameObject cachedGameObject { get { return gameObject; } }
    public Transform cachedTransform { get { return transform; } }

    public abstract float alpha { get; set; }
}
