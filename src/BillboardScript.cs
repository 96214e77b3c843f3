/*
 * Copies the target camera's rotation after each frame's updates, so the plane keeps facing it.
 */
using UnityEngine;

/// <summary>
/// 常にカメラの方を向く板
/// </summary>
public class BillboardScript : MonoBehaviour
{
	public Camera targetCamera;

	void LateUpdate()
	{
		if (targetCamera != null) {
			transform.rotation = targetCamera.transform.rotation;
		}
	}
}
