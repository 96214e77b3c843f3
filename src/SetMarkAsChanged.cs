/*
 * Every frame, marks each NGUI widget found under this object at Start as changed, forcing NGUI to
 * rebuild it.
 */
using UnityEngine;

public class SetMarkAsChanged : MonoBehaviour
{
	private UIWidget[] widgets;

	void Start() {
		widgets = gameObject.GetComponentsInChildren<UIWidget>();
	}
	void Update() {
		if (widgets != null && 0 < widgets.Length) {
			foreach (UIWidget w in widgets) {
				w.MarkAsChanged();
			}
		}
	}
}
