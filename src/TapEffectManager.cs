/*
 * Activates the ripple, then over time seconds tweens its scale from zero to spread_scale
 * (reversed when _back) and fades its alpha from 1 to 0.
 */
using UnityEngine;

/// <summary>
/// タップした所に広がる波紋. _back なら外から内へ縮む
/// </summary>
public class TapEffectManager : MonoBehaviour
{
	public float time = 0.3f;
	public Vector3 spread_scale = Vector3.one;

	public void SpreadEffect(bool _back)
	{
		gameObject.SetActive(true);
		transform.localScale = _back ? spread_scale : Vector3.zero;
		TweenScale.Begin(gameObject, time, _back ? Vector3.zero : spread_scale);
		TweenAlpha.Begin(gameObject, time, 0f).from = 1f;
	}
}
