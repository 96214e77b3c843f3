/*
 * Holds enemy stat rows parsed from CSV text in two static lists, one per loader, and picks which
 * list to search from the saved game round. loadCSV must run before getGraphicNames, because only
 * loadCSV fills the graphic name set. loadCSV2 must run before any lookup in round two or later.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class EnemyData : MonoBehaviour
{
    public class Row {
		public int id;
		public int monster_id;
		public string monster_name;
		public int gen;
		public int atk;
		public int def;
		public int hp_guts;
		public int crt;
		public int spd;
		public int sp1;
		public int sp2;
		public int guide_flag;
		
		public string comment;
		
		public int lib_scale;
		public string data_num;
        public int exp;
        public int drop_rate1;
        public int drop_rate2;
        public int param1;
        public int param2;
    }

	public static List<EnemyData.Row> data_list;
	public static List<EnemyData.Row> data_list2;
	
	static Dictionary<string, int> graphic_names;

    public static void loadCSV(string csv)
    {
        data_list = new List<Row>();
		graphic_names = new Dictionary<string, int>();
        List<Row> l_loaded_list = CSVUtil.ToObject<EnemyData.Row>(csv);
        foreach (EnemyData.Row drData in l_loaded_list)
        {
            data_list.Add( drData );
			// The dictionary works as a set: rows sharing a data_num overwrite one key, so each
			// graphic name is returned once.
			graphic_names[drData.data_num] = 0;
        }
    }

    public static void loadCSV2(string csv)
	{
		data_list2 = new List<Row>();
		List<Row> l_loaded_list = CSVUtil.ToObject<EnemyData.Row> (csv);
		foreach (EnemyData.Row drData in l_loaded_list) {
			data_list2.Add (drData);
		}
	}

	public static Row getEnemyFromIndex(int enemy_index)
	{
		// Rounds 2 and up search data_list2, and any lower round searches data_list. Find returns
		// null when no row has the id.
		int num_round = SystemSaveDataManager.SystemData.game_round;
		if (num_round >= 2) {
			return data_list2.Find ( (Row e) => 
			{
				return e.id == enemy_index;
			});
		} else {
			return data_list.Find ( (Row e) =>
			{
				return e.id == enemy_index;
			});
		}
	}

	public static string[] getGraphicNames()
	{
		string[] strs = new string[graphic_names.Keys.Count];
		graphic_names.Keys.CopyTo (strs, 0);
		return strs;
	}
}
