/*
 * Wraps Google Mobile Ads banner, interstitial and rewarded-video calls in one persistent object
 * and reports load, open, close and reward events to AdsController.instance. Awake fills in the ad
 * unit ids and starts the first rewarded load. Each load creates a fresh ad object and attaches
 * its handlers. A load callback sets isLoadedInterstitial, a show clears it, and closing an
 * interstitial starts the next load. Banner display relies on flags shared with the controller and
 * the FAN script, so only one network's banner is shown at a time.
 */
using UnityEngine;
using GoogleMobileAds.Api;

using FAN = AudienceNetwork;

public class AdsAdmobScript : MonoBehaviour
{
    /// <summary>
    /// Assigned only by the first copy to reach Awake; AdsController calls through it.
    /// </summary>
    public static AdsAdmobScript instance;
    InterstitialAd interstitialAdView;
    BannerView bannerAdView;
    RewardBasedVideoAd _rewardedAds;

    AdRequest request;
    string idBanner = string.Empty;
    string idInterstitial = string.Empty;
    string idRewared = string.Empty;

    bool isLog;

    /// <summary>
    /// True only from interstitial_AdLoaded until the next ShowInterstitial or LoadInterstitial;
    /// AdsController reads it to decide which network to show.
    /// </summary>
    internal bool isLoadedInterstitial;
    void Awake()
    {
        // A duplicate destroys itself before touching instance, so the first copy keeps its ad
        // objects across scene loads.
        if (instance)
        {
            DestroyImmediate(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        instance = this;
        isLog = AdsController.isLog;

        idRewared= "YOUR_ADMOB_REWARDED_AD_UNIT_ID";
        // LoadRewardedVideo passes idRewared to the load request, so the id must be assigned
        // before this call.
        LoadRewardedVideo();
        // Fallback ids used when none have been set; a later SetId call replaces them for
        // subsequent loads.
        if (string.IsNullOrEmpty(idBanner) || string.IsNullOrEmpty(idInterstitial))
        {
            
            SetId("YOUR_ADMOB_BANNER_AD_UNIT_ID", "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID");
        }
    }

    void OnApplicationQuit()
    {
        if (interstitialAdView != null)
        {
            interstitialAdView.Destroy();
        }
        if (bannerAdView != null)
        {
            bannerAdView.Destroy();
        }
    }

    public void SetId(string _banner, string _inters)
    {
        if (isLog)
        {
            Debug.Log("Ads Admob banner: " + _banner + " | inters: " + _inters);
        }
        idBanner = _banner;
        idInterstitial = _inters;
    }

    public void LoadInterstitial()
    {
        if (isLog)
        {
            Debug.Log("Ads Admob load inters");
        }
        // Cleared first, so a ShowInterstitial call made before the new ad's OnAdLoaded takes the
        // reload branch and does not show an ad that has not finished loading.
        isLoadedInterstitial = false;
        // Every call builds a new InterstitialAd; the previous one is destroyed and the handlers
        // are attached only to the new one.
        if (interstitialAdView != null)
        {
            interstitialAdView.Destroy();
        }

        interstitialAdView = new InterstitialAd(idInterstitial);
        interstitialAdView.OnAdLoaded += interstitial_AdLoaded;
        interstitialAdView.OnAdClosed += interstitial_AdClosed;
        interstitialAdView.OnAdOpening += interstitial_OnAdOpening;
        request = new AdRequest.Builder().Build();

        interstitialAdView.LoadAd(request);
    }

    public void ShowInterstitial()
    {
        if (isLog)
        {
            Debug.Log("Ads Admob show inters");
        }
        if (isLoadedInterstitial)
        {
            interstitialAdView.Show();
            // Cleared so the same ad is not shown twice; the next ad comes from the reload in
            // interstitial_AdClosed.
            isLoadedInterstitial = false;
        }
        else
        {
            // No loaded ad: this call only starts a load and shows nothing.
            LoadInterstitial();
        }
    }

    void interstitial_OnAdOpening(object sender, System.EventArgs e)
    {
        AdsController.instance._OnInterstitialOpenning();
    }


    void interstitial_AdClosed(object sender, System.EventArgs e)
    {
        // Starts loading the next ad before the controller is told the current one closed.
        LoadInterstitial();
        AdsController.instance._OnInterstitialClosed();
    }

    void interstitial_AdLoaded(object sender, System.EventArgs e)
    {
        // Set before notifying the controller, because _OnInterstitialLoaded checks this flag
        // before it shows the ad.
        isLoadedInterstitial = true;
        AdsController.instance._OnInterstitialLoaded();
    }

    public void ShowBanner()
    {
        if (isLog)
        {
            Debug.Log("Ads Admob show banner");
        }
        // The old banner is destroyed, and a new bottom SmartBanner with new handlers replaces it
        // on every call.
        if (bannerAdView != null)
        {
            bannerAdView.Destroy();
        }
        bannerAdView = new BannerView(idBanner, AdSize.SmartBanner, AdPosition.Bottom);
        request = new AdRequest.Builder().Build();
        bannerAdView.OnAdLoaded += bannerAdView_OnAdLoaded;
        bannerAdView.OnAdFailedToLoad += bannerAdView_OnAdFailedToLoad;
        bannerAdView.OnAdOpening += bannerAdView_OnAdOpening;

        bannerAdView.LoadAd(request);
    }

    public void HideBanner()
    {
        if (isLog)
        {
            Debug.Log("Ads Admob hide banner");
        }
        if (bannerAdView != null)
        {
            // The controller's Admob flag is cleared only when a banner object exists.
            AdsController.instance.isShowBannerAdmob = false;
            bannerAdView.Hide();
        }
    }

    void bannerAdView_OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {

        AdsController.instance.isShowBannerAdmob = false;
        AdsController.instance._OnBannerLoadFailed();
        Debug.Log("BannerLoadFail");
    }


    void bannerAdView_OnAdLoaded(object sender, System.EventArgs args)
    {

        // Loading is asynchronous, so the controller's wish is rechecked here. If HideBanner ran
        // in the meantime, the banner is hidden. If FAN is already showing its banner, this one
        // stays loaded but is not shown.
        if (AdsController.instance.isShowBanner)
        {
            if (!AdsController.instance.isShowBannerFAN)
            {
                AdsController.instance.isShowBannerAdmob = true;
                bannerAdView.Show();
            }
            Debug.Log("BannerLoadSuc");
        }
        else
        {
    
            bannerAdView.Hide();
            Debug.Log("BannerLoadFail1");
        }
    }

    void bannerAdView_OnAdOpening(object sender, System.EventArgs e)
    {

    }


    void LoadRewardedVideo()
    {
        if (isLog)
        {
            Debug.Log("Ads Admob load rewarded");
        }
        // Handlers are attached only once because RewardBasedVideoAd.Instance is shared.
        // Subscribing on every reload would run each handler once per subscription.
        if (_rewardedAds == null)
        {
            _rewardedAds = RewardBasedVideoAd.Instance;
            _rewardedAds.OnAdRewarded += _rewardedAds_OnAdRewarded;
            _rewardedAds.OnAdLoaded += _rewardedAds_OnAdLoaded;
            _rewardedAds.OnAdFailedToLoad += _rewardedAds_OnAdFailedToLoad;
        }


        request = new AdRequest.Builder().Build();
        _rewardedAds.LoadAd(request, idRewared);
    }

    void _rewardedAds_OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        if (isLog)
        {
            Debug.Log("Ads Admob load failed rewarded");
        }
    }

    void _rewardedAds_OnAdLoaded(object sender, System.EventArgs e)
    {
        if (isLog)
        {
            Debug.Log("Ads Admob loaded rewarded");
        }
    }

    /// <summary>
    /// The only place a finished rewarded video is reported to AdsController.
    /// </summary>
    void _rewardedAds_OnAdRewarded(object sender, Reward e)
    {
        if (isLog)
        {
            Debug.Log("Ads Admob video completed");
        }

        AdsController.instance._OnRewardedVideoComplete();
    }

    internal void ShowRewardedVideo()
    {
        if (isLog)
        {
            Debug.Log("Ads Admob show rewarded");
        }
        // When no video is ready, this call only starts a load, and the caller gets no video this
        // time.
        if (_rewardedAds.IsLoaded())
        {
            _rewardedAds.Show();
        }
        else
        {
            LoadRewardedVideo();
        }
    }
}
