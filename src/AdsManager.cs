using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// Requests one bottom banner and one interstitial when the scene starts.
/// </summary>
public class AdsManager : MonoBehaviour
{
    public string appID;
    [Space]
    public string bannerID;
    private BannerView myBanner;
    public string interstitialID;
    private InterstitialAd interstitial;

    void Start()
    {
        // Initialization runs before either request so both load against the configured app ID.
        MobileAds.Initialize(appID); // init your app with unique ID

        RequestBanner(bannerID); // request for a new banner ad object to be created
        RequestInterstitial(interstitialID);
    }

    private void RequestBanner(string _bannerID)
    {
        myBanner = new BannerView(_bannerID, AdSize.Banner, AdPosition.Bottom);
        AdRequest request = new AdRequest.Builder().Build();
        myBanner.LoadAd(request);
    }

    private void RequestInterstitial(string _interstitialID)
    {
        interstitial = new InterstitialAd(_interstitialID);
        // Destroyed once the user closes it, so a later call finds a destroyed ad.
        interstitial.OnAdClosed += (sender, args) => interstitial.Destroy();
        AdRequest request = new AdRequest.Builder().Build();
        interstitial.LoadAd(request);
    }

    /// <summary>
    /// Shows the interstitial only if it has finished loading.
    /// </summary>
    public void ShowInterstitial()
    {
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
        }
    }
}
