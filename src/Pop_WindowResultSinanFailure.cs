/*
 * Result popup with no content of its own; Start calls an empty Init after the base start-up.
 */
using UnityEngine;

public class Pop_WindowResultSinanFailure : SeqPopup
{
	protected override void Start () 
	{
		base.Start();
		Init();
	}

	protected override void Update () 
	{
		base.Update();
	}

	private void Init()
	{
	}
}
