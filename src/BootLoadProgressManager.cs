/*
 * A spinning loading icon: while the object is active, Update turns it speed degrees per second
 * about Z. The start and stop methods only switch the object on or off.
 */
using UnityEngine;

/// <summary>
/// 読み込み中の表示(回るアイコン)
/// </summary>
public class BootLoadProgressManager : MonoBehaviour
{
	public float speed = -360f;		// 1秒に回す角度

	float angle;

	public void StartProgress()
	{
		gameObject.SetActive(true);
	}

	public void StopProgress()
	{
		gameObject.SetActive(false);
	}

	public void SetPosition(Vector3 pos)
	{
		transform.localPosition = pos;
	}

	void Update()
	{
		angle += speed * Time.deltaTime;
		transform.localRotation = Quaternion.Euler(0, 0, angle);
	}
}
