/*
 * Keeps the game's persistent progress flags as bit sets saved to PlayerPrefs: per-quest open,
 * clear and play flags, a fixed block of eleven miscellaneous flags, and one cleared flag per
 * event. FlagManager.Load must run first, because it creates the quest manager and both static
 * lists and gives every FlagList its bits. FlagList maps a master id to a bit position in its id
 * list and stores the bits as Base64 under a key. Quest progress calls mark quests opened, played
 * and cleared, and can start or reopen events. The backup and restore methods turn the flags into
 * plain id strings or 0/1 arrays and back.
 */
using System.Collections.Generic;
using FlagManagerParts;


/// <summary>
/// 全てのフラグを管理するクラス
/// </summary>
public static class FlagManager
{
	/// <summary>
	/// クエスト用フラグ管理クラス
	/// </summary>
	public class QuestFlagManager
	{
		/// <summary>
		/// One flag set per quest type; Flags(QuestType) and Flags(char) both pick from these five.
		/// </summary>
		private QuestFlags _main = new MainQuestFlags();
		private QuestFlags _limit = new LimitQuestFlags();
		private QuestFlags _request = new RequestQuestFlags();
		private QuestFlags _legend = new LegendQuestFlags();
		private QuestFlags _memory = new MemoryQuestFlags();

		public QuestFlags Main { get { return this._main; } }
		public QuestFlags Limit { get { return this._limit; } }
		public QuestFlags Request { get { return this._request; } }
		public QuestFlags Legend { get { return this._legend; } }
		public QuestFlags Memory { get { return this._memory; } }

		/// <summary>
		/// Saves and loads each quest type's flag lists in turn; each QuestFlags object uses its
		/// own keys.
		/// </summary>
		public void Save()
		{
			this.Main.Save();
			this.Limit.Save();
			this.Request.Save();
			this.Legend.Save();
			this.Memory.Save();
		}

		public void Load()
		{
			this.Main.Load();
			this.Limit.Load();
			this.Request.Load();
			this.Legend.Load();
			this.Memory.Load();
		}

		public QuestFlags Flags(QuestType type)
		{
			switch (type)
			{
				case QuestType.Main:    return this.Main;
				case QuestType.Limit:   return this.Limit;
				case QuestType.Request: return this.Request;
				case QuestType.Legend:  return this.Legend;
				case QuestType.Memory:  return this.Memory;
				// Any other enum value throws, so callers never get null back.
				default: throw new System.FormatException("[" + type + "]のQuestIdは存在しません。");
			}
		}

		/// <summary>
		/// Takes the letter that starts a quest id string; 'A' to 'E' map to the same five sets, in
		/// the same order as the QuestType overload.
		/// </summary>
		public QuestFlags Flags(char type)
		{
			switch (type)
			{
				case 'A': return this.Main;
				case 'B': return this.Limit;
				case 'C': return this.Request;
				case 'D': return this.Legend;
				case 'E': return this.Memory;
				default: throw new System.FormatException("先頭文字が[" + type + "]のQuestIdは存在しません。");
			}
		}

		/// <summary>
		/// Records each item obtained against the quest's raw id string through ItemManager; the
		/// quest flags themselves are not changed.
		/// </summary>
		public void ItemGetFlag(QuestData.Row quest, ItemManager.ItemRow[] getitems)
		{
			string[] drop = quest.drop_item.Trim(new char[] { '[', ']' }).Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);

			foreach (ItemManager.ItemRow item in getitems)
			{
				ItemManager.DropItem(quest.quest_id.rawString, item.item_id);
			}
		}
		public bool IsItemGetFlag(QuestData.Row quest, int item_id)
		{
			return ItemManager.IsDropItem(quest.quest_id.rawString, item_id);
		}

		/// <summary>
		/// Opens every quest the event lists as next, each in the flag set of its own quest type.
		/// </summary>
		public void QuestOpen(EventData.Row ev)
		{
			foreach (MasterId mid in ev.next_quest)
			{
				this.Flags(mid.type_quest).Open[mid.id] = true;
			}
		}
		public void QuestOpenDirect(QuestType type, int id)
		{
			this.Flags(type).Open[id] = true;
		}

