/*
 * Debug popup for the room screen. It toggles talk-window timings and an all-quests-open flag,
 * grants medals, orbs and gems, starts talks or events from a typed ID, and edits the hero level.
 * Each toggle method flips its own setting and rewrites its label to show the new state. Awake
 * calls All twice, so the settings come back to where they were and only the labels are refreshed.
 * The level buttons only change the text field; setLevelButton is the one that applies the level.
 */
using UnityEngine;
using TalkScriptEnums;

public class Pop_MyRoom_TalkDebug : SeqPopup
{
    public UILabel textSpeed1;
    public UILabel textSpeed2;
    public UILabel textSpeed3;
    public UILabel openSpeed;
    public UILabel closeSpeed;
    public UILabel questOpen;
    public UIInput input;
    public UIInput level;
    private static int universal_work;

    /// <summary>
    /// Static, so the last ID stored by TalkStartFromInput or EventStartFromInput pre-fills the
    /// input the next time the popup opens; "A00000" is used until then.
    /// </summary>
    static string inputTextBuf = "A00000";

    protected override void Awake()
    {
        base.Awake();
        // Every toggle flips, so two passes restore any setting that was 0 or 15 (or
        // POPUP_DISP_DURATION), while the labels end up describing it; e.g. beginTextTime 0
        // becomes 15, then 0 again, and the label reads "瞬間表示".
        All();
        All();
        input.value = inputTextBuf;
        // The level buttons fall back to this default text when the field is empty, so it starts
        // at the current level.
        level.defaultText = HeroData.userData.level.ToString();
    }

    /// <summary>
    /// メッセージ送り系スピード変更.
    /// </summary>
    void All()
    {
        BeginTextSpeed();
        ScrollTextSpeed();
        FinishTextSpeed();
        OpenSpeed();
        CloseSpeed();
        AllQuestOpen();
    }

    /// <summary>
    /// 開始文章送りスピードを切り替える
    /// </summary>
    public void BeginTextSpeed()
    {
        // flag is true when text currently appears instantly (time 0); the call then switches to
        // scrolling with time 15, otherwise back to 0, and the label names the new mode.
        var flag = TalkWindow.beginTextTime == 0;
        TalkWindow.beginTextTime = flag ? 15 : 0;

        textSpeed1.text = flag ?
            "開始文章：スクロール" :
            "開始文章：瞬間表示";
    }

    /// <summary>
    /// 継続文章送りスピードを切り替える
    /// </summary>
    public void ScrollTextSpeed()
    {
        var flag = TalkWindow.scrollTextTime == 0;
        TalkWindow.scrollTextTime = flag ? 15 : 0;

        textSpeed2.text = flag ?
            "継続文章：スクロール" :
            "継続文章：瞬間表示";
    }
    /// <summary>
    /// 終了文章送りスピードを切り替える
    /// </summary>
    public void FinishTextSpeed()
    {
        var flag = TalkWindow.finishTextTime == 0;
        TalkWindow.finishTextTime = flag ? 15 : 0;

        textSpeed3.text = flag ?
            "終了文章：スクロール" :
            "終了文章：瞬間表示";
    }

    /// <summary>
    /// 開く速度を変更する
    /// </summary>
    public void OpenSpeed()
    {
        var flag = TalkWindow.openTime == 0;
        // Opening uses the popup's display duration instead of 15, so the talk window stretches
        // open at the same pace as popups.
        TalkWindow.openTime = flag ? POPUP_DISP_DURATION : 0;

        openSpeed.text = flag ?
           "開き方：横に伸びる" :
            "開き方：瞬間表示";
    }

    /// <summary>
    /// 閉じる速度を変更する
    /// </summary>
    public void CloseSpeed()
    {
        var flag = TalkWindow.closeTime == 0;
        TalkWindow.closeTime = flag ? POPUP_DISP_DURATION : 0;

        closeSpeed.text = flag ?
           "閉じ方：横に縮む" :
            "閉じ方：瞬間消去";
    }

    public void AllQuestOpen()
    {
        // Flips a shared debug flag on AreaData; the label names the state after the flip.
        AreaData.debug_AllQuestOpen = !AreaData.debug_AllQuestOpen;
        questOpen.text = AreaData.debug_AllQuestOpen ?
          "クエスト：全解放" :
          "クエスト：通常";
    }

    /// <summary>
    /// メダルの追加
    /// </summary>
    public void AddMedal()
    {
        HeroData.addMedal(500);
        // Refreshes the room's medal alert badge from the NewAlert_Medal flag after the grant; the
        // current sequence must carry a Seq_Room component.
        SequenceManager.Instance.CurSeq.GetComponent<Seq_Room>().alertMedal.SetActive(FlagManager.GetOtherFlag(OtherFlagList.NewAlert_Medal));
    }

    /// <summary>
    /// オーブの追加
    /// </summary>
    public void AddOrb()
    {
        HeroData.addOrb(10000);
    }

    public void MeatEraser()
    {
        HeroData.eatMeat(1);
    }
	
