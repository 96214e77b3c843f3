using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The tower's scrolling field: a list of fields (background belts and landmarks) walked one after
/// another. While not stopped it scrolls METER_PER_SEC a second, moving its belt layers by their
/// speeds and telling the listener (OnScroll) how far it went.
/// </summary>
public class TowerFieldManager : MonoBehaviour
{
	public delegate void OnScroll(float _distance);

	public class SettingData
	{
		public QuestType quest_type;
		public int bg_id;
		public float distance;
		public float start_offset;
		public int lm1_id, lm2_id, lm3_id, lm4_id;
		public int lm1_size, lm2_size, lm3_size, lm4_size;
		public float lm1_pos_x, lm2_pos_x, lm3_pos_x, lm4_pos_x;
		public Vector3 lm1_offset, lm2_offset, lm3_offset, lm4_offset;
		public float lm1_scale, lm2_scale, lm3_scale, lm4_scale;
		public float belt_L0_speed, belt_L1_speed, belt_L2_speed, belt_L3_speed, belt_L4_speed;
	}

	/// <summary>
	/// The belt layers L0 (nearest) to L4, scrolled along x at their field's speeds.
	/// </summary>
	public Transform[] tr_belts = new Transform[5];

	public bool isScrollStop = true;
	public bool IsInit { get; private set; }
	/// <summary>What is left of the current field's distance: it is walked in full from the field's start offset.</summary>
	public float RemainDistance { get { return (null == current) ? 0f : current.start_offset + current.distance - scrolled; } }

	List<SettingData> fields = new List<SettingData>();
	int field_index = 0;
	float scrolled = 0f;
	Camera camera_field;
	OnScroll on_scroll;
	SettingData current { get { return (field_index < fields.Count) ? fields[field_index] : null; } }

	public IEnumerator Init1st(List<SettingData> _fields)
	{
		fields = _fields;
		field_index = 0;
		scrolled = (null == current) ? 0f : current.start_offset;
		IsInit = true;
		yield return null;
	}

	public void Init(Camera _camera, int _bg_id)
	{
		camera_field = _camera;
		isScrollStop = true;
	}

	public void SetOnScroll(OnScroll _on_scroll)
	{
		on_scroll = _on_scroll;
	}

	void Update()
	{
		if (!isScrollStop && !PauseableObject.IsPauseGlobal && 0f < RemainDistance) {
			ForwordScroll(Mathf.Min(RemainDistance, Time.deltaTime * EndingTower3DManager.METER_PER_SEC), 1);
		}
	}

	/// <summary>
	/// Scrolls _distance forward, _dir 1 forward and -1 back.
	/// </summary>
	public void ForwordScroll(float _distance, int _dir)
	{
		if (null == current) return;
		float d = _distance * _dir;
		scrolled += d;
		float[] speeds = { current.belt_L0_speed, current.belt_L1_speed, current.belt_L2_speed, current.belt_L3_speed, current.belt_L4_speed };
		for (int i = 0; i < tr_belts.Length; i++) {
			if (null != tr_belts[i]) tr_belts[i].localPosition += new Vector3(-d * speeds[i], 0f, 0f);
		}
		if (null != on_scroll) on_scroll(d);
	}

	public bool IsNextField()
	{
		return field_index + 1 < fields.Count;
	}

	public bool ChangeNextField()
	{
		if (!IsNextField()) return false;
		field_index++;
		scrolled = current.start_offset;
		foreach (Transform tr in tr_belts) {
			if (null != tr) tr.localPosition = new Vector3(0f, tr.localPosition.y, tr.localPosition.z);
		}
		return true;
	}

	/// <summary>
	/// Where the current field's characters stand from: its start offset on the walk axis.
	/// </summary>
	public Vector3 GetCharaOffSetPositionCurrent()
	{
		return new Vector3(0f, 0f, (null == current) ? 0f : -current.start_offset);
	}
}
