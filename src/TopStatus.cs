/*
 * Toggles the top status bar and, each time it is shown, refills every label from the hero's user
 * data and the meat item count.
 */
using UnityEngine;

/// <summary>
/// 画面上部のステータス表示(画面タイトル, レベル, 肉, ジェム, オーブ, メダル)
/// </summary>
public class TopStatus : MonoBehaviour
{
	public UILabel label_title;
	public UILabel label_level;
	public UILabel label_meat;
	public UILabel label_gem;
	public UILabel label_orb;
	public UILabel label_medal;

	/// <summary>
	/// 表示・非表示. title が null なら前のまま
	/// </summary>
	public void Show(bool _show, string title)
	{
		gameObject.SetActive(_show);
		// A null title keeps the label's previous text, so visibility can be toggled alone.
		if (title != null) {
			label_title.text = title;
		}
		if (_show) {
			updateTopStatus();
		}
	}

	public void updateTopStatus()
	{
		HeroData.Data data = HeroData.userData;
		label_level.text = "Lv." + data.level;
		label_meat.text = ItemManager.getMeatItemCnt().ToString();
		label_gem.text = data.gem.ToString();
		label_orb.text = data.orb.ToString();
		label_medal.text = data.medal.ToString();
	}
}
