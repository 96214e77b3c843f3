/*
 * Resends saved payment records through PaymentManager. A caller can wait on the coroutine Recover
 * until PaymentManager reports back through OnRecoveryFinish, which sets the shared changeState
 * flag.
 */
using System.Collections;
using UnityEngine;

public class BuyGemRecoveryManager : MonoBehaviour
{
	bool changeState;

	private static BuyGemRecoveryManager instance = null;
	public static BuyGemRecoveryManager Instance {
		get {
			return instance;
		}
	}


	void Awake()
	{
		instance = this;
	}

	public bool NeedRecovery()
	{
		return PaymentManager.Instance.HasRecord();
	}

	public IEnumerator Recover()
	{
		bool needRecovery = PaymentManager.Instance.HasRecord();
		if( needRecovery == true ) {
			PaymentManager.Instance.onRecoveryFinish = OnRecoveryFinish;
			PaymentManager.Instance.Recovery();
			changeState = false;
			while( changeState == false ) {
				yield return null;
			}
		}
	}

	void OnRecoveryFinish( int is_error )
	{
		Debug.Log ( "OnRecoveryFinish(" + is_error + ")" );
		// Result 1 (a communication error) starts another recovery; 2 (a verification error) and 0
		// both end the wait.
		if( is_error == 1 ) {
			PaymentManager.Instance.onRecoveryFinish = OnRecoveryFinish;
			PaymentManager.Instance.Recovery();
		} else if( is_error == 2 ) {
			changeState = true;
		} else {
			changeState = true;
		}
	}
		
}
