/*
 * Pins an object's vertical position to a fraction of AspectLayout.NormalizedHeight. World y is
 * zeroed first, then the local y is shifted by half that height times −1, 0 or 1, depending on
 * anchorType. The shift is applied in Start and, in the editor outside play mode, again whenever
 * an inspector flag is ticked or the offset changes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnchorObject : MonoBehaviour {
    public enum AnchorType {
        Buttom = -1,
        Center = 0,
        Top = 1,
    }

    public AnchorType anchorType;
    [SerializeField] bool apply;
    [SerializeField] bool applyChildFix;

    /// <summary>
    /// Offset at the last Apply, so Update can detect a changed layout height.
    /// </summary>
    float old;

    static float Offset { get { return AspectLayout.NormalizedHeight / 2; } }

    void Start() {
        old = Offset;
        Apply();
    }

    void Update() {
        if (Application.isPlaying) return;

        if (apply || Offset != old) Apply();
        if (applyChildFix) ApplyChildFix();
    }

    public void Apply(bool identityOthers = false) {
        SetAnchor(transform, identityOthers, anchorType);
        apply = false;
        old = Offset;
    }

    public void ApplyChildFix(bool identityOthers = false) {
        // Children are detached so moving the parent does not carry them along, then reattached
        // where they were.
        var children = TransformUtility.DetachChildren(transform);
        SetAnchor(transform, identityOthers, anchorType);
        TransformUtility.AttachChildren(transform, children);
        applyChildFix = false;
    }

    public static void SetAnchor(Transform tf, bool identityOthers = false, AnchorType type = 0) {
        var	p = tf.position;
        // With identityOthers, x and z are zeroed too; otherwise they are kept.
        if (identityOthers) { p = Vector3.zero; } else { p.y = 0f; }
        tf.position = p;
        // For example, with NormalizedHeight 4 and Buttom, the world y is set to 0 and then the
        // local y shifts by 2 × −1 = −2.
        tf.localPosition += new Vector3(0f, Offset * (int)type, 0f);

        if (identityOthers) {
            tf.localScale = Vector3.one;
            tf.localRotation = Quaternion.identity;
        }
    }
}
