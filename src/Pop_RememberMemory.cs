/*
 * Memory replay popup. It lists opened memories in a scroll list, and choosing one slides the
 * window to a detail view. Back either slides back to the list or closes the popup. status tracks
 * the view on screen and holds Wait during slides. GotoQuest replays the chosen memory either as a
 * quest or as a room event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Pop_RememberMemory : SeqPopup
{
    public ScrollListLight scrollList { get; private set; }

    /// <summary>
    /// Starts as MemorySelect, the enum's default value.
    /// </summary>
    Pop_RememberMemory.Status status;

    public Transform window;
    public Transform selectTF;
    public UILabel memoryTitle;
    public UILabel memoryMessage;

    private RememberData.Row nowMemory;

    protected override void Awake()
    {
        base.Awake();
        main.Instance.ShowTopStatus(true);
        main.Instance.ShowBottomMenu();
    }

    protected override void Start()
    {
        base.Start();

        // The clip area is 600 wide and 80 shorter than the room layout height.
        var clipArea = new Vector2( 600, AspectLayout.getRoomLayoutHeight( true, true, true ) - 80 );
        scrollList = ScrollListGenerator.Generate( selectTF.gameObject,
            clipArea, new Vector2( 0, -180 ), AspectLayout.CompareAspectFromArea( ( int ) clipArea.y ), ResizeAnchor.Top );

        var memoryList = RememberData.getOpenList();

        // Each row shows a memory title, and its callback captures that memory. The completion
        // callback adds 124 units of scroll range per item, then scrolls to the top.
        scrollList.Init( memoryList.Count, "RememberMemoryItem", ( int index, GameObject obj ) =>
        {
            var memory = memoryList[index];
            var item = obj.GetComponent<ButtonItem>();
            item.Set( memory.title, () =>
            {
                ChoiceMemory( memory );
            }, false, null, true );
        }, () =>
        {
            scrollList.AddScrollPosition( 124 * memoryList.Count );
            scrollList.ScrollToTop();
        } );
        // The list is drawn one layer above the popup panel, and the button blocker one layer
        // above that.
        scrollList.SetDepth( panel_in_out.depth + 1 );
        button_blocker_depth = panel_in_out.depth + 2;
    }

    /// <summary>
    /// 戻る
    /// </summary>
    public void BackButton()
    {
        // During Wait, neither case matches, so Back does nothing while the window slides.
        switch ( status )
        {
            case Status.MemorySelect:
                Close();
                break;
            case Status.DispDetail:
                StartCoroutine( MemoryCancelCoroutine() );
                break;
        }
    }

    /// <summary>
    /// 個別思い出選択
    /// </summary>
    public void ChoiceMemory( RememberData.Row memory )
    {
        nowMemory = memory;
        StartCoroutine( MemorySelectCoroutine() );
    }

    /// <summary>
    /// 思い出クエストへ
    /// </summary>
    public void GotoQuest()
    {
        Close();

        // RememberMemoryNow is set before either path starts.
        FlagManager.SetOtherFlag( OtherFlagList.RememberMemoryNow, true );

        // The memory value is tried as a quest ID first. If no quest matches, it is treated as an
        // event ID, and the event starts on the MyRoom sequence.
        var quest = QuestData.getRowData( nowMemory.memory );
        if ( quest != null )
        {
            // Tower entry waits 0.15 seconds after Close.
            StartCoroutine( IEnums.WaitTime( 0.15f, () =>
            {
                FlagManager.Quest.QuestPlay( quest );
                main.Instance.GotoTower( quest.quest_id.rawString );
            } ) );
        }
        else
        {
            EventData.SetStartingEvent( EventData.getEventData( nowMemory.memory ) );

            ChangeSequence( "MyRoom" );
        }
    }


    #region Coroutine
    /// <summary>
    /// 思い出選択
    /// </summary>
    IEnumerator MemorySelectCoroutine()
    {
        status = Status.Wait;
        // Buttons stay blocked and status stays Wait until the slide completes.
        button_blocker = true;

        memoryTitle.text = nowMemory.title;
        memoryMessage.text = nowMemory.message;

        yield return StartCoroutine( IEnums.MovePosition( window, new Vector3( -1280, 0, 0 ), 20 ) );

        button_blocker = false;
        status = Status.DispDetail;
    }

    /// <summary>
    /// 思い出選択キャンセル
    /// </summary>
    IEnumerator MemoryCancelCoroutine()
    {
        status = Status.Wait;
        button_blocker = true;

        yield return StartCoroutine( IEnums.MovePosition( window, new Vector3( 0, 0, 0 ), 20 ) );

        button_blocker = false;
        status = Status.MemorySelect;
    }
    #endregion

    private enum Status
    {
        MemorySelect,
        DispDetail,
        Wait
    }
}
