/*
 * Keeps quest master data in static tables built from CSV text and answers gameplay queries
 * against them. loadCSV must run before any lookup: it joins each main row with the extended row
 * that has the same quest_id string, turns turn counts into distances, parses landmark offsets and
 * scales, and stores the merged Row in data_list under the raw id. loadBgMasterCSV fills
 * bg_data_list on its own for getBgMasterRowData. The other helpers read those tables for weighted
 * enemy and drop draws, distance-based encounter checks, area grouping, and a fixed set of
 * daily-limited quests whose clear times are saved per slot through SystemSaveDataManager and
 * reset at 5 o'clock.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 * 
 * クエストデータクラス
 * 
 */
public class QuestData : MonoBehaviour
{
	/// <summary>
	/// Merged runtime record for one quest, built only by loadCSV from a RowMaster plus its
	/// matching RowMasterEx; fields with no source column keep their default values.
	/// </summary>
	public class Row
	{
		/// <summary>
		/// Parsed from the CSV quest_id string; its rawString is the key in data_list, and
		/// quest_type is derived from it.
		/// </summary>
		public MasterId quest_id;

		/// <summary>
		/// Filled from RowMaster.id, while quest below keeps the unparsed quest_id string.
		/// </summary>
		[System.Obsolete("quest_idを利用してください")]
		public int id;
		[System.Obsolete("quest_idを利用してください")]
		public string quest;
		
		public int number;
		/// <summary>
		/// Returned as is by UseMeatCount.
		/// </summary>
		public int use_meat;
		
		/// <summary>
		/// area_id through position come from the extended row; GetAreaList uses area_id as the key
		/// into the caller's area table.
		/// </summary>
		public int area_id;
		public int bg_id;
		public int bg_id_dungeon;
		public string quest_name;
		public string position;

		/// <summary>
		/// Set to total_turn * DISTANCE_PER_TURN, so 12 turns give 48; a boss encounter fires only
		/// when the current distance equals this value exactly.
		/// </summary>
		public int distance;
		public int total_turn;
		public int level;
		/// <summary>
		/// drop_item and drop_rate are bracketed, comma-separated lists read by
		/// GetRandomDropItemId; boss_drop_item is a single id, and -1 makes GetDropItemId return no
		/// boss drop.
		/// </summary>
		public string drop_item;
		public string drop_rate;
		public int boss_drop_item;

		/// <summary>
		/// Four landmark slots; id, layer and location are copied from the extended row, offset is
		/// parsed from an "[x_y_z]" string, and scale defaults to 1 when its text does not parse.
		/// </summary>
		public int tower_lm1_id;
		public int tower_lm1_layer;
		public float tower_lm1_location;
		public Vector3 tower_lm1_offset;
		public float tower_lm1_scale;
		public int tower_lm2_id;
		public int tower_lm2_layer;
		public float tower_lm2_location;
		public Vector3 tower_lm2_offset;
		public float tower_lm2_scale;
		public int tower_lm3_id;
		public int tower_lm3_layer;
		public float tower_lm3_location;
		public Vector3 tower_lm3_offset;
		public float tower_lm3_scale;
		public int tower_lm4_id;
		public int tower_lm4_layer;
		public float tower_lm4_location;
		public Vector3 tower_lm4_offset;
		public float tower_lm4_scale;
		
		/// <summary>
		/// monster_num sets the length of the flag list from MakeEncountFlag (one more for the
		/// boss); each monsterN/oddsN pair is a bracketed list drawn from by GetEnemyIds, and
		/// pointN is turnN * DISTANCE_PER_TURN.
		/// </summary>
		public int monster_num;
		public string monster1;
		public string odds1;
		public int point1;
		public string monster2;
		public string odds2;
		public int point2;
		public string monster3;
		public string odds3;
		public int point3;
		public string monster4;
		public string odds4;
		public int point4;
		public string monster5;
		public string odds5;
		public int point5;
		public string monster6;
		public string odds6;
		public int point6;
		public string monster7;
		public string odds7;
		public int point7;
		public string monster8;
		public string odds8;
		public int point8;
		public string monster9;
		public string odds9;
		public int point9;
		public string monster10;
		public string odds10;
		public int point10;
		
		/// <summary>
		/// A positive value enables the boss checks in the encounter and nearest-monster methods
		/// and is used as the boss enemy index.
		/// </summary>
		public int boss;

		public string areabonus_item;
		
		/// <summary>
		/// Copied unchanged from RowMaster.count.
		/// </summary>
		public int count;

		/// <summary>
		/// Read from quest_id on every access, so it always matches the parsed id.
		/// </summary>
		public QuestType quest_type
		{
			get
			{
				return this.quest_id.type_quest;
			}
		}
	}
	
	/// <summary>
	/// Column layout of the main quest CSV as CSVUtil.ToObject fills it; turn1..turn10 are in turns
	/// and are scaled into Row.point1..point10 by loadCSV.
	/// </summary>
	public class RowMaster
	{
		public int id;
		public int number;
		public int use_meat;
		public string quest_id;
		public int total_turn;
		public int level;
		public string drop_item;
		public string drop_rate;
		public int boss_drop_item;
		public int monster_num;
		public string monster1;
		public string odds1;
		public int turn1;
		public string monster2;
		public string odds2;
		public int turn2;
		public string monster3;
		public string odds3;
		public int turn3;
		public string monster4;
		public string odds4;
		public int turn4;
		public string monster5;
		public string odds5;
		public int turn5;
		public string monster6;
		public string odds6;
		public int turn6;
		public string monster7;
		public string odds7;
		public int turn7;
		public string monster8;
		public string odds8;
		public int turn8;
		public string monster9;
		public string odds9;
		public int turn9;
		public string monster10;
		public string odds10;
		public int turn10;
		public int boss;
		public string areabonus_item;
		public int count;
	}

	/// <summary>
	/// Column layout of the extended quest CSV, matched to RowMaster by the quest_id string;
	/// location ints are widened to float and offset/scale strings are parsed when copied into Row.
	/// </summary>
	public class RowMasterEx
	{
		public int ID;
		public string quest_id;
		public string quest_name;
		public int area_ID;
		public string area_name;
		public int bg_ID;
		public string bg_name;
		public int dungeonbg_id;
		public string position;

