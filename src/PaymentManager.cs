/*
 * Confirms store payments with the server and resends payments left unconfirmed. A platform
 * callback (Start_ios or Start_android) reads the gem count and price from BuyGemManager and
 * starts _start_payment. That coroutine saves the payment record locally before sending, retries
 * the purchase command until it gets a reply, updates the gem balance, deletes the record and
 * reports through onPaymentFinish. Recovery replays every saved record the same way and reports
 * one code through onRecoveryFinish. Both callbacks are cleared after they fire, so they must be
 * set again before each run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Message;

/// <summary>
/// 　課金確定管理
/// </summary>
public class PaymentManager : MonoBehaviour
{
	public delegate void OnPaymentFinish( bool is_verifi_error );//　is_verifi_error:エラーがあればTrue


	public OnPaymentFinish onPaymentFinish;

	public struct PaymentInfo
	{
		public int payment_id;
		public string product_id;
		public string receipt;
		public string signed_data;
		public string signature;
	}
	List<PaymentInfo> payment_list = new List<PaymentInfo>();

	public delegate void OnRecoveryFinish( int is_error );
	public OnRecoveryFinish onRecoveryFinish;

	private static PaymentManager instance = null;
	public static PaymentManager Instance {
		get {
			return instance;
		}
	}

	void Awake()
	{
		instance = this;
	}

	public void Initialize()
	{
	}

	/// <summary>
	/// iOSプラグイン:支払い開始
	/// </summary>
	public void Start_ios( string product_id, string receipt )
	{
		Debug.Log("*** start payment ios ***");
		// Count and price come from BuyGemManager's stored item and are 0 when product_id differs
		// from it.
		int gem_count = BuyGemManager.Instance.GetGemCount( product_id );
		int price = BuyGemManager.Instance.GetPrice( product_id );

		StartCoroutine( _start_payment(product_id, receipt, string.Empty, string.Empty, gem_count, price) );
	}

	/// <summary>
	/// Androidプラグイン:支払い開始
	/// </summary>
	public void Start_android( string product_id, string signed_data, string signature, string developer_payload )
	{
		Debug.Log("*** start payment android ***");
		int gem_count = BuyGemManager.Instance.GetGemCount( product_id );
		int price = BuyGemManager.Instance.GetPrice( product_id );

		Debug.Log( "Start_android called, developerPayload=" + developer_payload );
		Debug.Log( "user id=" + SystemSaveDataManager.SystemData.user_id.ToString("d") );

		// The payment goes ahead only when the developer payload equals the saved user id
		// formatted with "d"; otherwise the callback gets a verification error and nothing is
		// saved or sent.
		if( SystemSaveDataManager.SystemData.user_id.ToString("d") == developer_payload )
		{
			StartCoroutine( _start_payment(product_id, string.Empty, signed_data, signature, gem_count, price) );
		}
		else
		{
			Debug.Log("**** developerPayload is miss match ****");
			if ( onPaymentFinish != null ) {
				onPaymentFinish(true);
				onPaymentFinish = null;
			}
		}
	}

	/// <summary>
	/// 支払い確定
	/// </summary>
	IEnumerator _start_payment( string product_id, string receipt, string signed_data, string signature, int gem_count, int price )
	{
		// 購入直後に購入情報を保存し、確実に再送処理を走らせるようにします
		SavePaymentData( product_id, receipt, signed_data, signature, gem_count, price );
		
		// PARTYトラッキングデータ送信
		if(null != PartyTrackManager.Instance)
		{
			PartyTrackManager.Instance.SendPayment( gem_count, price );
		}

		NwManager nm = NwManager.Instance;
	
		bool is_ok = false;
		bool is_verifi_error = false;
		// Loops until the server answers without a communication error; an error only waits a
		// frame and sends again, with no retry limit.
		while( is_ok == false ) {
			NwCmdPurchaseBuyGem pay = nm.GetCmd<NwCmdPurchaseBuyGem>();
			
			pay.ExecCmd( product_id, gem_count, price, receipt, signed_data, signature,true );


			while( pay.IsFinished() == false && pay.IsError() == false ) {
				yield return null;
			}

			
			// A reply with any result_error counts as settled, so a verification error also ends
			// the loop and deletes the saved record.
			if( pay.IsError() == true ) {
				Debug.Log("--- payment retry");
				yield return null;
			}
			else {
				// 課金確定処理成功
				Debug.Log("--- payment success");
				
				// 課金結果を反映する
				if( pay.result_error == 0 ) {
					AddGem( pay.result_gem_count );
					Debug.Log("--- add gem=" + pay.result_gem_count );
					is_verifi_error = false;
				}
				else {
					Debug.Log("--- payment verifi error");
					is_verifi_error = true;
				}

				is_ok = true;
				break;
			}


			yield return null;
		}
		if ( is_ok ) {
			// The empty field tells the platforms apart: Start_ios passes empty signed data and
			// Start_android an empty receipt, so the matching key removes the record.
			if ( signed_data == string.Empty ) {
				DeleteRecord_ios( receipt );
			}
			else if ( receipt == string.Empty ) {
				DeleteRecord_android( signed_data );
			}
		}

		if ( onPaymentFinish != null ) {
			Debug.Log("**** finish ****");
			onPaymentFinish(is_verifi_error);
			onPaymentFinish = null;
		}
	}

	void AddGem( int result_gem_count )
	{
		// Overwrites the balance rather than adding to it, so result_gem_count is taken as the
		// user's total. At the boot's recovery no hero is loaded yet: the boot takes the total from
		// the server later (Seq_Boot.SyncServerData).
		if( HeroData.userData != null ) HeroData.userData.gem = result_gem_count;
	}
	
	
	public void Recovery()
	{
		StartCoroutine( _start_recovery() );
	}

	IEnumerator _start_recovery()
	{
		SystemSaveDataManager.PurchaseInfoList load_data = LoadPaymentData();
		bool is_error = false;
		bool is_verifi_error = false;

		// A null list or an empty list skips the loop and reports 0.
		if( load_data != null && load_data.info_list.Count > 0 ) {
			NwManager nm = NwManager.Instance;
			foreach( SystemSaveDataManager.PurchaseInfo pi in load_data.info_list ) {
				bool is_ok = false;
				// Each record is resent until a reply comes; a communication error sets is_error
				// for the whole run, even when a later attempt succeeds.
				while( is_ok == false ) {
					NwCmdPurchaseBuyGem pay = nm.GetCmd<NwCmdPurchaseBuyGem>();
					pay.ExecCmd( pi.product_id, pi.gem_count, pi.price, pi.receipt, pi.signed_data, pi.signature, true );
					
					while( pay.IsFinished() == false && pay.IsError() == false ) {
						yield return null;
					}
					
					if( pay.IsError() == true ) {
						is_error = true;
					}else {
						if( pay.result_error == 0 ) {
							AddGem( pay.result_gem_count );
							Debug.Log ("Add Gem:" + pay.result_gem_count );
							is_verifi_error = false;
						}
						else {
							Debug.Log("--- payment verifi error");
							// is_verifi_error is overwritten for each record, so only the last
							// record decides code 2: a verification error on the first of two
							// records and success on the second gives 0.
							is_verifi_error = true;
						}
						is_ok = true;
					}
				}

				if ( is_ok ) {
					if ( pi.signed_data == string.Empty ) {
						DeleteRecord_ios( pi.receipt );
					}
					else if ( pi.receipt == string.Empty ) {
						DeleteRecord_android( pi.signed_data );
					}
				}
			}
		}

		if ( onRecoveryFinish != null ) {
			Debug.Log("**** recovery finish ****");
			// Code 1 if any send failed, otherwise 2 for a verification error on the last record,
			// otherwise 0.
			onRecoveryFinish( is_error==true?1:(is_verifi_error==true?2:0) );
			onRecoveryFinish = null;
		}
	}

	public void DebugPaymentSelect()
	{
		SystemSaveDataManager.PurchaseInfoList payment_data = LoadPaymentData();
		if( payment_data != null ) {
			foreach( SystemSaveDataManager.PurchaseInfo pi in payment_data.info_list ) {
				Debug.Log( "[" + pi.product_id + "]" + pi.receipt + "," + pi.signed_data + "," + pi.signature );
			}
		}
		else {
			Debug.Log ( "purchase temporary data is nothing" );
		}
	}


	/// <summary>
	/// セーブ
	/// </summary>
	void SavePaymentData( string _product_id, string _receipt, string _signed_data, string _signature, int _gem_count, int _price )
	{
		SystemSaveDataManager.SavePurchaseInfo( _product_id, _receipt, _signed_data, _signature, _gem_count, _price );
	}
	
	/// <summary>
	/// ロード
	/// </summary>
	SystemSaveDataManager.PurchaseInfoList LoadPaymentData()
	{
		return SystemSaveDataManager.LoadPurchaseInfoList();
	}
	
	/// <summary>
	/// 決済情報削除 iOS
	/// </summary>
	/// <param name="_receipt">_receipt.</param>
	void DeleteRecord_ios( string _receipt )
	{
		SystemSaveDataManager.DeletePurchaseInfo_ios( _receipt );
	}
	
	/// <summary>
	/// 決済情報削除 Android
	/// </summary>
	/// <param name="_signed_data">_signed_data.</param>
	void DeleteRecord_android( string _signed_data )
	{
		SystemSaveDataManager.DeletePurchaseInfo_android( _signed_data );
	}

	public bool HasRecord()
	{
		// True when the saved list exists and holds at least one record that Recovery would
		// resend.
		bool result = false;
		SystemSaveDataManager.PurchaseInfoList payment_data = LoadPaymentData();
		if( payment_data != null && payment_data.info_list.Count > 0 ) {
			result = true;
		}
		return result;
	}

}
