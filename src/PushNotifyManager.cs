/*
 * Sends the push registration id to the server, one request at a time. GetDeviceToken starts the
 * getDeviceToken coroutine unless one is already running. The coroutine waits for the update
 * command's callback before it clears the busy flag and calls the finish action.
 */
using UnityEngine;
using System.Collections;


public class PushNotifyManager : MonoBehaviour
{
	bool is_starting_regist = false; // デバイストークン更新要求中

	private static PushNotifyManager instance = null;
	public static PushNotifyManager Instance {
		get {
			return instance;
		}
	}


	void Awake()
	{
		instance = this;
	}

	void Start()
	{

	}

	void Update()
	{

	}

	/// <summary>
	/// デバイストークンの更新要求
	/// </summary>
	public bool GetDeviceToken( System.Action _on_finished )
	{
		Debug.Log( " +++++++++ start GetDeviceToken()" );
		
		bool is_finished = true;// 処理が完了している場合 true
		// A call made while a request is running calls its action at once and returns true,
		// without waiting for the running request.
		if( is_starting_regist == false ) {
			is_starting_regist = true;	
			StartCoroutine( getDeviceToken( _on_finished ) );
			is_finished = false;
		}
		else {
			if( _on_finished != null ) {
				_on_finished();
			}
		}
		return is_finished;
	}
	
	IEnumerator getDeviceToken( System.Action _on_finished )
	{
		Debug.Log (" +++++++++ start getDeviceToken()");
		string device_token = string.Empty;
		string registration_id = string.Empty;

		registration_id = GcmEvents.m_regid;
		
		// Only registration_id is filled here, from GcmEvents, so the command is sent only when it
		// is non-empty; otherwise the action runs straight away.
		if( string.IsNullOrEmpty ( device_token ) == false || string.IsNullOrEmpty ( registration_id ) == false ) {
			Debug.Log (" +++++++++ start NwCmdUpdatePushNotify");
			bool is_comm_finished = false;
			NwCmdUpdatePushNotify nwCmd = NwManager.Instance.GetCmd<NwCmdUpdatePushNotify>();
			nwCmd.SetCallBack(
				() => {
					is_comm_finished = true;
				  	return;
				},
				( NetworkError err ) => {
				  	is_comm_finished = true;
				  	return;
				}
			);
			// During the tutorial the command is not sent and never calls back, so there is nothing to wait for.
			if( nwCmd.ExecCmd( device_token, registration_id, true ) != NwCmdBase.NwCmdRequestResult.Requested ) {
				is_comm_finished = true;
			}
			
			while ( is_comm_finished == false ) {
				yield return null;
			}
		}
		else {
			Debug.Log (" +++++++++ device_token or registration_id is empty");
		}
		is_starting_regist = false;
		if( _on_finished != null ) {
			_on_finished();
		}
		yield return null;
	}
}
