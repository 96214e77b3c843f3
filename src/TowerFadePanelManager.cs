using UnityEngine;

/// <summary>
/// The panel over the tower view that flashes in when something is met and fades out after.
/// </summary>
public class TowerFadePanelManager : MonoBehaviour
{
	public const float FLASH_DURATION = 1f;

	public void StartEncountFlash()
	{
		gameObject.SetActive(true);
		TweenAlpha.Begin(gameObject, FLASH_DURATION, 1f);
	}

	public void EndEncountFlash()
	{
		TweenAlpha.Begin(gameObject, FLASH_DURATION, 0f);
	}
}