		public int landmark1;
		public string landmark1_name;
		public int layer1;
		public int location1;
		public string offset1;
		public string scale1;

		public int landmark2;
		public string landmark2_name;
		public int layer2;
		public int location2;
		public string offset2;
		public string scale2;

		public int landmark3;
		public string landmark3_name;
		public int layer3;
		public int location3;
		public string offset3;
		public string scale3;

		public int landmark4;
		public string landmark4_name;
		public int layer4;
		public int location4;
		public string offset4;
		public string scale4;
	}

	/// <summary>
	/// One row of the background master CSV, looked up by ID through getBgMasterRowData.
	/// </summary>
	public class RowBgMaster
	{
		public int ID;
		public string name;
		public int data;
	}

	/// <summary>
	/// Turn-to-distance multiplier shared by Row.distance and every pointN, so changing it moves
	/// the boss and all monster points together.
	/// </summary>
	public const int DISTANCE_PER_TURN = 4;
	/// <summary>
	/// Equals the index getEncountMonster assigns to a boss encounter, one past the regular slots 0
	/// to 9.
	/// </summary>
	public const int BOSS_INDEX = 10;

	/**
	 * パラメーターセット
	 */
	private static Dictionary<string, Row> data_list;
	/// <summary>
	/// Stays null until loadBgMasterCSV runs.
	/// </summary>
	public static List<RowBgMaster> bg_data_list;

	/// <summary>
	/// Replaces the whole list on each call, so a second load discards the earlier rows rather than
	/// appending.
	/// </summary>
	public static void loadBgMasterCSV( string csv )
	{
		bg_data_list = new List<RowBgMaster>();
		List<RowBgMaster> data = CSVUtil.ToObject<RowBgMaster>( csv );
		foreach( RowBgMaster i in data )
		{
			bg_data_list.Add( i );
		}
	}

	public static RowBgMaster getBgMasterRowData(int bg_id)
	{
		// Requires loadBgMasterCSV to have run; List.Find returns null when no row has the given
		// ID, and the first match wins if IDs repeat.
		return bg_data_list.Find( e => e.ID == bg_id );
	}

