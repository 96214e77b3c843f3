/*
 * Runs the loading step after the tutorial as one coroutine. It checks versions, downloads the
 * second asset bundle set and downloads card bundles only when they are missing. Unless tutorial
 * progress is LOAD_AB, it then runs entry, login and user-data creation, and in all cases it
 * finishes with the push token request. Every server or load failure stops the coroutine and
 * returns to the title sequence. The comm coroutines report through the shared is_comm_error flag,
 * which is reset before each call. The load callbacks advance per-set counters that DispLoadedPer
 * turns into one percentage. At the end, the tutorial is completed by the routine that matches the
 * progress, and the game moves to the room.
 */
using UnityEngine;
using System.Collections;

public class Seq_FinishTutorial : SeqBase {

	public BootLoadProgressManager prog_man;
	public UILabel label_text;
	public UILabel label_percentage;

	/// <summary>
	/// Written by each comm coroutine and read right after that coroutine ends.
	/// </summary>
	bool is_comm_error;
	bool is_check_done;

	// 総ファイル数
	int file_count_total;
	// 2nd.ABファイル数
	int file_count_2ndAB;
	// 2nd.ABロードファイル数
	int loaded_file_count_2ndAB;
	// Card.ABファイル数
	int file_count_cardAB;
	// Card.ABロードファイル数
	int loaded_file_count_cardAB;
	
	protected override void Start()
	{
        SequenceManager.Instance.CanResumeReboot = false;
        base.Start();
		Init();
	}
	
	void Init()
	{
		FadeManager.Instance.FadeIn(null, 0.1f);
		StartCoroutine(BootSequence());
	}
	
	IEnumerator BootSequence()
	{
		while(FadeManager.Instance.IsFinish == false) {
			yield return null;
		}

		GameObject lem_root = Util.Find(this.gameObject, "EventRoot");
		if (null != lem_root) {
			GameObject lem = NGUITools.AddChild(lem_root, Resources.Load("Prefabs/Title/LoadingEvent") as GameObject);
			LoadingEventManager lem_script = lem.GetComponent<LoadingEventManager>();
			if (null != lem_script) {
				lem_script.StartEvent("loading_2nd.csv");
			}
		}
		if (null != prog_man) {
			prog_man.StartProgress();
		}

        // ファイルカウント初期化
        InitLoadFilesCount();

        if (null != label_text) {
			label_text.text = "ゲームデータ読み込み中・・・";
		}

		// サーバーアクセス
		is_comm_error = false;
		// Nested, so the next step starts only after this request has finished or failed.
		yield return StartCoroutine(commGetVersions());
		if (is_comm_error) {
			commErrorDelegate(-1);
			yield break;
		}
		
		// 2ndAssetBundleをダウンロード
		yield return StartCoroutine(main.dataManager.co2ndAssetBundleLoad(IncFileCount2ndAB));
		if (main.dataManager.is_load_error) {
			WarningManager.Instance.PopupWarning(string.Empty, "ゲームデータが\n読み込みできませんでした。\n\n時間をおいて再度お試しください。", -1, true, commErrorDelegate);
			yield break;
		}
		// 2nd.ABの100%ロードに補正する(50%越える時があるため)
		CompleteFileCount2ndAB();

		// CardAB有無チェック
		if (!CardDataLoaderManager.Instance.IsExist2ndFiles())
		{
			// 全CardAB取得
			yield return StartCoroutine (CardDataLoaderManager.Instance.Load2ndAllAb(IncFileCountCardAB));
			if (CardDataLoaderManager.Instance.is_load_error)
			{
				WarningManager.Instance.PopupWarning(string.Empty, "ゲームデータが\n読み込みできませんでした。\n\n時間をおいて再度お試しください。", -1, true, commErrorDelegate);
				yield break;
			}
		}
		// Card.ABの100%ロードに補正する(50%越える時があるため)
		CompleteFileCountCardAB();

        if (null != label_text)
        {
            label_text.text = "サーバー通信中";
        }
        // Entry/Loginコマンド処理はチュートリアル後に移行されているのでここでは除外 2014/09/09
        if (TutorialManager.GetProgress != TutorialManager.PROGRESS.LOAD_AB)
        {
            //Entry
            is_comm_error = false;
        	yield return StartCoroutine(commEntry());
        	if (is_comm_error) {
        		commErrorDelegate(-1);
        		yield break;
        	}

            //Login
            is_comm_error = false;
        	yield return StartCoroutine(commLogin());
        	if (is_comm_error) {
        		commErrorDelegate(-1);
        		yield break;
        	}

        	//MakeUserData
        	is_comm_error = false;
        	yield return StartCoroutine(commMakeUserData());
        	if (is_comm_error) {
        		commErrorDelegate(-1);
        		yield break;
        	}
        }
		// Waits for the device token callback unless GetDeviceToken returns true, in which case it
		// continues at once.
		yield return commPushNotify();

		if (null != prog_man) {
			prog_man.StopProgress();
		}

        if (null != label_text)
        {
            label_text.text = "Data Load Complete!";
        }

        yield return new WaitForSeconds(1f);
		// Same progress test as the Entry/Login block: LOAD_AB uses CompleteTutorial2, and any
		// other value uses CompleteTutorial.
		if (TutorialManager.GetProgress != TutorialManager.PROGRESS.LOAD_AB)
		{
			TutorialManager.Instance.CompleteTutorial();
		}
		else
		{
			TutorialManager.Instance.CompleteTutorial2();
		}
		main.Instance.TitleToRoom();
		yield return null;
	}

