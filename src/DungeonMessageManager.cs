/*
 * Shows a scrolling message log. PutMessage activates the panel, hides the battle menu button and
 * appends non-empty text scrolled to the newest line. Close clears the log, deactivates the panel
 * and shows the menu button again.
 */
using UnityEngine;

public class DungeonMessageManager : MonoBehaviour
{
	public UITextList text_list;
	public UILabel label;

	private void Start()
	{
		if (null != text_list) {
			text_list.scrollValue = 1f;
		}

		Vector3 pos = main.Instance.main_camera.ScreenToWorldPoint(new Vector3(AspectLayout.ScreenWidth/2f, AspectLayout.ScreenWidth/2f, 0));
		transform.position = pos;
	}
	
	public void Open()
	{
		if (null != text_list) {
			text_list.Clear();
		}
		gameObject.SetActive(true);
	}
	
	public void Close()
	{
		if (null != text_list) {
			text_list.Clear();
		}
		gameObject.SetActive(false);

		Battle3DManager.Instance.ShowMenuButton(true);
	}

	public void PutMessage(string message)
	{
		if (!string.IsNullOrEmpty(message) && null != text_list) {

			Battle3DManager.Instance.ShowMenuButton(false);
			gameObject.SetActive(true);
			text_list.scrollValue = 1f;
			text_list.Add(message);
		}
	}
}
