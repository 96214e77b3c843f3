/*
 * Holds two medal reward tables loaded from CSV and tracks which cumulative rewards were already
 * received. One table lists items bought with medals, and the other lists rewards unlocked by a
 * lifetime medal total. The ids of received cumulative rewards live in a set that Save and Load
 * write to and read from PlayerPrefs as comma-separated text. The load methods must run before any
 * lookup, because the lookups read the lists they create.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class MedalData : MonoBehaviour
{
	public static List<MedalData.RowBonus> bonus_list;

	public static List<MedalData.RowTotalBonus> total_bonus_list;

	private static HashSet<int> receiptedTotalBonus = new HashSet<int>();

	public static void loadBonusCSV(string csv)
	{
		// Each call starts a fresh list, so reloading discards earlier rows instead of appending
		// to them.
		MedalData.bonus_list = new List<MedalData.RowBonus>();
		List<MedalData.RowBonus> list = CSVUtil.ToObject<MedalData.RowBonus>(csv);
		foreach (MedalData.RowBonus current in list)
		{
			MedalData.bonus_list.Add(current);
		}
	}

	public static MedalData.RowBonus getBonus(int id)
	{
		// Returns the first row whose swap_id matches, or null when none does.
		return MedalData.bonus_list.Find((MedalData.RowBonus e) => e.swap_id == id);
	}

	public static void loadTotalBonusCSV(string csv)
	{
		MedalData.total_bonus_list = new List<MedalData.RowTotalBonus>();
		List<MedalData.RowTotalBonus> list = CSVUtil.ToObject<MedalData.RowTotalBonus>(csv);
		foreach (MedalData.RowTotalBonus current in list)
		{
			MedalData.total_bonus_list.Add(current);
		}
	}

	public static MedalData.RowTotalBonus getTotalBonus(int id)
	{
		return MedalData.total_bonus_list.Find((MedalData.RowTotalBonus e) => e.total_id == id);
	}

	public static void Save()
	{
		StringBuilder stringBuilder = new StringBuilder();
		foreach (int current in MedalData.receiptedTotalBonus)
		{
			// Every id is followed by a comma, so {3, 7} is stored as "3,7,".
			stringBuilder.Append(current);
			stringBuilder.Append(',');
		}
		Debug.Log("medal_total_bonus_receipted : " + stringBuilder.ToString());
		PlayerPrefs.SetString("medal_total_bonus_receipted", stringBuilder.ToString());
	}

	public static void Load()
	{
		// RemoveEmptyEntries drops the empty piece after the trailing comma, and it also handles
		// the empty default when nothing was ever saved.
		string[] array = PlayerPrefs.GetString("medal_total_bonus_receipted", string.Empty).Split(new char[]
		{
			','
		}, StringSplitOptions.RemoveEmptyEntries);
		string[] array2 = array;
		for (int i = 0; i < array2.Length; i++)
		{
			string value = array2[i];
			// The set is not cleared first, so loaded ids merge with any already present and
			// duplicates are ignored.
			MedalData.receiptedTotalBonus.Add(int.Parse(value));
		}
	}

	public static bool IsReceiptedTotalBonus(MedalData.RowTotalBonus bonus)
	{
		return MedalData.receiptedTotalBonus.Contains(bonus.total_id);
	}

	/// <summary>
	/// Replaces the whole received set with the given ids.
	/// </summary>
	public static void ReSetReceiptedTotalBonus(int[] _receipted)
	{
		MedalData.receiptedTotalBonus.Clear();
		foreach (int item in _receipted)
		{
			MedalData.receiptedTotalBonus.Add(item);
		}
	}

	public static int[] GetReceiptedTotalBonus()
	{
		int[] array = new int[MedalData.receiptedTotalBonus.Count];
		MedalData.receiptedTotalBonus.CopyTo(array);
		return array;
	}

	public static List<MedalData.RowTotalBonus> getReachingTotalBonus(bool isNotYet)
	{
		List<MedalData.RowTotalBonus> list = new List<MedalData.RowTotalBonus>();
		foreach (MedalData.RowTotalBonus current in MedalData.total_bonus_list)
		{
			// A reward is reached once the player's lifetime medal count is at least its
			// threshold.
			if (current.total_medal <= HeroData.userData.medal_total)
			{
				list.Add(current);
			}
		}
		if (isNotYet)
		{
			list.RemoveAll((MedalData.RowTotalBonus obj) => MedalData.receiptedTotalBonus.Contains(obj.total_id));
		}
		return list;
	}

	public static ItemData.Row receiveTotalItem(MedalData.RowTotalBonus bonus)
	{
		SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se048, false);
		// The id is marked before the check below, so the alert clears when this reward was the
		// last one outstanding. The change stays in memory until Save runs.
		MedalData.receiptedTotalBonus.Add(bonus.total_id);
		// The gift column holds an item id as text, and that id is also used for the returned row.
		int num = int.Parse(bonus.total_gift);
		ItemManager.addPresentData(num, bonus.count, "通算メダルボーナス！", "通算メダル達成のご褒美です。");
		if (MedalData.getReachingTotalBonus(true).Count == 0)
		{
			FlagManager.SetOtherFlag(OtherFlagList.NewAlert_Medal, false);
		}
		return ItemData.getRowData(num);
	}

	public static ItemData.Row receiveMedalItem(MedalData.RowBonus bonus)
	{
		SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se036, false);
		// Medals are spent by adding the negative cost.
		HeroData.addMedal(-bonus.swap_medal);
		int num = int.Parse(bonus.swap_gift);
		ItemManager.addPresentData(num, bonus.count, "メダル交換アイテム！", "メダル交換所で交換したアイテムです。");
		return ItemData.getRowData(num);
	}

	public class RowBonus
	{
		public int swap_id;

		public int swap_medal;

		public string swap_gift;

		public int count;
	}

	public class RowTotalBonus
	{
		public int total_id;

		public int total_medal;

		public string total_gift;

		public int count;
	}
}
