/*
 * Shows one randomly picked tip object and hides the others; stopping hides them all.
 */
using UnityEngine;

/// <summary>
/// ヒント画像の表示. 開始時に1枚を選んで出す
/// </summary>
public class TipsController : MonoBehaviour
{
	public GameObject[] tips;

	public void StartTipsMassage()
	{
		// With int arguments the upper bound is excluded, so index is always a valid slot.
		int index = Random.Range(0, tips.Length);
		for (int i = 0; i < tips.Length; i++) {
			tips[i].SetActive(i == index);
		}
	}

	public void StopTipsMassage()
	{
		foreach (GameObject tip in tips) {
			tip.SetActive(false);
		}
	}
}
