/*
 * Base class for each medal-exchange screen. Seq_MedalTradeList calls Init before sliding a screen
 * in, and passes back-button presses to the screen that is showing.
 */
using UnityEngine;

/// <summary>メダル交換所の各画面の基底クラス。</summary>
public abstract class MedalTradeParts : MonoBehaviour
{
	public Seq_MedalTradeList parent;

	private Transform _tf;

	/// <summary>キャッシュしたTransform。</summary>
	public Transform tf
	{
		get
		{
			// The cached Transform is fetched on first access and reused afterwards.
			if(!_tf) { _tf = this.transform; }
			return _tf;
		}
	}

	/// <summary>戻るボタンを押した時に呼ばれます。</summary>
	public abstract void BackButton();

	/// <summary>画面を初期化します。</summary>
	public abstract void Init();
}
