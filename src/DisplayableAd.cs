/// <summary>
/// Contract for an interstitial ad provider: cache one ahead of time, check that it is ready, then
/// show it.
/// </summary>
public interface DisplayableAd
{
    void CacheInterstitial();
    bool HasCachedInterstitial();
    void ShowInterstitial();
}
