/*
 * Plays a weak-point emphasis effect for sword, bow or magic book at a monster's on-screen
 * position. Each coroutine projects a world position seen by one camera into the main camera's
 * space and places the shared effect root there. It then shrinks the chosen effect from four times
 * its size to normal over 1.5 seconds with ease-out, and hides it when the tween reports finished.
 * Awake publishes the instance through Instance, and callers can yield on these coroutines.
 */
using UnityEngine;
using System.Collections;

public class MonsterEmphasisEffectManager : MonoBehaviour
{
	public GameObject go_effect_root;
	public GameObject go_emphasis_weak_sword;
	public GameObject go_emphasis_weak_bow;
	public GameObject go_emphasis_weak_book;

	static MonsterEmphasisEffectManager instance = null;
	public static MonsterEmphasisEffectManager Instance{
		get{
			return instance;
		}
	}

	// Use this for initialization
	void Awake () {
		instance = this;
	}
	
	/// <summary>
	/// Converts the position from world to screen pixels through _org_obj_use_cam, then back to
	/// world through the main camera, then into this transform's local space. It adds
	/// _offset_pos_2d and flattens z to 0. All three methods move the same go_effect_root, so
	/// overlapping calls reposition it. A null effect object ends the coroutine at once.
	/// </summary>
	public IEnumerator EmphasisWeakSword(Camera _org_obj_use_cam, Vector3 _org_obj_world_pos, Vector3 _offset_pos_2d)
	{
		GameObject go = go_emphasis_weak_sword;
		if(null != go)
		{
			Vector3 pos = _org_obj_use_cam.WorldToScreenPoint(_org_obj_world_pos);
			pos = main.Instance.main_camera.ScreenToWorldPoint(pos);
			pos = transform.InverseTransformPoint(pos) + _offset_pos_2d;
			pos.z = 0f;

			go_effect_root.transform.localPosition = pos;

			go.transform.localScale = new Vector3(4f, 4f, 1f);
			go.SetActive(true);
			UITweener tw = TweenScale.Begin(go, 1.5f, new Vector3(1f, 1f, 1f));
			tw.method = UITweener.Method.EaseOut;

			// The finish callback sets this captured local to true, and the loop yields one frame
			// at a time until then.
			bool is_finished = false;
			tw.SetOnFinished(delegate () {
				is_finished = true;
			});
			while(!is_finished)
			{
				yield return null;
			}

			go.SetActive(false);
		}
		yield break;
	}
	
	/// <summary>
	/// Same steps as EmphasisWeakSword, using go_emphasis_weak_bow.
	/// </summary>
	public IEnumerator EmphasisWeakBow(Camera _org_obj_use_cam, Vector3 _org_obj_world_pos, Vector3 _offset_pos_2d)
	{
		GameObject go = go_emphasis_weak_bow;
		if(null != go)
		{
			Vector3 pos = _org_obj_use_cam.WorldToScreenPoint(_org_obj_world_pos);
			pos = main.Instance.main_camera.ScreenToWorldPoint(pos);
			pos = transform.InverseTransformPoint(pos) + _offset_pos_2d;
			pos.z = 0f;

			go_effect_root.transform.localPosition = pos;

			go.transform.localScale = new Vector3(4f, 4f, 1f);
			go.SetActive(true);
			UITweener tw = TweenScale.Begin(go, 1.5f, new Vector3(1f, 1f, 1f));
			tw.method = UITweener.Method.EaseOut;

			bool is_finished = false;
			tw.SetOnFinished(delegate () {
				is_finished = true;
			});
			while(!is_finished)
			{
				yield return null;
			}

			go.SetActive(false);
		}
		yield break;
	}
	
	/// <summary>
	/// Same steps as EmphasisWeakSword, using go_emphasis_weak_book.
	/// </summary>
	public IEnumerator EmphasisWeakMagicBook(Camera _org_obj_use_cam, Vector3 _org_obj_world_pos, Vector3 _offset_pos_2d)
	{
		GameObject go = go_emphasis_weak_book;
		if(null != go)
		{
			Vector3 pos = _org_obj_use_cam.WorldToScreenPoint(_org_obj_world_pos);
			pos = main.Instance.main_camera.ScreenToWorldPoint(pos);
			pos = transform.InverseTransformPoint(pos) + _offset_pos_2d;
			pos.z = 0f;

			go_effect_root.transform.localPosition = pos;

			go.transform.localScale = new Vector3(4f, 4f, 1f);
			go.SetActive(true);
			UITweener tw = TweenScale.Begin(go, 1.5f, new Vector3(1f, 1f, 1f));
			tw.method = UITweener.Method.EaseOut;

			bool is_finished = false;
			tw.SetOnFinished(delegate () {
				is_finished = true;
			});
			while(!is_finished)
			{
				yield return null;
			}

			go.SetActive(false);
		}
		yield break;
	}
}
