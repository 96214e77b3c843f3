using UnityEngine;
using System.Collections;

public class Seq_Boot : SeqBase
{
	public BootLoadProgressManager prog_man;
	public UILabel                 label_text;
	public UILabel                 label_percentage;

	LoadingEventManager lem;

	bool is_comm_error = false;

	int comm_result = 0;

	private bool is_error_load_gd;

	int file_count_total;
	int file_count_1stAB;
	int loaded_file_count_1stAB;
	int file_count_MasterData;
	int loaded_file_count_MasterData;
	int file_count_tower_bgAB;
	int loaded_file_count_tower_bgAB;
	int file_count_battle_bgAB;
	int loaded_file_count_battle_bgAB;
	int file_count_monsterAB;
	int loaded_file_count_monsterAB;
	int file_count_cardAB;
	int loaded_file_count_cardAB;
	int file_count_2ndAB;
	int loaded_file_count_2ndAB;

	protected override void Start ()
	{
		SequenceManager.Instance.CanResumeReboot = false;

		base.Start ();

		Init ();
	}

	void Init ()
	{
		FadeManager.Instance.FadeIn(null, 0.1f, -10f);

		GameObject eveRoot = Util.Find(gameObject, "EventRoot", true);
		if (null != eveRoot) {
			eveRoot = NGUITools.AddChild(eveRoot, Resources.Load("Prefabs/Title/LoadingEvent") as GameObject);
			lem = eveRoot.GetComponent<LoadingEventManager>();
			if (null != lem) {
				lem.StartEvent("loading_1st.csv");
			}
		}

		StartCoroutine(BootSequence());
	}