	/// <summary>
	/// Must run before any other quest lookup; rebuilds data_list from scratch, so quests from an
	/// earlier load are dropped.
	/// </summary>
	public static void loadCSV( string csv, string csv_ex )
	{
		data_list = new Dictionary<string, Row>();

		List<RowMaster> data = CSVUtil.ToObject<RowMaster>( csv );
		
		List<RowMasterEx> data_ex = CSVUtil.ToObject<RowMasterEx>(csv_ex);

		// Indexes extended rows by quest_id for the join below; Dictionary.Add throws on a
		// repeated quest_id, which stops the whole load.
		Dictionary<string,RowMasterEx> data_ex_calc_temp = new Dictionary<string,RowMasterEx>();
		foreach( RowMasterEx _ex_data in data_ex )
		{
			data_ex_calc_temp.Add( _ex_data.quest_id, _ex_data );
		}

		foreach( RowMaster i in data )
		{
			Row temp = new Row();
			// The join key is the MasterId's rawString, not i.quest_id, so it must equal the
			// string used in the extended CSV for the row to be found.
			temp.quest_id = new MasterId( i.quest_id );


			RowMasterEx row_master_ex = null;
			// TryGetValue leaves row_master_ex null when no extended row matches; that case is
			// handled at the end of the loop.
			data_ex_calc_temp.TryGetValue( temp.quest_id.rawString, out row_master_ex );

			temp.id = i.id;
			temp.number = i.number;
			temp.use_meat = i.use_meat;
			temp.quest = i.quest_id;
			// Example: total_turn 12 gives distance 48, the exact distance at which
			// getEncountMonster reports the boss.
			temp.distance = i.total_turn * DISTANCE_PER_TURN;
			temp.total_turn = i.total_turn;
			temp.level = i.level;
			temp.drop_item = i.drop_item;
			temp.drop_rate = i.drop_rate;
			temp.boss_drop_item = i.boss_drop_item;

			temp.monster_num = i.monster_num;
			temp.monster1 = i.monster1;
			temp.odds1 = i.odds1;
			// Example: turn1 of 3 gives point1 of 12; each slot's point is compared against the
			// current distance in the encounter and nearest-monster methods.
			temp.point1 = i.turn1 * DISTANCE_PER_TURN;
			temp.monster2 = i.monster2;
			temp.odds2 = i.odds2;
			temp.point2 = i.turn2 * DISTANCE_PER_TURN;
			temp.monster3 = i.monster3;
			temp.odds3 = i.odds3;
			temp.point3 = i.turn3 * DISTANCE_PER_TURN;
			temp.monster4 = i.monster4;
			temp.odds4 = i.odds4;
			temp.point4 = i.turn4 * DISTANCE_PER_TURN;
			temp.monster5 = i.monster5;
			temp.odds5 = i.odds5;
			temp.point5 = i.turn5 * DISTANCE_PER_TURN;
			temp.monster6 = i.monster6;
			temp.odds6 = i.odds6;
			temp.point6 = i.turn6 * DISTANCE_PER_TURN;
			temp.monster7 = i.monster7;
			temp.odds7 = i.odds7;
			temp.point7 = i.turn7 * DISTANCE_PER_TURN;
			temp.monster8 = i.monster8;
			temp.odds8 = i.odds8;
			temp.point8 = i.turn8 * DISTANCE_PER_TURN;
			temp.monster9 = i.monster9;
			temp.odds9 = i.odds9;
			temp.point9 = i.turn9 * DISTANCE_PER_TURN;
			temp.monster10 = i.monster10;
			temp.odds10 = i.odds10;
			temp.point10 = i.turn10 * DISTANCE_PER_TURN;

			temp.boss = i.boss;

			temp.areabonus_item = i.areabonus_item;
			
			temp.count = i.count;

			// Rows with no extended counterpart are logged and skipped, so they never reach
			// data_list and getRowData returns null for them.
			if( row_master_ex != null )
			{
				temp.area_id = row_master_ex.area_ID;
				temp.bg_id = row_master_ex.bg_ID;
				temp.bg_id_dungeon = row_master_ex.dungeonbg_id;
				temp.quest_name = row_master_ex.quest_name;
				temp.position = row_master_ex.position;
				temp.tower_lm1_id = row_master_ex.landmark1;
				temp.tower_lm2_id = row_master_ex.landmark2;
				temp.tower_lm3_id = row_master_ex.landmark3;
				temp.tower_lm4_id = row_master_ex.landmark4;
				temp.tower_lm1_layer = row_master_ex.layer1;
				temp.tower_lm2_layer = row_master_ex.layer2;
				temp.tower_lm3_layer = row_master_ex.layer3;
				temp.tower_lm4_layer = row_master_ex.layer4;
				temp.tower_lm1_location = row_master_ex.location1;
				temp.tower_lm2_location = row_master_ex.location2;
				temp.tower_lm3_location = row_master_ex.location3;
				temp.tower_lm4_location = row_master_ex.location4;

				// Example: "[1.5_0_-2]" loses its brackets, splits on '_' into three parts and
				// becomes Vector3(1.5, 0, -2); any other part count keeps the zero vector, and a
				// part that fails to parse becomes 0 because TryParse writes 0 on failure.
				var _temp_string = row_master_ex.offset1;
				_temp_string = _temp_string.Replace("[",string.Empty);
				_temp_string = _temp_string.Replace("]",string.Empty);
				string[] _temp_string_arr = _temp_string.Split( new char[]{'_'}, System.StringSplitOptions.RemoveEmptyEntries );

				float _x = 0,_y = 0,_z = 0;
				if(_temp_string_arr.Length == 3)
				{
					float.TryParse( _temp_string_arr[0], out _x);
					float.TryParse( _temp_string_arr[1], out _y);
					float.TryParse( _temp_string_arr[2], out _z);
				}
				temp.tower_lm1_offset = new Vector3(_x,_y,_z);

				// The scale is a single float; TryParse sets _x to 0 on failure, so the fallback
				// reassigns 1 to keep an unparsable scale from collapsing the landmark.
				_temp_string = row_master_ex.scale1;
				_temp_string = _temp_string.Replace("[",string.Empty);
				_temp_string = _temp_string.Replace("]",string.Empty);
				_x = 1;
				if( ! float.TryParse( _temp_string, out _x) ) { _x = 1; }
				temp.tower_lm1_scale = _x;

				_temp_string = row_master_ex.offset2;
				_temp_string = _temp_string.Replace("[",string.Empty);
				_temp_string = _temp_string.Replace("]",string.Empty);
				_temp_string_arr = _temp_string.Split( new char[]{'_'}, System.StringSplitOptions.RemoveEmptyEntries );
				// The axes are reset because they still hold slot 1's values, which would
				// otherwise leak into slot 2 when the split does not yield three parts.
				_x = 0;
				_y = 0;
				_z = 0;
				if(_temp_string_arr.Length == 3)
				{
					float.TryParse( _temp_string_arr[0], out _x);
					float.TryParse( _temp_string_arr[1], out _y);
					float.TryParse( _temp_string_arr[2], out _z);
				}
				temp.tower_lm2_offset = new Vector3(_x,_y,_z);
				
				_temp_string = row_master_ex.scale2;
				_temp_string = _temp_string.Replace("[",string.Empty);
				_temp_string = _temp_string.Replace("]",string.Empty);
				_x = 1;
				if( ! float.TryParse( _temp_string, out _x) ) { _x = 1; }
				temp.tower_lm2_scale = _x;

				_temp_string = row_master_ex.offset3;
				_temp_string = _temp_string.Replace("[",string.Empty);
				_temp_string = _temp_string.Replace("]",string.Empty);
				_temp_string_arr = _temp_string.Split( new char[]{'_'}, System.StringSplitOptions.RemoveEmptyEntries );
				// Reset for the same reason as slot 2, so slot 3 never inherits slot 2's offset.
				_x = 0;
				_y = 0;
				_z = 0;
				if(_temp_string_arr.Length == 3)
				{
					float.TryParse( _temp_string_arr[0], out _x);
					float.TryParse( _temp_string_arr[1], out _y);
					float.TryParse( _temp_string_arr[2], out _z);
				}
				temp.tower_lm3_offset = new Vector3(_x,_y,_z);
				
				_temp_string = row_master_ex.scale3;
				_temp_string = _temp_string.Replace("[",string.Empty);
				_temp_string = _temp_string.Replace("]",string.Empty);
				_x = 1;
				if( ! float.TryParse( _temp_string, out _x) ) { _x = 1; }
				temp.tower_lm3_scale = _x;

				_temp_string = row_master_ex.offset4;
				_temp_string = _temp_string.Replace("[",string.Empty);
				_temp_string = _temp_string.Replace("]",string.Empty);
				_temp_string_arr = _temp_string.Split( new char[]{'_'}, System.StringSplitOptions.RemoveEmptyEntries );
				// Reset again so slot 4 falls back to zero instead of slot 3's offset.
				_x = 0;
				_y = 0;
				_z = 0;
				if(_temp_string_arr.Length == 3)
				{
					float.TryParse( _temp_string_arr[0], out _x);
					float.TryParse( _temp_string_arr[1], out _y);
					float.TryParse( _temp_string_arr[2], out _z);
				}
				temp.tower_lm4_offset = new Vector3(_x,_y,_z);
				
				_temp_string = row_master_ex.scale4;
				_temp_string = _temp_string.Replace("[",string.Empty);
				_temp_string = _temp_string.Replace("]",string.Empty);
				_x = 1;
				if( ! float.TryParse( _temp_string, out _x) ) { _x = 1; }
				temp.tower_lm4_scale = _x;
			}
			else
			{
				// The continue skips the Add below, so this quest is left out of data_list.
				Debug.LogWarning("loadCSV(): row_master_ex is null!");
				continue;
			}

			// Dictionary.Add throws when two main rows share a quest id, which stops the load at
			// that row.
			data_list.Add( temp.quest_id.rawString, temp );
		}
	}
	
