/*
 * Quest result popup that shows its pages side by side and slides the window left one page at a
 * time. Init must run before Start, because Start reads parent and nowPage. Init decides first
 * clear and level-up, builds the page list (result page, then optional level-up, item and comment
 * pages), destroys unused pages, and grants items plus, when there is no level-up, experience.
 * NextPage advances through the pages. After the last page it records the clear and saves, then
 * goes to the tutorial end, the ending or the room.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using TalkScriptEnums;

public class Pop_QuestResult : SeqPopup
{
    public bool IsFirstClear
    {
        get;
        private set;
    }
    public bool IsLevelUp
    {
        get;
        private set;
    }

    public Seq_QuestMap parent
    {
        get;
        private set;
    }
    /// <summary>
    /// Read live from TowerData's static state on each access.
    /// </summary>
    public TowerData.HeroState heroState
    {
        get
        {
            return TowerData.heroState;
        }
    }
    /// <summary>
    /// Recomputed on each access from the parent's current quest.
    /// </summary>
    public EventData.Row resultEvent
    {
        get
        {
            return EventData.getResultEvent( parent.nowQuest );
        }
    }

    public enum Status { Result, Levelup, Items, Comment };
    public UILabel questName;
    public Transform window;

    public QuestResultParts resultPage;
    public QuestResultParts levelupPage;
    public QuestResultParts itemPage;
    public QuestResultParts commentPage;
    private List<QuestResultParts> pageList;

    private int nowPageNo;
    /// <summary>
    /// Returns null once nowPageNo passes the last page, which makes later NextPage calls return
    /// early.
    /// </summary>
    private QuestResultParts nowPage
    {
        get
        {
            if ( nowPageNo >= pageList.Count )
            {
                return null;
            }

            return pageList[nowPageNo];
        }
    }
    private QuestResultParts nextPage
    {
        get
        {
            if ( nowPageNo + 1 >= pageList.Count )
            {
                return null;
            }

            return pageList[nowPageNo + 1];
        }
    }

    public void Init( Seq_QuestMap parent )
    {
        this.parent = parent;
        resultPage.parent = this;
        levelupPage.parent = this;
        itemPage.parent = this;
        commentPage.parent = this;

        // Evaluated before ApplyQuestClear sets the clear flag, so it is true only on the quest's
        // first clear.
        IsFirstClear = !FlagManager.Quest.IsClear( parent.nowQuest );

        if ( HeroData.getLevelData( HeroData.userData.level + 1 ) != null )
        {
            // Level-up happens when stored exp plus this run's exp reaches the next level's
            // threshold; e.g. 90 + 15 = 105 ≥ 100. With no next-level row it stays false.
            IsLevelUp = HeroData.userData.exp + heroState.exp >= ( HeroData.getLevelData( HeroData.userData.level + 1 ).exp );
        }
        else
        {
            IsLevelUp = false;
        }


        pageList = new List<QuestResultParts>();
        pageList.Add( resultPage );
        if ( IsLevelUp )
        {
            pageList.Add( levelupPage );
        }
        else
        {
            // Pages that are not needed are destroyed so they never appear in the sliding strip.
            Destroy( levelupPage.gameObject );
        }

        if ( heroState.treasure_list.Count > 0 )
        {
            pageList.Add( itemPage );
        }
        else
        {
            Destroy( itemPage.gameObject );
        }

        // resultEvent must be non-null here, or reading event_id throws.
        var cutin_id = resultEvent.event_id ;
        if ( IsFirstClear && TalkScriptManager.IsContainsId( TalkScriptType.Result, cutin_id ) )
        {
            pageList.Add( commentPage );
            ( commentPage as QuestResultComment ).ResultScript( TalkScriptManager.GetScriptReader( TalkScriptType.Result, cutin_id ), () => { } );
        }
        else
        {
            Destroy( commentPage.gameObject );
        }

        for ( var i = 0; i < pageList.Count; i++ )
        {
            pageList[i].gameObject.SetActive( true );
            // Page i sits at x = i × 1280, so moving the window by -1280 brings the next page into
            // view.
            pageList[i].transform.localPosition = new Vector3( i * 1280, 0 );
        }

        ApplyItems();
        // Experience is added here only when there is no level-up page.
        if ( !IsLevelUp ) ApplyExp();
    }
    protected override void Start()
    {
        base.Start();
        if ( questName != null )
        {
            questName.text = string.Format( "~{0}~", parent.nowQuest.quest_name );
        }
        // The first page's Init is deferred one frame after Start.
        StartCoroutine( IEnums.NextFrame( nowPage.Init ) );
        SoundUtil.soundUtil.PlayJingle( SoundUtil.JINGLE.jingle003, false );
    }

    public void NextPage()
    {
        // Taps are ignored while the current page waits, and also after the last page has been
        // handled.
        if ( nowPage == null || nowPage.IsWait )
        {
            return;
        }

        if ( nextPage == null )
        {
            // Incrementing past the end makes nowPage null, so a second tap cannot repeat the
            // clear.
            nowPageNo++;
            ApplyQuestClear();
            // If the tutorial is unfinished and the quest is A0003, the tutorial is finished
            // instead of closing. Otherwise the popup closes, and A2208 leads to the ending while
            // every other quest returns to the room.
            if ( !FlagManager.GetOtherFlag( OtherFlagList.TutorialFinished ) &&
                "A0003" == parent.nowQuest.quest_id.rawString )
            {
                FlagManager.SetOtherFlag( OtherFlagList.TutorialFinished, true );
                TutorialManager.Instance.AllFinishTutorial();
            }
            else
            {
                Close();
                if ( "A2208" == parent.nowQuest.quest_id.rawString )
                {
                    main.Instance.ToEnding( false );
                }
                else
                {
                    main.Instance.ToMyRoom();
                }
            }
            return;
        }

        // Finish marks the current page as waiting before the slide. After the window has moved
        // one page left, the index advances and the next page's Init runs.
        nowPage.Finish(
            () =>
            {
                StartCoroutine( IEnums.WaitCoroutine( IEnums.MovePosition( window, window.localPosition + new Vector3( -1280, 0 ), 20 ),
                    () =>
                    {
                        if ( nextPage == null ) return;
                        nowPageNo++;
                        nowPage.Init();
                    } ) );
            } );
    }

    IEnumerator result_ad ()
    {
        yield return new WaitForSeconds ( 1f );
    }

    public void ApplyItems()
    {
        // Stores item_timing_next as item_timing_new_border before the items are added.
        HeroData.userData.item_timing_new_border = HeroData.userData.item_timing_next;
        foreach ( var y in heroState.treasure_list )
        {
            ItemData.ITEM_KIND kind = ItemData.IdToKind( y.item_id );

            //アイテムの追加 アイテムが新規のものである場合は情報を取る
            var item = ItemManager.addItem( y.item_id, 1 );
            // Equipment is logged only when its rarity is 3 or more; every other item kind is
            // always logged.
            if ( kind == ItemData.ITEM_KIND.EQ_WEAPON ||
                kind == ItemData.ITEM_KIND.EQ_ARMOR ||
                kind == ItemData.ITEM_KIND.EQ_SHIELD ||
                kind == ItemData.ITEM_KIND.EQ_HELM )
            {
                if ( item != null )
                {
                    var itemData = item.getItemData();
                    if ( ( int ) itemData.GetRarity() >= 3 )
                    {
                        GameLog.AddLog( GameLogType.AddEquipItem, y.item_id, 1, string.Empty );
                    }
                }
            }
            else
            {
                GameLog.AddLog( GameLogType.AddItemBoxItem, y.item_id, 1, string.Empty );
            }
        }
        // The list of newly obtained items is stored as this quest's item-get flags.
        FlagManager.Quest.ItemGetFlag( parent.nowQuest, ItemManager.getNewItemList().ToArray() );

        HeroData.addOrb( heroState.orbCount );
        HeroData.addMedal( heroState.medalCount );

        //討伐クエストなどのおつかいクエストが終わったら、送り返した旨のプレゼントを送ってあげる.
        var questType = parent.nowQuest.quest_type;
        var list_str = questType == QuestType.Request ? "おつかいでゲット！" : "エリアクリアでゲット！";
        var message_str = questType == QuestType.Request ? "おつかいの報酬です。" : "エリアクリアの報酬です。";
        // Gems are sent as present 1401, with text that depends on whether this is a Request
        // quest.
        if ( heroState.gemCount > 0 )
        {
            ItemManager.addPresentData ( 1401, heroState.gemCount, list_str, message_str );
        }

        if ( IsFirstClear )
        {
            // The bonus ID is stored in brackets, e.g. "[1203]" becomes 1203. A value of -1 skips
            // the present, and non-numeric text makes int.Parse throw.
            var areabonus_item = int.Parse( parent.nowQuest.areabonus_item.Trim( '[', ']' ) );
            if ( areabonus_item != -1 )
            {
                ItemManager.addPresentData ( areabonus_item, parent.nowQuest.count, list_str, message_str );
            }
        }
    }

    public void ApplyExp()
    {
        HeroData.addExp( heroState.exp );
    }

    /// <summary>
    /// Deletes the temporary dungeon save, sets the clear flag and updates the daily limit, and
    /// only then saves the status so the saved data includes the clear.
    /// </summary>
    public void ApplyQuestClear()
    {
        //ダンジョンセーブデータの削除
        SaveDataManager.deleteDungeonTemporary();
        // クリアフラグ
        FlagManager.Quest.QuestClear( parent.nowQuest );

        //1日数量限定クエストであればチェック
        QuestData.ClearDailyLimitedQuest( parent.nowQuest.quest_id.rawString );

        //取得したアイテムと現在の文章の状態を保存する
        SaveDataManager.saveStatus();
    }
}
