/*
 * Holds each background's layer scroll speeds, parsed from CSV; loadCSV must run first, and
 * getRowBgData returns null for an unknown bg_id.
 */
using System.Collections.Generic;

/**
 * 
 * 塔の背景データクラス (背景IDごとのレイヤーのスクロール速度)
 * 
 */
public class TowerBgData
{
	public class RowBg
	{
		public int bg_id;
		public float L0_speed;
		public float L1_speed;
		public float L2_speed;
		public float L3_speed;
		public float L4_speed;
	}

	private static List<RowBg> bg_data_list;

	public static void loadCSV( string csv )
	{
		bg_data_list = CSVUtil.ToObject<RowBg>( csv );
	}

	public static RowBg getRowBgData( int bg_id )
	{
		return bg_data_list.Find( e => e.bg_id == bg_id );
	}
}
