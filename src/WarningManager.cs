/*
 * Opens the warning popup, either over the current popup when one is open and that is asked for,
 * or else from the sequence. It then hands the popup the title, text, button setting, callback and
 * return value.
 */
using System;
using UnityEngine;

/// <summary>
/// 警告ポップアップ(Pop_WindowWarning)を開く.
/// </summary>
public class WarningManager
{
	static WarningManager instance = new WarningManager();
	public static WarningManager Instance { get { return instance; } }

	/// <summary>
	/// 確認ボタンが押されると on_confirm(return_param) を呼んで閉じる.
	/// from_popup が true なら開いているポップアップの上に, false ならシーケンスから開く
	/// (閉じられるポップアップに巻き込まれないように).
	/// </summary>
	public Pop_WindowWarning PopupWarning(string title, string description, int return_param = 0, bool use_conf_button = true, Action<int> on_confirm = null, bool from_popup = true)
	{
		GameObject go;
		// With no popup open, it falls back to the sequence even when from_popup is true.
		if (from_popup && SequenceManager.Instance.CurPopup) {
			go = SequenceManager.Instance.OpenPopupFromPopup("WindowWarning", Vector3.zero, SequenceManager.Instance.CurPopup);
		} else {
			go = SequenceManager.Instance.OpenPopupFromSeqBase("WindowWarning", Vector3.zero);
		}
		Pop_WindowWarning warning = go.GetComponent<Pop_WindowWarning>();
		warning.Init(title, description, use_conf_button, on_confirm, return_param);
		return warning;
	}
}