	/**
	 * クエストデータ取得
	 */
	public static Row getRowData( string quest_id )
	{
		// Returns null for an id that was never loaded or was skipped for lacking an extended row;
		// most callers in this class use the result without a null check.
		Row temp = null;
		data_list.TryGetValue( quest_id, out temp );
		return temp;
	}

	/**
	 * クエストIDリスト取得
	 */
	public static string[] getIds()
	{
		// Returns a fresh array, so callers may change it without touching data_list; the order is
		// the dictionary's enumeration order.
		var ids = new string[data_list.Keys.Count];
		data_list.Keys.CopyTo( ids, 0 );

		return ids;
	}

	/**
	 * クエストデータリスト取得
	 */
	public static Row[] getRows()
	{
		// Copies the values into a new array in the dictionary's enumeration order, which
		// getNewestMainQuest relies on.
		var ids = new Row[data_list.Values.Count];
		data_list.Values.CopyTo( ids, 0 );
		
		return ids;
	}

	/// <summary>
	/// Walks getRows in order, skipping non-main quests, and keeps the last cleared main quest
	/// before the first uncleared one; returns null when there are no main quests or the first one
	/// is not cleared. Example: main quests A cleared, B cleared, C uncleared, D cleared give B,
	/// because the loop stops at C.
	/// </summary>
	public static Row getNewestMainQuest()
	{
		Row ret = null;

		foreach (var row in QuestData.getRows())
		{
			if (row.quest_type != QuestType.Main)
			{
				continue;
			}
			
			if (FlagManager.Quest.IsClear(row))
			{
				ret = row;
				continue;
			}
			else
			{
				break;
			}
		}
		
		return ret;
	}

	/**
	 * クエストの出現モンスターIDリスト
	 */
	public static List<int> GetEnemyIds( string _quest_id )
	{
		// Always returns ten entries, one weighted draw per monster slot; an empty slot list
		// yields -1, so the list index matches the slot number.
		var _out = new List<int>();
		
		Row _row = getRowData( _quest_id );

		_out.Add( GetRandomEnemyId( _row.monster1, _row.odds1 ) );
		_out.Add( GetRandomEnemyId( _row.monster2, _row.odds2 ) );
		_out.Add( GetRandomEnemyId( _row.monster3, _row.odds3 ) );
		_out.Add( GetRandomEnemyId( _row.monster4, _row.odds4 ) );
		_out.Add( GetRandomEnemyId( _row.monster5, _row.odds5 ) );
		_out.Add( GetRandomEnemyId( _row.monster6, _row.odds6 ) );
		_out.Add( GetRandomEnemyId( _row.monster7, _row.odds7 ) );
		_out.Add( GetRandomEnemyId( _row.monster8, _row.odds8 ) );
		_out.Add( GetRandomEnemyId( _row.monster9, _row.odds9 ) );
		_out.Add( GetRandomEnemyId( _row.monster10, _row.odds10 ) );
		
		return _out;
	}

	/**
	 * 出現モンスターをランダムに抽選
	 */
	private static int GetRandomEnemyId( string _ids, string _odds )
	{
		// "[]"を外してリストにする
		string _temp_ids = _ids;
		// Brackets are removed before splitting, so both "[3,5]" and "3,5" parse to the ids 3 and
		// 5.
		_temp_ids = _temp_ids.Replace( "[", string.Empty );
		_temp_ids = _temp_ids.Replace( "]", string.Empty );
		string[] _t1 = _temp_ids.Split( new char[]{','}, System.StringSplitOptions.RemoveEmptyEntries );
		int[] _enemy_ids = new int[_t1.Length];
		for( int i = 0 ; i < _t1.Length ; i++ )
		{
			// int.Parse throws on any entry that is not an integer, so bad CSV text fails here
			// instead of returning -1.
			_enemy_ids[i] = int.Parse( _t1[i] );
		}
		
		string _temp_odds = _odds;
		_temp_odds = _temp_odds.Replace( "[", string.Empty );
		_temp_odds = _temp_odds.Replace( "]", string.Empty );
		string[] _t2 = _temp_odds.Split( new char[]{','}, System.StringSplitOptions.RemoveEmptyEntries );
		int[] _enemy_odds = new int[_t2.Length];
		for( int i = 0 ; i < _t2.Length ; i++ )
		{
			_enemy_odds[i] = int.Parse( _t2[i] );
		}
		
		// 配列のチェック
		if( 0 == _enemy_ids.Length ) { return -1; }
		// The ids and odds are paired by position, so a count mismatch cannot be drawn from and is
		// reported as -1.
		if( _enemy_ids.Length != _enemy_odds.Length )
		{
			Debug.LogWarning( "GetRandomEnemyId(); id and odds count mismatch!" );
			return -1;
		}
		
		// 抽選
		int _odds_all = 0;
		foreach( int _value in _enemy_odds ) {
			_odds_all += _value;
		}
		// Random.Range with int arguments excludes the maximum, so the draw is 1 to the odds
		// total. Example: odds [10,30,60] total 100; a draw of 35 passes 10, stops at the running
		// sum 40, and picks index 1, so each entry wins with probability odds/total.
		int _rand = UnityEngine.Random.Range( 1, _odds_all + 1 );
		int _check_odds = 0;
		int _rand_result_i = 0;
		foreach( int _value in _enemy_odds ) {
			_check_odds += _value;
			if( _rand <= _check_odds ) { break; }
			_rand_result_i++;
		}
		
		return _enemy_ids[_rand_result_i];
	}

