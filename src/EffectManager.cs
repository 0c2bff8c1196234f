/*
 * Attaches particle effects to holder objects and checks for them. PlayEffect clones the effect at
 * the holder's position and rotation, parents the clone to the holder and starts it.
 * IsEffectPlaying scans only the holder's direct children for a playing clone named after the
 * effect plus "(Clone)", the name Instantiate gives copies.
 */
using UnityEngine;

public static class EffectManager {

	// Puts a playing instance of the effect under the holder, at its place.
	public static void PlayEffect (GameObject effect, GameObject holder, float delay, bool loop) {
		GameObject instance = (GameObject)Object.Instantiate(effect, holder.transform.position, holder.transform.rotation);
		instance.transform.parent = holder.transform;
		ParticleSystem particles = instance.GetComponent<ParticleSystem>();
		particles.startDelay = delay;
		particles.loop = loop;
		particles.Play();
	}

	public static bool IsEffectPlaying (GameObject effect, GameObject holder) {
		foreach (Transform child in holder.transform)
		{
			ParticleSystem particles = child.GetComponent<ParticleSystem>();
			if (child.gameObject.name == effect.name + "(Clone)" && particles != null && particles.isPlaying)
				return true;
		}
		return false;
	}
}
