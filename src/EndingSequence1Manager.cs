/*
 * Plays a scripted ending scene as one coroutine. It fades in the message panel, hides the HUD,
 * then alternates panel messages, sound effects, hero turns and animations, and speech-bubble
 * lines, with fixed waits between them. Each panel step passes a callback that sets a local flag,
 * and the coroutine polls that flag every frame, so the next step starts only after the previous
 * tween ends. The callback stored by StartSequence runs at the end whether or not message_panel is
 * set. With no panel, every step is skipped and the callback runs at once inside StartSequence.
 * Awake publishes the component through the static Instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EndingSequence1Manager : MonoBehaviour
{
	private static EndingSequence1Manager instance = null;
	public static EndingSequence1Manager Instance { get { return instance; } }

	public EndingDungeonPanelManager message_panel = null;

	/// <summary>
	/// Completion callback, overwritten by each StartSequence call and read at the very end of
	/// Sequence.
	/// </summary>
	private System.Action on_finish = null;

	// Use this for initialization
	void Awake()
	{
		instance = this;
	}

	public void StartSequence(System.Action _on_finish)
	{
		on_finish = _on_finish;

		StartCoroutine(Sequence());
	}

	private IEnumerator Sequence()
	{
		if (null != message_panel)
		{
			yield return new WaitForSeconds(1.0f);
			
			// This local flag shadows the field of the same name. The final call uses
			// this.on_finish to reach the stored callback.
			bool on_finish = false;
			message_panel.Show(true, () => { on_finish = true; });
			// Yields one frame at a time until the panel's fade-in callback sets the flag.
			while(!on_finish) {yield return null;}

			TowerData.towerData.ShowHud(false);
			
			on_finish = false;
			message_panel.PutMessage("「ぐぉおおおおおあああ！！！」\nバ・ルーの断末魔が響きわたった", () => { on_finish = true; });
			SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se095, false);

			while(!on_finish) {yield return null;}
			yield return new WaitForSeconds(3.0f);
			message_panel.EraceMessage(() => { on_finish = true; });
			// The sequence waits on the boss-removal coroutine here while the message fade-out
			// runs at the same time.
			yield return StartCoroutine(Tower3DManager.Instance.tower_monster_manager.EraceLastBoss());

			yield return new WaitForSeconds(3.0f);
			on_finish = false;
			message_panel.PutMessage("そして　その後　静寂がおとずれた", () => { on_finish = true; });
			while(!on_finish) {yield return null;}
			yield return new WaitForSeconds(3.0f);
			on_finish = false;
			message_panel.EraceMessage(() => { on_finish = true; });
			while(!on_finish) {yield return null;}

			SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se020, false);
			on_finish = false;
			message_panel.PutMessage("ゴーン　ゴーン　ゴーン…\n遠くで鐘の音が聞こえる\n儀式の成就を伝える鐘の音", () => { on_finish = true; });
			while(!on_finish) {yield return null;}
			yield return new WaitForSeconds(3.0f);
			on_finish = false;
			message_panel.EraceMessage(() => { on_finish = true; });
			while(!on_finish) {yield return null;}

			// Each turn and animation change is awaited as a nested coroutine, so the speech line
			// appears only after the hero has turned and raised its head.
			yield return StartCoroutine(Tower3DManager.Instance.tower_hero_manager.TurnTo(30f, 1.5f));
			yield return StartCoroutine(Tower3DManager.Instance.tower_hero_manager.SetAnimation(ModelAnim.EventFaceup));

			TowerData.towerData.fukidasi.SetMessage("勇者の塔の鐘だ…");
			yield return new WaitForSeconds(4.5f);

			yield return StartCoroutine(Tower3DManager.Instance.tower_hero_manager.SetAnimation(ModelAnim.Wait));
			yield return StartCoroutine(Tower3DManager.Instance.tower_hero_manager.TurnTo(90f, 1.5f));

			TowerData.towerData.fukidasi.SetMessage("ボ　ボクは勇者に…");
			yield return new WaitForSeconds(4.5f);

			// Not yielded, so the surprise animation plays alongside the speech line and the
			// 4.5-second wait.
			StartCoroutine(Tower3DManager.Instance.tower_hero_manager.SetAnimation(ModelAnim.EventSurprise));
			TowerData.towerData.fukidasi.SetMessage("なれたんだああああ！！！");
			yield return new WaitForSeconds(4.5f);

			on_finish = false;
			message_panel.PutMessage("勇者アレクサンダーの歓喜の声が\n響き渡った\n", () => { on_finish = true; });
			while(!on_finish) {yield return null;}
			yield return new WaitForSeconds(3.0f);
			on_finish = false;
			message_panel.EraceMessage(() => { on_finish = true; });
			while(!on_finish) {yield return null;}
		}

		// this.on_finish is the stored callback, not the local flag.
		if (this.on_finish != null)
		{
			this.on_finish();
		}

		yield return null;
	}
}
