using UnityEngine;
using System.Collections;

/// <summary>
/// The hero walking the tower: its model on the walk axis (z), its walk, turns and emoticons.
/// </summary>
public class TowerHeroManager : MonoBehaviour
{
	/// <summary>
	/// Places on the walk axis: where the hero stands at the start, walks from, walks to by the end
	/// of the distance, and leaves to when cleared.
	/// </summary>
	public class Positions
	{
		public float pos_start, pos_default, pos_final, pos_clear;

		public Positions(float _start, float _default, float _final, float _clear)
		{
			pos_start = _start;
			pos_default = _default;
			pos_final = _final;
			pos_clear = _clear;
		}
	}

	public Camera camera_tower3D;
	ModelManager model_man;
	Positions positions = new Positions(0f, 0f, 0f, 0f);
	float distance_max = 1f;

	public void Init(string _name, float _distance_max, bool _is_clear, Positions _positions, int _dir, bool _prefab_name_is_chara_id, bool _use_lantarel)
	{
		if (null != model_man) Destroy(model_man.gameObject);
		model_man = ModelManager.Generate(_name, transform, _prefab_name_is_chara_id, _use_lantarel);
		positions = _positions;
		distance_max = Mathf.Max(1f, _distance_max);
		if (null != model_man) {
			model_man.pos = new Vector3(0f, 0f, _is_clear ? positions.pos_clear : positions.pos_start);
			model_man.rot = Quaternion.AngleAxis((0 > _dir) ? 180f : 0f, Vector3.up);
			model_man.StartAnim(ModelAnim.Wait);
		}
	}

	/// <summary>
	/// Moves the hero from its default place towards its final one as the distance is walked.
	/// </summary>
	public void ForwordHero(float _distance, float _distance_max)
	{
		if (null == model_man) return;
		float t = Mathf.Min(1f, _distance / Mathf.Max(1f, _distance_max));
		model_man.pos = new Vector3(model_man.pos.x, model_man.pos.y, positions.pos_default + (positions.pos_final - positions.pos_default) * t);
	}

	public void WalkStart() { WalkAnim(true); }

	public void WalkStop() { WalkAnim(false); }

	public void WalkAnim(bool _walk)
	{
		if (null != model_man) model_man.StartAnim(_walk ? ModelAnim.Walk : ModelAnim.Wait);
	}

	public IEnumerator SetAnimation(ModelAnim _anim)
	{
		if (null != model_man) model_man.StartAnim(_anim);
		yield return null;
	}

	public IEnumerator LookAround()
	{
		yield return StartCoroutine(PlayOnce(ModelAnim.EventLookAround));
	}

	public IEnumerator Surprise()
	{
		yield return StartCoroutine(PlayOnce(ModelAnim.EventSurprise));
	}

	IEnumerator PlayOnce(ModelAnim _anim)
	{
		if (null == model_man) yield break;
		model_man.StartAnim(_anim);
		yield return null;
		while (model_man.IsPlayingFirstCycleAnimNow) yield return null;
	}

	public IEnumerator WalkTo(Vector3 _pos, float _time)
	{
		yield return StartCoroutine(MoveTo(_pos, _time, ModelAnim.Walk));
	}

	public IEnumerator RunTo(Vector3 _pos, float _time)
	{
		yield return StartCoroutine(MoveTo(_pos, _time, ModelAnim.EventRun));
	}

	IEnumerator MoveTo(Vector3 _pos, float _time, ModelAnim _anim)
	{
		if (null == model_man) yield break;
		model_man.StartAnim(_anim);
		Vector3 from = model_man.pos;
		for (float t = 0f; t < _time; t += Time.deltaTime) {
			model_man.pos = from + (_pos - from) * (t / _time);
			yield return null;
		}
		model_man.pos = _pos;
		model_man.StartAnim(ModelAnim.Wait);
	}

	/// <summary>
	/// Turns the hero to face _angle (degrees about the up axis) over _time seconds.
	/// </summary>
	public IEnumerator TurnTo(float _angle, float _time)
	{
		if (null == model_man) yield break;
		Quaternion from = model_man.rot;
		Quaternion to = Quaternion.AngleAxis(_angle, Vector3.up);
		for (float t = 0f; t < _time; t += Time.deltaTime) {
			model_man.rot = Quaternion.Lerp(from, to, t / _time);
			yield return null;
		}
		model_man.rot = to;
	}

	public IEnumerator Emoticon(EmoticonType _type, EmoticonPosition _pos, bool _is_side_view)
	{
		if (null == model_man) yield break;
		model_man.StartEmoticon(_type, _pos, _is_side_view);
		yield return null;
		while (model_man.IsPlayingFirstCycleEmoticonNow) yield return null;
	}

	public void StopEmoticon()
	{
		if (null != model_man) model_man.StopEmoticon();
	}

	public Vector3 GetHeroScreenPosition()
	{
		Vector3 pos = (null == model_man) ? transform.position : model_man.world_pos;
		return (null == camera_tower3D) ? pos : camera_tower3D.WorldToScreenPoint(pos);
	}
}
