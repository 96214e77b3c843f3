/*
 * Helpers that reparent transforms. SetParent puts t under a parent and resets its local pose, or
 * copies the prefab's local pose instead. DetachChildren unparents all children and returns them
 * as an array, which AttachChildren later puts back under a transform.
 */
using UnityEngine;

/// <summary>
/// Transform の付け替え
/// </summary>
public static class TransformUtility
{
	/// <summary>
	/// ローカルの位置・回転・大きさを初期化する
	/// </summary>
	public static void Identity(Transform t)
	{
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
	}

	/// <summary>
	/// 親を付け替えてローカルを初期化する. prefab を渡すとそのローカル値を引き継ぐ
	/// </summary>
	public static void SetParent(Transform t, Transform parent, GameObject prefab = null)
	{
		t.parent = parent;
		Identity(t);
		if (prefab != null) {
			t.localPosition = prefab.transform.localPosition;
			t.localRotation = prefab.transform.localRotation;
			t.localScale = prefab.transform.localScale;
		}
	}

	/// <summary>
	/// 子をすべて外して返す(ワールド位置はそのまま)
	/// </summary>
	public static Transform[] DetachChildren(Transform t)
	{
		// The children are collected first, because unparenting them while indexing would shift
		// GetChild's order and skip some.
		Transform[] children = new Transform[t.childCount];
		for (int i = 0; i < children.Length; i++) {
			children[i] = t.GetChild(i);
		}
		foreach (Transform child in children) {
			child.parent = null;
		}
		return children;
	}

	/// <summary>
	/// DetachChildren で外した子を付け直す
	/// </summary>
	public static void AttachChildren(Transform t, Transform[] children)
	{
		foreach (Transform child in children) {
			child.parent = t;
		}
	}
}
