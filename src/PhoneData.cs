/*
 * Reads phone entries from CSV as raw strings and converts each into a Row whose id and open flag
 * are wrapped in MasterId. The rows are then stored under the id's raw string, so lookups must
 * pass that exact text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PhoneData
{
	private static Dictionary<string, PhoneData.Row> data_list;

	public static void loadCSV(string csv)
	{
		PhoneData.data_list = new Dictionary<string, PhoneData.Row>();
		List<PhoneData.RawData> list = CSVUtil.ToObject<PhoneData.RawData>(csv);
		foreach (PhoneData.RawData current in list)
		{
			PhoneData.Row row = new PhoneData.Row(current);
			// A repeated id makes Add throw, which stops the load partway through.
			PhoneData.data_list.Add(row.id.rawString, row);
		}
	}

	public static PhoneData.Row getRowData(string quest_id)
	{
		PhoneData.Row result = null;
		// Returns null when the id is unknown.
		PhoneData.data_list.TryGetValue(quest_id, out result);
		return result;
	}

	public static string[] getIds()
	{
		// Returns a separate array of the keys, so changing it does not affect the table.
		string[] array = new string[PhoneData.data_list.Keys.Count];
		PhoneData.data_list.Keys.CopyTo(array, 0);
		return array;
	}

	public class RawData
	{
		public string id;

		public string phone;

		public string open_flg;

		public string place;

		public string character;
	}

	public class Row
	{
		public MasterId id;

		public string phone;

		public MasterId open_flg;

		public string place;

		public string character;

		public Row(PhoneData.RawData raw)
		{
			this.id = new MasterId(raw.id);
			this.phone = raw.phone;
			this.open_flg = new MasterId(raw.open_flg);
			this.place = raw.place;
			this.character = raw.character;
		}
	}
}