	IEnumerator BootSequence ()
	{
		while(!FadeManager.Instance.IsFinish) {
			yield return null;
		}

		if( null != prog_man ) {
			prog_man.StartProgress();
		}

		if (BuyGemRecoveryManager.Instance.NeedRecovery())
		{
			if (null != label_text)
			{
				label_text.text = "購入途中の処理を完了しています";
			}

			yield return StartCoroutine(BuyGemRecoveryManager.Instance.Recover());
		}

		// チュートリアル中フラグを更新
		SaveDataManager.loadTutorial();

		AssetBundleManager.IsApplyAssetbundle = false;

		Seq_Opening.is_first = false;

		if (!SaveDataManager.checkExistData ()) {

			Seq_Opening.is_first = true;

			// ロードするファイル数を設定して、足りないカードABは2ndABの方へ
			InitLoadFilesCount ();
			file_count_total -= file_count_2ndAB;
			file_count_2ndAB = 0;
			loaded_file_count_2ndAB = 0;
			file_count_total += 1;
			file_count_2ndAB = 1;

			file_count_total -= file_count_tower_bgAB;
			file_count_tower_bgAB = 0;
			loaded_file_count_tower_bgAB = 0;

			file_count_total -= file_count_cardAB;
			file_count_cardAB = 0;
			loaded_file_count_cardAB = 0;

			// 初回起動時ロードの場合、全アセットバンドルデータロードは必要ない
			yield return StartCoroutine( LoadGameDatasOnOnly1stBoot(true) );
			if( is_comm_error ) {
				commErrorDelegate (-1);
				yield break;
			}

			if (is_error_load_gd)
				yield break;

			CompleteFileCount2ndAB();

			yield return null;

			if( null != label_text ) {
				label_text.text = "プレイデータの読み込み中";
			}

			bool is_initial_start = SaveDataManager.loadStatus ();

			if (null != label_text)
			{
				label_text.text = string.Empty;
			}

			if( null != prog_man ) {
				prog_man.StopProgress();
			}

			if( null != lem ) {
				lem.is_force_exit = true;
			}

			bool is_name_pp_close = false;
			// 名前入力ポップアップ
			Pop_NameEntry.PopupForeground("名前をつける", "名前を入力してください。\n指南役であるあなたの名前として\nゲーム中で使われます。\n\n※最大全角８文字", (Pop_NameEntry _popup) => {
				_popup.ChangeHeroName();
				_popup.Close();
				is_name_pp_close = true;
			});

			while(!is_name_pp_close) { yield return null; }

		} else if (TutorialManager.IsTutorial) {
			InitLoadFilesCount();
			file_count_total -= file_count_2ndAB;
			file_count_2ndAB = 0;
			loaded_file_count_2ndAB = 0;
			file_count_total += 1;
			file_count_2ndAB = 1;

			yield return StartCoroutine( LoadGameDatas(true) );
			if( is_comm_error ) {
				commErrorDelegate (-1);
				yield break;
			}

			if (is_error_load_gd)
				yield break;

			CompleteFileCount2ndAB();

			if( null != label_text ) {
				label_text.text = "プレイデータの読み込み中";
			}

			// 通常起動はステータスロード
			SaveDataManager.loadStatus ();

		} else {

			InitLoadFilesCount ();

			yield return StartCoroutine( LoadGameDatas(true) );
			if( is_comm_error ) {
				commErrorDelegate (-1);
				yield break;
			}

			if (is_error_load_gd)
				yield break;

			yield return StartCoroutine(LoadGameDatas2(false));
			if (is_error_load_gd)
				yield break;

			if( null != label_text ) {
				label_text.text = "プレイデータの読み込み中";
			}

			SaveDataManager.loadStatus ();

			if( null != label_text ) {
				label_text.text = "サーバー通信中";
			}

	#if true
			is_comm_error = false;
			yield return StartCoroutine( commLogin() );
			if( is_comm_error ) {
				commErrorDelegate (-1);
				yield break;
			}

			yield return StartCoroutine(SyncServerData());
			if (is_error_load_gd)
				yield break;

			yield return StartCoroutine( commUserDataUpdate() );

			// 通信途中でクラッシュしてたら回復
			if( SystemSaveDataManager.CheckCommHash() ) {
				is_comm_error = false;
				yield return StartCoroutine( commRecovery( SystemSaveDataManager.GetCommHash() ) );
				if( is_comm_error ) {
					commErrorDelegate (-1);
					yield break;
				}
			}

	#if true
			// エンディングフラグが立っていたら、ゲームを1ラウンドに戻します
			if( 1 == SystemSaveDataManager.SystemData.ending_comm_pending ) {
				int now_round = SystemSaveDataManager.SystemData.game_round;

				NwManager nm = NwManager.Instance;
				NwCmdEnding nc = nm.GetCmd<NwCmdEnding>();
				nc.SetCallBack(NwSuccessCallback, NwFailedCallback);

				comm_result = 0;
				nc.ExecCmd(now_round);

				while(0 == comm_result) {
					yield return null;
				}

				if( 1 == comm_result ) {
					SystemSaveDataManager.SaveNewGame( 1 );
					SystemSaveDataManager.SaveEndingPending( 0 );
				} else {
					commErrorDelegate (-1);
					yield break;
				}
			}
	#endif
	#endif
		}

		if( null != prog_man ) {
			prog_man.StopProgress();
		}

		if( null != label_text ) {
			label_text.text = "Data Load Complete!";
		}

		yield return new WaitForSeconds(1.0f);

		// チュートリアルが終わってたら FinishTutorial へ
		if (TutorialManager.IsTutorial && TutorialManager.GetProgress == TutorialManager.PROGRESS.FINISH || TutorialManager.GetProgress == TutorialManager.PROGRESS.LOAD_AB)
		{
			SequenceManager.Instance.ChangeSequence("FinishTutorial", false);
		}
		else
		{
			FadeManager.Instance.FadeOut(null, 1f, -10f);

			while (!FadeManager.Instance.IsFinish)
			{
				yield return null;
			}

			SequenceManager.Instance.ChangeSequence("Opening", false);
		}

		yield return null;
	}

	void NwSuccessCallback()
	{
		Debug.Log ("Success!");
		comm_result = 1;
	}

	void NwFailedCallback(NetworkError error)
	{
		Debug.Log ("Error!");
		comm_result = 2;
	}

	void commErrorDelegate(int _error_code) {
		SequenceManager.Instance.ChangeSequence("Title", false);
	}

