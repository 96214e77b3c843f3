/*
 * Turns this object every frame to face target, once target is set through SetTargetCamera or the
 * inspector.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour {

    public Transform target;

    void Update () {
        if (null != target)
        {
            transform.LookAt(target.transform);
        }
    }

    public void SetTargetCamera(Transform _target)
    {
        target = _target;
    }
}
