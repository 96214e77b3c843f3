/*
 * Scales every particle and trail effect under this object by one factor, covering legacy emitters
 * and animators, particle systems and trail renderers.
 */
using UnityEngine;

public class ParticleScaleController : MonoBehaviour {
	
	public void SetScale(float _scale)
	{
		float particleScale = _scale;

		ParticleEmitter[] emitterArray = GetComponentsInChildren<ParticleEmitter>();
		ParticleAnimator[] animatorArray = GetComponentsInChildren<ParticleAnimator>();

		foreach (ParticleEmitter pe in emitterArray)
		{
			// Values are multiplied in place, so calls compound: scaling by 2 twice turns a size
			// of 0.5 into 2.0, and a factor of 0 reduces sizes and speeds to zero.
			pe.minSize *= particleScale;
			pe.maxSize *= particleScale;

			pe.worldVelocity *= particleScale;
			pe.localVelocity *= particleScale;
			pe.rndVelocity *= particleScale;
		}
		foreach (ParticleAnimator pa in animatorArray)
		{
			pa.force *= particleScale;
			pa.rndForce *= particleScale;
		}
		
		ParticleSystem[] st = GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem st1 in st)
		{
			st1.startSpeed *= particleScale;
			st1.startSize *= particleScale;
			st1.gravityModifier *= particleScale;
		}

		TrailRenderer[] trailArray = GetComponentsInChildren<TrailRenderer>();

		foreach (TrailRenderer trail in trailArray)
		{
			trail.startWidth *= particleScale;
			trail.endWidth *= particleScale;
		}
		
		return;
	}
}