	/**
	 * クエストのドロップアイテムID取得
	 */
	public static int GetDropItemId( string _quest_id, bool _is_boss )
	{
		// Requires the quest to be loaded; the boss branch returns the fixed boss drop or -1, and
		// the other branch makes a weighted draw from the quest's drop lists.
		var _row = getRowData( _quest_id );
		
		if( _is_boss )
		{
			// ボスは最初の1回だけ
			bool _is_clear_count = ! FlagManager.Quest.IsClear( _row );

			// 1日制限クエストはチェックの仕方を変える
			if( isDailyLimitedQuest( _quest_id ) )
			{
				// For daily-limited quests, the boss drop depends on whether a clear date is saved
				// rather than on the clear flag, so it comes back once a clear date is no longer
				// stored.
				_is_clear_count = string.IsNullOrEmpty( getDailyLimitedQuestClearedDate( _quest_id ) );
			}

			// A boss_drop_item of -1 means the boss has no drop, even on the first clear.
			if( _is_clear_count && ( -1 != _row.boss_drop_item ) )
			{
				return _row.boss_drop_item;
			}
			else
			{
				return -1;
			}
		}
		else
		{
			// Uses the same draw as the enemy lists: an empty list gives -1 and a length mismatch
			// logs a warning and gives -1.
			return GetRandomDropItemId( _row.drop_item, _row.drop_rate );
		}
	}

	/**
	 * ドロップアイテムをランダムに抽選
	 */
	public static int GetRandomDropItemId( string _ids, string _odds )
	{
		// "[]"を外してリストにする
		string _temp_ids = _ids;
		// Public form of the weighted draw, so callers can pass their own bracketed id and odds
		// lists; "[]" gives no ids and returns -1.
		_temp_ids = _temp_ids.Replace( "[", string.Empty );
		_temp_ids = _temp_ids.Replace( "]", string.Empty );
		string[] _t1 = _temp_ids.Split( new char[]{','}, System.StringSplitOptions.RemoveEmptyEntries );
		int[] _item_ids = new int[_t1.Length];
		for( int i = 0 ; i < _t1.Length ; i++ )
		{
			_item_ids[i] = int.Parse( _t1[i] );
		}
		
		string _temp_odds = _odds;
		_temp_odds = _temp_odds.Replace( "[", string.Empty );
		_temp_odds = _temp_odds.Replace( "]", string.Empty );
		string[] _t2 = _temp_odds.Split( new char[]{','}, System.StringSplitOptions.RemoveEmptyEntries );
		int[] _item_odds = new int[_t2.Length];
		for( int i = 0 ; i < _t2.Length ; i++ )
		{
			_item_odds[i] = int.Parse( _t2[i] );
		}
		
		// 配列のチェック
		if( 0 == _item_ids.Length ) { return -1; }
		if( _item_ids.Length != _item_odds.Length )
		{
			Debug.LogWarning( "GetRandomDropItemId(); id and odds count mismatch!" );
			return -1;
		}
		
		// 抽選
		int _odds_all = 0;
		foreach( int _value in _item_odds ) {
			_odds_all += _value;
		}
		// The draw is 1 to the sum of all odds inclusive; the scan below returns the first item
		// whose running sum reaches it.
		int _rand = UnityEngine.Random.Range( 1, _odds_all + 1 );
		int _check_odds = 0;
		int _rand_result_i = 0;
		foreach( int _value in _item_odds ) {
			_check_odds += _value;
			if( _rand <= _check_odds ) { break; }
			_rand_result_i++;
		}
		
		return _item_ids[_rand_result_i];
	}

	/**
	 * 出現モンスターデータ取得
	 */
	public struct EncountMonsterData
	{
		/// <summary>
		/// monster holds the enemy index or -1, point the distance of the slot, index the slot 0 to
		/// 9 or 10 for the boss, hp the enemy's hp_guts, and turn is always 0 here.
		/// </summary>
		public int monster;
		public int point;
		public int index;
		public int hp;
		public int turn;
	}
	
