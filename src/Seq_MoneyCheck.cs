/*
 * Confirmation dialog. Awake hides every button and the detail panel. Callers set the text with
 * Message, optionally add a two-line detail panel with DetailWindow, and call AddButton for each
 * button to show. AddButton shows that button and sets its label, click handler and, optionally,
 * its sound.
 */
using UnityEngine;

public class Seq_MoneyCheck : SeqBase
{
	public enum ButtonType
	{
		/// <summary>
		/// Values index the buttons array, so Yes uses buttons[0] and No uses buttons[1].
		/// </summary>
		Yes = 0,
		No,
	}



	[SerializeField] private UILabel messageLabel;
	[SerializeField] private UISprite detailObj;
	[SerializeField] private UILabel detailLabel;
	[SerializeField] private UILabel detailParam;

	[SerializeField] private UIGrid buttonGrid;
	[SerializeField] private UIButton[] buttons;


	protected override void Awake()
	{
		base.Awake();
		foreach(var button in buttons)
		{
			button.gameObject.SetActive(false);
		}
		detailObj.cachedGameObject.SetActive(false);
		main.Instance.HideBackGropund();
	}


	/// <summary>説明文章をセットする</summary>
	/// <param name="text">説明文章</param>
	public void Message(string text)
	{
		messageLabel.text = text;
	}

	public void DetailWindow(string label1, int param1, string label2, int param2)
	{
		// Integers get thousands separators, for example 1500 becomes "1,500".
		this.DetailWindow(label1, string.Format("{0:#,0}", param1), label2, string.Format("{0:#,0}", param2));
	}

	/// <summary>追加インフォメーションを表示する</summary>
	/// <param name="label1">説明1</param>
	/// <param name="label2">説明2</param>
	/// <param name="param1">説明1の値</param>
	/// <param name="param2">説明2の値</param>
	public void DetailWindow(string label1, string param1, string label2, string param2)
	{
		// The button grid moves down by the panel height on every call, so calling this twice
		// moves it twice.
		detailObj.cachedGameObject.SetActive(true);

		detailLabel.text = label1 + "\n" + label2;
		detailParam.text = param1 + "\n" + param2;

		// インフォメーションの分だけボタンを下げる
		buttonGrid.transform.localPosition += new Vector3(0f, -detailObj.height, 0f);
	}

	public void AddButton(ButtonType type, string text, System.Action callback, SoundUtil.SE se = SoundUtil.SE.SE_NA)    
	{
		AddButton(type, text, new EventDelegate(() =>
		                                        {
			// Wraps a plain Action in an EventDelegate for the overload below.
			callback();
		}), se);
	}

	public void AddButton(ButtonType type, string text, EventDelegate ed, SoundUtil.SE se = SoundUtil.SE.SE_NA)
	{
		UIButton button = this.buttons[(int)type];
		UILabel label = button.transform.FindChild("Label").GetComponent<UILabel>();

		button.gameObject.SetActive(true);
		label.text = text;

		// EventDelegate.Set replaces any handlers already on the button.
		EventDelegate.Set(button.onClick, ed);

		ButtonSound sound = button.GetComponent<ButtonSound>();
		// With SE_NA, or when the button has no ButtonSound, the existing sound setting stays.
		if(null != sound && se != SoundUtil.SE.SE_NA)
		{
			sound.se_id = se;
		}
	}

	public void BackSeq()
	{
		this.TouchBack();
	}
}
