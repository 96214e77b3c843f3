/*
 * Shows a bool by activating one of two objects. Init sets the start value without calling back;
 * each click flips the value, updates the objects, then passes the new value to on_change.
 */
using System;
using UnityEngine;

/// <summary>
/// ON/OFF 切り替えボタン. 押すたびに表示を切り替えて on_change(新しい値) を呼ぶ
/// </summary>
public class SwitchingButton : MonoBehaviour
{
	public UIButton button;
	public GameObject on_object;
	public GameObject off_object;

	bool flg;
	Action<bool> on_change;

	public void Init(bool _flg, Action<bool> _on_change)
	{
		on_change = _on_change;
		Set(_flg);
		EventDelegate.Set(button.onClick, () => {
			Set(!flg);
			on_change(flg);
		});
	}

	void Set(bool _flg)
	{
		flg = _flg;
		on_object.SetActive(flg);
		off_object.SetActive(!flg);
	}
}