		/// <summary>
		/// Only limited quests are affected; resetting Clear makes IsOpen report them as open
		/// again.
		/// </summary>
		public void QuestOpenLimited(QuestData.Row quest)
		{
			MasterId mid = quest.quest_id;
			if (mid.type_quest == QuestType.Limit)
			{
				this.Flags(mid.type_quest).Clear[mid.id] = false;
			}
		}

		/// <summary>
		/// The global QuestClear flag is set on every clear. The first clear marks the quest and
		/// finishes its result event, then queues any follow-up event EventFinish returns. A repeat
		/// clear skips the event and only reopens that event's next quests, so they can't stay
		/// locked.
		/// </summary>
		public void QuestClear(QuestData.Row quest)
		{
			EventData.Row result_event = EventData.getResultEvent(quest);
			FlagManager.SetOtherFlag(OtherFlagList.QuestClear, true);
			if (!this.IsClear(quest))
			{
				MasterId mid = quest.quest_id;
				this.Flags(mid.type_quest).Clear[mid.id] = true;
				EventData.Row event_to_play = EventData.EventFinish(result_event);
				if (event_to_play != null)
				{
					EventData.SetStartingEvent(event_to_play, true);
				}
			}
			else
			{
				this.QuestOpen(result_event);
			}
		}
		// 開発用
		public void DebugQuestClear(QuestData.Row quest)
		{
			if (!this.IsClear(quest))
			{
				MasterId mid = quest.quest_id;
				this.Flags(mid.type_quest).Clear[mid.id] = true;
			}
		}

		/// <summary>
		/// Same flow as QuestClear, but it uses the memory system event, and a null event skips all
		/// event handling.
		/// </summary>
		public void MemoryQuestClear(QuestData.Row quest)
		{
			EventData.Row memory_end_event = EventData.getMemorySystemEvent(quest);
			FlagManager.SetOtherFlag(OtherFlagList.QuestClear, true);
			if (!this.IsClear(quest))
			{
				MasterId mid = quest.quest_id;
				this.Flags(mid.type_quest).Clear[mid.id] = true;
				if(memory_end_event != null)
				{
					EventData.Row event_to_play = EventData.EventFinish(memory_end_event);
					if (event_to_play != null)
					{
						EventData.SetStartingEvent(event_to_play, true);
					}
				}
			}
			else
			{
				if(memory_end_event != null)
				{
					this.QuestOpen(memory_end_event);
				}
			}
		}

		/// <summary>
		/// Marks the quest as played, which is what IsNew reads, and resets the equip and item box
		/// new-alert flags.
		/// </summary>
		public void QuestPlay(QuestData.Row quest)
		{
			MasterId mid = quest.quest_id;
			this.Flags(mid.type_quest).Play[mid.id] = true;
			FlagManager.SetOtherFlag(OtherFlagList.NewAlert_EquipBox, false);
			FlagManager.SetOtherFlag(OtherFlagList.NewAlert_ItemBox, false);
			Seq_Room.IsNoticeTiming = true;
		}

