/*
 * Drives the crowd audio. Start adds three AudioSources: one plays the ambient crowd, one is its
 * cross-fade partner, and one carries overlay cheers and jingles. Each frame, Update lowers the
 * ambient volume while an overlay is playing, and otherwise eases it back toward the maximum.
 * While paused, it eases the ambient volume toward the minimum instead. Near the end of each
 * ambient clip, the sound cross-fades to another random ambient clip. Hit and miss cheers grow
 * with the current streak, and a hit resets the miss streak and the reverse.
 */
using UnityEngine;

public class AudioController : Singelton<AudioController> {

	public AudioClip[] crowdAmbient;
	public AudioClip[] crowdChant;
	public AudioClip cheeringTension;
	public AudioClip[] cheeringHit;
	public AudioClip[] cheeringMiss;
	public AudioClip winnerJingle;
	public AudioClip looserJingle;
	
	public float ambientMaxVolume = 1f;
	public float ambientMinVolume = 0.1f;

	public float crossFadeDuration = .5f;

	/// <summary>
	/// Ambient clips are played with loop off, so this source depends on the cross-fade in Update
	/// to keep sound going.
	/// </summary>
	private AudioSource sourceAmbient;
	private AudioSource sourceAmbientCrossFade;
	private AudioSource sourceOverlay;

	/// <summary>
	/// Streak counters that pick which cheer clip plays; each one is zeroed by the opposite
	/// outcome.
	/// </summary>
	private int hitLevel;
	private int missLevel;

	private bool paused;

	void Start() {
		sourceAmbient = gameObject.AddComponent<AudioSource>();
		sourceAmbientCrossFade = gameObject.AddComponent<AudioSource>();
		sourceOverlay = gameObject.AddComponent<AudioSource>();

		Toolkit.PlayAudioClip (GetAmbientClip (), sourceAmbient, loop: false);

		Reset();
	}

	void Update() {
		if (!paused) {
			if (Toolkit.IsPlaying (sourceOverlay)) {
				// The ambient volume is ducked against the overlay. With min 0.1 and max 1, an
				// overlay at volume 1 gives 0.1 + 1 - 1 = 0.1, and an overlay at 0.5 gives 0.6.
				// Clamp01 keeps the result within 0 to 1.
				sourceAmbient.volume = Mathf.Clamp01 (ambientMinVolume + 1f - sourceOverlay.volume * ambientMaxVolume);
			} else {
				sourceAmbient.volume = Mathf.Lerp (sourceAmbient.volume, ambientMaxVolume, Time.fixedDeltaTime);
			}
		} else {
			sourceAmbient.volume = Mathf.Lerp (sourceAmbient.volume, ambientMinVolume, Time.fixedDeltaTime);
		}

		// The cross-fade starts once less than crossFadeDuration seconds of the clip remain. With
		// a 0.5 s duration and a 20 s clip, it begins after 19.5 s.
		if (sourceAmbient.time > sourceAmbient.clip.length - crossFadeDuration) {
			Toolkit.CrossFade (GetAmbientClip (), sourceAmbient, sourceAmbientCrossFade, sourceAmbient.volume, crossFadeDuration, loop: false);
		}
	}

	public AudioClip GetAmbientClip() {
		return crowdAmbient [Random.Range (0, crowdAmbient.Length)];
	}

	public AudioClip GetHitClip() {
		missLevel = 0;
		// Post-increment uses the current streak and then advances it, and Min holds it on the
		// last clip. With 3 clips, successive hits play indexes 0, 1, 2, 2 and so on.
		return cheeringHit [Mathf.Min (hitLevel++, cheeringHit.Length - 1)];
	}

	public AudioClip GetMissClip() {
		hitLevel = 0;
		return cheeringMiss [Mathf.Min (missLevel++, cheeringMiss.Length -1)];
	}

	public void Reset() {
		Debug.Log ("reset");
		// Fades out whatever overlay is playing over one second.
		Toolkit.FadeOut (sourceOverlay, fadeDuration: 1f);
	}

	public void OnPause() {
		paused = true;
	}

	public void OnResume() {
		paused = false;
	}

	public void PlayCheereTension () {
		Toolkit.FadeIn (cheeringTension, sourceOverlay, loop: false, targetVolume: 1f, fadeDuration: 0.3f);
	}

	public void PlayCheereHit () {
		Toolkit.FadeIn (GetHitClip (), sourceOverlay, loop: false, targetVolume: 1f, fadeDuration: 0.3f);
	}

	public void PlayCheereMiss () {
		Toolkit.FadeIn (GetMissClip (), sourceOverlay, loop: false, targetVolume: 1f, fadeDuration: 0.3f);
	}
	
	public void PlayWinnerJingle () {
		Debug.Log ("winner jingle");
		Toolkit.FadeIn (winnerJingle, sourceOverlay, loop: false, targetVolume: 1f, fadeDuration: 0.3f);
	}

	public void PlayLooserJingle () {
		Debug.Log("looser jingle");
		Toolkit.FadeIn (looserJingle, sourceOverlay, loop: false, targetVolume: 1f, fadeDuration: 0.3f);
	}
}
