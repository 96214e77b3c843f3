/*
 * Collects two numeric user ids and a password from NGUI input fields, stores them as the saved
 * login on confirm, and restores that account's data from the server. StartTransfer runs a strict
 * chain: login, version fetch, first asset bundle load, master data load, then user data fetch,
 * each step only after the previous one succeeded. The fetched values overwrite hero, item,
 * equipment, quest, library, flag and tutorial state, which is then saved. Any failure opens a
 * failure window, otherwise a success window opens, and this popup closes either way.
 */
using UnityEngine;
using System.Collections;

public class Pop_WindowAccountInfoInput : SeqPopup
{
	/// <summary>
	/// 0 while a network command is pending, 1 after its success callback, 2 after failure; reset
	/// to 0 before every command and polled once per frame.
	/// </summary>
	private int comm_result = 0;
	
	/// <summary>
	/// Set only by the submit handlers, so text typed but never submitted is not used.
	/// </summary>
	private string decided_uid1 = string.Empty;
	private string decided_uid2 = string.Empty;
	private string decided_password = string.Empty;

	protected override void Start()
	{
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
	}
  
	public void OnClickCancel()
	{
		base.Close();
	}
  
	public void OnClickConfirm()
	{
		// All three submitted values are required; otherwise confirm does nothing.
		if( string.IsNullOrEmpty(decided_uid1)
		   || string.IsNullOrEmpty(decided_uid2)
		   || string.IsNullOrEmpty(decided_password) ) {
			return;
		}
		StartCoroutine( StartTransfer() );
	}
	
