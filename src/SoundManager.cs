/*
 * Plays clips looked up by name in the clips array: one-shots on a target's AudioSource, and one
 * loop on the manager's own source, which StopLoopedSound halts. A name not found gives a null
 * clip, and Play is still called.
 */
using UnityEngine;

public class SoundManager : Singleton<SoundManager> {

	public AudioClip[] clips;

	AudioClip GetClip (string clipName) {
		foreach (AudioClip clip in clips)
		{
			if (clip.name == clipName)
				return clip;
		}
		return null;
	}

	public void PlaySound (string clipName, GameObject target) {
		AudioSource source = target.GetComponent<AudioSource>();
		source.clip = GetClip(clipName);
		source.Play();
	}

	// The loop plays on the manager's own AudioSource.
	public void PlayLoopedSound (string clipName, float volume) {
		audio.clip = GetClip(clipName);
		audio.loop = true;
		audio.volume = volume;
		audio.Play();
	}

	public void StopLoopedSound () {
		audio.Stop();
	}
}
