/*
 * Runs one scripted dungeon event at a time and keeps per-quest records of which rooms have had
 * events chained and cleared. A caller registers an event id with RegistEvent and then calls
 * StartEvent. StartEvent pauses the branch line drawing, masks the UI, binds handlers to a dungeon
 * talk script and starts PreEvent, which walks the teacher next to the current NPC and then steps
 * the script. Each command handler advances the reader itself. The End handler calls FinishEvent,
 * which marks the teacher's room cleared, refreshes the minimap and remaining count, and fires the
 * stored callback; the static record list is saved and restored as JSON.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TalkScriptEnums;


/// <summary>
/// Instance is whichever component ran Awake last. The event id is static and outlives the
/// component, while regist_event belongs to each instance.
/// </summary>
public class AdventureEventManager : MonoBehaviour {
    public RemainEventCountController event_count_ctrl;

    //どのイベントを発生させる予定か保持する
    static private string current_event_id;

    //イベントを登録したか
    private bool regist_event;
    //イベントが行われているか
    private bool is_start_event;

    public delegate void OnFinished();
    /// <summary>
    /// Set by StartEvent and invoked once by FinishEvent, which clears it afterwards.
    /// </summary>
    public OnFinished onFinished;

    public TalkWindow talkWindow;

    //イベント中に使うウィンドウ
    private Pop_DungeonMessage message_window;
    /// <summary>
    /// Both windows are opened by the first Talk or Message command and kept open across
    /// consecutive commands of the same type. They are set back to null when a different command
    /// follows.
    /// </summary>
    private Pop_DungeonTalk talk_window;

    //スクリプトの読み込み先
    TalkScriptReader script;

    //--------------------------

    //保存用
    static public List<EventSaveData> eventSaveDatas = new List<EventSaveData>();

    /// <summary>
    /// One record per quest id. Both lists hold room indexes packed as floor*100 + room_y*10 +
    /// room_x, each at most once. Order in event_chained_room_index matters, because a room's
    /// position there is the event number passed to MapData.getDungeonEvent.
    /// </summary>
    public class EventSaveData
    {
        public string quest_id;
        public List<int> event_chained_room_index = new List<int>(); // イベントが発生した部屋
        public List<int> event_cleared_room_index = new List<int>(); // イベントをクリアした部屋
    };

    //--------------------------

    static AdventureEventManager instance = null;

    public static AdventureEventManager Instance { get { return instance; } }

    /// <summary>
    /// True from StartEvent until the end of FinishEvent, including while the onFinished callback
    /// runs.
    /// </summary>
    public bool IsStartEvent
    {
        get{
            return is_start_event;
        }
    }

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Only stores the id, and nothing runs until StartEvent. A second call before StartEvent
    /// replaces the earlier id.
    /// </summary>
    public void RegistEvent(string _event_id)
    {
        current_event_id = _event_id;
        regist_event = true;
    }

    /// <summary>
    /// Consumes the registration whether or not it succeeds. It returns false and does nothing when
    /// no event was registered or the id is null or empty; in the empty case regist_event is still
    /// cleared, so later calls also fail until RegistEvent is called again.
    /// </summary>
    public bool StartEvent(OnFinished _on_finished)
    {
        if( regist_event == true)
        {
            regist_event = false;

            //イベントを開始する

            if( string.IsNullOrEmpty(current_event_id) == false )
            {
                onFinished = _on_finished;

                // 分かれ道ラインをストップさせる
                Seq_Adventure.Instance.PauseDrawLine(true);

                // UIを触れないようにする
                Seq_Adventure.Instance.SetUIMask(true);

                // The script must be loaded before PreEvent runs, because PreEvent ends by calling
                // script.Next() to run the first command.
                this.Load(current_event_id);

                is_start_event = true;

                StartCoroutine(PreEvent());
                return true;
            }
            else
            {
                Debug.Log("StartEvent() : current event nothing");
            }
        }

        return false;
    }

    /// <summary>
    /// Plays a sound and waits one second. It then walks the teacher to the tile beside the NPC on
    /// the teacher's side and turns the teacher to face the NPC.
    /// </summary>
    private IEnumerator PreEvent()
    {
        SoundUtil.soundUtil.PlaySe( SoundUtil.SE.se037, false );
        yield return new WaitForSeconds(1.0f);

        var npc_ctrl = Seq_Adventure.Instance.NpcManager.GetCurrentNPCController();

        int pos_x = npc_ctrl.PosX;
        int pos_y = npc_ctrl.PosY;

        // Picks the target tile next to the NPC and the direction to face once there. Smaller y
        // counts as UP and smaller x as LEFT. For an NPC at (3,2) and the teacher at (5,5), 2 < 5,
        // so the target is (3,3) facing UP.
        DungeonCharacterBase.MOVE_DIR final_dir = DungeonCharacterBase.MOVE_DIR.UP;
        if( pos_y < TeacherData.TeachPosY )
        {
            ++pos_y; final_dir = DungeonCharacterBase.MOVE_DIR.UP;
        }
        else if( pos_x < TeacherData.TeachPosX )
        {
            ++pos_x; final_dir = DungeonCharacterBase.MOVE_DIR.LEFT;
        }
        else if( pos_x > TeacherData.TeachPosX )
        {
            --pos_x; final_dir = DungeonCharacterBase.MOVE_DIR.RIGHT;
        }
        else
        {
            --pos_y; final_dir = DungeonCharacterBase.MOVE_DIR.DOWN;
        }

        int teacher_pos_x = TeacherData.TeachPosX;
        int teacher_pos_y = TeacherData.TeachPosY;

        var move_list = new List<DungeonCharacterBase.MOVE_DIR>();
        // プレイヤーとの間に移動する
        while( pos_x != teacher_pos_x || pos_y != teacher_pos_y )
        {
            if( pos_x < teacher_pos_x )
            {
                if( pos_y < teacher_pos_y )
                {
                    move_list.Add( DungeonCharacterBase.MOVE_DIR.UP_LEFT );
                    --teacher_pos_x; --teacher_pos_y;
                }
                else if( pos_y > teacher_pos_y )
                {
                    move_list.Add( DungeonCharacterBase.MOVE_DIR.DOWN_LEFT );
                    --teacher_pos_x; ++teacher_pos_y;
                }
                else
                {
                    move_list.Add( DungeonCharacterBase.MOVE_DIR.LEFT );
                    --teacher_pos_x;
                }
            }
            else if( pos_x > teacher_pos_x )
            {
                if( pos_y < teacher_pos_y )
                {
                    move_list.Add( DungeonCharacterBase.MOVE_DIR.UP_RIGHT );
                    ++teacher_pos_x; --teacher_pos_y;
                }
                else if( pos_y > teacher_pos_y )
                {
                    move_list.Add( DungeonCharacterBase.MOVE_DIR.DOWN_RIGHT );
                    ++teacher_pos_x; ++teacher_pos_y;
                }
                else
                {
                    move_list.Add( DungeonCharacterBase.MOVE_DIR.RIGHT );
                    ++teacher_pos_x;
                }
            }
            else if( pos_y < teacher_pos_y )
            {
                move_list.Add( DungeonCharacterBase.MOVE_DIR.UP );
                --teacher_pos_y;
            }
            else if( pos_y > teacher_pos_y )
            {
                move_list.Add( DungeonCharacterBase.MOVE_DIR.DOWN );
                ++teacher_pos_y;
            }
        }

        bool is_finished;
        // Moves run one at a time, and each waits frame by frame for its completion callback
        // before the next move starts.
        foreach( var dir in move_list )
        {
            // Reset before each move because every completion lambda writes this same captured
            // flag.
            is_finished = false;
            StartCoroutine( TeacherData.teacherData.coMoveFloorPanel( dir, () => { is_finished = true; }, true, 0.5f ) );
            // 移動終わるまで待つ
            while( is_finished == false )
            {
                yield return null;
            }
        }

        // プレイヤーの方を向かせる
        TeacherData.teacherData.SetDir( final_dir );

        yield return new WaitForSeconds(0.5f);

        // Starts the script. From here each handler calls reader.Next() to continue, and the End
        // handler finishes the event.
        script.Next();
    }

    /// <summary>
    /// Replaces the current reader with the dungeon script for id and binds one handler per command
    /// type. Each handler must call reader.Next() itself, either at once or after waiting, or the
    /// script stops at that command.
    /// </summary>
    public void Load(string id)
    {
        script = TalkScriptManager.GetScriptReader(TalkScriptType.Dungeon, id);

        // Init, Move, Turn, Anim and Emot have no effect here and only advance.
        script.SetDelegate(TalkCommandType.Init, (TalkScriptReader reader, TalkCommand cmd) =>
        {
            reader.Next();
        });

        script.SetDelegate(TalkCommandType.Move, (TalkScriptReader reader, TalkCommand cmd) =>
        {
            reader.Next();
        });

        script.SetDelegate(TalkCommandType.Turn, (TalkScriptReader reader, TalkCommand cmd) =>
        {
            reader.Next();
        });

        script.SetDelegate(TalkCommandType.Anim, (TalkScriptReader reader, TalkCommand cmd) =>
        {
            reader.Next();
        });

        script.SetDelegate(TalkCommandType.Emot, (TalkScriptReader reader, TalkCommand cmd) =>
        {
            reader.Next();
        });

        // Opens the talk window on first use and shows the line. It advances after a click made
        // once the text has stopped scrolling. The window closes only when the next command is not
        // another Talk, so consecutive lines share one window.
        script.SetDelegate(TalkCommandType.Talk, (TalkScriptReader reader, TalkCommand cmd) =>
        {
            if (null == talk_window)
            {
                var obj = SequenceManager.Instance.OpenPopupFromSeqBase("WindowDungeonTalk", new Vector3());
                if (null != obj)
                {
                    talk_window = obj.GetComponent<Pop_DungeonTalk>();
                    if (null != talk_window)
                    {
                        talk_window.Init(false, false, null, cmd.character);
                    }
                }
            }
            if( talk_window != null )
            {
                talk_window.PutMessage(cmd.convertedText, cmd.character);
            }

            StartCoroutine(IEnums.WaitFlag(
                () => { return ( Input.GetMouseButtonDown(0) && talk_window.is_scrolling == false); },
                () =>
                {
                    if (reader.nextCommand.type != TalkCommandType.Talk)
                    {
                        talk_window.ClosePopup();
                        talk_window = null;
                    }

                    reader.Next();
                }, true));
        });

        // Works like Talk for plain messages, but any click advances without waiting for
        // scrolling.
        script.SetDelegate(TalkCommandType.Message, (TalkScriptReader reader, TalkCommand cmd) =>
        {
            if( message_window == null )
            {
                var obj = SequenceManager.Instance.OpenPopupFromSeqBase("WindowDungeonMessage", new Vector3());
                if (null != obj)
                {
                    message_window = obj.GetComponent<Pop_DungeonMessage>();
                    if (null != message_window)
                    {
                        message_window.Init(false, false, null);
                    }
                }
            }
            if( message_window != null )
            {
                message_window.PutMessage( cmd.convertedText );
            }

            StartCoroutine(IEnums.WaitFlag(
                () => { return Input.GetMouseButtonDown(0); },
                () =>
                {
                    if (reader.nextCommand.type != TalkCommandType.Message)
                    {
                        message_window.ClosePopup();
                        message_window = null;
                    }

                    reader.Next();
                }, true));
        });

        // Opens the message window with its second Init flag set, then waits until
        // Pop_DungeonMessage.is_open turns false instead of waiting for a click. When the next
        // command is not Message_OK, it drops its reference without calling ClosePopup.
        script.SetDelegate(TalkCommandType.Message_OK, (TalkScriptReader reader, TalkCommand cmd) =>
        {
            if( message_window == null )
            {
                var obj = SequenceManager.Instance.OpenPopupFromSeqBase("WindowDungeonMessage", new Vector3());
                if (null != obj)
                {
                    message_window = obj.GetComponent<Pop_DungeonMessage>();
                    if (null != message_window)
                    {
                        message_window.Init(false, true, null);
                    }
                }
            }
            if( message_window != null )
            {
                message_window.PutMessage( cmd.convertedText );
            }

            StartCoroutine(IEnums.WaitFlag(
                () => { return Pop_DungeonMessage.is_open == false; },
                () =>
                {
                    if (reader.nextCommand.type != TalkCommandType.Message_OK)
                    {
                        message_window = null;
                    }

                    reader.Next();
                }, true));
        });

        // Removes the NPC named by the command's character id, then advances at once.
        script.SetDelegate(TalkCommandType.Delete, (TalkScriptReader reader, TalkCommand cmd) =>
        {
            string chara_id = cmd.character.character_id;
            Seq_Adventure.Instance.NpcManager.DestroyNPC( chara_id );

            reader.Next();
        });

        // Finish runs before FinishEvent, and script is set to null last if it still holds this
        // reader, so the reader is not used again after End.
        script.SetDelegate(TalkCommandType.End, (TalkScriptReader reader, TalkCommand cmd) =>
        {
            reader.Finish();

            FinishEvent();

            if (script == reader)
            {
                script = null;
            }
        });
    }

    private Vector3 getCharaTalkPos( string _chara_id )
    {
        var model_mana = Seq_Adventure.Instance.NpcManager.GetModelManager(_chara_id);

        var pos = model_mana.pos;

        return pos;
    }

    /// <summary>
    /// Converts the character's world position to screen-centred UI coordinates. The viewport value
    /// is shifted by 0.5 and scaled by the normalized layout size, so a viewport x of 0.75 becomes
    /// 0.25 * NormalizedWidth; z is forced to 0.
    /// </summary>
    private Vector3 getCharaUIPos( string _chara_id )
    {
        var model_mana = Seq_Adventure.Instance.NpcManager.GetModelManager(_chara_id);

        var pos = model_mana.world_pos;

        pos = Seq_Adventure.Instance.CameraChara.WorldToViewportPoint(pos);

        pos = new Vector3((pos.x - 0.5f) * AspectLayout.NormalizedWidth, (pos.y - 0.5f) * AspectLayout.NormalizedHeight, 0f);

        return pos;
    }

    /// <summary>
    /// Undoes what StartEvent set up and records the outcome. The room marked cleared is the one
    /// the teacher occupies when the event ends.
    /// </summary>
    private void FinishEvent()
    {
        current_event_id = string.Empty;

        // 分かれ道ラインを再開させる
        Seq_Adventure.Instance.PauseDrawLine(false);

        // UIを触れるようにする
        Seq_Adventure.Instance.SetUIMask(false);

        ClearRoomEvent(Seq_Adventure.current_quest_id, TeacherData.TeachF, TeacherData.TeachRoomX, TeacherData.TeachRoomY);

        // ミニマップのクリアフラグを更新する
        if( null != Seq_Adventure.Instance.mini_map_man )
        {
            Seq_Adventure.Instance.mini_map_man.ReInitRooms();
            Seq_Adventure.Instance.mini_map_man.SetTeacherPos(
                TeacherData.TeachF,
                TeacherData.TeachRoomX, TeacherData.TeachRoomY,
                TeacherData.TeachPosX, TeacherData.TeachPosY );
        }

        // 残り発生数を更新する
        if( null != event_count_ctrl )
        {
            int remain = event_count_ctrl.RemainCount;
            // Decrements without going below 0: 3 becomes 2, and 0 stays 0.
            remain = ( 0 > ( remain - 1 ) ? 0 : remain - 1 );
            SetEventCount( remain, event_count_ctrl.TotalCount );
        }

        // Cleared after running so it fires once per event; is_start_event is still true during
        // the call.
        if (onFinished != null)
        {
            onFinished();
            onFinished = null;
        }

        is_start_event = false;
    }

    /// <summary>
    /// Floor 2, x 3, y 4 packs to 243, and indexes stay distinct only while room_x and room_y are
    /// within 0..9. Quest ids match case-insensitively. Creates the quest record if missing and
    /// appends the room once, so re-chaining a room keeps its original event number.
    /// </summary>
    public static void ChainRoomEvent(string quest_id, int floor_index, int room_x, int room_y)
    {
        int room_index = floor_index * 100 + (room_y * 10 + room_x);

        int index = eventSaveDatas.FindIndex(e => string.Compare(e.quest_id, quest_id, true) == 0);
        if (0 > index)
        {
            var save_data = new EventSaveData();
            save_data.quest_id = quest_id;
            eventSaveDatas.Add(save_data);
            index = eventSaveDatas.Count - 1;
        }

        if (false == eventSaveDatas[index].event_chained_room_index.Contains(room_index))
        {
            eventSaveDatas[index].event_chained_room_index.Add(room_index);
        }
    }

    public static bool IsChainedRoomEvent(string quest_id, int floor_index, int room_x, int room_y)
    {
        bool result = false;

        int room_index = floor_index * 100 + (room_y * 10 + room_x);

        int index = eventSaveDatas.FindIndex(e => string.Compare(e.quest_id, quest_id, true) == 0);
        if(0 <= index)
        {
            if(eventSaveDatas[index].event_chained_room_index.Contains(room_index))
            {
                result = true;
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the room's position in the chained list, which serves as its event number, or -1 if
    /// the quest or room is unknown.
    /// </summary>
    public static int GetChainedRoomEventIndex( string quest_id, int floor_index, int room_x, int room_y)
    {
        int result = -1;

        int room_index = floor_index * 100 + (room_y * 10 + room_x);

        int index = eventSaveDatas.FindIndex(e => string.Compare(e.quest_id, quest_id, true) == 0);
        if (0 <= index)
        {
            result = eventSaveDatas[index].event_chained_room_index.FindIndex(e => e == room_index);
        }

        return result;
    }

    /// <summary>
    /// The next event number is the count of rooms already chained, so the first chained room gets
    /// event 0 and the second gets event 1. Returns -1 when the quest has no record or MapData has
    /// no event with that number.
    /// </summary>
    public static int GetNextEventIndex( string quest_id )
    {
        int result = -1;

        int index = eventSaveDatas.FindIndex(e => string.Compare(e.quest_id, quest_id, true) == 0);
        if(0 <= index)
        {
            result = eventSaveDatas[index].event_chained_room_index.Count;

            MapData.RowDungeonEvent event_row = MapData.getDungeonEvent(quest_id, result);
            if (null == event_row)
            {
                result = -1;
            }
        }

        return result;
    }

    /// <summary>
    /// Uses the same packing and create-if-missing rule as ChainRoomEvent, but on the cleared list.
    /// A room does not have to be chained before it can be cleared.
    /// </summary>
    public static void ClearRoomEvent(string quest_id, int floor_index, int room_x, int room_y)
    {
        int room_index = floor_index * 100 + (room_y * 10 + room_x);

        int index = eventSaveDatas.FindIndex(e => string.Compare(e.quest_id, quest_id, true) == 0);
        if (0 > index)
        {
            var save_data = new EventSaveData();
            save_data.quest_id = quest_id;
            eventSaveDatas.Add(save_data);
            index = eventSaveDatas.Count - 1;
        }

        if (false == eventSaveDatas[index].event_cleared_room_index.Contains(room_index))
        {
            eventSaveDatas[index].event_cleared_room_index.Add(room_index);
        }
    }

    public static bool IsClearedRoomEvent(string quest_id, int floor_index, int room_x, int room_y)
    {
        bool result = false;

        int room_index = floor_index * 100 + (room_y * 10 + room_x);

        int index = eventSaveDatas.FindIndex(e => string.Compare(e.quest_id, quest_id, true) == 0);
        if (0 <= index)
        {
            if (eventSaveDatas[index].event_cleared_room_index.Contains(room_index))
            {
                result = true;
            }
        }

        return result;
    }

    /// <summary>
    /// Returns null when the quest has no record, the room is already cleared, or the room was
    /// never chained. Otherwise it returns the event numbered by the room's position in the chained
    /// list.
    /// </summary>
    public static MapData.RowDungeonEvent GetRoomEvent(string quest_id, int floor_index, int room_x, int room_y)
    {
        MapData.RowDungeonEvent result = null;

        int room_index = floor_index * 100 + (room_y * 10 + room_x);

        int index = eventSaveDatas.FindIndex(e => string.Compare(e.quest_id, quest_id, true) == 0);
        if (0 <= index)
        {
            if (false == eventSaveDatas[index].event_cleared_room_index.Contains(room_index))
            {
                int chained_room_index = GetChainedRoomEventIndex(quest_id, floor_index, room_x, room_y);
                if( 0 <= chained_room_index )
                {
                    result = MapData.getDungeonEvent( quest_id, chained_room_index );
                }
            }
        }

        return result;
    }

    public static string SaveDungeonEvent()
    {
        string json = string.Empty;

        json = JsonUtil.ToJson(eventSaveDatas);

        return json;
    }

    /// <summary>
    /// An empty string leaves the current records as they are. Otherwise the whole list is
    /// replaced, and any record absent from the JSON is dropped.
    /// </summary>
    public static void LoadDungeonEvent(string dungeon_json)
    {
        if (dungeon_json.Length > 0)
        {
            eventSaveDatas = JsonUtil.ToObject<List<EventSaveData>>(dungeon_json);
        }
    }

    /// <summary>
    /// Loads saved records through SaveDataManager, then makes sure a record exists for this quest.
    /// The quest id is "E" plus the number padded to four digits, so 12 becomes E0012.
    /// </summary>
    public static void Load( int _quest_id )
    {
        SaveDataManager.loadDungeonEvent();

        var str_q_id = "E" + _quest_id.ToString("d4");

        int index = eventSaveDatas.FindIndex(e => string.Compare(e.quest_id, str_q_id, true) == 0);
        if (0 > index)
        {
            EventSaveData save_data = new EventSaveData();
            save_data.quest_id = str_q_id;

            eventSaveDatas.Add(save_data);
        }
    }

    /// <summary>
    /// Clears the records in memory and has SaveDataManager delete the stored copy.
    /// </summary>
    public static void ResetSaveData()
    {
        eventSaveDatas = new List<EventSaveData>();
        SaveDataManager.deleteDungeonEvent();
    }

    // 残試行回数の表示設定
    public void SetEventCount( int _remain, int _total )
    {
        if( null != event_count_ctrl )
        {
            event_count_ctrl.SetCount( _remain, _total );
        }
    }
}
