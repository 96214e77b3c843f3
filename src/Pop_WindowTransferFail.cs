/*
 * Failure notice for the account transfer that closes on OK.
 */
using UnityEngine;

public class Pop_WindowTransferFail : SeqPopup 
{
	protected override void Start () 
	{
		base.Start();
	}
	
	protected override void Update () 
	{
		base.Update();
	}

    public void OnClickOK()
    {
		Close();
    }
}
