// Stand-ins for the Chartboost and AdMob ad plugins: an interstitial is made ready by
// CacheInterstitial and used up when shown; showing only logs.
using UnityEngine;

public class InterstitialAd<T> : Singelton<T>, DisplayableAd where T : MonoBehaviour {
	bool cached;

	public void CacheInterstitial() { cached = true; }
	public bool HasCachedInterstitial() { return cached; }
	public void ShowInterstitial() {
		Debug.Log("ad: " + GetType().Name + " interstitial shown");
		cached = false;
	}
}

public class ChartboostController : InterstitialAd<ChartboostController> { }

public class AdMobController : InterstitialAd<AdMobController> { }
