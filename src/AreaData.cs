/*
 * Holds the area master rows keyed by area id and, for each quest type, a cached table of the
 * areas that have open quests. loadCSV must run first; UpdateOpenList then builds one open-area
 * table per quest type through QuestData.GetAreaList, folding in the limited-time quests the
 * server returned. Lookups with openOnly read that cache, while the others build a fresh
 * unfiltered table on each call.
 */
using System.Collections.Generic;
using UnityEngine;

/**
 * 
 * エリアデータクラス
 * クエストマップのエリアと、クエストタイプごとにそのクエストを持つエリア
 * 
 */
public class AreaData
{
	public class Row
	{
		public int area_id;
		public string area_name;
		public int bg_id;
		public Vector2 position;
		public float camera_scale;
		public List<MasterId> quest_ids;

		/// <summary>
		/// Shallow copy: the clone shares the same quest_ids list object as the original.
		/// </summary>
		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}

	class Raw
	{
		public int area_id;
		public string area_name;
		public int bg_id;
		public string position;		// x_y_拡大率(%)
	}

	public static bool debug_AllQuestOpen = false;

	private static Dictionary<int, Row> data_list;
	private static Dictionary<QuestType, Dictionary<int, Row>> open_list = new Dictionary<QuestType, Dictionary<int, Row>>();

	public static void loadCSV( string csv )
	{
		data_list = new Dictionary<int, Row>();
		foreach( Raw raw in CSVUtil.ToObject<Raw>( csv ) )
		{
			MapPosition pos = MasterConverter.StrToMapPosition( raw.position );
			// A repeated area_id in the CSV makes Dictionary.Add throw.
			data_list.Add( raw.area_id, new Row{ area_id = raw.area_id, area_name = raw.area_name, bg_id = raw.bg_id, position = pos.pos, camera_scale = pos.scale } );
		}
	}

	/**
	 * 開放済みエリアの更新 (期間限定クエストはサーバーから取得したもの)
	 */
	public static void UpdateOpenList()
	{
		string[] limited = NwManager.Instance.GetCmd<NwCmdLimitedQuestGet>().limited_quest;
		// A null array from the server is treated as no limited-time quests.
		List<string> event_open_quest = new List<string>( limited ?? new string[0] );
		for( QuestType type = QuestType.Main; type < QuestType.MAX; type++ )
		{
			// Setting debug_AllQuestOpen makes the third argument false, the same value getList
			// passes when it builds the unfiltered table.
			open_list[type] = QuestData.GetAreaList( data_list, type, !debug_AllQuestOpen, event_open_quest );
		}
	}

	private static Dictionary<int, Row> getList( QuestType type, bool openOnly )
	{
		// open_list only has keys for the types UpdateOpenList has filled, so an openOnly lookup
		// before that call throws.
		return openOnly ? open_list[type] : QuestData.GetAreaList( data_list, type, false );
	}

	public static int[] getIds( QuestType type, bool openOnly )
	{
		Dictionary<int, Row> list = getList( type, openOnly );
		int[] ids = new int[list.Count];
		list.Keys.CopyTo( ids, 0 );
		return ids;
	}

	public static Row getRowData( QuestType type, int area_id, bool openOnly = false )
	{
		Row row = null;
		getList( type, openOnly ).TryGetValue( area_id, out row );
		return row;
	}
}
