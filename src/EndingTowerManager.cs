/*
 * Controls one run of the ending's tower walk and records its progress. Init1st stores the part
 * number, stops the previous run's coroutines and awaits EndingTower3DManager.Init1st. EndingStart
 * then shows the tower panel, resets the shared heroState with the part's total distance,
 * initialises the 3D scene and starts coAnimeLoop. The loop adds elapsed time times walking speed
 * to the hero's distance each frame, and switches fields behind a flash when the current field
 * runs out. State becomes FINISH after the last field.
 */
using UnityEngine;
using System.Collections;

public class EndingTowerManager : PauseableObject
{
	public class HeroState
	{
		/// <summary>
		/// DistanceNow grows in coAnimeLoop while it is below Distance. EndingStart replaces
		/// Distance with the part's total_distance.
		/// </summary>
		public double DistanceNow = 0.0;
		public double Distance = 100.0;
	}
	
	/// <summary>
	/// Static and shared. EndingStart assigns a new instance, so a reference fetched earlier
	/// through getHeroState keeps the old values.
	/// </summary>
	static public HeroState heroState = new HeroState();
	static public HeroState getHeroState() { return heroState; }

	private static EndingTowerManager instance = null;
	public static EndingTowerManager Instance { get { return instance; } }

	private const float WALK_METER_PER_SEC = 1f;

	public enum STATE
	{
		NONE = 0,
		DOING = 1,
		FINISH = 2
	}
	/// <summary>
	/// Stays NONE until EndingStart sets DOING, and becomes FINISH when coAnimeLoop ends.
	/// </summary>
	private STATE state = STATE.NONE;
	public STATE State { get { return state; } }

	private GameObject go_endingRoot = null;
	private GameObject go_PanelTower = null;
	private TowerFadePanelManager fade_man = null;

	public EndingTower3DManager tower3D_manager = null;

	private int ending_part = 0;
	
	// Use this for initialization
	void Awake()
	{
		instance = this;

		go_endingRoot = Util.Find("RootMain", "Ending");
		go_PanelTower = Util.Find(go_endingRoot, "PanelTower", true);

		GameObject go = Util.Find(go_PanelTower, "Tower3D", true);
		if (null != go)
		{
			this.tower3D_manager = go.GetComponent<EndingTower3DManager>();
		}
		
		go = Util.Find(go_PanelTower, "FadePanel", true);
		if (null != go)
		{
			this.fade_man = go.GetComponent<TowerFadePanelManager>();
		}
	}

	override protected void Start()
	{
		base.Start();

		StartCoroutine(chcker());
	}
	
	private IEnumerator chcker()
	{
		while (true)
		{
			yield return null;
		}
	}
	
	override protected void OnDestroy()
	{
		base.OnDestroy();
	}

	public IEnumerator Init1st(int _part)
	{
		ending_part = _part;

		// StopCoroutine by name only stops coroutines started by name, which is why EndingStart
		// and coAnimeLoop start these two with strings. A new run therefore never overlaps an old
		// one.
		StopCoroutine("coQuestStart");
		StopCoroutine("coAnimeLoop");

		Debug.Log(" ...... StopCoroutine(coAnimeLoop)");

		yield return StartCoroutine(tower3D_manager.Init1st(_part));
	}

	public void EndingStart()
	{
		go_PanelTower.SetActive(true);

		state = STATE.DOING;
		heroState = new HeroState();
		heroState.Distance = this.tower3D_manager.total_distance;

		InitTower3D();

		StartCoroutine("coAnimeLoop");
	}

	// 勇者の塔初期化
	private void InitTower3D()
	{
		this.tower3D_manager.Init();
	}

	// アニメループ
	private IEnumerator coAnimeLoop()
	{
		Debug.Log(" ...... Start coAnimeLoop()");
		EndingTower3DManager.Instance.HeroWalk(false);
		
		yield return StartCoroutine("coQuestStart");
		
		// 移動距離
		float before_time = Time.time;
		// Starts from DistanceNow, which EndingStart has just reset to 0.
		float distance = (float)heroState.DistanceNow;
		// Tracks progress modulo 4. It is wrapped back below 4 further down.
		float turn_distance = (float)heroState.DistanceNow % 4f;
		
		EndingTower3DManager.Instance.HeroWalk(true);
		
		Debug.Log(" ...... EndingTower3DManager.Instance.HeroWalk");

		while (true)
		{
			// While paused, before_time moves forward every frame, so paused time is never counted
			// as walking.
			if (IsPause)
			{
				before_time = Time.time;
				yield return null;
				continue;
			}
			
			// 先の更新
			if (0.0f >= this.tower3D_manager.tower_field_manager.RemainDistance)
			{	// 先がなければ次のフィールド
				if (this.tower3D_manager.tower_field_manager.IsNextField())
				{
					if (null != this.fade_man)
					{
						// One-second waits flank the field change, around the flash start and its
						// end.
						fade_man.StartEncountFlash();
						yield return new WaitForSeconds(1f);
					}

					// A failed change ends the walk the same way as having no next field.
					if (!this.tower3D_manager.tower_field_manager.ChangeNextField())
					{
						EndingTower3DManager.Instance.HeroWalk(false);
						
						yield return 0;
						break;
					}

					// The NPC set advances with the field and is placed at the new field's
					// character offset.
					EndingTower3DManager.Instance.tower_npc_manager.ChangeNextCharaSet(this.tower3D_manager.tower_field_manager.GetCharaOffSetPositionCurrent());

					if (null != this.fade_man)
					{
							fade_man.EndEncountFlash();
						yield return new WaitForSeconds(1f);
					}
				}
				else
				{
					EndingTower3DManager.Instance.HeroWalk(false);
					
					yield return 0;
					break;
				}
			}
			
			// 移動距離加算
			float delta_time = Time.time - before_time;
			// Distance follows elapsed Time.time. For example, a 0.02-second frame at 1 metre per
			// second adds 0.02.
			float add_dist = delta_time * WALK_METER_PER_SEC;
			distance += add_dist;
			before_time = Time.time;
			
			turn_distance += add_dist;
			
			// ヒーロ進行距離加算処理
			if (heroState.DistanceNow < heroState.Distance)
			{
				heroState.DistanceNow = distance;
			}
			
			// ターン進行
			if (turn_distance >= 4f)
			{
				turn_distance %= 4f;
			}
			
			yield return 0;
		}
		
		// Runs after either break. The hero was already stopped there, so this repeats the stop
		// before state becomes FINISH.
		EndingTower3DManager.Instance.HeroWalk(false);
		
		state = STATE.FINISH;
		
		yield return 0;
	}

	// 少し待って次の処理を実行する
	private IEnumerator waitSecAction(System.Action action, float sec)
	{
		yield return new WaitForSeconds(sec);
		action.Invoke();
	}

	private IEnumerator coQuestStart()
	{
		float[] wait_sec = new float[4];
		
		// Parts 1 to 4 index entries 0 to 3 of wait_sec. Any other part skips the wait.
		if (1 <= ending_part && 4 >= ending_part)
		{
			yield return new WaitForSeconds(wait_sec[ending_part - 1]);
		}
	}
}
