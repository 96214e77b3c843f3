/*
 * Cycles a label through a list of statuses, showing each for two seconds with a fade in and out;
 * only the Equipping status sets text.
 */
using System.Collections.Generic;
using UnityEngine;

public class EquipIconStatus : MonoBehaviour
{
	public UILabel label;
	private List<EquipIconStatusType> status;
	private int nowIndex;
	private float time;

	private void Awake()
	{
		status = new List<EquipIconStatusType>();
		label.text = string.Empty;
	}

	private void Update()
	{
		if (nowIndex >= status.Count)
		{
			MoveReset();
			if (status.Count == 0)
			{
				label.alpha = 0f;
				return;
			}
		}
		time += Time.deltaTime;
		if (time >= 2f)
		{
			time = 0f;
			nowIndex++;
		}
		// Alpha rises and then falls over each two-second slot: time 0.5 gives 0.5, time 1 gives
		// 1, and time 1.5 gives 0.5.
		label.alpha = 1f - Mathf.Abs(1f - time);
		// Wraps back to the first status once the last slot has passed.
		if (nowIndex >= status.Count)
		{
			MoveReset();
		}
		EquipIconStatusType equipIconStatusType = status[nowIndex];
		if (equipIconStatusType == EquipIconStatusType.Equipping)
		{
			label.text = "装備中";
		}
	}

	public void MoveReset()
	{
		nowIndex = 0;
		time = 0f;
	}

	public void AddStatus(EquipIconStatusType add)
	{
		status.Add(add);
	}

	public void SetStatus(EquipIconStatusType set)
	{
		status.Clear();
		status.Add(set);
	}

	public void RemoveStatus(EquipIconStatusType remove)
	{
		status.RemoveAll((EquipIconStatusType obj) => obj == remove);
	}

	public void RemoveAll()
	{
		status.Clear();
	}
}
