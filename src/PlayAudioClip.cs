/*
 * Plays one of nine clips set in the inspector through this object's audio source, each at its own
 * volume, by way of Toolkit.PlayOneShot. Each PlayClip method takes no arguments and pairs clipN
 * with volumeN.
 */
using UnityEngine;

public class PlayAudioClip : MonoBehaviour {

	public AudioClip clip1;
	public AudioClip clip2;
	public AudioClip clip3;
	public AudioClip clip4;
	public AudioClip clip5;
	public AudioClip clip6;
	public AudioClip clip7;
	public AudioClip clip8;
	public AudioClip clip9;

	/// <summary>
	/// Volumes are limited to 0 through 1 in the inspector and default to full volume.
	/// </summary>
	[Range (0, 1)]
	public float volume1 = 1;
	[Range (0, 1)]
	public float volume2 = 1;
	[Range (0, 1)]
	public float volume3 = 1;
	[Range (0, 1)]
	public float volume4 = 1;
	[Range (0, 1)]
	public float volume5 = 1;
	[Range (0, 1)]
	public float volume6 = 1;
	[Range (0, 1)]
	public float volume7 = 1;
	[Range (0, 1)]
	public float volume8 = 1;
	[Range (0, 1)]
	public float volume9 = 1;

	/// <summary>
	/// When adding or changing a slot, keep the clip, volume and method numbers matched.
	/// </summary>
	public void PlayClip1 () {
		Toolkit.PlayOneShot (this.clip1, this.audio, this.volume1);
	}

	public void PlayClip2 () {
		Toolkit.PlayOneShot (this.clip2, this.audio, this.volume2);
	}

	public void PlayClip3 () {
		Toolkit.PlayOneShot (this.clip3, this.audio, this.volume3);
	}

	public void PlayClip4 () {
		Toolkit.PlayOneShot (this.clip4, this.audio, this.volume4);
	}

	public void PlayClip5 () {
		Toolkit.PlayOneShot (this.clip5, this.audio, this.volume5);
	}

	public void PlayClip6 () {
		Toolkit.PlayOneShot (this.clip6, this.audio, this.volume6);
	}

	public void PlayClip7 () {
		Toolkit.PlayOneShot (this.clip7, this.audio, this.volume7);
	}

	public void PlayClip8 () {
		Toolkit.PlayOneShot (this.clip8, this.audio, this.volume8);
	}

	public void PlayClip9 () {
		Toolkit.PlayOneShot (this.clip9, this.audio, this.volume9);
	}
}
