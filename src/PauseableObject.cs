/*
 * Pauses and resumes objects by disabling every enabled Behaviour on the object and its children,
 * then re-enabling exactly that recorded set. The static Pause and Resume act on all registered
 * objects at once, and PauseThisOne and ResumeThisOne act on one. Objects join the shared static
 * list in Start and leave it in OnDestroy. Reset empties the list and clears the global flag.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PauseableObject : MonoBehaviour
{
	/// <summary>
	/// グローバルのポーズフラグ
	/// Enebleの設定とか見てるといろいろ危険なので、この値を利用してください。
	/// </summary>
	public static bool IsPauseGlobal {
		get { return is_pause_global; }
	}
	static bool is_pause_global = false;

	/// <summary>
	/// このオブジェクトがポーズしてるかどうか。
	/// </summary>
	public bool IsPause {
		get { return is_pause; }
	}

	/// <summary>
	/// Enabled=falseの処理はやめて、ポーズフラグだけを使い処理が
	/// 止まっているか判断するようにする
	/// </summary>
	public bool use_only_pause_flag;
	bool is_pause;
	
	protected virtual void Start()
	{
		targets.Add(this);
	}
	
	protected virtual void OnDestroy()
	{
		targets.Remove(this);
	}
	
	Behaviour[] pauseBehavs;

	protected virtual void OnPause()
	{
		is_pause = true;

		// With this flag set, only is_pause changes; OnResume then finds pauseBehavs null and
		// clears just the flag.
		if (use_only_pause_flag) {
			return;
		}

		//既にPauseの時にもう一度Pauseが呼ばれてしまった時は無視
		if(pauseBehavs != null) {
			return;
		}

		// Only behaviours enabled now are recorded, so ones already disabled stay disabled after
		// resume; this component is itself a Behaviour and is disabled too.
		pauseBehavs = Array.FindAll(GetComponentsInChildren<Behaviour>(),
				( obj => obj.enabled == true ));
		foreach( var b in pauseBehavs ){
			if( null != b){
				b.enabled = false;
			}

		}
	}
	
	protected virtual void OnResume()
	{
		is_pause = false;

		if(pauseBehavs == null) {
			return;
		}

		foreach(var b in pauseBehavs)
		{
			// Unity reports destroyed objects as null, so behaviours destroyed while paused are
			// skipped.
			if(null != b){
				b.enabled = true;
			}
		}
		pauseBehavs = null;
	}
	
	public static void Pause()
	{
		// An object whose Start has not run yet is not in the list and is not paused.
		foreach(PauseableObject obj in targets)
		{
			obj.OnPause();
		}
		is_pause_global = true;
	}

	/// <summary>
	/// 自分一人のみポーズ処理に以降する。
	/// </summary>
	public void PauseThisOne() {
		OnPause();
	}

	
	public static void Resume()
	{
		foreach(PauseableObject obj in targets)
		{
			obj.OnResume();
		}
		is_pause_global = false;
	}

	/// <summary>
	/// 自分一人のみポーズ解除する。
	/// </summary>
	public void ResumeThisOne() {
		OnResume();
	}

	public static void Reset() {
		is_pause_global = false;
		targets.Clear();
	}
	
	static List<PauseableObject> targets = new List<PauseableObject>();
}
