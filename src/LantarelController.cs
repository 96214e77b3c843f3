/*
 * Sets _InkSize on each Renderer's own material instance on this GameObject.
 */
using UnityEngine;

/// <summary>
/// モデルの線画の太さ(マテリアルの "_InkSize")
/// </summary>
public class LantarelController : MonoBehaviour
{
	public void SetInkSize(float size)
	{
		foreach (Renderer r in GetComponents<Renderer>()) {
			r.material.SetFloat("_InkSize", size);
		}
	}
}
