/*
 * Success notice that closes and then refreshes the title screen's info.
 */
using UnityEngine;

public class Pop_WindowTransferSuccess : SeqPopup 
{
    public void OnClickOK()
    {
		Close();
		Seq_Title.Instance.SetInfo();
    }
}