	IEnumerator LoadGameDatasOnOnly1stBoot(bool _show_error)
	{
		is_error_load_gd = false;

		if( null != label_text ) {
			label_text.text = "アセットバンドル読み込み中";
		}

		yield return StartCoroutine(commGetVersions(_show_error));
		if( is_comm_error ) {
			yield break;
		}

		TalkScriptManager.ResetLoadedFiles();

		yield return StartCoroutine( main.dataManager.co1stAssetBundleLoad(IncFileCount1stAB) );
		if( _show_error && main.dataManager.is_load_error ) {
			is_error_load_gd = true;
			commErrorDelegate (-1);
			yield break;
		}

		CompleteFileCount1stAB();

		yield return null;

		if( null != label_text ) {
			label_text.text = "マスターデータの読み込み中";
		}

		yield return StartCoroutine( main.dataManager.coMasterDataLoad(IncFileCountMasterData) );

		if (main.dataManager.is_load_error)
		{
			is_error_load_gd = true;
			WarningManager.Instance.PopupWarning(string.Empty,
				"マスターデータが\n読み込みできませんでした。\n\n時間をおいて再度お試しください。",
				-1,
				true,
				commErrorDelegate,
				false);
			yield break;
		}

		CompleteFileCountMasterData();

		yield return null;

		if( null != label_text ) {
			label_text.text = "ゲームデータの読み込み中";
		}

		// すでに読み込み済みの時は、読み込みしなくて進めます。

		// 戦場BG
		if (!BattleFieldDataLoaderManager.Instance.IsExistFiles())
		{
			yield return StartCoroutine(BattleFieldDataLoaderManager.Instance.LoadAllAb(IncFileCountBattleBgAB));

			if (BattleFieldDataLoaderManager.Instance.is_load_error)
			{
				is_error_load_gd = true;
				WarningManager.Instance.PopupWarning(string.Empty,
					"ゲームデータが\n読み込みできませんでした。\n\n時間をおいて再度お試しください。",
					-1,
					true,
					commErrorDelegate, false);
				yield break;
			}
		}

		CompleteFileCountBattleBgAB();

		yield return null;

		// モンスター
		if (!MonsterDataLoaderManager.Instance.IsExistFiles())
		{
			yield return StartCoroutine(MonsterDataLoaderManager.Instance.LoadAllAb(IncFileCountMonsterAB));

			if (_show_error && MonsterDataLoaderManager.Instance.is_load_error)
			{
				is_error_load_gd = true;
				WarningManager.Instance.PopupWarning(string.Empty,
					"ゲームデータが\n読み込みできませんでした。\n\n時間をおいて再度お試しください。",
					-1,
					true,
					commErrorDelegate, false);
				yield break;
			}
		}

		CompleteFileCountMonsterAB();

		yield return null;

		if( null != label_text ) {
			label_text.text = "BGMデータの読み込み中";
		}

		SoundUtil.soundUtil.UnLoadBgmData();
		yield return StartCoroutine( SoundUtil.soundUtil.LoadBgmData() );

		if( _show_error && SoundUtil.soundUtil.is_load_error ) {
			is_error_load_gd = true;
			WarningManager.Instance.PopupWarning(string.Empty,
				"BGMデータが\n読み込みできませんでした。\n\n時間をおいて再度お試しください。",
				-1,
				true,
				commErrorDelegate, false);
			yield break;
		}
	}