		public bool IsOpen(QuestData.Row quest)
		{
			// A cleared limited quest counts as closed even if its Open bit is still set.
			if (quest.quest_type == QuestType.Limit && this.IsClear(quest))
			{
				return false;
			}

			return this.Flags(quest.quest_id.type_quest).Open[quest.quest_id.id];
		}
		public bool IsClear(QuestData.Row quest)
		{
			return this.Flags(quest.quest_id.type_quest).Clear[quest.quest_id.id];
		}
		/// <summary>
		/// The area row is fetched again using the quest type of its first quest, then it counts as
		/// cleared only if every quest in it has its Clear bit set.
		/// </summary>
		public bool IsClear(AreaData.Row area)
		{
			QuestType type = QuestData.getRowData(area.quest_ids[0].rawString).quest_type;
			area = AreaData.getRowData(type, area.area_id, true);
			foreach (MasterId mid in area.quest_ids.ToArray())
			{
				if (!this.Flags(mid.type_quest).Clear[mid.id])
				{
					return false;
				}
			}
			return true;
		}
		public bool IsNew(QuestData.Row quest)
		{
			return !this.Flags(quest.quest_id.type_quest).Play[quest.quest_id.id];
		}
		/// <summary>
		/// True as soon as any quest in the area has not been played.
		/// </summary>
		public bool IsNew(AreaData.Row area)
		{
			foreach (MasterId mid in area.quest_ids.ToArray())
			{
				if (!this.Flags(mid.type_quest).Play[mid.id])
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Builds strings from a type letter plus a four-digit id; with type value 2 and id 12 this
		/// gives "C0012".
		/// </summary>
		public string[] backupClearQuestIds()
		{
			List<string> buf = new List<string>();

			for(QuestType i = QuestType.Main; (int)i < 5; i++)
			{
				// The letter is 'A' plus the enum value, so it matches Flags(char) only while the
				// types count up from 'A' in the same order.
				char quest_prefix = (char)('A' + i);
				FlagManagerParts.FlagList clear_quests = this.Flags(i).Clear;
				int[] ids = clear_quests.getMasterIds();
				for (int j = 0; j < ids.Length; j++)
				{
					if( clear_quests[ids[j]] )
					{
						string id = quest_prefix + ids[j].ToString("D4");
						buf.Add(id);
					}
				}
			}

			return buf.ToArray();
		}

		/// <summary>
		/// Same format as the clear backup, but only open quests are listed, and "N" is added when
		/// the quest was also played.
		/// </summary>
		public string[] backupOpenQuestIds()
		{
			List<string> buf = new List<string>();

			for(QuestType i = QuestType.Main; (int)i < 5; i++)
			{
				char quest_prefix = (char)('A' + i);
				FlagManagerParts.FlagList open_quests = this.Flags(i).Open;
				FlagManagerParts.FlagList play_quests = this.Flags(i).Play;
				int[] ids = open_quests.getMasterIds();
				for (int j = 0; j < ids.Length; j++)
				{
					if( open_quests[ids[j]] )
					{
						string id = quest_prefix + ids[j].ToString("D4");
						if( play_quests[ids[j]] ) id += "N";
						buf.Add(id);
					}
				}
			}

			return buf.ToArray();
		}

		/// <summary>
		/// Resets every Clear, Open and Play bit first, so anything missing from the backups ends
		/// up false. Play comes only from the trailing "N" on open entries.
		/// </summary>
		public void restoreQuestIds(string[] backupClearFlgs, string[] backupOpenFlgs)
		{
			for(QuestType i = QuestType.Main; (int)i < 5; i++)
			{
				this.Flags(i).Clear.SetAllFlgs( false );
				this.Flags(i).Open.SetAllFlgs( false );
				this.Flags(i).Play.SetAllFlgs( false );
			}
			foreach( string id_str in backupClearFlgs )
			{
				MasterId id = new MasterId(id_str);
				this.Flags(id.type_quest).Clear[id.id] = true;
			}
			foreach( string id_str in backupOpenFlgs )
			{
				bool isPlay = false;
				string id_only = id_str;
				if( id_str[id_str.Length-1] == 'N' )
				{
					isPlay = true;
					id_only = id_str.Substring(0, id_str.Length-1);
				}
				MasterId id = new MasterId(id_only);
				this.Flags(id.type_quest).Open[id.id] = true;
				this.Flags(id.type_quest).Play[id.id] = isPlay;
			}
		}
	}

	/// <summary>
	/// Null until the first Load; Quest and Save depend on it.
	/// </summary>
	private static QuestFlagManager _quest;
	/// <summary>
	/// Holds ids 0 to 10, indexed by the OtherFlagList value.
	/// </summary>
	private static FlagList _others;
	/// <summary>
	/// Bit i belongs to the event whose id is i + 1.
	/// </summary>
	private static FlagList _cleared_event;

	/// <summary>
	/// クエスト用フラグ管理クラスのインスタンスを取得する
	/// </summary>
	public static QuestFlagManager Quest { get { return _quest; } }

	/// <summary>
	/// その他フラグ
	/// </summary>
	public static bool GetOtherFlag(OtherFlagList flg)
	{
		// Returns false instead of throwing before Load, for negative values, or for Dammy.
		if (_others == null || (int)flg < 0) return false;
		if (flg == OtherFlagList.Dammy) return false;

		return _others[(int)flg];
	}

	public static void SetOtherFlag(OtherFlagList flg, bool value)
	{
		if (_others == null || (int)flg < 0) return;
		if (flg == OtherFlagList.Dammy) return;

		_others[(int)flg] = value;
	}

	public static void Save()
	{
		_quest.Save();
		_others.Save("flags_other");
		_cleared_event.Save("cleared_event");
	}

	/// <summary>
	/// The first call builds all lists. Later calls keep them and rebuild only the event list when
	/// the event count has grown. For example, 40 stored ids and 45 events gives 45 ids, and the
	/// reload below pads the new bits with false.
	/// </summary>
	public static void Load()
	{
		if (_quest == null)
		{
			_quest = new QuestFlagManager();
			HashSet<int> otherIds = new HashSet<int>();
			for(int i = 0; i < 11; i++)
			{
				otherIds.Add(i);
			}
			_others = new FlagList(otherIds);
			HashSet<int> eventIds = new HashSet<int>();
			for(int i = 0; i < EventData.getEventCount(); i++)
			{
				eventIds.Add(i);
			}
			_cleared_event = new FlagList(eventIds);
		}
		else
		{
			int[] cleared_event_ids = _cleared_event.getMasterIds();
			int add_event_id_num = EventData.getEventCount() - cleared_event_ids.Length;
			if( add_event_id_num > 0 )
			{	// イベント数が増えていたら、再作成
				HashSet<int> eventIds = new HashSet<int>();
				for(int i = 0; i < EventData.getEventCount(); i++)
				{
					eventIds.Add(i);
				}
				_cleared_event = new FlagList(eventIds);
			}
		}

		_quest.Load();
		_others.Load("flags_other");
		_cleared_event.Load("cleared_event");
	}

	/// <summary>
	/// Copies the eleven other flags as 1 or 0, in id order.
	/// </summary>
	public static int[] backupOtherFlgs()
	{
		int[] buf = new int[11];
		for (int i = 0; i < 11; i++)
		{
			buf[i] = _others[i] ? 1 : 0;
		}

		return buf;
	}

	/// <summary>
	/// The backup length sets how many flags are written; an entry at index 11 or above makes the
	/// indexer throw.
	/// </summary>
	public static void restoreOtherFlgs(int[] backup)
	{
		for (int i = 0; i < backup.Length; i++)
		{
			_others[i] = (backup[i] > 0);
		}
	}

	/// <summary>
	/// An event with id 1 reads bit 0; an id the event table can't find fails in getEventData or
	/// the indexer.
	/// </summary>
	public static bool IsEventCleared(string event_id)
	{
		EventData.Row event_data = EventData.getEventData(event_id);
		int index = event_data.id - 1;
		return _cleared_event[index];
	}

	public static void SetEventCleared(string event_id)
	{
		EventData.Row event_data = EventData.getEventData(event_id);
		int index = event_data.id - 1;
		_cleared_event[index] = true;
	}

	public static int[] backupEventCleared()
	{
		int[] buf = new int[EventData.getEventCount()];
		for (int i = 0; i < EventData.getEventCount(); i++)
		{
			buf[i] = _cleared_event[i] ? 1 : 0;
		}

		return buf;
	}

	public static void restoreEventCleared(int[] backup)
	{
		for (int i = 0; i < backup.Length; i++)
		{
			_cleared_event[i] = (backup[i] > 0);
		}
	}

	/// <summary>
	/// Clears all quest flags and resets only these five other flags; event cleared flags and the
	/// other flags are kept.
	/// </summary>
	public static void newGame()
	{
		// クエストフラグ
		if (Quest != null)
		{
			for (QuestType i = QuestType.Main; (int)i < 5; i++)
			{
				Quest.Flags(i).Clear.SetAllFlgs(false);
				Quest.Flags(i).Open.SetAllFlgs(false);
				Quest.Flags(i).Play.SetAllFlgs(false);
			}
		}
		SetOtherFlag(OtherFlagList.NewGameEventFinished, false);
		SetOtherFlag(OtherFlagList.RememberMemoryNow, false);
		SetOtherFlag(OtherFlagList.QuestReturnRoom, false);
		SetOtherFlag(OtherFlagList.QuestClear, false);
		SetOtherFlag(OtherFlagList.NewAlert_Phone, false);
	}



}

namespace FlagManagerParts
{
	/// <summary>
	/// フラグ情報
	/// </summary>
	public sealed class FlagList
	{
		/// <summary>
		/// The position of an id in this list is the bit position used in _bit.
		/// </summary>
		private readonly List<int> _masterIds;
		/// <summary>
		/// Created only by Load, so the indexer, Save and SetAllFlgs need Load to have run first.
		/// </summary>
		private System.Collections.BitArray _bit;

