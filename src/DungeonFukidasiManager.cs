/*
 * Shows a speech bubble above the hero for three seconds. SetMessage cancels any running countdown
 * and places the bubble at the hero's screen height. It stretches the bubble sprite horizontally
 * to fit the text, keeps the arrow within the bubble's edges, then activates it and restarts
 * FukidasiWait, which hides it afterwards. is_showing records whether that coroutine is running.
 */
using System.Collections;
using UnityEngine;

public class DungeonFukidasiManager : MonoBehaviour
{
	private const float FUKIDASI_MARGIN = 40f;

	public UILabel message;
	public Transform tr_fukidasi_arrow;
	public UISprite sp_fukidasi;

	private bool is_showing = false;
	
	public void SetMessage(string _message)
	{
		if (is_showing) {
			// StopCoroutine by name only stops coroutines started by name, which is why
			// StartCoroutine below also uses the string form.
			StopCoroutine("FukidasiWait");
			is_showing = false;
		}

		Vector3 pos = Tower3DManager.Instance.tower_hero_manager.GetHeroScreenPosition();
		pos = main.Instance.main_camera.ScreenToWorldPoint(pos);
		transform.position = new Vector3(0f, pos.y, 0f);

		float offset = (Seq_Adventure.IsRandomDungeon) ? 0f : -100f;
		transform.localPosition = new Vector3(offset, transform.localPosition.y + 140f, transform.localPosition.z);
		if (null != tr_fukidasi_arrow) {
			tr_fukidasi_arrow.position = new Vector3(pos.x, tr_fukidasi_arrow.position.y, tr_fukidasi_arrow.position.z);
			tr_fukidasi_arrow.localPosition = new Vector3(tr_fukidasi_arrow.localPosition.x + 60f, tr_fukidasi_arrow.localPosition.y, tr_fukidasi_arrow.localPosition.z);
		}

		// 文字がスプライトの大きさからはみ出さないように大きさを調整
		message.text = _message;
		if (null != sp_fukidasi) {
			Vector2 temp_size = sp_fukidasi.localSize;
			// E.g. printed text width 200, margin 40 and sprite width 120 give a scale of 2.0, so
			// the bubble is 240 wide and the arrow is clamped to x between -96 and 96.
			float width_scale = (message.printedSize.x + FUKIDASI_MARGIN) / sp_fukidasi.localSize.x;
			Vector3 t = sp_fukidasi.transform.localScale;
			t.x = width_scale;
			sp_fukidasi.transform.localScale = t;

			// 三角を調整
			if (tr_fukidasi_arrow.localPosition.x < - (temp_size.x * width_scale / 2f) + 24f) {
				Vector3 v = tr_fukidasi_arrow.localPosition;
				v.x = - (temp_size.x * width_scale / 2f) + 24f;
				tr_fukidasi_arrow.localPosition = v;
			} else if (tr_fukidasi_arrow.localPosition.x > + (temp_size.x * width_scale / 2f) - 24f) {
				Vector3 v = tr_fukidasi_arrow.localPosition;
				v.x = (temp_size.x * width_scale / 2f) - 24f;
				tr_fukidasi_arrow.localPosition = v;
			}
		}

		gameObject.SetActive(true);
		StartCoroutine("FukidasiWait");
	}

	public void Hide()
	{
		if (is_showing) {
			StopCoroutine("FukidasiWait");
			is_showing = false;
		}
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Waits three seconds, then hides the fukidasi.
	/// </summary>
	/// <returns>The wait.</returns>
	private IEnumerator FukidasiWait()
	{
		is_showing = true;

		float sec = 0f;
		// Time.deltaTime follows the time scale, so the three seconds do not advance while it is
		// 0.
		while(sec < 3.0f) {
			sec += Time.deltaTime;
			yield return null;
		}

		is_showing = false;
		Hide();
	}
}