	IEnumerator LoadGameDatas(bool _show_error)
	{
		is_error_load_gd = false;

		if( null != label_text ) {
			label_text.text = "アセットバンドル読み込み中";
		}

		yield return StartCoroutine(commGetVersions(_show_error));
		if( is_comm_error ) {
			yield break;
		}

		TalkScriptManager.ResetLoadedFiles();

		yield return StartCoroutine( main.dataManager.co1stAssetBundleLoad(IncFileCount1stAB) );
		if( _show_error && main.dataManager.is_load_error ) {
			is_error_load_gd = true;
			commErrorDelegate (-1);
			yield break;
		}

		CompleteFileCount1stAB();

		yield return null;

		if( null != label_text ) {
			label_text.text = "マスターデータの読み込み中";
		}

		yield return StartCoroutine( main.dataManager.coMasterDataLoad(IncFileCountMasterData) );

		if (main.dataManager.is_load_error)
		{
			is_error_load_gd = true;
			WarningManager.Instance.PopupWarning(string.Empty,
				"マスターデータが\n読み込みできませんでした。\n\n時間をおいて再度お試しください。",
				-1,
				true,
				commErrorDelegate,
				false);
			yield break;
		}

		CompleteFileCountMasterData();

		yield return null;

		if( null != label_text ) {
			label_text.text = "ゲームデータの読み込み中";
		}

		// すでに読み込み済みの時は、読み込みしなくて進めます。

		// 塔BG
		if (!TowerFieldDataLoaderManager.Instance.IsExistFiles())
		{
			yield return StartCoroutine(TowerFieldDataLoaderManager.Instance.LoadAllAb(IncFileCountTowerBgAB));

			if (TowerFieldDataLoaderManager.Instance.is_load_error)
			{
				is_error_load_gd = true;
				WarningManager.Instance.PopupWarning(string.Empty,
					"ゲームデータが\n読み込みできませんでした。\n\n時間をおいて再度お試しください。",
					-1,
					true,
					commErrorDelegate, false);
				yield break;
			}
		}

		CompleteFileCountTowerBgAB();

		yield return null;

		// 戦場BG
		if (!BattleFieldDataLoaderManager.Instance.IsExistFiles())
		{
			yield return StartCoroutine(BattleFieldDataLoaderManager.Instance.LoadAllAb(IncFileCountBattleBgAB));

			if (BattleFieldDataLoaderManager.Instance.is_load_error)
			{
				is_error_load_gd = true;
				WarningManager.Instance.PopupWarning(string.Empty,
					"ゲームデータが\n読み込みできませんでした。\n\n時間をおいて再度お試しください。",
					-1,
					true,
					commErrorDelegate, false);
				yield break;
			}
		}

		CompleteFileCountBattleBgAB();

		yield return null;

		// モンスター
		if (!MonsterDataLoaderManager.Instance.IsExistFiles())
		{
			yield return StartCoroutine(MonsterDataLoaderManager.Instance.LoadAllAb(IncFileCountMonsterAB));

			if (_show_error && MonsterDataLoaderManager.Instance.is_load_error)
			{
				is_error_load_gd = true;
				WarningManager.Instance.PopupWarning(string.Empty,
					"ゲームデータが\n読み込みできませんでした。\n\n時間をおいて再度お試しください。",
					-1,
					true,
					commErrorDelegate, false);
				yield break;
			}
		}

		CompleteFileCountMonsterAB();

		yield return null;

		// カード
		if (!CardDataLoaderManager.Instance.IsExistFiles())
		{
			yield return StartCoroutine(CardDataLoaderManager.Instance.LoadAllAb(IncFileCountCardAB));

			if (_show_error && CardDataLoaderManager.Instance.is_load_error)
			{
				is_error_load_gd = true;
				WarningManager.Instance.PopupWarning(string.Empty,
					"ゲームデータが\n読み込みできませんでした。\n\n時間をおいて再度お試しください。",
					-1,
					true,
					commErrorDelegate, false);
				yield break;
			}
		}

		CompleteFileCountCardAB();

		yield return null;

		if( null != label_text ) {
			label_text.text = "BGMデータの読み込み中";
		}

			SoundUtil.soundUtil.UnLoadBgmData();
			yield return StartCoroutine( SoundUtil.soundUtil.LoadBgmData() );

			if( _show_error && SoundUtil.soundUtil.is_load_error ) {
				is_error_load_gd = true;
				WarningManager.Instance.PopupWarning(string.Empty,
					"BGMデータが\n読み込みできませんでした。\n\n時間をおいて再度お試しください。",
					-1,
					true,
					commErrorDelegate, false);
				yield break;
			}
	}

