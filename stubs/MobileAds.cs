// Stand-in for the Google Mobile Ads plug-in (not the plug-in): there is no ad service or network here, so
// ads load at once and showing one only counts it. The host shows the latest banner and interstitial.
namespace GoogleMobileAds.Api;

public static class MobileAds
{
    public static string appId;
    public static void Initialize(string appId) => MobileAds.appId = appId;
}

public enum AdPosition { Top, Bottom }

public class AdSize
{
    public static readonly AdSize Banner = new AdSize();
}

public class AdRequest
{
    public class Builder
    {
        public AdRequest Build() => new AdRequest();
    }
}

public class BannerView
{
    public static BannerView last;
    public readonly AdPosition position;
    public bool loaded;

    public BannerView(string adUnitId, AdSize adSize, AdPosition position)
    {
        this.position = position;
        last = this;
    }

    public void LoadAd(AdRequest request) => loaded = true;
}

public class InterstitialAd
{
    public static InterstitialAd last;
    public bool loaded, destroyed;
    public int shown;

    public InterstitialAd(string adUnitId) => last = this;

    public void LoadAd(AdRequest request) => loaded = !destroyed;
    public bool IsLoaded() => loaded;
    public void Show() => shown += loaded ? 1 : 0;

    public void Destroy()
    {
        destroyed = true;
        loaded = false;
    }
}
