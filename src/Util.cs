/*
 * Scene helpers. Find looks a child up by path, then by name anywhere below, with an optional
 * warning. The others attach a child with a reset local pose, set a layer down a whole hierarchy,
 * and wrap Resources loading.
 */
using UnityEngine;

/// <summary>
/// 汎用関数
/// </summary>
public static class Util
{
	/// <summary>
	/// 子オブジェクトをパス(または名前)で探す. パスで見つからない時は名前で子孫を探す.
	/// _log が true なら見つからない時にログを出す.
	/// </summary>
	public static GameObject Find(GameObject parent, string path, bool _log = true)
	{
		Transform t = parent.transform.Find(path);
		if (t == null) {
			// The search is depth-first by name, so the first match in child order wins: with two
			// descendants of that name, the one under the earlier child is returned.
			t = FindDeep(parent.transform, path);
		}
		if (t == null) {
			if (_log) {
				Debug.LogWarning("Util.Find : " + parent.name + "/" + path + " is not found");
			}
			return null;
		}
		return t.gameObject;
	}

	/// <summary>
	/// ルートオブジェクト名から子オブジェクトを探す
	/// </summary>
	public static GameObject Find(string root, string path)
	{
		return Find(GameObject.Find(root), path);
	}

	static Transform FindDeep(Transform parent, string name)
	{
		foreach (Transform child in parent) {
			if (child.name == name) {
				return child;
			}
			Transform t = FindDeep(child, name);
			if (t != null) {
				return t;
			}
		}
		return null;
	}

	/// <summary>
	/// アクティブなオブジェクトを探す
	/// </summary>
	public static GameObject FindActive(string name)
	{
		// GameObject.Find only sees active objects, so an inactive one gives null.
		return GameObject.Find(name);
	}

	/// <summary>
	/// 親の下にローカル座標を初期化して付ける. _layer が true なら親のレイヤーに揃える
	/// </summary>
	public static void AddChildIdentity(GameObject parent, GameObject child, bool _layer)
	{
		Transform t = child.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		if (_layer) {
			// Only the child itself takes the parent's layer; its own children keep theirs, while
			// ChangeLayersRecursively changes them all.
			child.layer = parent.layer;
		}
	}

	/// <summary>
	/// 子孫すべてのレイヤーを変える
	/// </summary>
	public static void ChangeLayersRecursively(Transform t, string layer_name)
	{
		t.gameObject.layer = LayerMask.NameToLayer(layer_name);
		foreach (Transform child in t) {
			ChangeLayersRecursively(child, layer_name);
		}
	}

	public static T ResourceLoad<T>(string path) where T : Object
	{
		return Resources.Load<T>(path);
	}

	public static T ResourceInstantiate<T>(string path) where T : Object
	{
		return Object.Instantiate(Resources.Load<T>(path)) as T;
	}
}
