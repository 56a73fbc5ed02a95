using UnityEngine;

/// <summary>
/// Game-side entry for analytics events and ads. Banners and interstitials only show while the
/// player has not bought ad removal ("RemoveAds", "Premium" or "UnlockAll").
/// </summary>
public class BaseService : MonoBehaviour
{
    public static BaseService _instance;
    public static bool isLog = true;

    public bool isHaveAds = true;

    /// <summary>
    /// 0: Admob
    /// 1: FAN
    /// </summary>
    [SerializeField] int adsMode;

    // games finished this run; the rate popup is offered on every third
    int finishedGames;

    void Awake()
    {
        _instance = this;
        isHaveAds = !IsAdsBought();
    }

    void Start()
    {
        AdsController.instance.SetModeActive(adsMode);

        if (IsAdsAllowed())
        {
            AdsController.instance.LoadInterstitial();
        }
    }

    void OnEnable()
    {
        AdsController.OnInterstitialOpening += InterstitialOpening;
        AdsController.OnInterstitialClosed += InterstitialClosed;
        InAppManager.OnBoughtAds += AdsBought;
    }

    void OnDisable()
    {
        AdsController.OnInterstitialOpening -= InterstitialOpening;
        AdsController.OnInterstitialClosed -= InterstitialClosed;
        InAppManager.OnBoughtAds -= AdsBought;
    }

    public static void LogEvent(string eventName)
    {
        if (isLog)
        {
            Debug.Log("Event: " + eventName);
        }
    }

    /// <summary>
    /// isBanner shows (or with isShow false hides) the banner, otherwise an interstitial is
    /// shown. Once ads are bought the banner is hidden and nothing is shown.
    /// </summary>
    public void ShowAds(bool isBanner, bool isShow = true, bool isRewardVideo = false)
    {
        if (isRewardVideo)
        {
            ShowRewardVideo();
            return;
        }

        if (!IsAdsAllowed())
        {
            AdsController.instance.HideBanner();
            return;
        }

        if (isBanner)
        {
            if (isShow)
            {
                AdsController.instance.ShowBanner();
                if (adsMode == 1)
                {
                    AdsFANScript.instance.ShowBanner();
                }
            }
            else
            {
                AdsController.instance.HideBanner();
            }
        }
        else if (isShow)
        {
            AdsController.instance.ShowInterstitial();
        }
    }

    public void ShowRewardVideo()
    {
        AdsController.instance.ShowRewardVideo();
    }

    /// <summary>
    /// Called once per return to the menu; true on every third finished game until the player
    /// has rated.
    /// </summary>
    public bool isShowRatePopup()
    {
        finishedGames++;

        if (PlayerPrefs.HasKey("Rated"))
        {
            return false;
        }

        return finishedGames % 3 == 0;
    }

    bool IsAdsBought()
    {
        return PlayerPrefs.HasKey("RemoveAds") || PlayerPrefs.HasKey("Premium") || PlayerPrefs.HasKey("UnlockAll");
    }

    bool IsAdsAllowed()
    {
        return isHaveAds && !IsAdsBought();
    }

    // a verified no-ads in-app removes the ads as the store's RemoveAds does
    void AdsBought()
    {
        PlayerPrefs.SetString("RemoveAds", "true");
        ShowAds(true);
    }

    void InterstitialOpening()
    {
        LogEvent("InterstitialOpening");
    }

    void InterstitialClosed()
    {
        LogEvent("InterstitialClosed");
    }
}
