/*
 * Confirmation popup for a quest: Init shows the quest row in the detail view and stores the
 * confirm and cancel callbacks, which the two buttons run after closing the popup.
 */
using UnityEngine;
using System;

public class Pop_MemoryQuestConfirm : SeqPopup {
	public Transform window;
	public QuestItem detail;
	private QuestData.Row quest_data;
	private Action on_confirm;
	private Action on_cancel;

	protected override void Start() {
		base.Start();
	}

	/// <summary>
	/// Must be called before a button is pressed; otherwise both callbacks are null and the buttons
	/// only close the popup.
	/// </summary>
	public void Init(QuestData.Row _quest_data, Action _on_confirm, Action _on_cancel) {
		quest_data = _quest_data;
		on_confirm = _on_confirm;
		on_cancel = _on_cancel;
		detail.Set(quest_data);
	}

	public void NextButton() {
		Close();
		if (null != on_confirm) {on_confirm();}
	}
	public void PrevButton() {
		Close();
		if (null != on_cancel) {on_cancel();}
	}
}
