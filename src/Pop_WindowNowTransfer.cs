/*
 * Moves the player's account onto this device with a code and id, then rebuilds all local data
 * from the server. Init picks a path: if a transfer is already marked in progress it runs only the
 * re-login chain (RecoverTransfer); if a code and id are given it sends the transfer command first
 * (StartTransfer); otherwise it closes. Both paths then run StartTransfer2 and report the result
 * through a success or failure popup. The coroutines share comm_result and is_transfer_error, so
 * each network step must finish before the next one starts, and only the two callbacks change
 * comm_result during a wait.
 */
using UnityEngine;
using System.Collections;

public class Pop_WindowNowTransfer : SeqPopup
{
	/// <summary>
	/// Set to true by any failing step of StartTransfer2, which never sets it back to false, so
	/// each caller clears it before the chain starts.
	/// </summary>
	private bool is_transfer_error;
	/// <summary>
	/// Network state shared by every command here: 0 while waiting, 1 after NwSuccessCallback, 2
	/// after NwFailedCallback. It is reset to 0 just before each ExecCmd, so the result of the
	/// previous command cannot end the next wait early.
	/// </summary>
	private int comm_result;
	private string decided_code = string.Empty;
	private string decided_id = string.Empty;

	protected override void Start()
	{
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
	}

	public void Init(string _decided_code, string _decided_id)
	{
		// The saved in-progress mark takes priority over the given code and id, so an interrupted
		// transfer is finished by re-login rather than sent again.
		if (TransferSaveDataManager.IsNowTransfer())
		{
			StartCoroutine(RecoverTransfer());
		}
		else if (!string.IsNullOrEmpty(_decided_code) &&
				 !string.IsNullOrEmpty(_decided_id))
		{
			decided_code = _decided_code;
			decided_id = _decided_id;
			StartCoroutine(StartTransfer());
		}
		else
		{
			Close();
		}
	}

	private IEnumerator StartTransfer()
	{
		var nm = NwManager.Instance;
		var nc = nm.GetCmd<NwCmdTransferTransfer>();
		nc.SetCallBack(NwSuccessCallback, NwFailedCallback);
		comm_result = 0;
		// The loop below polls once per frame and ends only when one of the callbacks sets
		// comm_result.
		nc.ExecCmd(decided_code, decided_id);
		while (comm_result == 0) yield return null;

		is_transfer_error = false;
		// The transfer counts as done only if the call succeeded and the response carries no error
		// code; a successful call with responce_error set still leads to the failure popup.
		if (comm_result == 1 &&
			nc.responce_error == 0)
		{
			Debug.Log("TransferTransfer Success!");
			// The in-progress mark is saved before re-login, so if the app stops during
			// StartTransfer2, the next Init goes to RecoverTransfer.
			TransferSaveDataManager.SaveNowTransfer();

			yield return StartCoroutine(StartTransfer2());	// 再ログイン処理
		}
		else
		{
			Debug.Log("TransferTransfer Error!");
			is_transfer_error = true;
		}

		if (is_transfer_error)
		{
			SequenceManager.Instance.OpenPopupFromPopup(
				"WindowTransferFail",
				new Vector3(0.0f, 0.0f, -300.0f),
				this);
		}
		else
		{
			// The mark is removed only when the whole chain succeeded; on failure it stays, and
			// the next Init retries through RecoverTransfer.
			TransferSaveDataManager.DeleteNowTransfer();
			SequenceManager.Instance.OpenPopupFromPopup(
				"WindowTransferSuccess",
				new Vector3(0.0f, 0.0f, -300.0f),
				this);
		}
		// The result popup is opened from this popup first, and only then does this one close.
		Close();
	}