		public FlagList(HashSet<int> masterIds)
		{
			this._masterIds = new List<int>(masterIds);
		}

		public bool this[int id]
		{
			get
			{
				// Linear lookup; an id not given to the constructor throws rather than reading a
				// wrong bit.
				int index = this._masterIds.IndexOf(id);
				if (index == -1) throw new System.IndexOutOfRangeException("フラグID[" + id + "]は取得できません。");

				return this._bit[index];
			}
			set
			{
				int index = this._masterIds.IndexOf(id);
				if (index == -1) throw new System.IndexOutOfRangeException("フラグID[" + id + "]は設定できません。");

				this._bit[index] = value;
			}
		}

		public bool RawFlag(int index)
		{
			return this._bit[index];
		}

		public void Save(string saveKey)
		{
			// Rounds up to whole bytes, so 11 bits take 2 bytes.
			byte[] bytes = new byte[this._bit.Count / 8 + (this._bit.Count % 8 == 0 ? 0 : 1)];
			this._bit.CopyTo(bytes, 0);
			UnityEngine.PlayerPrefs.SetString(saveKey, System.Convert.ToBase64String(bytes));
		}

		public void Load(string saveKey)
		{
			string base64 = UnityEngine.PlayerPrefs.GetString(saveKey, string.Empty);
			// A missing key gives an empty string, which decodes to no bytes and so no bits.
			this._bit = new System.Collections.BitArray(System.Convert.FromBase64String(base64));
			// Setting Length pads with false bits or cuts off extra stored bits, so the bit count
			// always matches the id count.
			this._bit.Length = this._masterIds.Count;
		}

