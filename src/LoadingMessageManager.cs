/*
 * Sets a label's text and resizes its window sprite to fit, centred horizontally.
 */
using UnityEngine;

public class LoadingMessageManager : MonoBehaviour
{
	public UILabel message;
	public UISprite window;

	public void SetMessage(string _message)
	{
		if (null != message)
		{
			// Lines are counted by newlines only; two lines at font size 20 with spacing 4 give a
			// height of 68.
			string[] lines = _message.Split('\n');

			message.text = _message;

			float height = message.fontSize;
			height+= message.spacingY;

			window.SetRect(
				-(message.printedSize.x + 30)/2,
				-35,
				message.printedSize.x + 30,
				height * lines.Length + 20
				);
		}
	}
}