    private void OnFinished(NwCommCheck.STATUS _status)
    {
        Debug.Log(_status);
        is_check_done = true;
    }


	/// <summary>
	/// Ignores the code. A failure passed directly or through the warning popup's callback goes
	/// back to the title.
	/// </summary>
	void commErrorDelegate(int _error_code)
	{
		SequenceManager.Instance.ChangeSequence("Title");
	}

	IEnumerator commGetVersions()
	{
		NwManager nm = NwManager.Instance;
		NwCmdGetVersions nc = nm.GetCmd<NwCmdGetVersions>();
		nc.ExecCmd(true, true, true);
		// Polls each frame until the command finishes, leaving early on error. The final IsError
		// alone sets the flag, so a command that finished without error counts as success.
		while(nc.IsFinished() == false) {
			if(nc.IsError()) {
				break;
			}
			yield return null;
		}
		
		if(nc.IsError() == false) {
			is_comm_error = false;
			Debug.Log("GetVersions Success!");
		}
		else{
			is_comm_error = true;
		}
	}

	IEnumerator commEntry()
	{
		NwManager nm = NwManager.Instance;
		NwCmdEntry nc = nm.GetCmd<NwCmdEntry>();
		nc.ExecCmd(true);
		while(nc.IsFinished() == false) {
			if(nc.IsError()) {
				break;
			}
			yield return null;
		}
		
		if(nc.IsError() == false) {
			is_comm_error = false;
			Debug.Log("Entry Success!");
		}
		else{
			is_comm_error = true;
		}
	}

	IEnumerator commLogin()
	{
		NwManager nm = NwManager.Instance;
		NwCmdLogin nc = nm.GetCmd<NwCmdLogin>();
		nc.ExecCmd(true);
		while(nc.IsFinished() == false) {
			if(nc.IsError()) {
				break;
			}
			yield return null;
		}
		
		if(nc.IsError() == false) {
			is_comm_error = false;
			Debug.Log("Login Success!");
		}
		else{
			is_comm_error = true;
		}
	}

	IEnumerator commMakeUserData()
	{
		NwManager nm = NwManager.Instance;
		NwCmdMakeUserData nc = nm.GetCmd<NwCmdMakeUserData>();
		nc.ExecCmd();
		while(nc.IsFinished() == false) {
			if(nc.IsError()) {
				break;
			}
			yield return null;
		}
		
		if(nc.IsError() == false) {
			is_comm_error = false;
			Debug.Log("MakeUserData Success!");
		}
		else{
			is_comm_error = true;
		}
	}
	
	IEnumerator commPushNotify()
	{
		bool is_finish = false;
		// A true return ends this step at once; otherwise the callback sets is_finish and the loop
		// below waits for it.
		if(PushNotifyManager.Instance.GetDeviceToken(() => { is_finish = true; }))
			yield break;
		while(is_finish == false) {
			yield return null;
		}
	}

    /// <summary>
    /// Totals are read before any download, so the percentage has a fixed denominator; for example,
    /// 40 second-set files and 60 card files give 100.
    /// </summary>
    void InitLoadFilesCount()
    {
        file_count_total = 0;   // 総ファイル数
        file_count_2ndAB = main.dataManager.Get2ndAssetBundleItemCount(); // 2nd.ABファイル数
        loaded_file_count_2ndAB = 0; // 2nd.ABロードファイル数
        file_count_total += file_count_2ndAB;
        Debug.Log("2nd AB files count = " + file_count_2ndAB.ToString("d"));

        file_count_cardAB = CardDataLoaderManager.Instance.GetAssetBundleItemCount_2nd(); // Card.ABファイル数
        loaded_file_count_cardAB = 0; // Card.ABロードファイル数
        file_count_total += file_count_cardAB;
        Debug.Log("Card AB files count = " + file_count_cardAB.ToString("d"));

        Debug.Log("Total AB files count = " + file_count_total.ToString("d"));
    }

    void IncFileCount2ndAB()
    {
        loaded_file_count_2ndAB++;
        // Clamped so this set never counts past its own file total and its share of the percentage
        // stays within bounds.
        if (file_count_2ndAB < loaded_file_count_2ndAB)
        {
            loaded_file_count_2ndAB = file_count_2ndAB;
        }
        DispLoadedPer();
    }

    void IncFileCountCardAB()
    {
        loaded_file_count_cardAB++;
        if (file_count_cardAB < loaded_file_count_cardAB)
        {
            loaded_file_count_cardAB = file_count_cardAB;
        }
        DispLoadedPer();
    }

    /// <summary>
    /// Sets the count to full after the set's load step, so the display reaches this set's share
    /// even if fewer callbacks arrived. Card files are completed the same way even when their
    /// download was skipped.
    /// </summary>
    void CompleteFileCount2ndAB()
    {
        loaded_file_count_2ndAB = file_count_2ndAB;
        DispLoadedPer();
    }

    void CompleteFileCountCardAB()
    {
        loaded_file_count_cardAB = file_count_cardAB;
        DispLoadedPer();
    }

    void DispLoadedPer()
    {
        // Float math avoids integer division: with 40 of 100 files loaded, 40/100*100 = 40 and the
        // label shows 40%.
        float loadedFiles = loaded_file_count_2ndAB;
        loadedFiles += loaded_file_count_cardAB;

        float total = file_count_total;
        if (null != label_percentage)
        {
            label_percentage.text = "現在　" + ((int)((loadedFiles / total) * 100)).ToString("d") + "%　読み込み完了";
        }
        Debug.Log("   ++++++++  File Loaded " + ((int)((loadedFiles / total) * 100)).ToString("d") + "%");
    }
}