		public void SetAllFlgs(bool flg)
		{
			this._bit.SetAll( flg );
		}

		public int[] getMasterIds()
		{
			return this._masterIds.ToArray();
		}
	}

	/// <summary>
	/// FlagList管理クラスの基底
	/// </summary>
	public abstract class FlagListManagerBase
	{
		private System.Collections.Generic.HashSet<int> _masterIds;
		private string[] _saveKeys;
		private FlagList[] _flags;

		protected int MAX_TYPES { get; private set; }

		protected int MAX_INDEX { get { return this._masterIds.Count; } }

		protected void Init(string indexListKey, int[] masterIds, string[] saveKeys)
		{
			this._masterIds = new System.Collections.Generic.HashSet<int>();
			// Reads the comma-separated ids saved on an earlier run, then adds any new ones. The
			// merged set is written back, so ids seen before stay in the list.
			string[] readIndexes = UnityEngine.PlayerPrefs.GetString(indexListKey, string.Empty).Split(new char[]{','}, System.StringSplitOptions.RemoveEmptyEntries);
			foreach (string readIndex in readIndexes)
			{
				this._masterIds.Add(int.Parse(readIndex));
			}
			foreach (int index in masterIds)
			{
				if (!this._masterIds.Contains(index)) this._masterIds.Add(index);
			}
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (int index in this._masterIds)
			{
				sb.Append(index);
				sb.Append(',');
			}
			UnityEngine.PlayerPrefs.SetString(indexListKey, sb.ToString());

			this._saveKeys = saveKeys;

			this.MAX_TYPES = this._saveKeys.Length;
			// One FlagList for each save key, all sharing the same id set.
			this._flags = new FlagList[this.MAX_TYPES];
			for (int i = 0; i < this.MAX_TYPES; i++)
			{
				this._flags[i] = new FlagList(this._masterIds);
			}
		}

		protected FlagList this[int type] { get { return this._flags[type]; } }

		public void Save()
		{
			int i = 0;
			foreach (FlagList f in this._flags) f.Save(this._saveKeys[i++]);
		}

		public void Load()
		{
			int i = 0;
			foreach (FlagList f in this._flags) f.Load(this._saveKeys[i++]);
		}

		public int[] getMasterIds()
		{
			return new List<int>(this._masterIds).ToArray();
		}
	}


}
