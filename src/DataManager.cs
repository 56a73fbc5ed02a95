/*
 * Keeps saved progress and settings in memory, writing each one through to SPlayerPrefs, alongside
 * per-session flags. Init constructs the object and Load reads each saved value with its default,
 * then splits the Levels text resource into the level list. After that, reads come from memory and
 * each setter stores its value at once. The sound and music setters also raise events, and
 * TouchesEnabled works on the EventSystem last cached by UpdateEventSystem.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Game data shared by all scenes. Created once by Init in the splash scene; saved values go
/// through SPlayerPrefs and are written again by each setter.
/// </summary>
public class DataManager
{
    public static DataManager instance;

    /// <summary>
    /// OnSoundMuteChanged carries no value, while OnMusicMute passes the new mute state; each fires
    /// only from its setter and only when something is subscribed.
    /// </summary>
    public static event Action OnSoundMuteChanged;
    public static event Action<bool> OnMusicMute;

    /// <summary>
    /// Sets the number of weapon slots, which is the length of both the default owned list and the
    /// cost string.
    /// </summary>
    const int kGunsCount = 80;

    /// <summary>
    /// Storage keys for SPlayerPrefs; renaming one makes Load fall back to its default value.
    /// </summary>
    const string kCurCoins = "CurCoins";
    const string kCurSkin = "CurSkin";
    const string kAllGuns = "AllGuns";
    const string kGiftFree = "GiftFree";
    const string kCurChallengeLvl = "CurChallengeLvl";
    const string kSoundMute = "SoundMute";
    const string kMusicMute = "MusicMute";
    const string kNotifyMute = "NotifyMute";
    const string kReviewLevel1Showed = "ReviewLevel1Showed";
    const string kReviewLevel2Showed = "ReviewLevel2Showed";

    // session state
    public int curLvl = 1;
    public bool gameWin;
    public int levelFailed;
    public bool afterGame;
    public bool showTutor;
    public float gameMusicSeconds;
    public bool userFBLogged;
    public bool userPaying;

    // the native review is asked once each of these stages is reached
    public int reviewLevel1 = 5;
    public int reviewLevel2 = 15;

    public string[] GameLevels;
    /// <summary>
    /// Field initializers run in the constructor, so the offers are read before Load.
    /// </summary>
    public List<Hashtable> SpecialOffer = SpecialOffers.readOffers();

    /// <summary>
    /// One cost per weapon slot: 0-15 cost 250, 16-31 cost 1000, 32-47 are bought with videos
    /// and 48-79 are won from bosses, so both of those groups cost 0.
    /// </summary>
    public string GUN_COST = BuildGunCost();

    // coins given by each coin in-app, by index
    public List<int> allCoinsAmmount = new List<int> { 500, 1200, 2500, 6500 };

    public int IAPCheckStrengthDroid = (int)InAppVerifier.VerificationStrenght.ReceiptVerify;

    /// <summary>
    /// These hold the saved values only after Load has run.
    /// </summary>
    private int _curCoins;
    private int _curSkin;
    private List<int> _allGuns;
    private int _giftFree;
    private int _curChallengeLvl;
    private bool _soundMute;
    private bool _musicMute;
    private bool _notifyMute;
    private bool _reviewLevel1Showed;
    private bool _reviewLevel2Showed;

    private EventSystem eventSystem;

    public static void Init()
    {
        instance = new DataManager();
        // Load must follow construction; calling Init again replaces the instance and reloads from
        // storage.
        instance.Load();
    }

    void Load()
    {
        _curCoins = SPlayerPrefs.GetInt(kCurCoins, 0);
        _curSkin = SPlayerPrefs.GetInt(kCurSkin, 0);
        _allGuns = SPlayerPrefs.GetIntArray(kAllGuns, DefaultGuns());
        _giftFree = SPlayerPrefs.GetInt(kGiftFree, 0);
        // The challenge level starts at 1, while every other saved value defaults to 0 or false.
        _curChallengeLvl = SPlayerPrefs.GetInt(kCurChallengeLvl, 1);
        _soundMute = SPlayerPrefs.GetBool(kSoundMute, false);
        _musicMute = SPlayerPrefs.GetBool(kMusicMute, false);
        _notifyMute = SPlayerPrefs.GetBool(kNotifyMute, false);
        _reviewLevel1Showed = SPlayerPrefs.GetBool(kReviewLevel1Showed, false);
        _reviewLevel2Showed = SPlayerPrefs.GetBool(kReviewLevel2Showed, false);

        TextAsset levels = (TextAsset)Resources.Load("Levels", typeof(TextAsset));
        // Splitting on both CR and LF with empty entries removed keeps CRLF endings and blank
        // lines out, so a, CR LF, b, LF, LF gives two levels; if the Levels resource is missing,
        // levels is null and this line throws.
        GameLevels = levels.text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
    }

    // only the first weapon is owned at the start
    static string DefaultGuns()
    {
        // Starts with "1" and appends ",0" 79 times, giving 80 entries.
        string s = "1";
        for (int i = 1; i < kGunsCount; i++)
        {
            s += ",0";
        }
        return s;
    }

    static string BuildGunCost()
    {
        string s = string.Empty;
        for (int i = 0; i < kGunsCount; i++)
        {
            // Index 0-15 costs 250 and 16-31 costs 1000, and every later slot stays 0: index 20
            // gives 1000 and index 40 gives 0. Only the first entry has no leading comma.
            int cost = 0;
            if (i < 16)
            {
                cost = 250;
            }
            else if (i < 32)
            {
                cost = 1000;
            }
            s += (i == 0) ? cost.ToString() : "," + cost;
        }
        return s;
    }

    #region Saved data

    public int curCoins
    {
        get { return _curCoins; }
        set
        {
            // Every setter writes through at once, so each assignment costs one storage write.
            _curCoins = value;
            SPlayerPrefs.SetInt(kCurCoins, value);
        }
    }

    public int curSkin
    {
        get { return _curSkin; }
        set
        {
            _curSkin = value;
            SPlayerPrefs.SetInt(kCurSkin, value);
        }
    }

    /// <summary>
    /// One entry per weapon slot, 1 = owned. Change the returned list and assign it back to
    /// save it.
    /// </summary>
    public List<int> allGuns
    {
        get { return _allGuns; }
        set
        {
            _allGuns = value;
            SPlayerPrefs.SetIntArray(kAllGuns, value);
        }
    }

    public int giftFree
    {
        get { return _giftFree; }
        set
        {
            _giftFree = value;
            SPlayerPrefs.SetInt(kGiftFree, value);
        }
    }

    public int curChallengeLvl
    {
        get { return _curChallengeLvl; }
        set
        {
            _curChallengeLvl = value;
            SPlayerPrefs.SetInt(kCurChallengeLvl, value);
        }
    }

    public bool soundMute
    {
        get { return _soundMute; }
        set
        {
            _soundMute = value;
            SPlayerPrefs.SetBool(kSoundMute, value);

            if (OnSoundMuteChanged != null)
                OnSoundMuteChanged();
        }
    }

    public bool musicMute
    {
        get { return _musicMute; }
        set
        {
            _musicMute = value;
            SPlayerPrefs.SetBool(kMusicMute, value);

            if (OnMusicMute != null)
                OnMusicMute(value);
        }
    }

    public bool notifyMute
    {
        get { return _notifyMute; }
        set
        {
            _notifyMute = value;
            SPlayerPrefs.SetBool(kNotifyMute, value);
        }
    }

    public bool reviewLevel1Showed
    {
        get { return _reviewLevel1Showed; }
        set
        {
            _reviewLevel1Showed = value;
            SPlayerPrefs.SetBool(kReviewLevel1Showed, value);
        }
    }

    public bool reviewLevel2Showed
    {
        get { return _reviewLevel2Showed; }
        set
        {
            _reviewLevel2Showed = value;
            SPlayerPrefs.SetBool(kReviewLevel2Showed, value);
        }
    }

    #endregion

    #region Touches

    /// <summary>
    /// Turns the scene's EventSystem on or off; call UpdateEventSystem after a scene loads.
    /// </summary>
    public bool TouchesEnabled
    {
        get { return eventSystem.enabled; }
        set { eventSystem.enabled = value; }
    }

    public void UpdateEventSystem()
    {
        // Caches whichever EventSystem is current at the time of the call.
        eventSystem = EventSystem.current;
    }

    #endregion

    #region Analytics, review, scores

    public void LogEvent(string key)
    {
        BaseService.LogEvent(key);
    }

    public void LogEventWithParams(string key, string param)
    {
        // Key and param are joined with no separator, so "Level" and "5" log as Event: Level5.
        BaseService.LogEvent(key + param);
    }

    /// <summary>
    /// Opens the store page so the player can rate the game.
    /// </summary>
    public void MakeReview()
    {
        Debug.Log("Review: open store page");
        // Written to plain PlayerPrefs rather than SPlayerPrefs, because
        // BaseService.isShowRatePopup checks PlayerPrefs.HasKey("Rated"); once this is set, the
        // rate popup is no longer offered.
        PlayerPrefs.SetInt("Rated", 1);
    }

    public void MakeNativeReview()
    {
        Debug.Log("Review: ask native review");
        LogEvent("NativeReviewRequested");
    }

    public void UpdateScores()
    {
        Debug.Log("Scores: post level " + curLvl);
    }

    #endregion
}
