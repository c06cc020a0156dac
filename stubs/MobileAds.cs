// Stand-in for the Google Mobile Ads plug-in (not the plug-in): there is no ad service or network here, so
// ads load at once, a shown interstitial stays on screen until the user closes it, and destroying one takes it
// off the screen. The host shows the latest banner and interstitial.
using System;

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
    public bool loaded, showing, destroyed;
    public int shown;
    public event EventHandler<EventArgs> OnAdClosed;

    public InterstitialAd(string adUnitId) => last = this;

    public void LoadAd(AdRequest request) => loaded = !destroyed;
    public bool IsLoaded() => loaded;

    public void Show()
    {
        if (loaded && !showing)
        {
            shown++;
            showing = true;
        }
    }

    /// <summary>The user closes the ad on screen.</summary>
    public void Close()
    {
        if (showing)
        {
            showing = false;
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public void Destroy()
    {
        destroyed = true;
        loaded = showing = false;
    }
}
