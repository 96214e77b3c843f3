/*
 * Confirms starting the next round: Yes closes and runs the stored action, and No closes and
 * reopens the start-play popup.
 */
using System;
using UnityEngine;

public class Pop_WindowStartPlayConfirm : SeqPopup
{
	private Action on_click_yes;
	public UILabel label_new_play_1;
	public UILabel label_new_play_2;

	protected override void Start () 
	{
		base.Start();
		// Both labels are set once in Start with game_round + 1, the round that would be started.
		if (null != label_new_play_1)
			label_new_play_1.text = string.Format("{0}周目を始める", SystemSaveDataManager.SystemData.game_round+1);
		if (null != label_new_play_2)
			label_new_play_2.text = string.Format("{0}周目を始めますか？", SystemSaveDataManager.SystemData.game_round+1);
	}

	protected override void Update () 
	{
		base.Update();
	}

	public void Init(Action _on_click_yes)
	{
		on_click_yes = _on_click_yes;
	}

	public void OnClickYes()
	{
		Close();
		if (null != on_click_yes)
			on_click_yes();
	}

	public void OnClickNo()
	{
		Close();
		// Returns the player to the start-play choice on the title sequence.
		SequenceManager.Instance.OpenPopupFromSeqBase(
			"WindowStartPlay", 
			new Vector3(0.0f, 0.0f, -300.0f), 
			Seq_Title.Instance);
	}
}
