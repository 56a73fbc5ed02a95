/*
 * Wraps Audience Network banners and interstitials in one persistent object, using lambda
 * callbacks that update AdsController's flags and notify it. A banner appears only when the
 * controller still wants one and Admob is not displaying one. The interstitial follows the same
 * pattern as the Admob wrapper: a load clears isLoadedInterstitial, the loaded callback sets it, a
 * show clears it, and a close starts the next load.
 */
using UnityEngine;

using FAN = AudienceNetwork;


public class AdsFANScript : MonoBehaviour
{
    public static AdsFANScript instance;

    private FAN.AdView adViewBanner;
    private FAN.InterstitialAd interstitialAd;


    string idFANBanner = string.Empty;
    string idFANInterstitial = string.Empty;

    /// <summary>
    /// Overwritten from BaseService.isLog in Awake.
    /// </summary>
    bool isLog = true;

    /// <summary>
    /// AdsController reads this to prefer FAN over Admob in mode 1.
    /// </summary>
    internal bool isLoadedInterstitial;
    void Awake()
    {
        if (instance)
        {
            DestroyImmediate(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        instance = this;
        isLog = BaseService.isLog;

        // Fallback placement ids used when none have been set; SetId replaces them for later
        // loads.
        if (string.IsNullOrEmpty(idFANBanner) || string.IsNullOrEmpty(idFANInterstitial))
        {
            if (isLog)
            {
                Debug.Log("AAAA Ads FAN auto update");
            }
            idFANBanner = "YOUR_FAN_BANNER_PLACEMENT_ID";
            idFANInterstitial = "YOUR_FAN_INTERSTITIAL_PLACEMENT_ID";
        }
    }

    public void SetId(string _banner, string _inters)
    {
        idFANBanner = _banner;
        idFANInterstitial = _inters;
    }

    internal void ShowBanner()
    {
        if (isLog)
        {
            Debug.Log("AAAA Ads FAN Show Banner");
        }
        // A 50-high banner is registered to this GameObject before its callbacks are assigned and
        // its load starts.
        adViewBanner = new FAN.AdView(idFANBanner, FAN.AdSize.BANNER_HEIGHT_50);

        adViewBanner.Register(gameObject);
        adViewBanner.AdViewDidLoad = (() => {
            if (isLog)
            {
                Debug.Log("AAAA Ads view loaded." + idFANBanner);
            }

            // The load is asynchronous, so the banner is shown only if a banner is still wanted
            // and Admob is not showing one. Setting isShowBannerFAN then keeps Admob's loaded
            // handler from showing its own banner.
            if (AdsController.instance.isShowBanner && !AdsController.instance.isShowBannerAdmob)
            {
                AdsController.instance.isShowBannerFAN = true;

                if (isLog)
                {
                    Debug.Log("AAAA show FAN banner" + (FAN.Utility.AdUtility.height() - 50));
                }

                // The y offset is AdUtility.height() minus the banner's 50, which places it at the
                // bottom edge; for example, a height of 800 gives 750.
                adViewBanner.Show(FAN.Utility.AdUtility.height() - 50);
            }

        });
        adViewBanner.AdViewDidFailWithError = ((string error) => {
            if (isLog)
            {
                Debug.Log("AAAA Ads view failed to load with error: " + error);
            }
            // A failed load clears the FAN flag, so a later Admob load may show its banner.
            AdsController.instance.isShowBannerFAN = false;
            AdsController.instance._OnBannerLoadFailed();
        });

        adViewBanner.AdViewWillLogImpression = (() => {
            if (isLog)
            {
                Debug.Log("AAAA Ads view logged impression.");
            }

        });

        adViewBanner.AdViewDidClick = (() => {
            if (isLog)
            {
                Debug.Log("AAAA Ads view clicked.");
           
            }
            AdsController.instance._OnBannerClicked();

        });

       

        adViewBanner.LoadAd();

    }

    internal void HideBanner()
    {
        if (isLog)
        {
            Debug.Log("AAAA Ads FAN Hide Banner");
        }
        if (adViewBanner != null)
        {
            // The view is disposed rather than hidden, so showing again requires a new ShowBanner
            // call, which builds a new view.
            adViewBanner.Dispose();
        }
    }

    internal void LoadInterstitial()
    {
        if (isLog)
        {
            Debug.Log("AAAA Ads FAN load inter");
        }
        // Cleared before the old ad is disposed, so ShowInterstitial reloads rather than shows
        // until the new ad reports loaded.
        isLoadedInterstitial = false;

        if (interstitialAd)
        {
            interstitialAd.Dispose();
        }
        interstitialAd = new FAN.InterstitialAd(idFANInterstitial);
        interstitialAd.Register(gameObject);

        interstitialAd.InterstitialAdDidLoad = (() => {
            if (isLog)
            {
                Debug.Log("AAAA Ads FAN loaded");
            }
            // Set before notifying, so the flag is already true while _OnInterstitialLoaded runs.
            isLoadedInterstitial = true;

            AdsController.instance._OnInterstitialLoaded();

        });

        interstitialAd.InterstitialAdDidFailWithError = ((string error) => {
            if (isLog)
            { 
                Debug.Log("AAAA Ads FAN inter fail " + error + idFANInterstitial);
            }
        });


        interstitialAd.InterstitialAdDidClick = (() => {
            AdsController.instance._OnInterstitialClicked();
        });

        interstitialAd.interstitialAdDidClose = (() => {

            // Starts the next load before the controller is told the ad closed.
            LoadInterstitial();
            AdsController.instance._OnInterstitialClosed();
        });

        interstitialAd.LoadAd();
    }

    internal void ShowInterstitial()
    {
        if (isLog)
        {
            Debug.Log("AAAA Ads FAN inter show");
        }
        if (isLoadedInterstitial)
        {
            // Cleared before Show, so a repeated call reloads instead of showing the same ad
            // again.
            isLoadedInterstitial = false;
            interstitialAd.Show();
        }
        else
        {
            LoadInterstitial();
        }
    }

    void OnApplicationQuit()
    {
        if (interstitialAd)
        {
            interstitialAd.Dispose();
        }
        if (adViewBanner)
        {
            adViewBanner.Dispose();
        }
    }
}