	/// <summary>
	/// Returns the first unflagged encounter whose position equals distance exactly, checking the
	/// boss first and then slots 0 to 9 in order. Enemy ids come from TowerData's hero state
	/// MonsterIdList, and positions from the quest row; with no match, monster, point and index are
	/// -1 and hp and turn stay 0.
	/// </summary>
	public static EncountMonsterData getEncountMonster( string quest_id, int distance, List<bool> encounted_flag )
	{
		var temp = new EncountMonsterData();

		temp.monster = -1;
		temp.point = -1;
		temp.index = -1;

		var quest_data = getRowData( quest_id );
		var hero_state = TowerData.getHeroState();

		// The boss uses the last flag, which MakeEncountFlag puts after the monster_num slot
		// flags. Example: monster_num 3 gives four flags, and the boss uses flags[3].
		if( 0 < quest_data.boss && !encounted_flag[encounted_flag.Count-1] && distance == quest_data.distance )
		{
			// ボス
			temp.monster = quest_data.boss;
			temp.point = 0;
			temp.index = 10;
			temp.turn = 0;

			EnemyData.Row _enemy = EnemyData.getEnemyFromIndex( temp.monster );
			// hp is read from EnemyData for the chosen index; the caller gets a value, not a live
			// enemy.
			temp.hp = _enemy.hp_guts;

			return temp;
		}
		
		// A MonsterIdList entry of 0 or less marks an empty slot, and the count test keeps the
		// flag index inside lists shorter than ten slots.
		if( 0 < hero_state.MonsterIdList[0] && 0 < encounted_flag.Count && !encounted_flag[0] && distance == quest_data.point1 )
		{
			temp.monster = hero_state.MonsterIdList[0];
			temp.point = quest_data.point1;
			temp.index = 0;
			temp.turn = 0;

			EnemyData.Row _enemy = EnemyData.getEnemyFromIndex( temp.monster );
			temp.hp = _enemy.hp_guts;

			return temp;
		}
		
		if( 0 < hero_state.MonsterIdList[1] && 1 < encounted_flag.Count && !encounted_flag[1] && distance == quest_data.point2 )
		{
			temp.monster = hero_state.MonsterIdList[1];
			temp.point = quest_data.point2;
			temp.index = 1;
			temp.turn = 0;

			EnemyData.Row _enemy = EnemyData.getEnemyFromIndex( temp.monster );
			temp.hp = _enemy.hp_guts;

			return temp;
		}
		
		if( 0 < hero_state.MonsterIdList[2] && 2 < encounted_flag.Count && !encounted_flag[2] && distance == quest_data.point3 )
		{
			temp.monster = hero_state.MonsterIdList[2];
			temp.point = quest_data.point3;
			temp.index = 2;
			temp.turn = 0;

			EnemyData.Row _enemy = EnemyData.getEnemyFromIndex( temp.monster );
			temp.hp = _enemy.hp_guts;

			return temp;
		}
		
		if( 0 < hero_state.MonsterIdList[3] && 3 < encounted_flag.Count && !encounted_flag[3] && distance == quest_data.point4 )
		{
			temp.monster = hero_state.MonsterIdList[3];
			temp.point = quest_data.point4;
			temp.index = 3;
			temp.turn = 0;

			EnemyData.Row _enemy = EnemyData.getEnemyFromIndex( temp.monster );
			temp.hp = _enemy.hp_guts;

			return temp;
		}
		
		if( 0 < hero_state.MonsterIdList[4] && 4 < encounted_flag.Count && !encounted_flag[4] && distance == quest_data.point5 )
		{
			temp.monster = hero_state.MonsterIdList[4];
			temp.point = quest_data.point5;
			temp.index = 4;
			temp.turn = 0;

			EnemyData.Row _enemy = EnemyData.getEnemyFromIndex( temp.monster );
			temp.hp = _enemy.hp_guts;

			return temp;
		}
		
		if( 0 < hero_state.MonsterIdList[5] && 5 < encounted_flag.Count && !encounted_flag[5] && distance == quest_data.point6 )
		{
			temp.monster = hero_state.MonsterIdList[5];
			temp.point = quest_data.point6;
			temp.index = 5;
			temp.turn = 0;

			EnemyData.Row _enemy = EnemyData.getEnemyFromIndex( temp.monster );
			temp.hp = _enemy.hp_guts;

			return temp;
		}
		
		if( 0 < hero_state.MonsterIdList[6] && 6 < encounted_flag.Count && !encounted_flag[6] && distance == quest_data.point7 )
		{
			temp.monster = hero_state.MonsterIdList[6];
			temp.point = quest_data.point7;
			temp.index = 6;
			temp.turn = 0;

			EnemyData.Row _enemy = EnemyData.getEnemyFromIndex( temp.monster );
			temp.hp = _enemy.hp_guts;

			return temp;
		}
		
		if( 0 < hero_state.MonsterIdList[7] && 7 < encounted_flag.Count && !encounted_flag[7] && distance == quest_data.point8 )
		{
			temp.monster = hero_state.MonsterIdList[7];
			temp.point = quest_data.point8;
			temp.index = 7;
			temp.turn = 0;

			EnemyData.Row _enemy = EnemyData.getEnemyFromIndex( temp.monster );
			temp.hp = _enemy.hp_guts;

			return temp;
		}
		
		if( 0 < hero_state.MonsterIdList[8] && 8 < encounted_flag.Count && !encounted_flag[8] && distance == quest_data.point9 )
		{
			temp.monster = hero_state.MonsterIdList[8];
			temp.point = quest_data.point9;
			temp.index = 8;
			temp.turn = 0;

			EnemyData.Row _enemy = EnemyData.getEnemyFromIndex( temp.monster );
			temp.hp = _enemy.hp_guts;

			return temp;
		}
		
		if( 0 < hero_state.MonsterIdList[9] && 9 < encounted_flag.Count && !encounted_flag[9] && distance == quest_data.point10 )
		{
			temp.monster = hero_state.MonsterIdList[9];
			temp.point = quest_data.point10;
			temp.index = 9;
			temp.turn = 0;

			EnemyData.Row _enemy = EnemyData.getEnemyFromIndex( temp.monster );
			temp.hp = _enemy.hp_guts;

			return temp;
		}

		return temp;
	}

	/// <summary>
	/// Builds monster_num + 1 false flags, one per slot and one at the end for the boss, in the
	/// layout getEncountMonster reads.
	/// </summary>
	public static List<bool> MakeEncountFlag( string quest_id )
	{
		var quest_data = getRowData( quest_id );

		var enconut_flag = new List<bool>();
		for( int i=0; i<quest_data.monster_num + 1; i++ )
		{
			enconut_flag.Add( false );
		}

		return enconut_flag;
	}

	/// <summary>
	/// Returns the smallest absolute gap between distance and the boss distance or any filled
	/// slot's point, ignoring encounter flags; -1 when nothing counts. Example: distance 10, boss
	/// at 48 and point1 12 give 2.
	/// </summary>
	public static int getNearestMonsterDistance( string quest_id, int distance )
	{
		var output = -1;

		var quest_data = getRowData( quest_id );
		var hero_state = TowerData.getHeroState();

		if( 0 < quest_data.boss )
		{
			// ボス
			output = Mathf.Abs( distance - quest_data.distance );
		}
		
		if( 0 < hero_state.MonsterIdList[0] )
		{
			var distance_to_monster = Mathf.Abs( distance - quest_data.point1 );
			// A negative output means no candidate has been found yet, so the first filled slot
			// always replaces it.
			if( 0 > output || output > distance_to_monster ) { output = distance_to_monster; }
		}
		
		if( 0 < hero_state.MonsterIdList[1] )
		{
			var distance_to_monster = Mathf.Abs( distance - quest_data.point2 );
			if( 0 > output || output > distance_to_monster ) { output = distance_to_monster; }
		}
		
		if( 0 < hero_state.MonsterIdList[2] )
		{
			var distance_to_monster = Mathf.Abs( distance - quest_data.point3 );
			if( 0 > output || output > distance_to_monster ) { output = distance_to_monster; }
		}
		
		if( 0 < hero_state.MonsterIdList[3] )
		{
			var distance_to_monster = Mathf.Abs( distance - quest_data.point4 );
			if( 0 > output || output > distance_to_monster ) { output = distance_to_monster; }
		}
		
		if( 0 < hero_state.MonsterIdList[4] )
		{
			var distance_to_monster = Mathf.Abs( distance - quest_data.point5 );
			if( 0 > output || output > distance_to_monster ) { output = distance_to_monster; }
		}
		
		if( 0 < hero_state.MonsterIdList[5] )
		{
			var distance_to_monster = Mathf.Abs( distance - quest_data.point6 );
			if( 0 > output || output > distance_to_monster ) { output = distance_to_monster; }
		}
		
		if( 0 < hero_state.MonsterIdList[6] )
		{
			var distance_to_monster = Mathf.Abs( distance - quest_data.point7 );
			if( 0 > output || output > distance_to_monster ) { output = distance_to_monster; }
		}
		
		if( 0 < hero_state.MonsterIdList[7] )
		{
			var distance_to_monster = Mathf.Abs( distance - quest_data.point8 );
			if( 0 > output || output > distance_to_monster ) { output = distance_to_monster; }
		}
		
		if( 0 < hero_state.MonsterIdList[8] )
		{
			var distance_to_monster = Mathf.Abs( distance - quest_data.point9 );
			if( 0 > output || output > distance_to_monster ) { output = distance_to_monster; }
		}
		
		if( 0 < hero_state.MonsterIdList[9] )
		{
			var distance_to_monster = Mathf.Abs( distance - quest_data.point10 );
			if( 0 > output || output > distance_to_monster ) { output = distance_to_monster; }
		}
		
		return output;
	}

