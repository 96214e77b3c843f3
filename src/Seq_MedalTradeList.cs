/*
 * Hosts three medal-exchange screens keyed by Status and slides them in and out horizontally.
 * Awake activates all three and parks them off-screen at x=1280 with the input blocker on. Start
 * picks the bonus screen when the new-medal alert flag is set, otherwise the trade list, runs its
 * Init and slides it to the origin, and drops the blocker when the move ends. Change slides the
 * current screen out, then runs the next screen's Init and slides it in, with the blocker on
 * throughout. Back presses go to the screen that is showing.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class Seq_MedalTradeList : SeqBase
{
	/// <summary>
	/// Slide length in frames used by Start. ChangeCoroutine passes the literal 15.
	/// </summary>
	const int moveFrame = 15;

	public enum Status
	{
		TotalBonus,
		TradeList,
		TotalList,
		Wait,
	}

	/// <summary>画面外の位置。</summary>
	static readonly Vector3 outPosition = new Vector3(1280f, 0f, 0f);

	/// <summary>入力をブロックするコライダー所有。</summary>
	public GameObject blocker;
	/// <summary>表示中のメダル数。</summary>
	public UILabel haveMedalLabel;

	/// <summary>トータルメダルボーナス画面。</summary>
	public MedalTradeParts totalBonus;
	/// <summary>交換リスト画面</summary>
	public MedalTradeParts tradeList;
	/// <summary>トータル交換リスト画面。</summary>
	public MedalTradeParts totalList;

	private Status nowStatus;
	private Dictionary<Status, MedalTradeParts> parts;

	protected override void Awake()
	{
		base.Awake();

		// The blocker stays on until the first slide-in finishes.
		this.blocker.SetActive(true);

		this.parts = new Dictionary<Status, MedalTradeParts>(4);
		// 表示画面管理リスト初期化
		this.parts.Add(Status.TotalBonus, this.totalBonus);
		this.parts.Add(Status.TradeList, this.tradeList);
		this.parts.Add(Status.TotalList, this.totalList);

		// アンカー表示オブジェクトを初期化していく
		foreach(var item in parts)
		{
			// 最初に 1 回アクティブ
			item.Value.gameObject.SetActive(true);
			item.Value.tf.localPosition = Seq_MedalTradeList.outPosition;
		}
	}

	protected override void Start()
	{
		base.Start();
		main.Instance.ShowTopStatus(false, "メダル交換所");

		// 新しい総数メダルボーナスが解禁されていれば
		if(FlagManager.GetOtherFlag(OtherFlagList.NewAlert_Medal))
		{
			// 総数メダルボーナス画面へ
			this.nowStatus = Status.TotalBonus;
		}
		else
		{
			// 交換リスト画面へ
			this.nowStatus = Status.TradeList;
		}

		// 実行中の画面を初期化し、表示エフェクトを再生する
		this.parts[this.nowStatus].Init();
		base.StartCoroutine(IEnums.WaitCoroutine(
			IEnums.MovePosition(this.parts[this.nowStatus].tf, Vector3.zero, moveFrame),
		() =>
	    {
			// コライダーを解除
			this.blocker.SetActive(false);
		}));

		// 現在メダルを表示する
		this.MedalUpdate();
	}

	/// <summary>メダル数を表示します。</summary>
	public void MedalUpdate()
	{
		// Formats the medal count with thousands separators, for example 12345 becomes "12,345個".
		haveMedalLabel.text = string.Format("{0:#,0}個", HeroData.userData.medal);
	}

	/// <summary>画面を切り替えます。</summary>
	/// <param name="status"></param>
	public void Change(Status status)
	{
		this.StartCoroutine(this.ChangeCoroutine(status));
	}

	/// <summary>画面を切り替えるコルーチン。</summary>
	/// <param name="status">切り替え先のステート。</param>
	/// <returns>MonoBehaviourのコルーチン。</returns>
	private IEnumerator ChangeCoroutine(Status status)
	{
		// コライダーを初期化
		this.blocker.SetActive(true);

		// 現在の画面を画面外 X = 1280f に表示エフェクトで移動させる
		yield return base.StartCoroutine(IEnums.MovePosition(this.parts[this.nowStatus].tf, Seq_MedalTradeList.outPosition, 15));

		// 引数の次の画面を初期化し、次の画面に移動させる
		this.nowStatus = status;
		// nowStatus is updated before Init and before the slide-in, so a back press after the
		// blocker drops goes to the new screen.
		this.parts[this.nowStatus].Init();
		yield return base.StartCoroutine(IEnums.MovePosition(this.parts[this.nowStatus].tf, Vector3.zero, 15));

		// コライダーを解除する
		this.blocker.SetActive(false);
	}

	/// <summary>戻るボタンを押した時に呼ばれます。</summary>
	public override void BackButton()
	{
		// 現在の画面の戻るボタンのイベント処理を実行する
		this.parts[this.nowStatus].BackButton();
	}
}
