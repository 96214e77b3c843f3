/*
 * Runs one gem purchase at a time for the sale screen. StartPurchase stores the chosen shop item
 * and callback, then a coroutine waits for the purchase listener, requests product data for the
 * purchase list's shop items, waits until purchasing is ready and starts the store purchase.
 * PurchaseManager reports back through OnPurchaseFinish, which logs the end, clears the busy flag
 * and forwards the result. PaymentManager reads gem count and price for the stored item through
 * GetGemCount and GetPrice.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Message;


/// <summary>
/// 　ジェムセール画面を管理する
/// </summary>
public class BuyGemManager : MonoBehaviour
{
	public delegate void OnFinish( int _result );
	public OnFinish onFinish;// 完了時に呼ばれるデリゲート

	/// <summary>
	/// Item of the purchase last started. GetGemCount and GetPrice read it, and it stays in place
	/// after the purchase ends.
	/// </summary>
	NwCmdPurchaseGetlist.ShopInfo item_info;
	/// <summary>
	/// Set by an accepted StartPurchase and cleared by OnPurchaseFinish or by an invalid item;
	/// while it is true, a second purchase is refused.
	/// </summary>
	bool doing_purchase = false;


	static BuyGemManager instance = null;
	public static BuyGemManager Instance {
		get {
			return instance;
		}
	}

	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		instance = this;
	}

	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{

	}

	/// <summary>
	/// Wait for Ready purchase
	/// </summary>
	IEnumerator wait_ready()
	{
		var pl = PurchaseListener.Instance;
		if( pl != null ) {
			while( pl.IsInitFinished == false ) {
				yield return null;
			}
			// Product data is requested only when the listener initialised successfully; otherwise
			// this returns without waiting for readiness.
			if( pl.IsInitSucceeded == true ) {
				List<string> productIds = new List<string>();
				var nm = NwManager.Instance;
				var nc = nm.GetCmd<NwCmdPurchaseGetlist>();
				foreach( NwCmdPurchaseGetlist.ShopInfo item_info in nc.shopList ) {
					productIds.Add( item_info.product_id );
				}
				PurchaseManager.Instance.requestProductData( productIds.ToArray() );

				while( pl.IsReadyToPurchase == false ) {
					yield return null;
				}
			}
		}
	}

	public bool CanPurchase()
	{
		bool result = false;
		if( TutorialManager.IsTutorial ) {
			return false;
		}
		var pl = PurchaseListener.Instance;
		if( pl != null && pl.IsInitSucceeded == true ) {
			result = true;
		}
		return result;
	}

	public bool StartPurchase( NwCmdPurchaseGetlist.ShopInfo info, OnFinish on_finish )
	{
		if( TutorialManager.IsTutorial ) {
			Debug.LogWarning ( "StartPurchase error! : doing tutorial" );
			if( onFinish != null ) {
				onFinish( 1 );
			}
			return false;
		}
		// A call made while busy returns false without storing its callback, so only the first
		// purchase's callback is reported.
		if( doing_purchase == true ) {
			Debug.LogWarning ( "StartPurchase error! : doing purchase" );
			return false;
		}

		doing_purchase = true;
		item_info = info;
		onFinish = on_finish;
		if( item_info != null && string.IsNullOrEmpty( info.product_id ) == false ) {
			StartCoroutine( start_purchace( info.product_id ) );
		}
		else {
			Debug.LogWarning ( "StartPurchase error! : info is null or productID is invalid" );
			doing_purchase = false;
			if( onFinish != null ) {
				onFinish( 1 );
			}
		}
		// True means the request was taken, even when the item was invalid and 1 has already been
		// reported through the callback.
		return true;
	}

	IEnumerator start_purchace( string productId )
	{
		yield return StartCoroutine( wait_ready() );

		PurchaseListener pl = PurchaseListener.Instance;
		if( pl != null ) {
			// The connecting popup shows only while readiness is still pending, for example after
			// a failed initialisation inside wait_ready.
			if( pl.IsReadyToPurchase == false ) {
				PurchaseManager.Instance.ShowConnectingPopup();
				while( !pl.IsReadyToPurchase ) {
					yield return null;
				}
				PurchaseManager.Instance.DismissConnectingPopup();
			}

			// ゲームログ：開始
			GameLog.AddLog( GameLogType.BuyGemStart, 0, 0, productId );
			
			// The handler is set just before each Purchase call, so the store result reaches this
			// instance.
			PurchaseManager.Instance.onPurchaseFinish = OnPurchaseFinish;
			PurchaseManager.Instance.Purchase( productId );
		}
	}

	void OnPurchaseFinish( int _result )
	{
		// ゲームログ：終了
		GameLog.AddLog( GameLogType.BuyGemFinish, _result, 0, string.Empty );
		Debug.Log (" !!!!!!!!!!OnPurchaseFinish(): error=" + _result );
		doing_purchase = false;
		if( onFinish != null ) {
			onFinish( _result );
		}
	}

	public int GetGemCount( string productId )
	{
		int result = 0;
		// Returns 0 with a warning unless productId equals the stored item's non-empty id.
		if( item_info != null && string.IsNullOrEmpty( item_info.product_id ) == false && productId == item_info.product_id ) {
			result = item_info.count;
		}
		else {
			Debug.LogWarning ( "GetGemCount error! : info is null or productID is invalid or productId is not in info" );
		}
		return result;
	}
		
	public int GetPrice( string productId )
	{
		int result = 0;
		if( item_info != null && string.IsNullOrEmpty( item_info.product_id ) == false && productId == item_info.product_id ) {
			result = item_info.price;
		}
		else {
			Debug.LogWarning ( "GetGemCount error! : info is null or productID is invalid or productId is not in info" );
		}
		return result;
	}


}
