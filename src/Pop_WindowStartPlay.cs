/*
 * Title-screen choice between continuing and starting a new round; new play goes through the
 * confirmation popup, which receives the new-play action.
 */
using System;
using UnityEngine;

public class Pop_WindowStartPlay : SeqPopup
{
	private Action on_click_continue;
	private Action on_click_new;
	public UILabel label_new_play;

	protected override void Start () 
	{
		base.Start();
	}
	
	protected override void Update () 
	{
		base.Update();
		if (null != label_new_play)
		{
			// Refreshed every frame, so the label follows game_round; for example, game_round 2
			// shows round 3.
			label_new_play.text = string.Format("{0}周目を始める", SystemSaveDataManager.SystemData.game_round+1);
		}
	}

	public void Init(Action _on_click_continue, Action _on_click_new)
	{
		on_click_continue = _on_click_continue;
		on_click_new = _on_click_new;
	}

	public void OnClickContinue()
	{
		Close();
		if (null != on_click_continue)
			on_click_continue();
	}

	public void OnClickNew()
	{
		// This popup closes first, then the confirmation opens on the title sequence and gets
		// on_click_new, so the new game starts only after a Yes there.
		Close();

		var go = SequenceManager.Instance.OpenPopupFromSeqBase(
			"WindowStartPlayConfirm", 
			new Vector3(0.0f, 0.0f, -300.0f), 
			Seq_Title.Instance);

		// Initialization
		var pop = go.GetComponent<Pop_WindowStartPlayConfirm>();
		if(null != pop) pop.Init(on_click_new);
	}

	public void OnClickBack()
	{
		Close();
	}
}
