/*
 * Loads monologue lines from CSV into a dictionary and returns a line for a quest id and line
 * number.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonologueData : MonoBehaviour
{
	public static Dictionary<int, MonologueData.Row> data_list;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public static void loadCSV(string csv)
	{
		MonologueData.data_list = new Dictionary<int, MonologueData.Row>();
		List<MonologueData.Row> list = CSVUtil.ToObject<MonologueData.Row>(csv);
		foreach (MonologueData.Row current in list)
		{
			int key = current.quest_id * 100 + current.no;
			MonologueData.data_list.Add(key, current);
		}
	}

	public static MonologueData.Row getMonologue(string quest_id, int no)
	{
		MonologueData.Row result = null;
		// The quest string is converted through MasterId, and the method returns null when no line
		// matches.
		int key = new MasterId(quest_id).id * 100 + no;
		MonologueData.data_list.TryGetValue(key, out result);
		return result;
	}

	public class Row
	{
		public int quest_id;

		public int no;

		public string text;
	}
}
