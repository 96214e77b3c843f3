/*
 * Places the characters of the tower's fields. Init1st takes one set per field and starts at the
 * first; Init builds that set and ChangeNextCharaSet moves on to the next, and each rebuild
 * destroys the previous models. Models are kept by name so that SetAnimation and RunTo can drive
 * one later. OnScroll shifts every model except the set's walkers back along z. Init1st must run
 * first, because until then the set list is empty and nothing is built.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Characters standing in the tower's fields, one set per field; they move with the field's scroll.
/// </summary>
public class TowerNPCManager : MonoBehaviour
{
	public class TowerNPCData
	{
		public string name;
		public Vector3 pos;
		public int dir;
		public bool walk_with_main_chara;
	}

	public class TowerNPCDatas
	{
		public TowerNPCData[] data;
	}

	TowerNPCDatas[] chara_sets = new TowerNPCDatas[0];
	int set_index = 0;
	Dictionary<string, ModelManager> models = new Dictionary<string, ModelManager>();
	List<TowerNPCData> walkers = new List<TowerNPCData>();

	public void Init1st(TowerNPCDatas[] _sets)
	{
		chara_sets = _sets;
		set_index = 0;
	}

	public void Init(Vector3 _offset)
	{
		CreateSet(_offset);
	}

	public void ChangeNextCharaSet(Vector3 _offset)
	{
		set_index++;
		CreateSet(_offset);
	}

	void CreateSet(Vector3 _offset)
	{
		foreach (ModelManager m in models.Values) {
			if (null != m) Destroy(m.gameObject);
		}
		models.Clear();
		walkers.Clear();
		// Past the last set the field stays empty; the old models were already removed above.
		if (set_index >= chara_sets.Length) return;
		foreach (TowerNPCData d in chara_sets[set_index].data) {
			ModelManager m = ModelManager.Generate(d.name, transform, true, false);
			if (null == m) continue;
			m.pos = d.pos + _offset;
			// A negative dir turns the model 0° about Y; zero or a positive dir turns it 180°.
			m.rot = Quaternion.AngleAxis((0 > d.dir) ? 0f : 180f, Vector3.up);
			m.StartAnim(d.walk_with_main_chara ? ModelAnim.Walk : ModelAnim.Wait);
			models[d.name] = m;
			if (d.walk_with_main_chara) walkers.Add(d);
		}
	}

	/// <summary>
	/// The field scrolled _distance: everyone but those walking with the hero moves back by it.
	/// </summary>
	public void OnScroll(float _distance)
	{
		foreach (KeyValuePair<string, ModelManager> kv in models) {
			if (null != kv.Value && !walkers.Exists(w => w.name == kv.Key)) kv.Value.pos -= new Vector3(0f, 0f, _distance);
		}
	}

	public void SetAnimation(string _name, ModelAnim _anim)
	{
		ModelManager m;
		if (models.TryGetValue(_name, out m) && null != m) m.StartAnim(_anim);
	}

	public IEnumerator RunTo(string _name, Vector3 _pos, float _time)
	{
		ModelManager m;
		if (!models.TryGetValue(_name, out m) || null == m) yield break;
		m.StartAnim(ModelAnim.EventRun);
		Vector3 from = m.pos;
		for (float t = 0f; t < _time; t += Time.deltaTime) {
			// The move is a straight line: with _time 2, at t 1 the model is halfway. If _time is
			// 0 or less, the loop is skipped and the model jumps straight to _pos.
			m.pos = from + (_pos - from) * (t / _time);
			yield return null;
		}
		m.pos = _pos;
		m.StartAnim(ModelAnim.Wait);
	}
}
