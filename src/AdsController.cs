/*
 * Coordinates the ad networks as a persistent singleton. It routes interstitial loads and shows to
 * Admob, or to both FAN and Admob, depending on _modeId. It holds the banner flags that both
 * network scripts read and write so that two banners are not shown at once. Network callbacks
 * arrive through the underscore-prefixed methods and are passed on to the static events and to
 * SpashController.isViewedAds. Banner requests go only to Admob, while a hide request goes to both
 * networks.
 */
using UnityEngine;

public class AdsController : MonoBehaviour
{
    /// <summary>
    /// Static events, so listeners need no instance reference; each is raised with ?. and works
    /// when nobody has subscribed.
    /// </summary>
    public delegate void InterstitialEvent();
    public static event InterstitialEvent OnInterstitialOpening;
    public static event InterstitialEvent OnInterstitialClosed;
    public static event InterstitialEvent OnRewardedVideoComplete;

    public static AdsController instance;
    /// <summary>
    /// isShowBanner records whether a banner is wanted. isShowBannerAdmob and isShowBannerFAN,
    /// written by the network scripts, record which network is actually displaying one.
    /// </summary>
    internal bool isShowBanner;
    internal bool isShowBannerAdmob, isShowBannerFAN, isShowBannerMediation;
    internal bool isShowInterstitial, isLoadedInterstitial, isClickedAds;

    /// <summary>
    /// Read by AdsAdmobScript in its Awake and set to true again in this Awake.
    /// </summary>
    public static bool isLog = true;

    /// <summary>
    /// 0: Admob
    /// 1: FAN
    /// </summary>
    int _modeId;

    void Awake()
    {
        if (instance)
        {
            DestroyImmediate(this.gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        instance = this;
        isLog = true;
    }

    /// <summary>
    /// Any int is stored. Values other than 0 and 1 make the interstitial and rewarded-video
    /// methods do nothing.
    /// </summary>
    internal void SetModeActive(int _modeActive)
    {
        _modeId = _modeActive;

        if (isLog)
        {
            Debug.Log("AAAA modeAdsmeidation=" + _modeId);
        }
    }

    #region banner
    internal void ShowBanner()
    {
        if (isLog)
        {
            Debug.Log("AAAA call show banner " + _modeId);
        }

        // All display flags are reset so stale flags from an earlier banner cannot stop the new
        // one, because bannerAdView_OnAdLoaded checks isShowBannerFAN.
        isShowBannerAdmob = false;
        isShowBannerFAN = false;
        isShowBannerMediation = false;
        isShowBanner = true;

        if (isLog)
        {
            Debug.Log("AAAA load only Admob");
        }
        // Only Admob is asked for a banner, whatever _modeId holds.
        AdsAdmobScript.instance.ShowBanner();
    }

    internal void HideBanner()
    {
        if (isLog)
        {
            Debug.Log("AAAA call hide banner " + _modeId);
        }
        // Cleared before hiding, so a banner whose load finishes later sees isShowBanner false and
        // is not shown.
        isShowBanner = false;

        // Both networks are hidden because either one may be displaying.
        AdsFANScript.instance.HideBanner();
        AdsAdmobScript.instance.HideBanner();
    }

    #region _OnEvents

    internal void _OnBannerLoadFailed()
    {
    }

    internal void _OnBannerClicked()
    {
        isClickedAds = true;
    }
    #endregion
    #endregion

    #region inter
    /// <summary>
    /// 0: Admob
    /// 1: FAN
    /// </summary>
    internal void LoadInterstitial(bool isShowNow = false)
    {
        isClickedAds = false;
        // When true, _OnInterstitialLoaded shows the ad as soon as a load completes.
        isShowInterstitial = isShowNow;
        if (isLog)
        {
            Debug.Log("AAAA call load inter " + _modeId);
        }
        if (_modeId == 0)
        {
            AdsAdmobScript.instance.LoadInterstitial();
        }
        else if (_modeId == 1)
        {
            // In mode 1, each network loads only if it has no ready ad. This matters because each
            // LoadInterstitial discards the existing ad.
            if (!AdsFANScript.instance.isLoadedInterstitial)
            {
                AdsFANScript.instance.LoadInterstitial();

                if (isLog)
                {
                    Debug.Log("AAAA load inter FAN");
                }
            }
            if (!AdsAdmobScript.instance.isLoadedInterstitial)
            {
                AdsAdmobScript.instance.LoadInterstitial();

                if (isLog)
                {
                    Debug.Log("AAAA load inter Admob");
                }
            }

        }
        else
        {
            
        }
    }

    internal void ShowInterstitial()
    {
        if (isLog)
        {
            Debug.Log("AAAA Show inter ");
        }
        // Set by whichever network reports a load first; cleared here so the next call reloads
        // instead of showing again.
        if (isLoadedInterstitial)
        {
            isLoadedInterstitial = false;
            if (_modeId == 0)
            {
                AdsAdmobScript.instance.ShowInterstitial();
            }
            else if (_modeId == 1)
            {
                // FAN is preferred. For example, in mode 1 with FAN not loaded and Admob loaded, a
                // FAN load starts and the Admob ad is shown.
                if (AdsFANScript.instance.isLoadedInterstitial)
                {
                    AdsFANScript.instance.ShowInterstitial();
                    return;
                }
                else
                {
                    AdsFANScript.instance.LoadInterstitial();
                    if (AdsAdmobScript.instance.isLoadedInterstitial)
                    {
                        AdsAdmobScript.instance.ShowInterstitial();
                        return;
                    }
                    
                }
                // Reached only when neither network had a ready ad; an Admob load starts alongside
                // the FAN load.
                AdsAdmobScript.instance.LoadInterstitial();
            }
            else
            {
            }
        }
        else
        {
            // No load has been reported yet, so loading starts with isShowNow false and nothing is
            // shown until a later call.
            LoadInterstitial();
        }
    }

    #region _OnEvents
    internal void _OnInterstitialLoadFailed()
    {
        SpashController.isViewedAds = true;
    }

    /// <summary>
    /// On the show-now path, only the Admob ad is shown. If the callback came from FAN and Admob is
    /// not loaded, both flags are cleared and nothing is shown.
    /// </summary>
    internal void _OnInterstitialLoaded()
    {
        isLoadedInterstitial = true;
        if (isShowInterstitial)
        {
            isLoadedInterstitial = false;
            isShowInterstitial = false;

            if (AdsAdmobScript.instance.isLoadedInterstitial)
            {
                AdsAdmobScript.instance.ShowInterstitial();
            }
        }
    }

    internal void _OnInterstitialClosed()
    {
        SpashController.isViewedAds = true;
        OnInterstitialClosed?.Invoke();
    }

    internal void _OnInterstitialOpenning()
    {
        SpashController.isViewedAds = true;
        OnInterstitialOpening?.Invoke();
    }

    internal void _OnInterstitialClicked()
    {
        isClickedAds = true;
    }
    #endregion
    #endregion

    #region rewardvideo
    internal void ShowRewardVideo()
    {
        // Modes 0 and 1 both send rewarded video to AdsUnityScript.instance; other modes do
        // nothing.
        if (_modeId == 0 || _modeId == 1)
        {
            AdsUnityScript.instance.ShowRewardedVideoAds();
        }
    }

    #region _OnEvents

    internal void _OnRewardedVideoComplete()
    {
        OnRewardedVideoComplete?.Invoke();
    }
    #endregion
    #endregion

}
