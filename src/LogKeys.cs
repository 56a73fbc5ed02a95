using UnityEngine;

/// <summary>
/// Event key names. Keys ending in "_" are prefixes that get a suffix appended, as in the
/// OfferBuyComplete example below. The fields are static but not readonly, so they can be
/// reassigned at runtime.
/// </summary>
class LogKeys
{
    /// <summary>
    /// Just a simple arcade play.
    /// </summary>
    public static string ArcadeModeRun =  "ArcadeModePressed" ;

    public static string ChallengeModeRun = "ChallengeModePressed_";
    
    public static string ConnectToFBPressed = "ConnectToFBPressed";
    public static string DisconnectFBPressed = "DisconnectFBPressed";

    /// <summary>
    /// Turn on push notification on the settings screen.
    /// </summary>
    public static string NotificationsOnPressed = "NotificationsOnPressed";
    /// <summary>
    /// Turn off push notification on the settings screen.
    /// </summary>
    public static string NotificationsOffPressed = "NotificationsOffPressed";

    /// <summary>
    /// Video add has been fully watched.
    /// </summary>
    public static string WatchedVideo = "WatchedVideo_";

    public static string CoinsAddPressed = "CoinsAddPressed" ;

    /// <summary>
    /// A new style for a weapon has been buyed with the coins.
    /// </summary>
    public static string CoinsBuyComplete = "CoinsBuyComplete_" ;
    public static string GunBuyComplete= "GunBuyComplete_" ;
    public static string GunPlay = "GunPlay_" ;

    public static string GunsShopPressed = "GunsShopPressed";

    public static string SettingsBtnPressed = "SettingsBtnPressed";

    public static string HowToPlayPressed = "HowToPlayPressed";

    public static string FreeGiftPressed = "FreeGiftPressed";


    public static string CupBtnPressed = "CupBtnPressed";

    /// <summary>
    /// Player wants set the review.
    /// </summary>
    public static string ReviewPressed = "ReviewPressed";

    public static string SkipPressed = "SkipPressed";

    public static string SharingComplete = "SharingComplete_";
    public static string SharingPressed = "SharingPressed";

    public static string ContinueComplete = "ContinueComplete_";


    public static string GameOver = "GameOver_";
    /// <summary>
    /// Bought special offer with some weapon. Counter name like "OfferBuyComplete_Weapon_SuperRareLaser".
    /// </summary>
    public static string OfferBuyComplete = "OfferBuyComplete_";


    /// <summary>
    /// Bought "NO ADS".
    /// </summary>
    public static string AdsBuyComplete = "AdsBuyComplete";


    public static string GameScore = "GameScore_";

}
