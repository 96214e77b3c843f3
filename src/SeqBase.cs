/*
 * Drives one full-screen UI sequence and sends its navigation through the SequenceManager
 * singleton. Each frame, Update watches the Escape key unless a transition is running or the back
 * key is disabled. On a press it runs a one-shot back callback, then either pops the manager's
 * back stack (when back_sequence is "back") or switches to the named sequence. AddChild and
 * RemoveChild count the popups opened on this sequence: the back key is disabled while any are
 * open, and the earlier setting comes back when the count returns to zero.
 */
using UnityEngine;
using System;

public class SeqBase : MonoBehaviour
{
	GameObject main_menu_object;
	protected string back_sequence = string.Empty;
	protected Action on_back_button = null;
	protected int child_num = 0;
	protected bool canReturnByHWButton = true; 
	protected bool canReturnByHWButton_temp = true; 

	protected virtual void Awake()
	{
	}

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && (!SequenceManager.Instance.IsChanging()))
		{
			if( canReturnByHWButton == false ) return;
			if (null != on_back_button)
			{
				on_back_button();
				// Cleared after the call, so one assignment fires at most once.
				on_back_button = null;
			}
			if (back_sequence == "back")
			{
				SequenceManager.Instance.BackSequence();
			}
			else if (back_sequence != string.Empty)
			{
				ChangeSequence(back_sequence);
			}
		}
	}

	protected virtual void OnDestroy()
	{
	}

	public virtual bool ChangeSequence(string next)
	{
		// CloseSequence runs before the manager is asked. Subclasses therefore tidy up even when
		// the manager declines the switch, which happens while it is changing or when next is
		// already the current prefab.
		CloseSequence(next);
		return SequenceManager.Instance.ChangeSequence(next);
	}

	protected virtual void CloseSequence(string next)
	{
	}

	public void ForceChangeSequence(string next)
	{
		CloseSequence(next);
		SequenceManager.Instance.ChangeSequence(next, true);
	}

	protected void TouchBack()
	{
		SequenceManager.Instance.BackSequence();
	}

	public virtual void BackButton()
	{
		TouchBack();
	}

	protected void TouchBackMyPage()
	{
		// Clearing the stack first means ChangeSequence then pushes only the current prefab, so
		// the back key from my page returns one step at most.
		SequenceManager.Instance.ResetBackSequence();

		ChangeSequence("ui_mypage");
	}

	protected void Kill()
	{
		if (main_menu_object)
		{
			Destroy(main_menu_object);
			main_menu_object = null;
		}
	}

	public void EnableBackButton()
	{
		canReturnByHWButton = true;
	}
	public void DisableBackButton()
	{
		canReturnByHWButton = false;
	}
	public bool IsBackButtonEnabled()
	{
		return canReturnByHWButton;
	}

	public void AddChild()
	{
		// 先に子を持っていない場合はenableだけ覚えておく
		if (0 == child_num) {
			canReturnByHWButton_temp = canReturnByHWButton;
		}

		DisableBackButton();
		++child_num;
	}
	
	public void RemoveChild()
	{
		--child_num;
		// Clamped so that an extra RemoveChild cannot leave a negative count that would stop the
		// back key from ever being restored.
		if (0 > child_num)
		{
			child_num = 0;
		}
		
		if (0 == child_num) {
			if(canReturnByHWButton_temp) {
				EnableBackButton();
			}else {
				DisableBackButton();
			}
		}
	}

	/// <summary>
	/// Takes the highest depth among the UIPanels in this hierarchy, starting from 0. Popups add
	/// this value to their own panel depths so they draw in front.
	/// </summary>
	public int GetForwardPanelDepth()
	{
		int result = 0;
		UIPanel[] panel = gameObject.GetComponentsInChildren<UIPanel>();
		foreach (UIPanel p in panel)
		{
			if (result < p.depth)
			{
				result = p.depth; 
			}
		}
		return result;
	}
}