	 /// <summary>
    /// ギガビー追加
    /// </summary>
    public void AddGem()
    {
        NwManager nwManager = NwManager.Instance;
        // 課金（無料）
        NwCmdPurchaseBuyGem cmdPurchase = nwManager.GetCmd<NwCmdPurchaseBuyGem>();
        NwSuccessCallback successCallback = () =>
        {
            HeroData.addGem(1000);
        };
        NwFailedCallback failedCallback = (error) =>
        {
        };
        cmdPurchase.SetCallBack(successCallback, failedCallback);
        // Gems are granted through the network purchase command with "debug" arguments. HeroData
        // gains 1000 gems only in the success callback, and failures are ignored.
        cmdPurchase.ExecCmd("debug", 1000, 1000, "debug", "debug", "debug");
    }

    /// <summary>
    /// チュートリアル終了
    /// </summary>
    public void FinishTutorial()
    {
        // The tutorial-finished flag is set before the tutorial manager finishes every tutorial.
        Close();
        FlagManager.SetOtherFlag(OtherFlagList.TutorialFinished, true);
        TutorialManager.Instance.AllFinishTutorialDebug();
    }

    /// <summary>
    /// 会話
    /// </summary>
    public void TalkStart(string id)
    {
        Close();

        // Room scripts are checked first, so an ID present in both tables plays as a room talk.
        // Phone IDs switch to the Phone sequence and then initialise it.
        if (TalkScriptManager.IsContainsId(TalkScriptType.Room, id))
        {
            SequenceManager.Instance.CurSeq.GetComponent<Seq_Room>().TalkStart(id);
        }
        else if (TalkScriptManager.IsContainsId(TalkScriptType.Phone, id))
        {
            // The cast right after ChangeSequence relies on CurSeq already being the Phone
            // sequence; otherwise the cast yields null.
            ChangeSequence("Phone");
            (SequenceManager.Instance.CurSeq as Seq_Phone).InitNonEventPhone(id);
        }
        else
        {
            Debug.LogWarning("部屋及び伝話スクリプトID[" + id + "]は存在しません。");
        }
    }

    /// <summary>
    /// 思い出クエスト
    /// </summary>
    public void MemoryQuest()
    {
        ChangeSequence("QuestSelectMemory");
    }

    /// <summary>
    /// inputから直接IDを指定して
    /// 会話を開始
    /// </summary>
    public void TalkStartFromInput()
    {
        Close();
        // Stored in the static buffer so the next opening of the popup shows this ID.
        inputTextBuf = input.value;
        TalkStart(inputTextBuf);
    }

    /// <summary>
    /// inputから直接IDを指定して
    /// イベントを開始
    /// </summary>
    public void EventStartFromInput()
    {
        Close();
        inputTextBuf = input.value;

        EventData.Row data = null;
        // The text is first read as a quest ID. If that quest has a result event, the event is
        // finished and the room's event flow starts. Otherwise it is read as an event ID, and only
        // Room or Phone events are accepted.
        QuestData.Row q = QuestData.getRowData(inputTextBuf);
        if (q != null)
        {
            data = EventData.getResultEvent(q);
            if (data != null)
            {
                data = EventData.EventFinish(data);
                SequenceManager.Instance.CurSeq.GetComponent<Seq_Room>().Debug_EventStart();
                return;
            }
        }
        data = EventData.getEventData(inputTextBuf);
        if (data != null)
        {
            if (data.form_id_seq == EventData.FormId_Seq.Room || data.form_id_seq == EventData.FormId_Seq.Phone)
            {
                EventData.SetStartingEvent(data, false);
                SequenceManager.Instance.CurSeq.GetComponent<Seq_Room>().Debug_EventStart();
                return;
            }
        }
        Debug.LogWarning("クエストIDまたは部屋・伝話イベントID[" + inputTextBuf + "]は存在しません。");
    }

    public void setLevelButton()
    {
        // An empty field falls back to the current level. Non-numeric text makes int.Parse throw.
        if (string.IsNullOrEmpty(level.value))
        {
            level.value = level.defaultText;
        }
        HeroData.setLevel(int.Parse(level.value));
        // After the level changes, the meat cap is corrected and the top status bar is redrawn.
        HeroData.CorrectMaxMeat();
        main.Instance.UpdateTopStatus();
    }

    public void prevLevelButton()
    {
        if (string.IsNullOrEmpty(level.value))
        {
            level.value = level.defaultText;
        }
        // Lower bound 1; e.g. "1" stays "1" instead of becoming "0".
        level.value = Mathf.Max(1, (int.Parse(level.value) - 1)).ToString();
    }

    public void nextLevelButton()
    {
        if (string.IsNullOrEmpty(level.value))
        {
            level.value = level.defaultText;
        }
        // Upper bound 99; e.g. "99" stays "99".
        level.value = Mathf.Min(99, (int.Parse(level.value) + 1)).ToString();
    }

    public void OnClickUniversalDebugButton()
    {
        // Opens the WindowWriteReview popup stacked on this one at z -300.
        SequenceManager.Instance.OpenPopupFromPopup("WindowWriteReview", new Vector3(0, 0, -300), this);
    }
}
