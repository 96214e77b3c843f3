/*
 * Fades the screen by changing the alpha of one full-screen UIWidget over a given time, one step
 * per frame in Update. Fade stores the type, duration and callback, shows the widget at its
 * starting alpha and clears is_finish. Update then advances the fade until the duration passes,
 * hides the widget after a fade-in, sets is_finish and runs the callback once.
 */
using System;
using UnityEngine;

/// <summary>
/// 画面全体のフェード. fade_sprite(全画面の板)のアルファを time 秒かけて変える.
/// IsFinish はフェードの時間が過ぎると true になる.
/// </summary>
public class FadeManager : MonoBehaviour
{
	public enum FadeType
	{
		FADE_IN,
		FADE_OUT,
		FADE_IN_WHITE,
		FADE_OUT_WHITE,
	}

	static FadeManager instance;
	public static FadeManager Instance { get { return instance; } }

	public UIWidget fade_sprite;

	float time;
	float elapsed;
	bool is_in;
	Action on_finish;
	/// <summary>
	/// Starts true, so IsFinish reads true before any fade and Update does nothing.
	/// </summary>
	bool is_finish = true;

	public bool IsFinish { get { return is_finish; } }

	void Awake()
	{
		instance = this;
	}

	public void FadeIn(Action _on_finish = null, float _time = 0.5f, float _z = 0f)
	{
		Fade(FadeType.FADE_IN, _on_finish, _time, _z);
	}

	public void FadeOut(Action _on_finish = null, float _time = 0.5f, float _z = 0f)
	{
		Fade(FadeType.FADE_OUT, _on_finish, _time, _z);
	}

	/// <summary>
	/// _z は板の z 位置(手前に出す時は負)
	/// </summary>
	public void Fade(FadeType type, Action _on_finish, float _time, float _z = 0f)
	{
		is_in = (type == FadeType.FADE_IN || type == FadeType.FADE_IN_WHITE);
		on_finish = _on_finish;
		time = _time;
		elapsed = 0f;
		is_finish = false;
		// Without a widget the timer still runs and the callback still fires.
		if (fade_sprite != null) {
			fade_sprite.color = (type == FadeType.FADE_IN_WHITE || type == FadeType.FADE_OUT_WHITE) ? Color.white : new Color(0f, 0f, 0f);
			fade_sprite.alpha = is_in ? 1f : 0f;
			Vector3 p = fade_sprite.cachedTransform.localPosition;
			fade_sprite.cachedTransform.localPosition = new Vector3(p.x, p.y, _z);
			fade_sprite.cachedGameObject.SetActive(true);
		}
	}

	void Update()
	{
		if (is_finish) {
			return;
		}
		elapsed += Time.deltaTime;
		// A time of zero or less finishes on the first Update; with time 0.5 and elapsed 0.2, rate
		// is 0.4, so a fade-in shows alpha 0.6.
		float rate = (time > 0f) ? Mathf.Min(elapsed / time, 1f) : 1f;
		if (fade_sprite != null) {
			fade_sprite.alpha = is_in ? 1f - rate : rate;
		}
		if (rate < 1f) {
			return;
		}
		// フェードインが終わったら板を消して下の画面に触れるようにする
		if (is_in && fade_sprite != null) {
			fade_sprite.cachedGameObject.SetActive(false);
		}
		is_finish = true;
		// The callback field is cleared before the call, so a Fade started inside the callback
		// keeps its own callback.
		Action action = on_finish;
		on_finish = null;
		if (action != null) {
			action();
		}
	}
}
