/*
 * On Awake, creates one debug button per argv entry under this object and labels it with that
 * string. Clicking a button sends targetMethod to targetObj with the label text.
 */
using UnityEngine;

public class DebugButtonGenerator : MonoBehaviour {
    public GameObject targetObj;
    public string targetMethod;
    public string[] argv;

    UIButton[] btns;

	void Awake () {
        var original = Resources.Load<GameObject>("Prefabs/Debug/DebugButton");

        btns = new UIButton[argv.Length];
        for (var i = 0; i < argv.Length; ++i) {
            btns[i] = Instantiate(original) .GetComponent<UIButton>();
            btns[i].transform.parent = transform;
            var label = btns[i].GetComponentInChildren<UILabel>();

            label.text = argv[i];
            // label is declared inside the loop, so each delegate captures its own button's label.
            EventDelegate.Set(btns[i].onClick, delegate () {
                targetObj.SendMessage(targetMethod, label.text);
            });
        }
	}
}
