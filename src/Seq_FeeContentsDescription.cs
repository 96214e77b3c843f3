/*
 * Shows the paid-item notice between fades, then returns to the title. The popup is created while
 * the screen is faded out, and the coroutine waits for the close button. It then fades out again,
 * and only after that closes the popup and changes sequence.
 */
using UnityEngine;
using System.Collections;

public class Seq_FeeContentsDescription : SeqBase {

	protected override void Start()
	{
		base.Start();
		Init();
	}
	
	void Init()
	{
		StartCoroutine (Sequence ());
	}

	IEnumerator Sequence()
	{
		FadeManager.Instance.FadeOut(null, 0.1f);
		while(FadeManager.Instance.IsFinish == false)
		{
			yield return null;
		}

		// Set by the close button's callback and polled by the coroutine each frame.
		bool is_closed = false;

		Pop_SystemMessage popup = Pop_SystemMessage.PopupForegroundMessage(Pop_SystemMessage.WindowType.Large_Help);
		popup.Message("注意", "\n\nこのアプリは\n基本無料で遊べますが\n一部有料アイテムがございます。\n\n未成年の方が\n有料アイテムを購入する際には\n保護者の許可をもらうか\n一緒に購入するように\nしてください。",null);
		popup.AddButton(Pop_SystemMessage.ButtonType.No, "閉じる" , ()=> 
		                {
			is_closed = true;
		}, SoundUtil.SE.SE_NA);

		FadeManager.Instance.FadeIn(null, 0.2f);

		while(FadeManager.Instance.IsFinish == false)
		{
			yield return null;
		}

		while(is_closed == false)
		{
			yield return null;
		}

		FadeManager.Instance.FadeOut(null, 0.2f);

		while(FadeManager.Instance.IsFinish == false)
		{
			yield return null;
		}

		popup.Close();

		SequenceManager.Instance.ChangeSequence("Title");

        
        yield return null;
	}
}