	private IEnumerator StartTransfer()
	{
		int user_id1;
		// Non-numeric ids end the coroutine with nothing saved and this popup still open.
		if( !int.TryParse(decided_uid1, out user_id1) ) {
			yield break;
		}
		int user_id2;
		if( !int.TryParse(decided_uid2, out user_id2) ) {
			yield break;
		}
		
		NwManager nm = NwManager.Instance;
		nm.user_id = user_id1;
		nm.user_id2 = user_id2;
		nm.user_id3 = "AAAAAAAA";
		// The ids and password are saved before the login, so they stay stored even if a later
		// step fails.
		SystemSaveDataManager.SaveUserId( nm.user_id, nm.user_id2, nm.user_id3 );
		SystemSaveDataManager.SavePassword( decided_password );
		
		bool is_error = false;
		
		Debug.Log("TransferTransfer Success!");
		
		//--------
		NwCmdLogin nc_login = nm.GetCmd<NwCmdLogin>();
		nc_login.SetCallBack(new NwSuccessCallback(this.NwSuccessCallback),
							 new NwFailedCallback(this.NwFailedCallback));
		comm_result = 0;
		nc_login.ExecCmd( true );
		// Waits frame by frame until one of the callbacks changes comm_result.
		while( comm_result == 0 ) {
			yield return null;
		}
		if( comm_result == 1 ) {
			Debug.Log("Login Success!");
			
			NwCmdGetVersions nc_get_ver = nm.GetCmd<NwCmdGetVersions>();
			nc_get_ver.SetCallBack(new NwSuccessCallback(this.NwSuccessCallback),
								   new NwFailedCallback(this.NwFailedCallback));
			comm_result = 0;
			nc_get_ver.ExecCmd( true, false, true );
			while( comm_result == 0 ) {
				yield return null;
			}
			if( comm_result == 1 ) {
				Debug.Log("GetVersions Success!");
				TalkScriptManager.ResetLoadedFiles();
				
				yield return StartCoroutine( main.dataManager.co1stAssetBundleLoad( null ) );
				// The asset bundle and master data loads report failure through is_load_error
				// rather than through callbacks.
				if( !main.dataManager.is_load_error ) {
					Debug.Log("1stAssetBundleLoad Success!");
					
					yield return StartCoroutine( main.dataManager.coMasterDataLoad( null ) );
					if( main.dataManager.is_load_error ) {
						Debug.Log("MasterDataLoad Error!");
						is_error = true;
					}
					else {
						Debug.Log("MasterDataLoad Success!");
						
						NwCmdUserDataGet nc_ud_get = nm.GetCmd<NwCmdUserDataGet>();
						nc_ud_get.SetCallBack(new NwSuccessCallback(this.NwSuccessCallback),
										      new NwFailedCallback(this.NwFailedCallback));
						comm_result = 0;
						nc_ud_get.ExecCmd( true, true );
						while( comm_result == 0 ) {
							yield return null;
						}
						if( comm_result == 1 ) {
							Debug.Log("UserDataGet Success!");
							SaveDataManager.loadStatus();
							
							// Captured before the server values replace the tutorial status, for
							// the check below.
							TutorialManager.PROGRESS old_tutorial_progress = TutorialManager.GetProgress;
							
							HeroData.userData.name = nc_ud_get.chara_name;
							HeroData.userData.level = nc_ud_get.level;
							HeroData.userData.exp = nc_ud_get.exp;
							HeroData.userData.meat_stamina = nc_ud_get.stamina;
							HeroData.userData.item_capacity = nc_ud_get.equip_box_max;
							HeroData.userData.gem = nc_ud_get.gem;
							HeroData.userData.orb = nc_ud_get.orb;
							HeroData.userData.medal = nc_ud_get.medal;
							HeroData.userData.medal_total = nc_ud_get.medal_total;
							
							ItemManager.RestoreKnownItems( nc_ud_get.equip_lib );
							ItemManager.SetBackupItems( nc_ud_get.item_unq_id, nc_ud_get.item_mst_id,
													    nc_ud_get.item_exp, nc_ud_get.item_flag );
							ItemManager.AjustBackupItems( nc_ud_get.meat_free, nc_ud_get.meat_pay, nc_ud_get.gacha_count );
							
							HeroData.userData.arms   = nc_ud_get.equip_sword_unq_id;
							HeroData.userData.armor  = nc_ud_get.equip_armor_unq_id;
							HeroData.userData.shield = nc_ud_get.equip_shield_unq_id;
							HeroData.userData.helm   = nc_ud_get.equip_helmet_unq_id;
							
							FlagManager.Quest.restoreQuestIds( nc_ud_get.clear_quest, nc_ud_get.open_quest );
							Seq_MonsterLibrary.RestoreKnownMonsterIds( nc_ud_get.monster_lib );
							CharacterData.restorePhoneIds( nc_ud_get.denwa );
							FlagManager.restoreOtherFlgs( nc_ud_get.other_flags );
							
							FlagManager.restoreEventCleared( nc_ud_get.cleared_event );
							
							TutorialManager.status.is_tutorial = nc_ud_get.tutorial_flag;
							TutorialManager.status.progress = nc_ud_get.tutorial_progress;
							TutorialManager.status.sequence = nc_ud_get.tutorial_sequence;
							TutorialManager.status.is_finish.Clear();
							TutorialManager.status.is_finish.AddRange( nc_ud_get.tutorial_finish );
							// If the tutorial was not complete locally before the transfer but the
							// server reports progress 3, progress is set back to 2 and tutorial
							// mode is switched on.
							if( old_tutorial_progress != TutorialManager.PROGRESS.COMPLETE && TutorialManager.status.progress == 3 ) {
								TutorialManager.IsTutorial = true;
								TutorialManager.status.progress = 2;
							}
							
							// The restored state is saved only when every step succeeded.
							SaveDataManager.saveStatus();
						}
						else {
							Debug.Log("UserDataGet Error!");
							is_error = true;
						}
					}
				}
				else {
					Debug.Log("1stAssetBundleLoad Error!");
					is_error = true;
				}
			}
			else {
				Debug.Log("GetVersions Error!");
				is_error = true;
			}
		}
		else {
			Debug.Log("Login Error!");
			is_error = true;
		}
	
		if( is_error )
		{
			// Both result windows open as children of this popup at z -300, just before this popup
			// closes.
			SequenceManager.Instance.OpenPopupFromPopup( "WindowTransferFail", new UnityEngine.Vector3( 0, 0, -300 ), this );
		}
		else
		{
			SequenceManager.Instance.OpenPopupFromPopup( "WindowTransferSuccess", new UnityEngine.Vector3( 0, 0, -300 ), this );
		}
		base.Close();
	}

	private void NwSuccessCallback()
	{
		comm_result = 1;
	}
  
	private void NwFailedCallback( NetworkError error )
	{
		comm_result = 2;
	}
	
	public void OnSubmitUid1()
	{
		// UIInput.current is the field that raised the event, so each handler must be bound to its
		// own field.
		this.decided_uid1 = UIInput.current.value;
	}
	public void OnChangeUid1()
	{
	}
	public void OnSubmitUid2()
	{
		this.decided_uid2 = UIInput.current.value;
	}
	public void OnChangeUid2()
	{
	}
	public void OnSubmitPassword()
	{
		this.decided_password = UIInput.current.value;
	}
	public void OnChangePassword()
	{
	}
}
