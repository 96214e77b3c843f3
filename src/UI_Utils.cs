/*
 * Static helpers that find a UI object and then add or update an NGUI or physics component on it.
 * The object is either the one passed in or, when a name is given, the result of Util.Find
 * searched from it. SetButtonMessage, SetImageButtonState, SetButton, SetButtonState and
 * addBoxCollider add the component if it is missing. SetLabel, SetSpriteName and SetSlider only
 * update a component that is already there. crossCheck is a separate test for whether two 2D line
 * segments cross.
 */
using UnityEngine;

public class UI_Utils{

	/*  ボタンのUIButtonMessageにイベント設定 */
	static public void SetButtonMessage(GameObject btn_obj, string name, GameObject target_obj, string function_name)
	{
		// With a name, the search starts from btn_obj and the result replaces it. With a null
		// name, btn_obj itself is used.
		if(name != null) { btn_obj = Util.Find(btn_obj, name); }

		UIButtonMessage btn = btn_obj.GetComponent<UIButtonMessage>();
		// Reusing an existing component means a repeated call changes the target and function name
		// instead of adding a second UIButtonMessage.
		if(btn == null) { btn = btn_obj.AddComponent<UIButtonMessage>(); }

		btn.target = target_obj;
		btn.functionName = function_name;

	}


	/*  UIImageButtonの有効状態を設定 */
	static public void SetImageButtonState(GameObject obj, string name, bool enabled)
	{
		if(name != null) { obj = Util.Find(obj, name); }

		UIImageButton btn = obj.GetComponent<UIImageButton>();
		if(btn == null) { btn = obj.AddComponent<UIImageButton>(); }
		btn.isEnabled = enabled	;
	}


	/** objのUILabelの表示を変更する */
	static public void SetLabel(GameObject obj, string name, string text){
		if (name != null) { obj = Util.Find(obj, name); }

		// A null object, whether passed in or returned by the lookup, is skipped. Nothing is
		// searched or changed.
		if (obj != null)
		{
			UILabel label = obj.GetComponent<UILabel>();
			label.text = text;
		}
	}

	static public void SetSpriteName(GameObject obj, string obj_name, string sprite_name)
	{
		if (obj_name != null) { obj = Util.Find(obj, obj_name); }
		
		if (obj != null)
		{
			UISprite sprite = obj.GetComponent<UISprite>();
			sprite.spriteName = sprite_name;
		}
	}

	/** ボタンの設定 */
	static public void SetButton(GameObject obj, string name, EventDelegate.Callback callback)
	{
		if (name != null) { obj = Util.Find(obj, name); }

		UIButton btn = obj.GetComponent<UIButton>();
		if (btn == null) { btn = obj.AddComponent<UIButton>(); }
		// In NGUI, EventDelegate.Set replaces the onClick list with this one callback, so earlier
		// handlers are dropped.
		EventDelegate.Set(btn.onClick, callback);
	}

	static public void SetButtonState(GameObject obj, string name, bool enabled)
	{
		if (name != null) { obj = Util.Find(obj, name); }

		UIButton btn = obj.GetComponent<UIButton>();
		if (btn == null) { btn = obj.AddComponent<UIButton>(); }
		btn.isEnabled = enabled;

    }

	static public void SetActive(GameObject obj, string name, bool flag)
	{
		if (name != null) { obj = Util.Find(obj, name); }

		if(obj != null)
		{
			obj.SetActive(flag);
		}
	}

	/** スライダーの初期設定 */
	static public void SetSlider(GameObject obj, string name, float value)
	{
		if (name != null) { obj = Util.Find(obj, name); }

		UISlider slider = obj.GetComponent<UISlider>();
		// Unlike the button helpers, this does not add a missing UISlider; the value is then left
		// unset.
		if (slider != null) { slider.value = value; }
	}

	/*  当たり判定クラスをオブジェクトに追加 */
	static public GameObject addCollider(GameObject obj, Vector3 center, Vector3 size)
	{
		// Builds a separate child named "Collider" that holds a BoxCollider and an unconfigured
		// UIButtonMessage. It is parented under obj with a zero local position and unit local
		// scale, so center and size are in obj's local space. The child is returned so the caller
		// can set its message target.
		GameObject collider_obj = new GameObject("Collider");

		BoxCollider c = collider_obj.AddComponent<BoxCollider>();
		collider_obj.AddComponent<UIButtonMessage>();

		collider_obj.transform.parent 	 = obj.transform;
		collider_obj.transform.localPosition = Vector3.zero;
		// The child starts with no rotation relative to the parent.
		collider_obj.transform.localRotation = Quaternion.identity;
		collider_obj.transform.localScale = Vector3.one;

		c.center = center;
		c.size = size;

		return collider_obj;
	}
	static public void addBoxCollider(GameObject obj, Vector3 center, Vector3 size)
	{
		// Unlike addCollider, this puts the collider on obj itself and reuses any BoxCollider that
		// is already there.
		BoxCollider bc = obj.GetComponent<BoxCollider>();
		if (bc == null){ bc = obj.AddComponent<BoxCollider>();}
		bc.size = size;
		bc.center = center;
	}

	/// <summary>
	/// 線分p1p2と線分p3p4が交差しているか判定する
	/// </summary>
	/// <param name="p1">線分1の始点</param>
	/// <param name="p2">線分1の終点</param>
	/// <param name="p3">線分2の始点</param>
	/// <param name="p4">線分2の終点</param>
	/// <returns></returns>
	static public bool crossCheck(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
	{
		// Each factor is a 2D cross product that tells which side of one segment's line a point
		// lies on. A negative product means the two endpoints of the other segment lie on opposite
		// sides. Touching, collinear or endpoint-on-line cases give zero and return false.
		// Example: p1(0,0), p2(2,2), p3(0,2), p4(2,0). The first test is -4 × 4 = -16 and the
		// second is 4 × -4 = -16, so both are below zero and the result is true.
		if(((p1.x - p2.x) * (p3.y - p1.y) + (p1.y - p2.y) * (p1.x - p3.x))
			  * ((p1.x - p2.x) * (p4.y - p1.y) + (p1.y - p2.y) * (p1.x - p4.x)) < 0
		  		&& ((p3.x - p4.x) * (p1.y - p3.y) + (p3.y - p4.y) * (p3.x - p1.x))
			     * ((p3.x - p4.x) * (p2.y - p3.y) + (p3.y - p4.y) * (p3.x - p2.x)) < 0)
		{
			return true;
		}

		return false;

	}
}
