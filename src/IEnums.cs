/*
 * Coroutine helpers that either tween a transform over a fixed number of frames, or wait on a
 * frame count, a time, a condition or a tap and then run a callback. Waits built with pausable
 * true check PauseableObject.IsPauseGlobal each frame and hold still while it is set.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// StartCoroutine に渡すコルーチン部品.
/// pausable が true のものは PauseableObject のグローバルポーズ中は進まない.
/// </summary>
public static class IEnums
{
	/// <summary>
	/// frame フレームかけて localPosition を target へ動かす
	/// </summary>
	public static IEnumerator MovePosition(Transform t, Vector3 target, int frame)
	{
		Vector3 from = t.localPosition;
		// Steps start at 1, so the first frame already moves: with frame 4 the value reaches 25%,
		// 50%, 75% and 100%. A frame of 0 or less skips the loop, and the last line snaps to
		// target.
		for (int i = 1; i <= frame; i++) {
			t.localPosition = from + (target - from) * ((float)i / frame);
			yield return null;
		}
		t.localPosition = target;
	}

	/// <summary>
	/// frame フレームかけて localScale を target へ変える
	/// </summary>
	public static IEnumerator MoveScale(Transform t, Vector3 target, int frame)
	{
		Vector3 from = t.localScale;
		for (int i = 1; i <= frame; i++) {
			t.localScale = from + (target - from) * ((float)i / frame);
			yield return null;
		}
		t.localScale = target;
	}

	public static IEnumerator NextFrame(Action action)
	{
		yield return null;
		action();
	}

	/// <summary>
	/// コルーチンを最後まで回してから action を呼ぶ
	/// </summary>
	public static IEnumerator WaitCoroutine(IEnumerator coroutine, Action action)
	{
		// Passing the inner coroutine's yielded values outward lets StartCoroutine honour waits
		// inside it.
		while (coroutine.MoveNext()) {
			yield return coroutine.Current;
		}
		action();
	}

	public static IEnumerator WaitFlag(Func<bool> flag, Action action, bool pausable = false)
	{
		while (!flag() || (pausable && PauseableObject.IsPauseGlobal)) {
			yield return null;
		}
		action();
	}

	public static IEnumerator WaitFrame(int frame, Action action = null, bool pausable = false)
	{
		for (int i = 0; i < frame; i++) {
			yield return null;
			if (pausable && PauseableObject.IsPauseGlobal) {
				// A paused frame is not counted, so only unpaused frames use up the count.
				i--;
			}
		}
		if (action != null) {
			action();
		}
	}

	public static IEnumerator WaitTime(float time, Action action, bool pausable = false)
	{
		while (time > 0f) {
			yield return null;
			if (!pausable || !PauseableObject.IsPauseGlobal) {
				time -= Time.deltaTime;
			}
		}
		action();
	}

	/// <summary>
	/// time 秒経つか画面がタップされるまで待つ
	/// </summary>
	public static IEnumerator WaitTouchOrTime(float time)
	{
		while (time > 0f) {
			yield return null;
			if (Input.GetMouseButtonDown(0)) {
				yield break;
			}
			time -= Time.deltaTime;
		}
	}
}
