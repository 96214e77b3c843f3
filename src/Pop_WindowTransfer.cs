/*
 * Collects a transfer code and id from two inputs and, on confirm, hands them to the
 * transfer-in-progress popup.
 */
using UnityEngine;

public class Pop_WindowTransfer : SeqPopup
{
	/// <summary>
	/// Blocks double taps; Cancel leaves it set because the popup closes, while Confirm clears it
	/// again at the end.
	/// </summary>
	private bool is_clicked;
	private string decided_code = string.Empty;
	private string decided_id = string.Empty;

	protected override void Start () 
	{
		base.Start();
	}
	
	protected override void Update () 
	{
		base.Update();
	}

	public void OnClickCancel()
	{
		if (is_clicked) return;
		is_clicked = true;

		Close();
	}

	public void OnClickConfirm()
	{
		if (is_clicked) return;
		is_clicked = true;

		// If a value is missing, nothing opens and is_clicked is cleared, so the player can enter
		// it and try again.
		if (!string.IsNullOrEmpty(decided_code) &&
		 	!string.IsNullOrEmpty(decided_id))
		{
			GameObject go = SequenceManager.Instance.OpenPopupFromPopup(
				"WindowNowTransfer", 
				new Vector3(0.0f, 0.0f, -300.0f),
				this);
			
			if (null != go)
			{
				Pop_WindowNowTransfer win = go.GetComponent<Pop_WindowNowTransfer>();
				
				if (null != win)
				{
					win.Init(decided_code, decided_id);
					Close();
				}
			}
		}
		
		is_clicked = false;
	}

    public void OnSubmitCode()
    {
        // Values are taken only on submit, from the input that fired the event; text that is typed
        // but not submitted is not used.
        decided_code = UIInput.current.value;
    }

    public void OnChangeCode()
    {
    }

    public void OnSubmitId()
    {
        decided_id = UIInput.current.value;
    }

    public void OnChangeId()
    {
    }
}
