/*
 * Shows a medal-count popup over a point in the 3D battle view. GetMedal projects a world position
 * through the given 3D camera to screen space, then into the UI camera's world space, and places
 * the medal root there. It then fades in and lifts the count label for one second before hiding
 * the root again. The static Instance is set in Awake, so the most recently awakened component is
 * the one returned.
 */
using System.Collections;
using UnityEngine;

public class BattleMedalGetManager : MonoBehaviour
{
	public GameObject go_medal_root;
	public UILabel label_medal_count;
	
	private static BattleMedalGetManager instance = null;
	public static BattleMedalGetManager Instance
	{
		get
		{
			return instance;
		}
	}
	
	void Awake()
	{
		instance = this;
	}
	
	public IEnumerator GetMedal(int _medal_count, Camera _org_obj_use_cam, Vector3 _org_obj_world_pos, Vector3 _offset_pos_2d)
	{
		if (null != go_medal_root)
		{
			go_medal_root.SetActive(false);
			// Hides the root and waits a frame before measuring; when the camera is null the root
			// simply stays hidden.
			yield return null;

			if (null != _org_obj_use_cam)
			{				
				// between _org_obj_world_pos -> 3D camera screen point -> 2D camera world point -> _offset_pos_2d
				Vector3 pos = _org_obj_use_cam.WorldToScreenPoint(_org_obj_world_pos);
				pos = main.Instance.main_camera.ScreenToWorldPoint(pos);
				
				// アクティブ状態変更後はフレーム後でないと座標が取れない的なのでこう。
				go_medal_root.SetActive(true);

				// InverseTransformPoint turns the UI-world point into this object's local space,
				// because localPosition below is relative to this manager. z is zeroed so the
				// medal sits on the UI plane.
				pos = transform.InverseTransformPoint(pos) + _offset_pos_2d;
				pos.z = 0.0f;

				go_medal_root.transform.localPosition = pos;
				
				if (null != label_medal_count)
				{
					label_medal_count.text = _medal_count.ToString("d");
					label_medal_count.transform.localPosition = Vector3.zero;
					
					UITweener tw = TweenAlpha.Begin(label_medal_count.gameObject, 1.0f, 1.0f);
					TweenPosition.Begin(label_medal_count.gameObject, 1.0f, new Vector3(label_medal_count.transform.localPosition.x, 100.0f, label_medal_count.transform.localPosition.z));
					
					bool is_finish = false;
					// Only the alpha tween's finish is awaited; both tweens last 1 second, so the
					// upward move ends at about the same time.
					tw.SetOnFinished(() => { is_finish = true; });
					while (!is_finish) yield return null;
				}
				
				go_medal_root.SetActive(false);
				yield return null;
			}
		}
		
		yield return null;
	}
}