	// 再ログイン処理
	private IEnumerator StartTransfer2()
	{
		// Runs login, version fetch, asset bundle load, master data load and user data fetch in
		// that order. Each step runs only if the one before it succeeded, and the first failure
		// sets is_transfer_error and ends the chain with nothing further changed.
		var nm = NwManager.Instance;

		var nc_login = nm.GetCmd<NwCmdLogin>();
		nc_login.SetCallBack(NwSuccessCallback, NwFailedCallback);
		comm_result = 0;
		nc_login.ExecCmd(false);
		while (comm_result == 0) yield return null;

		if (comm_result == 1)
		{
			Debug.Log("Login Success!");

			var nc_get_ver = nm.GetCmd<NwCmdGetVersions>();
			nc_get_ver.SetCallBack(NwSuccessCallback, NwFailedCallback);
			comm_result = 0;
			nc_get_ver.ExecCmd(false);
			while (comm_result == 0) yield return null;

			if (comm_result == 1)
			{
				Debug.Log("GetVersions Success!");

				// Cached talk script files are reset before data is reloaded for the new account.
				TalkScriptManager.ResetLoadedFiles();

				// Each load is wrapped in the connecting popup, and its outcome is read from
				// main.dataManager.is_load_error after the coroutine returns.
				SequenceManager.Instance.OpenConnectingPopup(false);
				yield return StartCoroutine(main.dataManager.co1stAssetBundleLoad());
				SequenceManager.Instance.CloseConnectingPopup();
				if (main.dataManager.is_load_error == false)
				{
					Debug.Log("1stAssetBundleLoad Success!");

					SequenceManager.Instance.OpenConnectingPopup(false);
					yield return StartCoroutine(main.dataManager.coMasterDataLoad());
					SequenceManager.Instance.CloseConnectingPopup();
					if (main.dataManager.is_load_error)
					{
						Debug.Log("MasterDataLoad Error!");
						is_transfer_error = true;
					}
					else
					{
						Debug.Log("MasterDataLoad Success!");

						var nc_ud_get = nm.GetCmd<NwCmdUserDataGet>();
						nc_ud_get.SetCallBack(NwSuccessCallback, NwFailedCallback);
						comm_result = 0;
						nc_ud_get.ExecCmd(false);
						while (comm_result == 0) yield return null;

						if (comm_result == 1)
						{
							Debug.Log("UserDataGet Success!");

							SaveDataManager.initStatus();

							// The local tutorial progress is read before the server values
							// overwrite status, for the check further down.
							TutorialManager.PROGRESS old_tutorial_progress = TutorialManager.GetProgress;

							HeroData.userData.name = nc_ud_get.chara_name;
							HeroData.userData.level = nc_ud_get.level;
							HeroData.setLevel(HeroData.userData.level);
							HeroData.userData.exp = nc_ud_get.exp;
							HeroData.userData.meat_stamina = nc_ud_get.stamina;
							HeroData.userData.item_capacity = nc_ud_get.equip_box_max;
							HeroData.userData.gem = nc_ud_get.gem;
							HeroData.userData.orb = nc_ud_get.orb;
							HeroData.userData.medal = nc_ud_get.medal;
							HeroData.userData.medal_total = nc_ud_get.medal_total;
							HeroData.userData.atk = nc_ud_get.atk;
							HeroData.userData.def = nc_ud_get.def;
							HeroData.userData.crt = nc_ud_get.crt;

							// Guts, hero_guts_max and guts_max all get the same server value, so
							// the hero starts with guts at maximum.
							HeroData.userData.guts = HeroData.userData.hero_guts_max = HeroData.userData.guts_max = nc_ud_get.guts;

							HeroData.userData.weight = nc_ud_get.weight;

							HeroData.userData.peak_level = nc_ud_get.peak_level;
							HeroData.userData.peak_weight = nc_ud_get.peak_weight;

							var item_mst_ids = nc_ud_get.equip_lib;

							ItemManager.RestoreKnownItems(item_mst_ids);
							// Items are restored as backup data from the four parallel server
							// arrays, then adjusted with the free and paid meat counts and the
							// gacha count.
							ItemManager.SetBackupItems(
								nc_ud_get.item_unq_id, nc_ud_get.item_mst_id,
								nc_ud_get.item_exp, nc_ud_get.item_flag);
							ItemManager.AjustBackupItems(
								nc_ud_get.meat_free, nc_ud_get.meat_pay,
								nc_ud_get.gacha_count);

							HeroData.userData.arms = nc_ud_get.equip_sword_unq_id;
							HeroData.userData.armor = nc_ud_get.equip_armor_unq_id;
							HeroData.userData.shield = nc_ud_get.equip_shield_unq_id;
							HeroData.userData.helm = nc_ud_get.equip_helmet_unq_id;

							FlagManager.Quest.restoreQuestIds(
								nc_ud_get.clear_quest, nc_ud_get.open_quest);

							Seq_MonsterLibrary.RestoreKnownMonsterIds(nc_ud_get.monster_lib);
							CharacterData.restorePhoneIds(nc_ud_get.denwa);

							FlagManager.restoreOtherFlgs(nc_ud_get.other_flags);

							FlagManager.restoreEventCleared(nc_ud_get.cleared_event);

							TutorialManager.status.is_tutorial = nc_ud_get.tutorial_flag;
							TutorialManager.status.progress = nc_ud_get.tutorial_progress;
							TutorialManager.status.sequence = nc_ud_get.tutorial_sequence;
							// is_finish is cleared before AddRange so it holds exactly the server
							// list, with no entries left from the previous account.
							TutorialManager.status.is_finish.Clear();
							TutorialManager.status.is_finish.AddRange(nc_ud_get.tutorial_finish);

							// Example: if local progress was not COMPLETE and server progress is
							// 3, progress becomes 4; a server progress of 5, or a local progress
							// of COMPLETE, leaves the server value as it is.
							if (old_tutorial_progress != TutorialManager.PROGRESS.COMPLETE &&
								TutorialManager.status.progress == 3)
								TutorialManager.status.progress = 4;

							MedalData.ReSetReceiptedTotalBonus(nc_ud_get.medal_total_bonus);

							SystemSaveDataManager.SaveGameRound(nc_ud_get.g_round);
							SystemSaveDataManager.SaveNewGame(nc_ud_get.n_game);
							SystemSaveDataManager.SaveInvite(nc_ud_get.invited);

							// サーバーとクライアント調整。オプション
							SystemSaveDataManager.SaveBgm(nc_ud_get.opt_bgm);
							SystemSaveDataManager.SaveSe(nc_ud_get.opt_se);
							SystemSaveDataManager.SavePushNotifi(nc_ud_get.opt_push);
							SystemSaveDataManager.SaveEquip(nc_ud_get.opt_eqp);

							// Everything copied above is persisted in one saveStatus call, and
							// only after UserDataGet succeeded.
							SaveDataManager.saveStatus();
						}
						else
						{
							Debug.Log("UserDataGet Error!");
							is_transfer_error = true;
						}
					}
				}
				else
				{
					Debug.Log("1stAssetBundleLoad Error!");
					is_transfer_error = true;
				}
			}
			else
			{
				Debug.Log("GetVersions Error!");
				is_transfer_error = true;
			}
		}
		else
		{
			Debug.Log("Login Error!");
			is_transfer_error = true;
		}
	}

	private IEnumerator RecoverTransfer()
	{
		// Recovery skips the transfer command, since in this file the mark is saved only after
		// that command has succeeded.
		is_transfer_error = false;

		yield return StartCoroutine(StartTransfer2());	// 再ログイン処理

		if (is_transfer_error)
		{
			SequenceManager.Instance.OpenPopupFromPopup(
				"WindowTransferFail",
				new Vector3(0.0f, 0.0f, -300.0f),
				this);
		}
		else
		{
			TransferSaveDataManager.DeleteNowTransfer();
			SequenceManager.Instance.OpenPopupFromPopup(
				"WindowTransferSuccess",
				new Vector3(0.0f, 0.0f, -300.0f),
				this);
		}
		Close();
	}

	private void NwSuccessCallback()
	{
		comm_result = 1;
	}

	/// <summary>
	/// Any failure, whatever the error, becomes 2, which every caller treats as failure of that
	/// step.
	/// </summary>
	private void NwFailedCallback(NetworkError error)
	{
		comm_result = 2;
	}
}
