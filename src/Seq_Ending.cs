/*
 * Plays the game's ending as a chain of coroutines. After Start it resets pausable objects, shows
 * the tower panel, and then runs chapters 1, 2 and 4 in turn. Each chapter sets up the tower
 * manager, fades in, waits for the manager's state to reach FINISH, then scripts hero and NPC
 * actions and lower-panel text before fading to black. The static instance and panel roots are
 * valid only between Awake and OnDestroy. The staff roll list must be loaded through
 * loadStaffRollCSV before chapter 4 reads it. Finally a review run returns to KoARoom, while a
 * normal run reports the ending to the server and goes to Title.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// シーケンス エンディング
/// </summary>
public class Seq_Ending : SeqBase
{
	//-------------------------------------------------------------------------
	#region static変数

	private static Seq_Ending instance = null; // このシーケンスのインスタンス
	/// <summary>
	/// Returns the running ending object; it is null before Awake and after OnDestroy.
	/// </summary>
	public static Seq_Ending Instance { get { return instance; } }

	/// <summary>
	/// Found by name under this object in Awake and cleared in OnDestroy; Sequence activates it and
	/// takes its EndingTowerManager.
	/// </summary>
	private static GameObject tower_panel_root = null; // パネルのルート
	public static GameObject TowerPanelRoot { get { return tower_panel_root; } }
	/// <summary>
	/// Each chapter activates this root, after a null check, just before it fades in.
	/// </summary>
	private static GameObject dungeon_panel_root = null; // パネルのルート
	public static GameObject DungeonPanelRoot { get { return dungeon_panel_root; } }

	/// <summary> エンディングスタッフロール文章情報クラス </summary>
	public class StaffRollRow
	{
		/// <summary>
		/// Key that getStaffRollText matches against.
		/// </summary>
		public int id;
		/// <summary>
		/// Text the staff roll shows; each row becomes one caption.
		/// </summary>
		public string comment;
	}

	/// <summary> エンディングスタッフロール文章情報リスト </summary>
	public static List<StaffRollRow> staff_roll_texts = null;

	/// <summary>
	/// エンディングスタッフロール文章情報テーブルのロード
	/// </summary>
	/// <param name="csv">CSVファイル名</param>
	public static void loadStaffRollCSV(string csv)
	{
		// Replaces the whole list on each call; the staff roll shows the rows in list order.
		staff_roll_texts = CSVUtil.ToObject<StaffRollRow>(csv);
	}

	/// <summary>
	/// エンディングスタッフロール文章情報を返す
	/// </summary>
	/// <param name="_id">ID</param>
	/// <returns>エンディングスタッフロール文章情報</returns>
	public static StaffRollRow getStaffRollText(int _id)
	{
		// Linear search that returns the first row with a matching id, or null when none matches;
		// the list must already be loaded by loadStaffRollCSV.
		return staff_roll_texts.Find(e => { return e.id == _id; });
	}

	#endregion // static変数

	//-------------------------------------------------------------------------
	#region 他参照情報

	public UILabel label_text = null;
	
	#endregion // 他参照情報

	//-------------------------------------------------------------------------
	#region MonoBehaviourメソッド呼び出し

	/// <summary>
	/// Awake通知
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		// Publishes this object through Instance so other code can reach the ending while it runs.
		instance = this;

		// Both roots are looked up among this object's children by name; the chapters null-check
		// the dungeon root before using it.
		tower_panel_root = Util.Find(this.gameObject, "PanelTower", true);
		dungeon_panel_root = Util.Find(this.gameObject, "PanelDungeon", true);
	}

	/// <summary>
	/// OnDestroy通知
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Clears every static so nothing refers to this destroyed scene object once the sequence
		// is gone.
		instance = null;
		tower_panel_root = null;
		dungeon_panel_root = null;
	}

	/// <summary>
	/// 開始直後通知
	/// </summary>
	protected override void Start()
	{
		base.Start();

		// The ending starts only in Start, so the panel roots found in Awake are already set when
		// Sequence reads them.
		Init();
	}

	#endregion // MonoBehaviourメソッド呼び出し

	//-------------------------------------------------------------------------
	#region メソッド

	/// <summary>
	/// 初期化
	/// </summary>
	private void Init()
	{
		// The coroutine belongs to this MonoBehaviour, so Unity stops it if the object is
		// destroyed or its GameObject is deactivated.
		StartCoroutine(Sequence());
	} 

	#endregion // メソッド

	//-------------------------------------------------------------------------
	#region シーケンス

	private System.Collections.IEnumerator Sequence()
	{
		PauseableObject.Reset();

		if (null != tower_panel_root)
		{
            tower_panel_root.SetActive(true);
		}

		// The manager is fetched once here and shared by every chapter through tower_man.
		tower_man = tower_panel_root.GetComponent< EndingTowerManager >();
        // Chapters run strictly one after another. Each ends on a black screen, and the next
        // builds its scene before fading back in.
        yield return StartCoroutine(Part_01());
        yield return StartCoroutine(Part_02());
        yield return StartCoroutine(Part_04());

		// When this static flag is true, the ending only returns to KoARoom, with no save writes
		// and no server call.
		if (is_review)
		{
            FadeManager.Instance.FadeOut(null, 1.0f, -10.0f);
            // The sequence changes only once the screen is fully black, so the switch is hidden;
            // the fade-in then reveals the new sequence.
            while (FadeManager.Instance.IsFinish == false) { yield return null; }
            SequenceManager.Instance.ChangeSequence("KoARoom", false);
            FadeManager.Instance.FadeIn(null, 1.0f, -10.0f);
		}
		else
		{
            int round = SystemSaveDataManager.SystemData.game_round;
            // Marks the ending as pending before contacting the server. Only a successful reply
            // sets it back to 0, so a failed or unsent request leaves it at 1.
            SystemSaveDataManager.SaveEndingPending(1);
            NwManager nm = NwManager.Instance;
            NwCmdEnding nc = nm.GetCmd<NwCmdEnding>();
            // Both callbacks write comm_result, which the loop below polls.
            nc.SetCallBack(NwSuccessCallback, NwFailedCallback);

            // 0 means waiting, so setting it here makes the wait below depend only on this
            // request's reply.
            comm_result = 0;
			// Sends the current game round with the ending command.
			NwCmdBase.NwCmdRequestResult result = nc.ExecCmd(round);
			if (result == NwCmdBase.NwCmdRequestResult.Requested)
			{
				// Polls every frame and has no timeout, so the ending stays here until one of the
				// callbacks fires.
				while (comm_result == 0) { yield return null; } //結果待機
				// Only a success (1) writes the new-game save and clears the pending flag; on a
				// failure (2) both are left as they were, and the flow still goes to Title.
				if( comm_result == 1 )
				{
                    SystemSaveDataManager.SaveNewGame(1);
                    SystemSaveDataManager.SaveEndingPending(0);
				}
			}
			else
			{
				// When the request is not accepted, there is no wait: the pending flag stays 1 and
				// the flow goes straight to Title.
				Debug.LogWarning("Can not request NwCmdEnding");
			}

            FadeManager.Instance.FadeOut(null, 1.0f, -10.0f);
            while (FadeManager.Instance.IsFinish == false) { yield return null; }
            SequenceManager.Instance.ChangeSequence("Title", false);
            FadeManager.Instance.FadeIn(null, 1.0f, -10.0f);
		}

        yield return null;
	}

    /// <summary>
    /// データ送受信正常終了
    /// </summary>
    private void NwSuccessCallback()
	{
		// The value 1 ends the wait in Sequence and lets it write the new-game save.
		comm_result = 1;
	}

    /// <summary>
    /// データ送受信失敗
    /// </summary>
    /// <param name="error">エラー種別</param>
    private void NwFailedCallback( NetworkError error )
	{
		// The error kind is not inspected; every failure is recorded as 2.
		comm_result = 2;
	}


	/// <summary> 第1章演出 </summary>
	private System.Collections.IEnumerator Part_01()
	{
        // Init1st(1) must finish setting up the chapter 1 scene before EndingStart starts the
        // manager.
        var man = tower_man;
        yield return StartCoroutine(man.Init1st(1));

        man.EndingStart();

        SoundUtil.PlayBGM(SoundUtil.BGM.TITLE, true);

        if (null != dungeon_panel_root)
        {
            dungeon_panel_root.SetActive(true);
        }
        // Fades in only after the scene, music and dungeon panel are ready, so the player first
        // sees the prepared scene.
        FadeManager.Instance.FadeIn(null, 1.0f, -10.0f);
        while (FadeManager.Instance.IsFinish == false) { yield return null; }

        // The captions run alongside the manager and are not awaited. They take at least 60.5 s,
        // so they can still be running when this chapter fades out.
        StartCoroutine(UnderSequence_01());

        // Checks the manager once per frame until it reports FINISH.
        while (man.State != EndingTowerManager.STATE.FINISH)
        {
            yield return null;
        }
        // Shows an exclamation mark for 1 s, then swaps it for a smile that stays on while the
        // hero runs to (0, 0, -2.3).
        StartCoroutine(EndingTowerManager.Instance.tower3D_manager.tower_hero_manager.Emoticon(EmoticonType.Exclamation, EmoticonPosition.TR, true));
        yield return new WaitForSeconds(1.0f);
        EndingTowerManager.Instance.tower3D_manager.tower_hero_manager.StopEmoticon();
        StartCoroutine(EndingTowerManager.Instance.tower3D_manager.tower_hero_manager.Emoticon(EmoticonType.Smile, EmoticonPosition.TR, true));
        yield return StartCoroutine(EndingTowerManager.Instance.tower3D_manager.tower_hero_manager.RunTo(new Vector3(0.0f, 0.0f, -2.3f), 0.7f));
        yield return new WaitForSeconds(1.0f);

        // The player can skip this 1 s wait by touching the screen.
        yield return main.Instance.StartCoroutine(IEnums.WaitTouchOrTime(1.0f));

        FadeManager.Instance.FadeOut(null, 1.0f, -10.0f);
        while (FadeManager.Instance.IsFinish == false) { yield return null; }

        // The smile is removed only after the screen is black, so it stays visible until the end
        // of the chapter.
        EndingTowerManager.Instance.tower3D_manager.tower_hero_manager.StopEmoticon();
	}

    private System.Collections.IEnumerator UnderSequence_01()
    {
        // Without a lower panel, chapter 1 plays with no captions.
        if (null != under_panel)
        {
            // All twelve images sit at y -135, just beside the message at y -140, so each
            // caption's picture appears with its text.
            under_panel.SetPivot(UIWidget.Pivot.Center);
            under_panel.SetMessagePosition(new Vector3(0.0f, -140.0f, 0.0f));
            under_panel.SetMessageFontSize(30);
            under_panel.SetImagePosition(0, new Vector3(0.0f, -135.0f, 0.0f));
            under_panel.SetImagePosition(1, new Vector3(0.0f, -135.0f, 0.0f));
            under_panel.SetImagePosition(2, new Vector3(0.0f, -135.0f, 0.0f));
            under_panel.SetImagePosition(3, new Vector3(0.0f, -135.0f, 0.0f));
            under_panel.SetImagePosition(4, new Vector3(0.0f, -135.0f, 0.0f));
            under_panel.SetImagePosition(5, new Vector3(0.0f, -135.0f, 0.0f));
            under_panel.SetImagePosition(6, new Vector3(0.0f, -135.0f, 0.0f));
            under_panel.SetImagePosition(7, new Vector3(0.0f, -135.0f, 0.0f));
            under_panel.SetImagePosition(8, new Vector3(0.0f, -135.0f, 0.0f));
            under_panel.SetImagePosition(9, new Vector3(0.0f, -135.0f, 0.0f));
            under_panel.SetImagePosition(10, new Vector3(0.0f, -135.0f, 0.0f));
            under_panel.SetImagePosition(11, new Vector3(0.0f, -135.0f, 0.0f));

            // Each caption appears with its image and is held for 3 s after its appear callback.
            // Then it is erased with its image, followed by a 2 s gap. Twelve captions make at
            // least 12 × 5 + 0.5 = 60.5 s.
            float wait = 3.0f;
            yield return new WaitForSeconds(0.5f);

            bool on_finish = false;
            // Image index 0 goes with the first caption; each later caption uses the next index,
            // up to 11.
            under_panel.PutMessage("先生よろしくお願いします", () => { on_finish = true; });
            under_panel.ShowImage( 0, true, null );

            while (on_finish == false) { yield return null; }
            yield return new WaitForSeconds(wait);

            under_panel.EraceMessage(() => { on_finish = true; });
            under_panel.ShowImage(0, false, null);
            while (on_finish == false) { yield return null; }
            yield return new WaitForSeconds(2.0f);


            // Cleared before each new message so the loop below waits for that message's appear
            // callback.
            on_finish = false;
            under_panel.PutMessage("外に出るの久しぶり", () => { on_finish = true; });
            under_panel.ShowImage(1, true, null);

            while (on_finish == false) { yield return null; }
            yield return new WaitForSeconds(wait);

            under_panel.EraceMessage(() => { on_finish = true; });
            under_panel.ShowImage(1, false, null);
            while (on_finish == false) { yield return null; }
            yield return new WaitForSeconds(2.0f);


            on_finish = false;
            under_panel.PutMessage("「うわ　出た！」", () => { on_finish = true; });
            under_panel.ShowImage(2, true, null);

            while (on_finish == false) { yield return null; }
            yield return new WaitForSeconds(wait);

            under_panel.EraceMessage(() => { on_finish = true; });
            under_panel.ShowImage(2, false, null);
            while (on_finish == false) { yield return null; }
            yield return new WaitForSeconds(2.0f);


            on_finish = false;
            under_panel.PutMessage("ダメだ…", () => { on_finish = true; });
            under_panel.ShowImage(3, true, null);

            while (on_finish == false) { yield return null; }
            yield return new WaitForSeconds(wait);

            under_panel.EraceMessage(() => { on_finish = true; });
            under_panel.ShowImage(3, false, null);
            while (on_finish == false) { yield return null; }
            yield return new WaitForSeconds(2.0f);


            on_finish = false;
            under_panel.PutMessage("口ごたえするんじゃない！", () => { on_finish = true; });
            under_panel.ShowImage(4, true, null);

            while (on_finish == false) { yield return null; }
            yield return new WaitForSeconds(wait);

            under_panel.EraceMessage(() => { on_finish = true; });
            under_panel.ShowImage(4, false, null);
            while (on_finish == false) { yield return null; }
            yield return new WaitForSeconds(2.0f);


            on_finish = false;
            under_panel.PutMessage("行きたくない…", () => { on_finish = true; });
            under_panel.ShowImage(5, true, null);

            while (on_finish == false) { yield return null; }
            yield return new WaitForSeconds(wait);

            under_panel.EraceMessage(() => { on_finish = true; });
            under_panel.ShowImage(5, false, null);
            while (on_finish == false) { yield return null; }
            yield return new WaitForSeconds(2.0f);


            on_finish = false;
            under_panel.PutMessage("アレクサンダー　しっかりね", () => { on_finish = true; });
            under_panel.ShowImage(6, true, null);

            while (on_finish == false) { yield return null; }
            yield return new WaitForSeconds(wait);

            under_panel.EraceMessage(() => { on_finish = true; });
            under_panel.ShowImage(6, false, null);
            while (on_finish == false) { yield return null; }
            yield return new WaitForSeconds(2.0f);


            on_finish = false;
            under_panel.PutMessage("魔王が復活した！", () => { on_finish = true; });
            under_panel.ShowImage(7, true, null);

            while (on_finish == false) { yield return null; }
            yield return new WaitForSeconds(wait);

            under_panel.EraceMessage(() => { on_finish = true; });
            under_panel.ShowImage(7, false, null);
            while (on_finish == false) { yield return null; }
            yield return new WaitForSeconds(2.0f);


            on_finish = false;
            under_panel.PutMessage("自分で決めるんだ", () => { on_finish = true; });
            under_panel.ShowImage(8, true, null);

            while (on_finish == false) { yield return null; }
            yield return new WaitForSeconds(wait);

            under_panel.EraceMessage(() => { on_finish = true; });
            under_panel.ShowImage(8, false, null);
            while (on_finish == false) { yield return null; }
            yield return new WaitForSeconds(2.0f);


            on_finish = false;
            under_panel.PutMessage("お父さん", () => { on_finish = true; });
            under_panel.ShowImage(9, true, null);

            while (on_finish == false) { yield return null; }
            yield return new WaitForSeconds(wait);

            under_panel.EraceMessage(() => { on_finish = true; });
            under_panel.ShowImage(9, false, null);
            while (on_finish == false) { yield return null; }
            yield return new WaitForSeconds(2.0f);


            on_finish = false;
            under_panel.PutMessage("最後の戦い", () => { on_finish = true; });
            under_panel.ShowImage(10, true, null);

            while (on_finish == false) { yield return null; }
            yield return new WaitForSeconds(wait);

            under_panel.EraceMessage(() => { on_finish = true; });
            under_panel.ShowImage(10, false, null);
            while (on_finish == false) { yield return null; }
            yield return new WaitForSeconds(2.0f);


            on_finish = false;
            under_panel.PutMessage("勇者誕生", () => { on_finish = true; });
            under_panel.ShowImage(11, true, null);

            while (on_finish == false) { yield return null; }
            yield return new WaitForSeconds(wait);

            under_panel.EraceMessage(() => { on_finish = true; });
            under_panel.ShowImage(11, false, null);
            while (on_finish == false) { yield return null; }
            yield return new WaitForSeconds(2.0f);
        }
    }

	/// <summary> 第2章演出 </summary>
	private System.Collections.IEnumerator Part_02()
	{
        // Chapter 2 changes no music, so the title BGM started in chapter 1 keeps playing.
        var man = tower_man;
        yield return StartCoroutine(man.Init1st(2));

        man.EndingStart();

        if (null != dungeon_panel_root)
        {
            dungeon_panel_root.SetActive(true);
        }
        FadeManager.Instance.FadeIn(null, 1.0f, -10.0f);
        while (FadeManager.Instance.IsFinish == false) { yield return null; }

        while (man.State != EndingTowerManager.STATE.FINISH)
        {
            yield return null;
        }

        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(EndingTowerManager.Instance.tower3D_manager.tower_hero_manager.WalkTo(new Vector3(0.0f, 0.0f, -1.0f), 1.0f));

        // Dialogue sits lower than chapter 1's captions, at y -200; the font size set in chapter 1
        // is kept.
        under_panel.SetMessagePosition(new Vector3(0.0f, -200.0f, 0.0f));

        bool on_finish = false;
        // Each line waits for its appear callback, is held for up to 2.5 s or until a touch, and
        // is then erased alongside a fixed 1 s pause.
        under_panel.PutMessage("お父さん\nボク　勇者になれたよ！", () => { on_finish = true; });

        while (on_finish == false) { yield return null; }
        yield return main.Instance.StartCoroutine(IEnums.WaitTouchOrTime(2.5f));

        under_panel.EraceMessage(() => { on_finish = true; });
        yield return new WaitForSeconds(1.0f);


        on_finish = false;
        under_panel.PutMessage("アレックス\nよくやった！\nお父さんはうれしいぞ！", () => { on_finish = true; });
        // NPC H004 nods while its line is shown.
        EndingTowerManager.Instance.tower3D_manager.tower_npc_manager.SetAnimation("H004", ModelAnim.EventYes);

        while (on_finish == false) { yield return null; }
        yield return main.Instance.StartCoroutine(IEnums.WaitTouchOrTime(2.5f));

        under_panel.EraceMessage(() => { on_finish = true; });
        yield return new WaitForSeconds(1.0f);
        StartCoroutine(EndingTowerManager.Instance.tower3D_manager.tower_hero_manager.Emoticon(EmoticonType.Exclamation, EmoticonPosition.TR, true));
        yield return main.Instance.StartCoroutine(IEnums.WaitTouchOrTime(1.0f));
        EndingTowerManager.Instance.tower3D_manager.tower_hero_manager.StopEmoticon();



        on_finish = false;
        under_panel.PutMessage("あれ？　先生は？", () => { on_finish = true; });

        while (on_finish == false) { yield return null; }
        // Three NPCs look around together and H020 joins 0.5 s later, while the question stays on
        // screen.
        EndingTowerManager.Instance.tower3D_manager.tower_npc_manager.SetAnimation("H019", ModelAnim.EventLookAround);
        EndingTowerManager.Instance.tower3D_manager.tower_npc_manager.SetAnimation("H007", ModelAnim.EventLookAround);
        EndingTowerManager.Instance.tower3D_manager.tower_npc_manager.SetAnimation("H008", ModelAnim.EventLookAround);
        yield return new WaitForSeconds(0.5f);
        EndingTowerManager.Instance.tower3D_manager.tower_npc_manager.SetAnimation("H020", ModelAnim.EventLookAround);
        yield return main.Instance.StartCoroutine(IEnums.WaitTouchOrTime(2.5f));


        under_panel.EraceMessage(() => { on_finish = true; });
        yield return new WaitForSeconds(1.0f);


        on_finish = false;
        under_panel.PutMessage("先生は　次の仕事があるといって\n行ってしまったよ", () => { on_finish = true; });
        // H004 plays the EventNo animation while giving its answer.
        EndingTowerManager.Instance.tower3D_manager.tower_npc_manager.SetAnimation("H004", ModelAnim.EventNo);

        while (on_finish == false) { yield return null; }
        yield return main.Instance.StartCoroutine(IEnums.WaitTouchOrTime(2.5f));

        under_panel.EraceMessage(() => { on_finish = true; });
        yield return new WaitForSeconds(1.0f);


        on_finish = false;
        under_panel.PutMessage("ええ！", () => { on_finish = true; });

        while (on_finish == false) { yield return null; }
        yield return main.Instance.StartCoroutine(IEnums.WaitTouchOrTime(2.5f));

        under_panel.EraceMessage(() => { on_finish = true; });
        yield return new WaitForSeconds(1.0f);


        on_finish = false;
        under_panel.PutMessage("止めたんだが　ダメだった\n私の仕事は　もう終わったといって…", () => { on_finish = true; });

        while (on_finish == false) { yield return null; }
        yield return main.Instance.StartCoroutine(IEnums.WaitTouchOrTime(2.5f));

        under_panel.EraceMessage(() => { on_finish = true; });
        yield return new WaitForSeconds(1.0f);


        on_finish = false;
        under_panel.PutMessage("そんな…", () => { on_finish = true; });

        while (on_finish == false) { yield return null; }
        yield return main.Instance.StartCoroutine(IEnums.WaitTouchOrTime(2.5f));

        under_panel.EraceMessage(() => { on_finish = true; });
        yield return new WaitForSeconds(1.0f);


        on_finish = false;
        under_panel.PutMessage("お前に　この手紙を置いていかれた\n読むぞ", () => { on_finish = true; });

        while (on_finish == false) { yield return null; }
        yield return main.Instance.StartCoroutine(IEnums.WaitTouchOrTime(2.5f));

        under_panel.EraceMessage(() => { on_finish = true; });
        yield return new WaitForSeconds(1.0f);


        on_finish = false;
        under_panel.PutMessage("アレックス　おめでとう\n今まで　よくがんばった\n君はもう　ひとりで生きていける", () => { on_finish = true; });

        while (on_finish == false) { yield return null; }
        // The letter's lines are held for up to 3.0 s instead of the 2.5 s used for the earlier
        // dialogue.
        yield return main.Instance.StartCoroutine(IEnums.WaitTouchOrTime(3.0f));

        under_panel.EraceMessage(() => { on_finish = true; });
        yield return new WaitForSeconds(1.0f);


        on_finish = false;
        under_panel.PutMessage("これからも　自分の人生を\n自分で　切り開いていくんだ", () => { on_finish = true; });

        while (on_finish == false) { yield return null; }
        yield return main.Instance.StartCoroutine(IEnums.WaitTouchOrTime(3.0f));

        under_panel.EraceMessage(() => { on_finish = true; });
        yield return new WaitForSeconds(2.0f);


        on_finish = false;
        under_panel.PutMessage("だいじょうぶ　君ならできる！", () => { on_finish = true; });

        while (on_finish == false) { yield return null; }
        yield return main.Instance.StartCoroutine(IEnums.WaitTouchOrTime(3.0f));

        under_panel.EraceMessage(() => { on_finish = true; });
        yield return new WaitForSeconds(1.2f);
        // The hero turns to 90 degrees before the final line.
        yield return StartCoroutine(EndingTowerManager.Instance.tower3D_manager.tower_hero_manager.TurnTo(90.0f, 1.5f));
        yield return new WaitForSeconds(0.5f);


        on_finish = false;
        under_panel.PutMessage("先生　ありがとうございました！", () => { on_finish = true; });

        while (on_finish == false) { yield return null; }
        yield return main.Instance.StartCoroutine(IEnums.WaitTouchOrTime(3.0f));

        under_panel.EraceMessage(() => { on_finish = true; });
        // The last erase is followed by a wait of up to 2 s that a touch can skip, instead of a
        // fixed pause.
        yield return main.Instance.StartCoroutine(IEnums.WaitTouchOrTime(2.0f));

        // Music and picture fade out together over 1 s, so the chapter ends black and silent for
        // chapter 4's setup.
        SoundUtil.FadeoutBGM(1.0f);
        FadeManager.Instance.FadeOut(null, 1.0f, -10.0f);
        while (FadeManager.Instance.IsFinish == false) { yield return null; }
	}

	/// <summary> 第3章演出 </summary>
	private System.Collections.IEnumerator Part_03()
	{
        // Chapter 3 follows the same setup; afterwards NPC H002 runs to (0, 0, -7), the hero turns
        // to 20 degrees, and the screen fades to black 2 s later.
        var man = tower_man;
        yield return StartCoroutine(man.Init1st(3));

        man.EndingStart();

        if (null != dungeon_panel_root)
        {
            dungeon_panel_root.SetActive(true);
        }
        FadeManager.Instance.FadeIn(null, 1.0f, -10.0f);
        while (FadeManager.Instance.IsFinish == false) { yield return null; }

        while (man.State != EndingTowerManager.STATE.FINISH)
        {
            yield return null;
        }

        yield return StartCoroutine(EndingTowerManager.Instance.tower3D_manager.tower_npc_manager.RunTo("H002", new Vector3(0.0f, 0.0f, -7.0f), 1.5f));
        yield return StartCoroutine(EndingTowerManager.Instance.tower3D_manager.tower_hero_manager.TurnTo(20.0f, 1.5f));
        yield return new WaitForSeconds(2.0f);

        FadeManager.Instance.FadeOut(null, 1.0f, -10.0f);
        while (FadeManager.Instance.IsFinish == false) { yield return null; }

	}

	/// <summary> 第4章演出 </summary>
	private System.Collections.IEnumerator Part_04()
	{
        // Chapter 4 switches the music to DUNGEON_A before fading in and runs the staff roll in
        // parallel.
        var man = tower_man;
        yield return StartCoroutine(man.Init1st(4));

        man.EndingStart();

        if (null != dungeon_panel_root)
        {
            dungeon_panel_root.SetActive(true);
        }
        SoundUtil.PlayBGM(SoundUtil.BGM.DUNGEON_A, true);
        FadeManager.Instance.FadeIn(null, 1.0f, -10.0f);
        while (FadeManager.Instance.IsFinish == false) { yield return null; }

        // The staff roll is not awaited; its length comes from its own 105 s budget, not from the
        // manager.
        StartCoroutine(UnderSequence_02());

        while (man.State != EndingTowerManager.STATE.FINISH)
        {
            yield return null;
        }

        yield return main.Instance.StartCoroutine(IEnums.WaitTouchOrTime(1.0f));
        // After the manager finishes, the hero walks to (0, 0, -4.5) and then turns to 270
        // degrees.
        yield return StartCoroutine(EndingTowerManager.Instance.tower3D_manager.tower_hero_manager.WalkTo(new Vector3(0.0f, 0.0f, -4.5f), 4.0f));
        yield return StartCoroutine(EndingTowerManager.Instance.tower3D_manager.tower_hero_manager.TurnTo(270.0f, 1.5f));

        yield return main.Instance.StartCoroutine(IEnums.WaitTouchOrTime(1.0f));

        // Fades to white. The logo is shown on the white screen, and the fade back in from white
        // starts only after the logo's callback.
        FadeManager.Instance.Fade(FadeManager.FadeType.FADE_OUT_WHITE, null, 1.0f);
        while (FadeManager.Instance.IsFinish == false) { yield return null; }

        if (null != under_panel)
        {
            bool on_finish = false;
            under_panel.ShowLogo(true, () => { on_finish = true; });
            while (on_finish == false) { yield return null; }
            FadeManager.Instance.Fade(FadeManager.FadeType.FADE_IN_WHITE, null, 1.0f);
        }

        // Gives up to 5 s, skippable by touch, before the final fade.
        yield return main.Instance.StartCoroutine(IEnums.WaitTouchOrTime(5.0f));

        SoundUtil.FadeoutBGM(1.0f);
        FadeManager.Instance.FadeOut(null, 1.0f, -10.0f);
        while (FadeManager.Instance.IsFinish == false) { yield return null; }
	}

    private System.Collections.IEnumerator UnderSequence_02()
    {
        // Spreads the rows over 105 s using integer division. For example, 20 rows give 5 s per
        // row, split into a 1 s gap and 4 s on screen; 7 rows give 15 s each.
        int total_sec = 105;

        int text_count = staff_roll_texts.Count;
        // With no rows, the division is skipped and nothing is shown.
        int one_text_sec = (0 < text_count) ? total_sec / text_count : 0;
        float interval = 1.0f;
        // The appear and erase animations add to each row's slot, so the roll runs longer than 105
        // s in total.
        float text_show_sec = one_text_sec - interval;

        if (null != under_panel && 0 < text_count)
        {
            under_panel.SetMessagePosition(new Vector3(0.0f, -300.0f, 0.0f));
            under_panel.SetMessageFontSize(30);

            // Rows are shown in list order, starting at index 0.
            for (int i = 0; i < text_count; ++i)
            {
                yield return new WaitForSeconds(interval);
                // Cleared before each row so the loop below waits for that row's appear callback.
                bool on_finish = false;
                under_panel.PutMessage(staff_roll_texts[i].comment, () => { on_finish = true; });
                while (on_finish == false) { yield return null; }

                yield return new WaitForSeconds(text_show_sec);
                under_panel.EraceMessage(() => { on_finish = true; });
                while (on_finish == false) { yield return null; }
            }
        }
    }

	#endregion // シーケンス

	//-------------------------------------------------------------------------
	#region メンバ変数

    private EndingTowerManager tower_man = null;
    /// <summary>
    /// The panel used for captions, dialogue, the staff roll and the logo; chapter 1's captions,
    /// the staff roll and the logo step are skipped when it is null.
    /// </summary>
    public  EndingDungeonPanelManager under_panel = null;
	
    /// <summary>
    /// A static flag, so its value is not tied to this object; Sequence reads it after the last
    /// chapter to choose between the review exit and the normal exit.
    /// </summary>
    public static bool is_review = false;

    /// <summary>
    /// 0 while waiting, 1 after NwSuccessCallback and 2 after NwFailedCallback; Sequence polls it.
    /// </summary>
    private int comm_result = 0;
    
	#endregion // メンバ変数

	//-------------------------------------------------------------------------
}