	IEnumerator LoadGameDatas2(bool _show_error)
	{
		is_error_load_gd = false;

		if (null != label_text)
		{
			label_text.text = "アセットバンドル読み込み中";
		}

		// カード2
		if (!CardDataLoaderManager.Instance.IsExist2ndFiles())
		{
			yield return StartCoroutine(CardDataLoaderManager.Instance.Load2ndAllAb(IncFileCount2ndAB));

			if (_show_error && CardDataLoaderManager.Instance.is_load_error)
			{
				is_error_load_gd = true;
				WarningManager.Instance.PopupWarning(string.Empty,
					"ゲームデータが\n読み込みできませんでした。\n\n時間をおいて再度お試しください。",
					-1,
					true,
					commErrorDelegate, false);
				yield break;
			}
		}

		CompleteFileCount2ndAB();
	}

	IEnumerator SyncServerData()
	{
		NwManager nm = NwManager.Instance;

		NwCmdUserDataGet nc_ud_get = nm.GetCmd<NwCmdUserDataGet>();
		nc_ud_get.SetCallBack(NwSuccessCallback, NwFailedCallback);
		
		comm_result = 0;
		nc_ud_get.ExecCmd(true, true);

		while(0 == comm_result) {
			yield return null;
		}

		if( 1 == comm_result ) {
			Debug.Log("UserDataGet Success!");
			HeroData.userData.gem = nc_ud_get.gem;
			SaveDataManager.saveHeroData();
		} else {
			Debug.Log("UserDataGet Error!");
			is_error_load_gd = true;

			WarningManager.Instance.PopupWarning(string.Empty,
							"ゲームデータが\n読み込みできませんでした。\n\n時間をおいて再度お試しください。",
							-1,
							true,
							commErrorDelegate, false);
			yield break;
		}
	}

	IEnumerator commGetVersions(bool _show_error)
	{
		NwManager nm = NwManager.Instance;
		NwCmdGetVersions nc = nm.GetCmd<NwCmdGetVersions>();
		nc.ExecCmd(_show_error, _show_error, true);
		while( !nc.IsFinished() ) {
			if( nc.IsError() ) {
				break;
			}
			yield return null;
		}
		
		if( !nc.IsError() ) {
			is_comm_error = false;
			Debug.Log("GetVersions Success!");
		} else {
			is_comm_error = true;
		}
	}

	IEnumerator commEntry()
	{
		NwManager nm = NwManager.Instance;
		NwCmdEntry nc = nm.GetCmd<NwCmdEntry>();
		nc.ExecCmd(true);
		
		while( !nc.IsFinished() ) {
			if( nc.IsError() ) {
				break;
			}
			yield return null;
		}
		
		if( !nc.IsError() ) {
			is_comm_error = false;
			Debug.Log("Entry Success!");
		} else {
			is_comm_error = true;
		}
	}

	IEnumerator commLogin()
	{
		NwManager nm = NwManager.Instance;
		NwCmdLogin nc = nm.GetCmd<NwCmdLogin>();
		nc.ExecCmd(true);
		while( !nc.IsFinished() ) {
			if( nc.IsError() ) {
				break;
			}
			yield return null;
		}
		
		if( !nc.IsError() ) {
			is_comm_error = false;
			Debug.Log("Login Success!");
		} else {
			is_comm_error = true;
		}
	}

	IEnumerator commRecovery(string hash)
	{
		if ( !string.IsNullOrEmpty(hash) ) {
			NwManager nm = NwManager.Instance;
			NwCmdRecovery nc = nm.GetCmd<NwCmdRecovery>();
			nc.ExecCmd(hash, true);
			
			while( !nc.IsFinished() ) {
				if( nc.IsError() ) {
					break;
				}
				yield return null;
			}
			
			if( !nc.IsError() ) {
				is_comm_error = false;
				Debug.Log("Recovery Success!");

				SystemSaveDataManager.DeleteCommHash();
			} else {
				is_comm_error = true;
			}
		}
	}

	IEnumerator commUserDataUpdate()
	{
		NwManager nm = NwManager.Instance;
		NwCmdUserDataUpdateV2P1 nc = nm.GetCmd<NwCmdUserDataUpdateV2P1>();
		nc.ExecCmd(false, true);
		while( !nc.IsFinished() ) {
			if( nc.IsError() ) {
				break;
			}
			yield return null;
		}
		
		if( !nc.IsError() ) {
			is_comm_error = false;
			Debug.Log("MakeUserData Success!");
		} else {
			is_comm_error = true;
			yield break;
		}

		NwCmdUserDataUpdateV2P2 nc2 = nm.GetCmd<NwCmdUserDataUpdateV2P2>();
		nc2.ExecCmd(false, true);
		while( !nc2.IsFinished() ) {
			if( nc2.IsError() ) {
				break;
			}
			yield return null;
		}
		
		if( !nc2.IsError() ) {
			is_comm_error = false;
			Debug.Log("MakeUserData Success!");
		} else {
			is_comm_error = true;
		}
	}

