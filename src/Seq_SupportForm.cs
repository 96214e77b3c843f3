/*
 * Builds the contact form screen by generating a scroll list that holds one form item, then hooks
 * the form's confirm callback. On confirm it normalizes line endings in the user's text and opens
 * a confirmation popup with every entered field.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using System.Xml.Schema;


/// <summary>
/// サポートシーケンス
/// </summary>
public class Seq_SupportForm : SeqBase
{
	public Transform viewBase;
	private SupportFormItem form;


	protected override void Awake()
	{
		base.Awake();

		// トップメニュー表示
		main.Instance.ShowWebViewUI("お問い合わせ");

		//スクロールリストをここで作る
		Vector2 size = new Vector2(620f, AspectLayout.getRoomLayoutHeight(false, true, true)-120);
		// The list fills the room layout height minus 120, at a fixed width of 620.
		Vector2 top_left_btn_margin = new Vector2(-10f, -10f);
		ScrollListLight list = ScrollListGenerator.Generate(viewBase.gameObject, size, top_left_btn_margin, AspectLayout.CompareAspectFromArea((int)size.y), ResizeAnchor.Top);
		list.Init(1, "SupportFormItem", delegate(int index, GameObject obj){	});
		
		// The search runs after list.Init so that the list item can be among the children. If no
		// form is found, no confirm handler is set.
		form = gameObject.GetComponentInChildren<SupportFormItem>();
		if (null != form){
			form.SetDelegete(this.OnClickConfirmButton);
		}
	}

	
	public void OnClickConfirmButton(string phoneType, string osVer, string userId, string mailAddr, string userForm){
		// A lone LF becomes CRLF without doubling existing ones. For example, "a\r\nb" becomes
		// "a\r\r\nb" after the first Replace, and the second turns it back into "a\r\nb".
		string str = userForm.Replace("\n", "\r\n").Replace("\r\r", "\r");

		GameObject go = SequenceManager.Instance.OpenPopupFromSeqBase("WindowSupportFormConfirm",new Vector3( 0.0f, 0.0f, 0.0f));
		Pop_WindowSupportFormConfirm target = go.GetComponent<Pop_WindowSupportFormConfirm>();
		target.Init(phoneType, osVer, userId, mailAddr, str, this.Onfinish);

	}
	
	private void Onfinish(int _result){ }

}
