/*
 * Thanks the player for a review: OK adds one item as a present, opens the store page and closes,
 * while NO just closes.
 */
using UnityEngine;

public class Pop_WindowWriteReview : SeqPopup 
{
	private bool is_click_ok;
	private int item_id = 7100;	// おにぎり ID
	private int item_count = 1;

	public void OnClickOK()
	{
		// Guards against a second tap adding the present twice.
		if (is_click_ok) return;
		is_click_ok = true;

		ItemManager.addPresentData(
			item_id,
			item_count,
			"レビューのお礼",
			"レビューを書いていただいたお礼です。");

		Application.OpenURL("https://play.google.com/store/apps/details?id=com.alrenix.yuusya");

		Close();
	}

	public void OnClickNO()
	{
		Close();
	}
}