	/// <summary>
	/// Uses the same scan as getNearestMonsterDistance but returns the enemy id; because the
	/// comparison is strict, ties keep the earlier candidate, so the boss wins a tie against any
	/// slot.
	/// </summary>
	public static int getNearestMonsterId( string quest_id, int distance )
	{
		var output = -1;
		
		var quest_data = getRowData( quest_id );
		var hero_state = TowerData.getHeroState();
		
		int _nearest = -1;
		// ボスだけ距離判定が違うので注意
		if( 0 < quest_data.boss )
		{
			// ボス
			output = quest_data.boss;
			// The boss gap is measured against the quest's total distance, while each slot is
			// measured against its own pointN.
			_nearest = Mathf.Abs( distance - quest_data.distance );
		}
		
		if( 0 < hero_state.MonsterIdList[0] )
		{
			int _distance_to_monster = Mathf.Abs( distance - quest_data.point1 );
			if( 0 > _nearest || _nearest > _distance_to_monster ) { output = hero_state.MonsterIdList[0]; _nearest = _distance_to_monster; }
		}
		
		if( 0 < hero_state.MonsterIdList[1] )
		{
			int _distance_to_monster = Mathf.Abs( distance - quest_data.point2 );
			if( 0 > _nearest || _nearest > _distance_to_monster ) { output = hero_state.MonsterIdList[1]; _nearest = _distance_to_monster; }
		}
		
		if( 0 < hero_state.MonsterIdList[2] )
		{
			int _distance_to_monster = Mathf.Abs( distance - quest_data.point3 );
			if( 0 > _nearest || _nearest > _distance_to_monster ) { output = hero_state.MonsterIdList[2]; _nearest = _distance_to_monster; }
		}
		
		if( 0 < hero_state.MonsterIdList[3] )
		{
			int _distance_to_monster = Mathf.Abs( distance - quest_data.point4 );
			if( 0 > _nearest || _nearest > _distance_to_monster ) { output = hero_state.MonsterIdList[3]; _nearest = _distance_to_monster; }
		}
		
		if( 0 < hero_state.MonsterIdList[4] )
		{
			int _distance_to_monster = Mathf.Abs( distance - quest_data.point5 );
			if( 0 > _nearest || _nearest > _distance_to_monster ) { output = hero_state.MonsterIdList[4]; _nearest = _distance_to_monster; }
		}
		
		if( 0 < hero_state.MonsterIdList[5] )
		{
			int _distance_to_monster = Mathf.Abs( distance - quest_data.point6 );
			if( 0 > _nearest || _nearest > _distance_to_monster ) { output = hero_state.MonsterIdList[5]; _nearest = _distance_to_monster; }
		}
		
		if( 0 < hero_state.MonsterIdList[6] )
		{
			int _distance_to_monster = Mathf.Abs( distance - quest_data.point7 );
			if( 0 > _nearest || _nearest > _distance_to_monster ) { output = hero_state.MonsterIdList[6]; _nearest = _distance_to_monster; }
		}
		
		if( 0 < hero_state.MonsterIdList[7] )
		{
			int _distance_to_monster = Mathf.Abs( distance - quest_data.point8 );
			if( 0 > _nearest || _nearest > _distance_to_monster ) { output = hero_state.MonsterIdList[7]; _nearest = _distance_to_monster; }
		}
		
		if( 0 < hero_state.MonsterIdList[8] )
		{
			int _distance_to_monster = Mathf.Abs( distance - quest_data.point9 );
			if( 0 > _nearest || _nearest > _distance_to_monster ) { output = hero_state.MonsterIdList[8]; _nearest = _distance_to_monster; }
		}
		
		if( 0 < hero_state.MonsterIdList[9] )
		{
			int _distance_to_monster = Mathf.Abs( distance - quest_data.point10 );
			if( 0 > _nearest || _nearest > _distance_to_monster ) { output = hero_state.MonsterIdList[9]; _nearest = _distance_to_monster; }
		}
		
		return output;
	}

	public static int UseMeatCount( string quest_id )
	{
		// Requires the quest to be loaded, since the row is used without a null check.
		var quest_data = getRowData( quest_id );
		
		return quest_data.use_meat;
	}
	
	/**
	 * エリアリスト
	 */
	public static Dictionary<int,AreaData.Row> GetAreaList( Dictionary<int,AreaData.Row> area_list, QuestType type, bool openOnly, List<string> eventOpenQuest = null )
	{
		// Groups quests into a new dictionary of areas keyed by area id, each with a fresh
		// quest_ids list; QuestType.MAX selects every type, and openOnly keeps quests that are
		// open or listed in eventOpenQuest.
		var output = new Dictionary<int,AreaData.Row>();
		
		foreach( KeyValuePair<string,Row> pair in data_list ) {
			// クエストタイプの抽出（先に判定を行って最適化）
			if( QuestType.MAX != type && type != pair.Value.quest_type ) { continue; }

			// 開放済みピックアップ（先に判定を行って最適化）
			if (openOnly) {
				// A quest passes when FlagManager reports it open or its raw id is in
				// eventOpenQuest; a null eventOpenQuest leaves only the open check.
				if ( ! FlagManager.Quest.IsOpen(pair.Value) && ( eventOpenQuest == null || ! eventOpenQuest.Contains(pair.Value.quest_id.rawString) ) )
				{
					continue;
				}
			}
			
			var data = pair.Value;
			AreaData.Row area = null;
			if( ! output.TryGetValue( data.area_id, out area ) )
			{
				// The first quest seen in an area clones its entry from area_list and gives the
				// clone a new quest_ids list; an area id missing from area_list throws
				// KeyNotFoundException.
				area = area_list[data.area_id].Clone() as AreaData.Row;
				area.quest_ids = new List<MasterId>();
				// Stored under area.area_id while the lookup above uses data.area_id, so the two
				// must match for later quests to join the same entry.
				output.Add( area.area_id, area );
			}

			area.quest_ids.Add( data.quest_id );
		}

		return output;
	}

