/*
 * Code-entry popup. Brackets are blocked as characters are typed. The static PopupForeground opens
 * it on top of the current popup or the base sequence and fills in the title, the length limit and
 * the default text. It then wires either a single OK button (no noCallback) or an OK/No pair, and
 * hides the unused buttons.
 */
using UnityEngine;
using System;

/// <summary>
/// コード入力画面
/// </summary>
public class Pop_CodeInput : SeqPopup
{
	public UIInput input;
	public UIButton okButton_s;
	public UIButton okButton;
	public UIButton noButton;
	public UILabel title;

	protected override void Start()
	{
		base.Start();

		input.onValidate = (test, index, ch) =>
		{
			// Returning '\0' from the validator drops the character, so '[' and ']' can never
			// enter the value.
			if (ch == '[' || ch== ']') {
				return '\0';
			} else {
				return ch;
			}
		};
	}

	public string GetInput(){
		return input.value;
	}
	//-----------------------------------------------
	// 確認ボタンを隠したバージョン
	public static Pop_CodeInput PopupForeground(string title, string defaultText, Action<Pop_CodeInput> okCallback, string okText, int codeLength, Action<Pop_CodeInput> noCallback = null, string noText = "")
	{
		// ポップアップ生成
		if(SequenceManager.Instance.CurPopup) {
			SequenceManager.Instance.OpenPopupFromPopup("CodeInput", Vector3.zero, SequenceManager.Instance.CurPopup);
		}else {
			SequenceManager.Instance.OpenPopupFromSeqBase("CodeInput", Vector3.zero);
		}
		// Relies on the open call making the new popup CurPopup.
		Pop_CodeInput rtn = SequenceManager.Instance.CurPopup as Pop_CodeInput;

		// テキスト設定
		rtn.title.text = title;
		rtn.input.characterLimit = codeLength;

		// A null or empty defaultText leaves the input as the prefab set it.
		if (!string.IsNullOrEmpty(defaultText)) {
			rtn.input.defaultText = defaultText;
			rtn.input.value = defaultText;
		}

		// OK時の表示を通常タイプに設定
		if (noCallback == null) {
			// Add appends to onClick, so earlier handlers on the button keep running too.
			EventDelegate.Add(rtn.okButton_s.onClick, () => { okCallback(rtn); });
        
			UILabel script = rtn.okButton_s.gameObject.GetComponentInChildren<UILabel>();
			if( null != script)
			{
				script.text = okText;
			}

			rtn.okButton.gameObject.SetActive(false);
			rtn.noButton.gameObject.SetActive(false);
		}
		else {
			EventDelegate.Add(rtn.okButton.onClick, () => { okCallback(rtn); });

			UILabel script = rtn.okButton.gameObject.GetComponentInChildren<UILabel>();
			if( null != script)
			{
				script.text = okText;
			}

			EventDelegate.Add(rtn.noButton.onClick, () => { noCallback(rtn); });

			script = rtn.noButton.gameObject.GetComponentInChildren<UILabel>();
			if( null != script)
			{
				script.text = noText;
			}

			rtn.okButton_s.gameObject.SetActive(false);
		}

		return rtn;
	}
}
