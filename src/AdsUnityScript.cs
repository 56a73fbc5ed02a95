/*
 * Wraps Unity Ads for one rewarded placement. Awake keeps a single instance alive across scene
 * loads and initializes the service, ShowRewardedVideoAds plays the placement, and only a fully
 * watched video is passed on to AdsController.
 */
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Unity Ads wrapper for the rewarded video; a fully watched video is reported to
/// AdsController.
/// </summary>
public class AdsUnityScript : MonoBehaviour
{
    public static AdsUnityScript instance;

    string gameId = "YOUR_UNITY_ADS_GAME_ID";
    string rewardedPlacementId = "rewardedVideo";

    void Awake()
    {
        // A later copy destroys its own object at once, so instance stays the first one.
        if (instance)
        {
            DestroyImmediate(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        instance = this;

        Advertisement.Initialize(gameId);
    }

    public bool IsUnityRewardAdsReady()
    {
        return Advertisement.IsReady(rewardedPlacementId);
    }

    public void ShowRewardedVideoAds()
    {
        Advertisement.Show(rewardedPlacementId, new ShowOptions { resultCallback = HandleShowResult });
    }

    void HandleShowResult(ShowResult result)
    {
        // Skipped or failed videos give no reward.
        if (result == ShowResult.Finished)
        {
            AdsController.instance._OnRewardedVideoComplete();
        }
    }
}
