/*
 * Holds the event table parsed from CSV and answers lookups over it. loadCSV must run first: it
 * fills data_list, which every query scans, and turns each raw row into a Row with split list
 * columns and decoded form fields. getEventList(trigger) keeps the last per-quest result in cache,
 * and getEventData searches that cache before the full list. nowEvent tracks the current event:
 * GetStartingEvent and SetStartingEvent set it from or to save data, while EventFinish applies the
 * finished event's flags and phone changes, then moves nowEvent to the next event or clears it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class EventData
{
    /// <summary>
    /// Every parsed row in CSV order; it stays null until loadCSV runs, so any scan or count before
    /// that throws.
    /// </summary>
    static List<Row> data_list;
    public static void loadCSV(string csv)
    {
        // Replaces any earlier table, so reloading does not append duplicate rows.
        data_list = new List<Row>();

        List<Raw> raw_list = CSVUtil.ToObject<Raw>(csv);
        // Quest id carried between rows: a row with an empty quest_id cell inherits the id of the
        // nearest earlier row that had one, and rows before the first filled cell get an id built
        // from an empty string.
        MasterId wkQuestId = new MasterId( string.Empty );
        foreach ( Raw raw in raw_list )
        {
            if ( raw.quest_id != string.Empty )
            {
                wkQuestId = new MasterId( raw.quest_id );
            }
            Row row = new Row();
            row.id = raw.ID;
            row.quest_id = wkQuestId;
            row.event_id = raw.event_id;
            row.event_name = raw.event_name;
            row.message_id = raw.message_id;
            // form_id packs two fields: odd values are Talk, even values are System, and each
            // consecutive pair shares one sequence. For example, form_id 3 gives seq (3+1)/2 = 2
            // (Phone) and type 2 - 3%2 = 1 (Talk); form_id 4 gives seq 5/2 = 2 and type 2 - 0 = 2
            // (System); form_id 7 gives Result and Talk.
            row.form_id_seq = (FormId_Seq)((raw.form_id + 1) / 2);
            row.form_id_type = (FormId_Type)(2 - raw.form_id % 2);
            row.form_name = raw.form_name;

            // List cells are written like "[a,b]": the brackets are trimmed, the text is split on
            // commas and empty pieces are dropped, so "" and "[]" yield nothing, and spaces are
            // not trimmed. For flag1 each piece overwrites next_event, so it ends up holding the
            // last one, or stays null when the cell is empty, which EventFinish treats as the end
            // of the chain.
            string[] wkStrs = raw.flag1.Trim( new char[]{'[', ']'} ).Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries);
            foreach( string s in wkStrs )
            {
                row.next_event = s;
            }
            wkStrs = raw.flag2.Trim( new char[]{'[', ']'} ).Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries);
            // Unlike next_event, each of the remaining columns always gets a list, empty when its
            // cell is, so the scans below can iterate without null checks.
            row.next_quest = new List<MasterId>();
            foreach( string s in wkStrs )
            {
                row.next_quest.Add(new MasterId(s));
            }
            wkStrs = raw.flag3.Trim( new char[]{'[', ']'} ).Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries);
            row.open_phone = new List<string>();
            foreach( string s in wkStrs )
            {
                row.open_phone.Add(s);
            }

            wkStrs = raw.flag4.Trim( new char[]{'[', ']'} ).Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries);
            row.next_event_ex = new List<string>();
            foreach( string s in wkStrs )
            {
                row.next_event_ex.Add(s);
            }
            wkStrs = raw.flag5.Trim( new char[]{'[', ']'} ).Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries);
            row.next_quest_ex = new List<string>();
            foreach( string s in wkStrs )
            {
                row.next_quest_ex.Add(s);
            }
            wkStrs = raw.flag6.Trim( new char[]{'[', ']'} ).Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries);
            row.open_phone_ex = new List<string>();
            foreach( string s in wkStrs )
            {
                row.open_phone_ex.Add(s);
            }
            wkStrs = raw.flag7.Trim( new char[]{'[', ']'} ).Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries);
            row.close_phone_ex = new List<string>();
            foreach( string s in wkStrs )
            {
                row.close_phone_ex.Add(s);
            }
            data_list.Add(row);
        }
    }

    public enum FormId_Seq
    {
        Room = 1,
        Phone = 2,
        Memory = 3,
        Result = 4,
    }

    public enum FormId_Type
    {
        Talk = 1,
        System = 2,
    }

    public class Row
    {
        public int id;
        public MasterId quest_id;
        public string event_id;
        public string event_name;
        public string message_id;
        public FormId_Seq form_id_seq;
        public FormId_Type form_id_type;

        public string form_name;
        public string next_event;
        public List<MasterId> next_quest;
        public List<string> open_phone;

        public List<string> next_event_ex;
        public List<string> next_quest_ex;
        public List<string> open_phone_ex;
        public List<string> close_phone_ex;
    }

    class Raw
    {
        public int ID;
        public string quest_id;
        public string event_id;
        public string event_name;
        public string message_id;
        public int form_id;
        public string form_name;
        public string flag1;
        public string flag2;
        public string flag3;
        public string flag4;
        public string flag5;
        public string flag6;
        public string flag7;
    }

    /// <summary>
    /// Event being played now; set by GetStartingEvent, SetStartingEvent and EventFinish, and null
    /// after a chain ends.
    /// </summary>
    public static Row nowEvent { get;private set; }
    public static Row getResultEvent(QuestData.Row trigger)
    {
        // Searches only the events of the trigger's quest and returns the first Result-sequence
        // row, or null if that quest has none.
        return getEventList(trigger).Find(obj => obj.form_id_seq == FormId_Seq.Result);
    }

    public static Row getMemorySystemEvent(QuestData.Row trigger)
    {
        return getEventList(trigger).Find( obj => obj.form_id_seq == FormId_Seq.Memory && obj.form_id_type == FormId_Type.System );
    }

    public static List<Row> getEventList()
    {
        // Returns a copy, so callers may change the list without touching data_list; the Row
        // objects themselves are shared.
        return new List<Row>(data_list);
    }

    /// <summary>
    /// Events of the most recently requested quest. The same list object is handed to callers of
    /// getEventList(trigger), so changing it changes later results.
    /// </summary>
    static List<Row> cache = null;
    public static List<Row> getEventList(QuestData.Row trigger)
    {
        // A hit is judged by the first cached row's quest id. For a quest with no events the cache
        // is empty, so each call for that quest rebuilds the list.
        if (cache != null && cache.Count >= 1 && cache[0].quest_id.rawString == trigger.quest_id.rawString)
        {
            return cache;
        }
        
        // A fresh list replaces the old one, so lists returned earlier keep the previous quest's
        // events.
        cache = new List<Row>();
        foreach ( Row ev in data_list )
        {
            if ( ev.quest_id.rawString == trigger.quest_id.rawString )
            {
                cache.Add(ev);
            }
        }
        return cache;
    }

    /// <summary>
    /// 指定したクエストを解放する次のイベントを返す
    /// </summary>
    /// <param name="eventId"></param>
    /// <returns></returns>
    public static List<Row> getEventListNextQuest(string eventId)
    {
        List<Row> ret = new List<Row>();
        foreach ( Row ev in data_list )
        {
            foreach ( MasterId id in ev.next_quest )
            {
                if ( id.rawString == eventId )
                {
                    ret.Add(ev);
                    // Stops at the first match, so a row listing the same id twice is still
                    // returned only once; the Ex scans below follow the same pattern over their
                    // string columns.
                    break;
                }
            }
        }
        return ret;
    }

    // EX 用
    public static List<Row> getEventListNextEventEx(string eventId )
    {
        List<Row> ret = new List<Row>();
        foreach ( Row ev in data_list )
        {
            foreach ( string id in ev.next_event_ex )
            {
                if ( id == eventId )
                {
                    ret.Add(ev);
                    break;
                }
            }
        }
        return ret;
    }
    public static List<Row> getEventListNextQuestEx(string eventId )
    {
        List<Row> ret = new List<Row>();
        foreach ( Row ev in data_list )
        {
            foreach ( string id in ev.next_quest_ex )
            {
                if ( id == eventId )
                {
                    ret.Add(ev);
                    break;
                }
            }
        }
        return ret;
    }
    public static List<Row> getEventListOpenPhoneEx(string eventId )
    {
        List<Row> ret = new List<Row>();
        foreach ( Row ev in data_list )
        {
            foreach ( string id in ev.open_phone_ex )
            {
                if ( id == eventId )
                {
                    ret.Add(ev);
                    break;
                }
            }
        }
        return ret;
    }
    public static List<Row> getEventListClosePhoneEx(string eventId )
    {
        List<Row> ret = new List<Row>();
        foreach ( Row ev in data_list )
        {
            foreach ( string id in ev.close_phone_ex )
            {
                if ( id == eventId )
                {
                    ret.Add(ev);
                    break;
                }
            }
        }
        return ret;
    }

    public static Row getEventData(MasterId eventId)
    {
        if (cache != null)
        {
            // Checks the current quest's events first, then falls back to the whole table; either
            // way the first row with that event_id wins, or null is returned when none matches.
            Row row = cache.Find(obj => obj.event_id == eventId.rawString);
            if (row != null)
            {
                return row;
            }
        }
        return data_list.Find( obj => obj.event_id == eventId.rawString );
    }
    
    public static Row getEventData(string eventId)
    {
        if (cache != null)
        {
            Row row = cache.Find(obj => obj.event_id == eventId);
            if (row != null)
            {
                return row;
            }
        }
        return data_list.Find(obj => obj.event_id == eventId);
    }

    public static int getEventCount()
    {
        return data_list.Count;
    }
    
    public static void GetStartingEvent()
    {
        // Restores the current event from save data and starts the room BGM.
        nowEvent = SaveDataManager.getStartingEvent();
        SoundUtil.PlayBGM(SoundUtil.BGM.ROOM, true);
    }
    public static void SetStartingEvent( Row ev , bool save = true )
    {
        // Passing save = false changes nowEvent in memory only and leaves the saved starting event
        // as it was.
        if ( save )
        {
            SaveDataManager.saveStartingEvent( ev );
        }
        nowEvent = ev;
    }

    public static Row EventFinish(Row ev)
    {
        // まずは終わったイベントのフラグを立てる。
        FlagManager.SetEventCleared(ev.event_id);
 
        // クエストの開放を設定する。
        FlagManager.Quest.QuestOpen(ev);
        CharacterData.PhoneOpen(ev);
        CharacterData.PhoneOpenEx(ev);
        // 携帯のロックをかけ直す
        CharacterData.PhoneCloseEx(ev);

        // 次のイベント設定がない場合は終了
        if (ev.next_event == null)
        {
            nowEvent = null;
            // 部屋開始イベントのデータを消す
            SaveDataManager.removeStartingEvent();
            // エンディングか、暫定エンディングだったら、レビュー催促する
            if (ev.event_id == "A03046")
            {
                // レビュー催促モーダルを出す
                main.Instance.ShowReviewWindow();
            }
            return null;
        }

        // The finished event is marked cleared at the top of this method, before this call,
        // because GetNextEventDensetu checks the clear flags of all four listed ids, which can
        // include this one.
        string nextEventId = GetNextEventDensetu(ev);
        // チュートリアル1周目終了後の状態か
        if (1 < SystemSaveDataManager.SystemData.game_round &&
            nextEventId == "A00035")
        {
            // When game_round is greater than 1, reaching A00035 ends the chain the same way as an
            // empty next_event, after opening main quest 4 directly.
            nowEvent = null;
            // 部屋開始イベントのデータを消す
            SaveDataManager.removeStartingEvent();
            // 通常メインクエストの最初のクエストを開放
            FlagManager.Quest.QuestOpenDirect(QuestType.Main, 4);
            return null;
        }
        // getEventData returns null when the next id has no row, and in that case nowEvent becomes
        // null even though the chain did not end above.
        nowEvent = EventData.getEventData(nextEventId);

        // エンディングか、暫定エンディングだったら、レビュー催促する
        if (ev.event_id == "A03046")
        {
            // レビュー催促モーダルを出す
            main.Instance.ShowReviewWindow();
        }
        return nowEvent;
    }

    /// <summary>
    /// チュートリアル4章がすべて終わっていれば D00163 を返す
    /// </summary>
    /// <returns>The next event, or D00163 when all tutorials are cleared</returns>
    static string GetNextEventDensetu(Row nowEv)
    {
        // The override applies only when the finished event is one of these four ids; for any
        // other event the normal next_event is returned unchanged.
        var desntetuEvIds = new string[] { "D00041", "D00081", "D00121", "D00161" };
        var ret = nowEv.next_event;
        for (int i = 0; i < desntetuEvIds.Length; i++)
        {
            if (desntetuEvIds[i] == nowEv.event_id)
            {
                // 4つすべてのチュートリアルが終わったか
                var isCompleteTutorial = true;
                foreach (var devId in desntetuEvIds)
                {
                    if (!FlagManager.IsEventCleared(devId))
                    {
                        isCompleteTutorial = false;
                        break;
                    }
                }
                // 4章終わったらD00163へ
                if (isCompleteTutorial)
                {
                    // For example, finishing D00081 with all four ids cleared gives D00163; if
                    // D00121 is still uncleared, D00081's own next_event is returned.
                    ret = "D00163";
                }
                break;
            }
        }
        return ret;
    }
}