	IEnumerator commShopGetlist()
	{
		NwManager nm = NwManager.Instance;
		NwCmdShopGetlist nc = nm.GetCmd<NwCmdShopGetlist>();
		nc.ExecCmd( true );
		
		while( !nc.IsFinished() ) {
			if( nc.IsError() ) {
				break;
			}
			yield return null;
		}
		
		if( !nc.IsError() ) {
			Debug.Log("TransferGetCode Success!");
			is_comm_error = false;
		} else {
			is_comm_error = true;
		}
	}

	IEnumerator commPurchaseGetlist()
	{
		NwManager nm = NwManager.Instance;
		NwCmdPurchaseGetlist nc = nm.GetCmd<NwCmdPurchaseGetlist>();
		nc.ExecCmd( true );
		
		while( !nc.IsFinished() ) {
			if( nc.IsError() ) {
				break;
			}
			yield return null;
		}
		
		if( !nc.IsError() ) {
			Debug.Log("TransferGetCode Success!");
			is_comm_error = false;
		} else {
			is_comm_error = true;
		}
	}

	IEnumerator commInvite()
	{
		NwManager nm = NwManager.Instance;
		NwCmdInvite nc = nm.GetCmd<NwCmdInvite>();
		nc.ExecCmd( "abcdefg" , true );
		
		while( !nc.IsFinished() ) {
			if( nc.IsError() ) {
				break;
			}
			yield return null;
		}
		
		if( !nc.IsError() ) {
			Debug.Log("TransferGetCode Success!");
			is_comm_error = false;
		} else {
			is_comm_error = true;
		}
	}

	/// <summary>
	/// ロードファイル数カウント初期化
	/// </summary>
	void InitLoadFilesCount()
	{
		file_count_total = 0;
		
		file_count_1stAB = main.dataManager.GetAssetBundleItemCount();
		loaded_file_count_1stAB = 0;
		file_count_total += file_count_1stAB;
		Debug.Log("1st AB files count = " + file_count_1stAB.ToString("d") );

		file_count_MasterData = main.dataManager.GetMasterDataItemCount();
		loaded_file_count_MasterData = 0;
		file_count_total += file_count_MasterData;
		Debug.Log("MasterData files count = " + file_count_MasterData.ToString("d"));

		file_count_tower_bgAB = TowerFieldDataLoaderManager.Instance.GetAssetBundleItemCount();
		loaded_file_count_tower_bgAB = 0;
		file_count_total += file_count_tower_bgAB;
		Debug.Log("Tower BG AB files count = " + file_count_tower_bgAB.ToString("d") );

		file_count_battle_bgAB = BattleFieldDataLoaderManager.Instance.GetAssetBundleItemCount();
		loaded_file_count_battle_bgAB = 0;
		file_count_total += file_count_battle_bgAB;
		Debug.Log("Battle BG AB files count = " + file_count_battle_bgAB.ToString("d") );


		file_count_monsterAB = MonsterDataLoaderManager.Instance.GetAssetBundleItemCount();
		loaded_file_count_monsterAB = 0;
		file_count_total += file_count_monsterAB;
		Debug.Log("Monster AB files count = " + file_count_monsterAB.ToString("d") );

		file_count_cardAB = CardDataLoaderManager.Instance.GetAssetBundleItemCount_1st();
		loaded_file_count_cardAB = 0;
		file_count_total += file_count_cardAB;
		Debug.Log("Card AB files count = " + file_count_cardAB.ToString("d") );

		file_count_2ndAB = CardDataLoaderManager.Instance.GetAssetBundleItemCount_2nd();
		loaded_file_count_2ndAB = 0;
		file_count_total += file_count_2ndAB;
		Debug.Log("2nd AB files count = " + file_count_2ndAB.ToString("d") );

		Debug.Log("Total AB files count = " + file_count_total.ToString("d") );
	}

