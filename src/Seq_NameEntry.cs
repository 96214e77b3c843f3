/*
 * Opens the rename popup on entry; a confirmed name is applied through ChangeHeroName, and the
 * screen then leaves through BackButton.
 */
using UnityEngine;

public class Seq_NameEntry : SeqBase {
	private SeqPopup popup;
	protected override void Start() {
		base.Start();
		main.Instance.ShowTopStatus(false, "名前を変える");
		popup = Pop_NameEntry.PopupForeground("名前を変える", "新しい名前を入力してください。\n※最大全角８文字", (str) => {
			str.ChangeHeroName();
			BackButton();
		});
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		if( null != popup ) {
			popup.CloseImmediate();
			popup = null;
		}
	}

	/// <summary>
	/// Nulls popup after closing it so that OnDestroy does not close it a second time.
	/// </summary>
	public override void BackButton() {
		popup.Close();
		popup = null;
		base.BackButton();
	}
}
