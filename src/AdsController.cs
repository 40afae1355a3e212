/*
 * Shows interstitial ads from two providers in turn. While the main menu is loaded, Update calls
 * MayShowInterstitial every interval seconds. That call only tries on ticks where tick modulo
 * modulus equals skip, and a try that finds no cached ad asks that provider to cache one.
 */
using UnityEngine;

public class AdsController : Singelton<AdsController> {

	public int modulus;
	public int skip;
	public float interval;

	private float age;
	private int tick;
	private float lastTry = 0;
	private int index = 0;

	private void Start () {
		this.Cache ();
	}

	private void Update () {
		this.age += Time.deltaTime;

		if (Application.loadedLevelName == Constants.LEVEL_MAIN_MENU && this.age > this.interval) {
			this.age = 0;
			this.MayShowInterstitial ();
		}
	}

	private void OnLevelWasLoaded (int level) {
		this.age = 0;
	}

	public void Cache () {
		Singelton<ChartboostController>.Instance.CacheInterstitial ();
		Singelton<AdMobController>.Instance.CacheInterstitial ();
	}

	public bool MayShowInterstitial () {
		this.tick++;
		var result = false;

		// Example: modulus 3 and skip 1 try on ticks 1, 4 and 7. The second try reaches the other
		// provider because ShowInterstitial already advanced index.
		if (this.tick % this.modulus == this.skip) {
			if (!result) {
				result |= this.ShowInterstitial ();
			}

			if (!result) {
				result |= this.ShowInterstitial ();
			}
		}

		return result;
	}

	public bool ShowInterstitial () {
		var ad = this.Select (this.index++);

		if (ad.HasCachedInterstitial ()) {
			ad.ShowInterstitial ();
			return true;
		} else {
			ad.CacheInterstitial ();
		}

		return false;
	}

	private DisplayableAd Select (int index) {
		// Even indices pick Chartboost and odd ones AdMob.
		if (index % 2 == 0) {
			return Singelton<ChartboostController>.Instance;
		} else {
			return Singelton<AdMobController>.Instance;
		}
	}
}