	// ファイルロードしたカウントを増やす
	#region Inc Load Files Count
	void IncFileCount1stAB() {
		loaded_file_count_1stAB += 1;
		if( file_count_1stAB < loaded_file_count_1stAB ) {
			loaded_file_count_1stAB = file_count_1stAB;
		}
		DispLoadedPer();
	}


	void IncFileCountMasterData() {
		loaded_file_count_MasterData += 1;
		if( file_count_MasterData < loaded_file_count_MasterData ) {
			loaded_file_count_MasterData = file_count_MasterData;
		}
		DispLoadedPer();
	}


	void IncFileCountTowerBgAB() {
		loaded_file_count_tower_bgAB += 1;
		if( file_count_tower_bgAB < loaded_file_count_tower_bgAB ) {
			loaded_file_count_tower_bgAB = file_count_tower_bgAB;
		}
		DispLoadedPer();
	}

	void IncFileCountBattleBgAB() {
		loaded_file_count_battle_bgAB += 1;
		if( file_count_battle_bgAB < loaded_file_count_battle_bgAB ) {
			loaded_file_count_battle_bgAB = file_count_battle_bgAB;
		}
		DispLoadedPer();
	}

	void IncFileCountMonsterAB() {
		loaded_file_count_monsterAB += 1;
		if( file_count_monsterAB < loaded_file_count_monsterAB ) {
			loaded_file_count_monsterAB = file_count_monsterAB;
		}
		DispLoadedPer();
	}

	void IncFileCountCardAB() {
		loaded_file_count_cardAB += 1;
		if( file_count_cardAB < loaded_file_count_cardAB ) {
			loaded_file_count_cardAB = file_count_cardAB;
		}
		DispLoadedPer();
	}

	void IncFileCount2ndAB() {
		loaded_file_count_2ndAB += 1;
		if( file_count_2ndAB < loaded_file_count_2ndAB ) {
			loaded_file_count_2ndAB = file_count_2ndAB;
		}
		DispLoadedPer();
	}
	#endregion

	// ロードのパーセントが100%になる
	#region Complete Loaded Files Count
	void CompleteFileCount1stAB() {
		loaded_file_count_1stAB = file_count_1stAB;
		DispLoadedPer();
	}

	void CompleteFileCountMasterData() {
		loaded_file_count_MasterData = file_count_MasterData;
		DispLoadedPer();
	}

	void CompleteFileCountTowerBgAB() {
		loaded_file_count_tower_bgAB = file_count_tower_bgAB;
		DispLoadedPer();
	}

	void CompleteFileCountBattleBgAB() {
		loaded_file_count_battle_bgAB = file_count_battle_bgAB;
		DispLoadedPer();
	}

	void CompleteFileCountMonsterAB() {
		loaded_file_count_monsterAB = file_count_monsterAB;
		DispLoadedPer();
	}

	void CompleteFileCountCardAB() {
		loaded_file_count_cardAB = file_count_cardAB;
		DispLoadedPer();
	}

	void CompleteFileCount2ndAB() {
		loaded_file_count_2ndAB = file_count_2ndAB;
		DispLoadedPer();
	}
	#endregion

	void DispLoadedPer() {
		float file_count = 0.0f;
		file_count += loaded_file_count_1stAB;
		file_count += loaded_file_count_MasterData;
		file_count += loaded_file_count_tower_bgAB;
		file_count += loaded_file_count_battle_bgAB;
		file_count += loaded_file_count_monsterAB;
		file_count += loaded_file_count_cardAB;
		file_count += loaded_file_count_2ndAB;
		float ft = (float)file_count_total;

		if( null != label_percentage ) {
			label_percentage.text = "現在　" + ((int)((file_count/ft)*100.0f)).ToString("d") + "%　読み込み完了";
		}
		Debug.Log("   ++++++++  File Loaded " + ((int)((file_count/ft)*100.0f)).ToString("d") + "%");
	}
}
