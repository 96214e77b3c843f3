/*
 * Shows a support inquiry for review and sends it on confirm. Init fills a one-item scroll list
 * with the form contents and wires both buttons. StartInquiry then sends the inquiry and two user
 * data updates one after another, each waiting on the shared comm_result. The caller learns the
 * outcome through on_finish: 0 after the sent notice is dismissed, 1 on cancel, and 2 when any
 * request fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Pop_WindowSupportFormConfirm : SeqPopup
{
	public delegate void OnFinish(int result);

    public UnityEngine.Transform viewBase;
	private SupportFormItemConfirm form;
	private string phoneType;
	private string osVer;
	private string userId;
	private string mailAddr;
	private string userForm;

	public UIButton confirmBtn;
	public UIButton cancelBtn;

	public Pop_WindowSupportFormConfirm.OnFinish on_finish;
	/// <summary>
	/// 0 while a request is pending, 1 on success, 2 on failure; it is reset before each ExecCmd.
	/// </summary>
	private int comm_result;

	protected override void Awake ()
	{
		base.Awake();
	}

	protected override void Start () 
	{
		base.Start();
	}
	
	protected override void Update () 
	{
		base.Update();
	}

	public void Init(
		string _phoneType,
		string _osVer,
		string _userId,
		string _mailAddr,
		string _userForm,
		OnFinish _on_finish)
	{
        // The list area is 520 by 480 with a one-entry list of the confirm item; its per-index
        // setup does nothing, since the contents are set below.
        Vector2 viewSize = new Vector2(520,480);
        ScrollListLight list = ScrollListGenerator.Generate(viewBase.gameObject, viewSize, new Vector2(-10, -10), AspectLayout.CompareAspectFromArea((int)viewSize.y), ResizeAnchor.Top);
        list.Init(1, "SupportFormItemConfirm", (int index, GameObject obj) => {
        } );
        list.SetDepth(4, 4);

		phoneType = _phoneType;
		osVer = _osVer;
		userId = _userId;
		mailAddr = _mailAddr;
		userForm = _userForm;
		on_finish = _on_finish;

		// If no form is found, the contents are not shown, but the buttons are still wired.
		form = gameObject.GetComponentInChildren<SupportFormItemConfirm>(); 
		if (null != form) {
			form.SetContents(
				phoneType,
				osVer,
				userId,
				mailAddr,
				userForm);
		}

		// EventDelegate.Set replaces any earlier handlers, so calling Init again does not stack
		// click handlers.
		EventDelegate.Set(confirmBtn.onClick, new EventDelegate.Callback(OnClickConfirm));
		confirmBtn.isEnabled = true;		
		EventDelegate.Set(cancelBtn.onClick, new EventDelegate.Callback(OnClickCancel));
		cancelBtn.isEnabled = true;		
	}

	public void OnClickCancel()
	{
		// Result 1 means cancelled; it is reported before the popup closes.
		if (on_finish != null)
			on_finish(1);
		Close();
	}

	public void OnClickConfirm()
	{
		confirmBtn.isEnabled = false;	// a disabled button takes no second tap while the inquiry is sent
		StartCoroutine(StartInquiry());
	}

	private IEnumerator StartInquiry()
	{
		NwManager nm = NwManager.Instance;
		var nc = nm.GetCmd<NwCmdInquiry>();
        nc.SetCallBack(NwSuccessCallback, NwFailedCallback);
		comm_result = 0;
        nc.ExecCmd(phoneType, osVer, mailAddr, userForm);
        while (comm_result == 0) yield return null;

		bool is_error = false;
		if (comm_result == 1)
		{
			Debug.Log("Inquiry Success!");
		}
		else
		{
			Debug.Log("Inquiry Error!");
			is_error = true;
		}

		// A failed inquiry reports 2 and skips both updates.
		if (is_error)
		{
			if (on_finish != null)
				on_finish(2);
		}
		else
		{
			// メール送信通知
			nm = NwManager.Instance;
			comm_result = 0;
		    // The updates run only after the inquiry succeeded, and P2 is sent only if P1
		    // succeeded.
		    NwCmdUserDataUpdateV2P1 nc_u = nm.GetCmd<NwCmdUserDataUpdateV2P1>();
		    nc_u.SetCallBack(NwSuccessCallback, NwFailedCallback);
			nc_u.ExecCmd(true);
		    while (comm_result == 0) yield return null;

			is_error = false;
			if (comm_result == 1)
			{
		        Debug.Log("UserDataUpdate Success!");

				comm_result = 0;
		        NwCmdUserDataUpdateV2P2 nc_u2 = nm.GetCmd<NwCmdUserDataUpdateV2P2>();
		        nc_u2.SetCallBack(NwSuccessCallback, NwFailedCallback);
				nc_u2.ExecCmd(true);
		        while (comm_result == 0) yield return null;

				is_error = false;
				if (comm_result == 1)
				{
		        	Debug.Log("UserDataUpdate Success!");
				}
				else
				{
					Debug.Log("UserDataUpdate Error!");
					is_error = true;
				}
			}
			else
			{
				Debug.Log("UserDataUpdate Error!");
				is_error = true;
			}

			if (is_error)
			{
				if (on_finish != null)
					on_finish(2);
			}
			else
			{
				// On full success, result 0 is not sent here; it comes from OnCompleteFinish when
				// the notice window finishes.
				GameObject go = SequenceManager.Instance.OpenPopupFromPopup(
					"WindowConfirm", 
					new Vector2(0.0f, 0.0f),
					this);

		        // Initialization
		        var win = go.GetComponent<Pop_WindowConfirm>();
		        win.Init(
		            "お問い合わせ", 
		            "お問い合わせを送信しました。", 
		            OnCompleteFinish);
			}
		}
		
		// Every path closes this popup, including failures, either after on_finish(2) or after
		// opening the notice.
		Close();
	}

	private void NwSuccessCallback()
	{
		comm_result = 1;
	}

	private void NwFailedCallback(NetworkError error)
	{
		comm_result = 2;
	}

	private void OnCompleteFinish()
	{
		if (on_finish != null)
			on_finish(0);
	}
}
