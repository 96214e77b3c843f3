/*
 * Intro screen for a memory quest. Init stores the quest id, fades in, waits for a touch or two
 * seconds, then enters the tower for that quest; Start starts nothing, so the sequence runs only
 * once a caller invokes Init.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Seq_MemoryQuestStart : SeqBase
{
	private string quest_id;

	protected override void Start()
	{
		base.Start();
	}

	public void Init( string _quest_id )
	{
		quest_id = _quest_id;
		StartCoroutine( Sequence() );
	}

	private IEnumerator Sequence()
	{
		FadeManager.Instance.FadeIn();
		while( ! FadeManager.Instance.IsFinish ){ yield return null; }

		yield return main.Instance.StartCoroutine( IEnums.WaitTouchOrTime( 2.0f ));

		main.Instance.GotoTower(quest_id, false, false);
		yield return null;
	}
}