	public static string GetStartMemoryQuest()
	{
		// Checked in the listed order; the first quest that is open and not cleared is returned,
		// and an empty string means none qualified.
		var data_ids = new string[]{ "E0001", "E0002", "E0003", "E0004", "E0005", "E0006", "E0007" };
		string output = string.Empty;
		
		foreach( string _id in data_ids )
		{
			var _memory_quest_row = getRowData( _id );

			if( FlagManager.Quest.IsOpen( _memory_quest_row )
			 && FlagManager.Quest.IsClear( _memory_quest_row ) == false )
			{
				output = _id;
				break;
			}			
		}
		
		return output;
	}

	public static string GetMemoryQuestStartEvent( string memory_quest_id )
	{
		string output = string.Empty;
		
		// Takes the first event linked to the quest and its first next_event_ex entry; an empty
		// result from EventData gives an empty string.
		var event_data = EventData.getEventListNextQuest( memory_quest_id );
		if( 0 < event_data.Count )
		{
			output = event_data[0].next_event_ex[0];
		}

		return output;
	}
	
	/****************************************************************/
	/* 1日制限クエスト関連
	 */
	
	// IDリストを指定しないと新1日制限クエストは実装されないので注意
	private static string[] daily_limited_quest_ids = new string[]{ "B0013", "B0014", "B0015", "B0016" };
	
	/// <summary>
	/// Reopens each listed daily-limited quest whose last clear is before the latest 5 o'clock
	/// reset; does nothing during the tutorial.
	/// </summary>
	public static void OpenDailyLimitedQuest()
	{
		// チュートリアル中は新規開放しない
		if( TutorialManager.IsTutorial ) {
			return;
		}
		
		for( int i = 0 ; i < daily_limited_quest_ids.Length ; i++ )
		{
			// クエストクリア後リセット時刻を過ぎているかどうか
			if( isPlayableDailyLimitedQuest( daily_limited_quest_ids[i] ) )
			{
				// リセット時刻を過ぎている場合解放フラグを立てる
				var _quest_row = getRowData( daily_limited_quest_ids[i] );
				FlagManager.Quest.QuestOpenLimited( _quest_row );
			}
		}
	}
	
	/// <summary>
	/// Saves the clear time under the id's position in daily_limited_quest_ids, so reordering that
	/// array would pair saved dates with different quests; ids not in the list are ignored.
	/// </summary>
	public static void ClearDailyLimitedQuest( string _quest_id )
	{
		for( int i = 0 ; i < daily_limited_quest_ids.Length ; i++ )
		{
			if( daily_limited_quest_ids[i] == _quest_id )
			{
				// DateTime.ToString uses the current culture, and isPlayableDailyLimitedQuest
				// reads it back with DateTime.Parse under the same culture.
				SystemSaveDataManager.SaveDailyQuest( i, System.DateTime.Now.ToString() );
				break;					
			}
		}
	}
	
	/// <summary>
	/// Plain membership test against the fixed daily-limited id list.
	/// </summary>
	public static bool isDailyLimitedQuest( string _quest_id )
	{
		foreach( string _id in daily_limited_quest_ids )
		{
			if( _id == _quest_id ) {
				return true;					
			}
		}	

		return false;
	}
	
	/// <summary>
	/// Returns false for ids outside the list, true when no clear date is saved, and otherwise
	/// compares the clear time with the latest 5 o'clock reset. Example: cleared day D at 23:00; at
	/// 04:30 on D+1 the reset is D 05:00, which is before the clear, so false; at 05:10 on D+1 the
	/// reset is D+1 05:00, so true.
	/// </summary>
	public static bool isPlayableDailyLimitedQuest( string _quest_id )
	{
		bool _is_playable = false;

		for( int i = 0 ; i < daily_limited_quest_ids.Length ; i++ )
		{
			if( daily_limited_quest_ids[i] == _quest_id )
			{
				string _cleared_date = SystemSaveDataManager.GetDailyQuestClearDate( i );
				if( ! string.IsNullOrEmpty(_cleared_date) )
				{
					var _cleared_time = System.DateTime.Parse( _cleared_date );
					System.DateTime _current_time = System.DateTime.Now;

					// 朝5時で1日のリセットを行う
					// 5時以前の場合は前日のリセット時間を参照する
					var _current_tod = _current_time.TimeOfDay;
					if( _current_tod.Hours < 5 )
					{
						// Before 5 o'clock the day has not reset yet, so the previous day's 5
						// o'clock is the latest reset.
						_current_time = _current_time.AddDays( -1 );
					}

					var _date = new System.DateTime( _current_time.Year, _current_time.Month, _current_time.Day, 5, 0, 0 );
					if( _date > _cleared_time ) {
						_is_playable = true;
					}

				}
				else {
					// クリア日付がない場合はプレイ可能とする
					_is_playable = true;
				}
				break;									
			}
		}
		
		return _is_playable;
	}
	
	/// <summary>
	/// Returns the saved clear date for the quest's slot, or an empty string for ids not in the
	/// list.
	/// </summary>
	public static string getDailyLimitedQuestClearedDate( string _quest_id )
	{
		string _ret = string.Empty;
		
		for( int i = 0 ; i < daily_limited_quest_ids.Length ; i++ )
		{
			if( daily_limited_quest_ids[i] == _quest_id )
			{
				_ret = SystemSaveDataManager.GetDailyQuestClearDate( i );
				break;									
			}
		}
		
		return _ret;
	}
}
