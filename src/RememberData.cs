/*
 * Parses CSV text into a static list of rows for the memory view, then returns only the open rows:
 * those with no prerequisite, or whose prerequisite quest is cleared; loadCSV must run before
 * getOpenList.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 * 
 * 記憶ビューのデータクラス
 * 
 */
public class RememberData
{
	public class Row
	{
		public int id;
		public string prerequisite;
		public string memory;
		public string title;
		public string message;
	}

	/**
	 * パラメーターセット
	 */
	public static List<Row> data_list;
	
	public static void loadCSV( string csv )
	{
		// Replaces any earlier list, so reloading does not pile up rows.
		data_list = new List<Row>();
		
		List<Row> data = CSVUtil.ToObject<Row>( csv );

		foreach( Row i in data )
		{
			data_list.Add( i );
		}
	}

	/**
	 * 開放されているデータリストを返す
	 */
	public static List<Row> getOpenList()
	{
		var output = new List<Row>();
		
		foreach( Row i in data_list )
		{
			if( string.IsNullOrEmpty( i.prerequisite ) )
			{
				output.Add( i );
				continue;
			}

			var _prerequisite_quest = QuestData.getRowData( i.prerequisite );
			// A prerequisite that names no known quest keeps the row closed instead of opening it.
			if( _prerequisite_quest == null ) { continue; }

			if( FlagManager.Quest.IsClear( _prerequisite_quest ) )
			{
				output.Add( i );
				continue;
			}
		}
		
		return output;
	}
}
