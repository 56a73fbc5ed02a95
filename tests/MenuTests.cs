/*
 * Drives the running game through GameTest's Launch, Click, Wait and Restart, and checks
 * menu-level behaviour. This covers settings toggles and whether they persist, the back key, ad
 * placement, audio, UI animation, usage counters, rate and review prompts, and panels scaling in
 * and out. Assertions read game fields by name through Get, and log lines serve as the record of
 * events, ads and reviews. Restart is used to show that state survives a relaunch.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Settings, back button, ads, audio, UI animation, counters,
/// review and rate, panels.</summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// Source and Clip look up the live AudioController each call, so they see the current instance
    /// after a Restart.
    /// </summary>
    static AudioSource Source(string field) => Get<AudioSource>(AudioController.instance, field);

    static AudioClip Clip(string field) => Get<AudioClip>(AudioController.instance, field);

    /// <summary>
    /// The three slider knobs, in sound, music and vibration order.
    /// </summary>
    static Transform[] Knobs(SettingController s) => new[] { s.soundButtonImage, s.musicButtonImage, s.vibrationButtonImage };

    /// <summary>Loads scene 1 as Launch does, but stops before its scripts' Start.</summary>
    static void LoadMenuScene()
    {
        // Frames run only until the first one in which BaseService._instance exists. Unlike
        // Launch, this leaves room to set fields such as adsMode before anything reads them.
        Scenes.Register();
        Engine.Boot();
        while (BaseService._instance == null)
            Engine.Frame();
    }

    /// <summary>A knife on a knife, the continue popup cancelled, back in the menu.</summary>
    static void LoseStage()
    {
        // The wait gives the continue popup time to appear, then 2.5 s for the menu to return.
        // Click's result must start with "clicked", so a missing button fails right here.
        ThrowOntoKnife();
        Wait(1.2f);
        Assert.StartsWith("clicked", Click("GameController.CancelContinue"));
        Wait(2.5f);
    }

    [Fact]
    public void SettingsMoveIconsAndKnobsMuteTheSourcesAndAreKeptAfterARestart()
    {
        Launch();
        Sprite[] icons = Get<Sprite[]>(Menu, "settingsIcons");
        SettingController settings = SettingController._instance;

        // Opening settings shows the unmuted sound icon (index 0) and plays the pop-up clip.
        Click("StartUIController.SettingsBtnPressed");
        Assert.Same(icons[0], Get<Image>(Menu, "soundIcon").sprite);
        Assert.Same(Clip("popUpUpClip"), Source("soundSourceNormal").lastOneShot);

        // Each setting is toggled once, through both its icon handler and its knob handler.
        // Afterwards every icon shows its muted (odd-index) sprite and every knob sits at x = 79.
        foreach (string click in new[] { "StartUIController.SoundPressed", "SettingController.SoundMove", "StartUIController.MusicPressed",
            "SettingController.MusicMove", "StartUIController.NotifPressed", "SettingController.VibrationMove" })
            Click(click);
        Wait(0.2f);

        Assert.Same(icons[1], Get<Image>(Menu, "soundIcon").sprite);
        Assert.Same(icons[3], Get<Image>(Menu, "musicIcon").sprite);
        Assert.Same(icons[5], Get<Image>(Menu, "notifIcon").sprite);
        Assert.All(Knobs(settings), k => Assert.Equal(new Vector3(79, 0, 0), k.localPosition));
        Assert.Same(settings.vibrationBtnSprite[1], settings.vibrationButtonImage.GetComponent<Image>().sprite);
        Assert.False(Source("musicSource").isPlaying);
        // Clearing lastOneShot lets the later Null check prove that no effect played during a
        // whole round.
        Source("soundSourceNormal").lastOneShot = null;
        Click("StartUIController.PlayBtnSound");
        Play();
        LoseStage();
        Assert.Null(Source("soundSourceNormal").lastOneShot);

        // After Restart, the mute flags, vibration 0 and the knob positions come back from storage
        // rather than from defaults.
        Restart();

        Assert.True(Data.soundMute && Data.musicMute && Data.notifyMute);
        Assert.Equal(0, Menu.isVibration);
        Assert.All(Knobs(SettingController._instance), k => Assert.Equal(new Vector3(79, 0, 0), k.localPosition));
        Assert.False(Source("musicSource").isPlaying);
        Click("StartUIController.PlayBtnSound");
        Play();
        LoseStage();
        Assert.Null(Source("soundSourceNormal").lastOneShot);
    }

    [Fact]
    public void BackIsIgnoredInAGameClosesAnOpenWindowAndQuitsFromTheMenu()
    {
        Launch();
        Play();
        // Escape during play changes nothing: the game does not quit and the state stays Play.
        Engine.Key(KeyCode.Escape);
        Assert.False(Engine.HasQuit);
        Assert.Equal(GameController.GameState.Play, Game.gState);

        Restart();
        // With the settings window open, Escape only closes it and shows the main node; the next
        // Escape, from the bare menu, quits.
        Click("StartUIController.OpenWindow");
        Engine.Key(KeyCode.Escape);
        Assert.False(Engine.HasQuit);
        Assert.False(Get<GameObject>(Menu, "settingsNode").activeSelf);
        Assert.True(Get<GameObject>(Menu, "mainNiode").activeSelf);

        Engine.Key(KeyCode.Escape);
        Assert.True(Engine.HasQuit);
    }

    [Fact]
    public void BannerAtStartInterstitialAtGameOverVideosFromUnityAdsAndNoAdsOnceBought()
    {
        Launch();
        Assert.True(AdsController.instance.isShowBannerAdmob);
        Play();
        ThrowOntoKnife();
        Wait(1.2f);
        // Taking the continue offer plays the Unity Ads rewarded video, not the Admob one, and
        // shows no interstitial yet.
        Click("GameController.WatchSecondChanceRewardVideo");
        Wait(1);
        Assert.True(Logged("Unity Ads: showing rewardedVideo"));
        Assert.False(Logged("Admob: showing rewarded video"));
        Assert.False(Logged("Event: InterstitialOpening"));

        // A second knife hit after the continue ends the game, and an interstitial opens and
        // closes within a second.
        ThrowOntoKnife();
        Wait(1);
        Assert.True(Logged("Event: InterstitialOpening"));
        Assert.True(Logged("Event: InterstitialClosed"));

        // The RemoveAds pref is read on restart. It turns the banner off, and a full lost round
        // then logs no Admob show and no interstitial.
        PlayerPrefs.SetInt("RemoveAds", 1);
        log.Clear();
        Restart();
        Assert.False(AdsController.instance.isShowBannerAdmob);
        Play();
        LoseStage();
        Assert.DoesNotContain(log, l => l.StartsWith("Ads Admob show") || l == "Event: InterstitialOpening");
    }

    [Fact]
    public void InAdsMode1FanIsAskedForTheBannerAndShowsTheInterstitial()
    {
        LoadMenuScene();
        // adsMode is set before the scripts' Start runs; this is the reason LoadMenuScene stops
        // early.
        Set(BaseService._instance, "adsMode", 1);
        Wait(3);

        // In mode 1 the banner is requested through the FAN script, yet its view stays hidden. The
        // game-over interstitial also goes through FAN rather than Admob.
        Assert.True(Logged("AAAA Ads FAN Show Banner"));
        Assert.True(AdsController.instance.isShowBannerAdmob);
        Assert.False(Get<AudienceNetwork.AdView>(AdsFANScript.instance, "adViewBanner").IsVisible);
        Play();
        LoseStage();
        Assert.True(Logged("AAAA Ads FAN inter show"));
        Assert.False(Logged("Ads Admob show inters"));
        Assert.True(Logged("Event: InterstitialClosed"));
    }

    [Fact]
    public void TheMainThemePlaysEffectsPlayUnlessMutedAndQuickCoinsRaiseThePitch()
    {
        Launch();
        AudioSource music = Source("musicSource"), coin = Source("soundSourceCoin");
        // The main theme plays from launch. The play button, the stage start and the stage end
        // each leave their own one-shot clip.
        Assert.Same(Clip("mainTheme"), music.clip);
        Assert.True(music.isPlaying);
        Click("StartUIController.PlayBtnSound");
        Assert.Same(Clip("buttonClip"), Source("soundSourceNormal").lastOneShot);
        Play();
        Assert.Same(Clip("circleDownClip"), Source("soundSourceNormal").lastOneShot);
        LoseStage();
        Assert.Same(Clip("circleUpClip"), Source("soundSourceNormal").lastOneShot);

        // Setting giftFree to 1 makes the gift claimable at once. Its coin sounds raise the pitch
        // to 1.09, and 1.05 s into the next gift the pitch is back at 1.
        Data.giftFree = 1;
        Click("StartUIController.GetGift");
        Wait(2);
        Assert.Same(Clip("coinClip"), coin.lastOneShot);
        Assert.Equal(1.09f, coin.pitch, 3);
        Wait(1.2f);
        Data.giftFree = 1;
        Click("StartUIController.GetGift");
        Wait(1.05f);
        Assert.Equal(1f, coin.pitch, 3);

        // Muting sound silences effects but leaves the music volume at 1.
        Click("StartUIController.SoundPressed");
        Wait(2);
        Source("soundSourceNormal").lastOneShot = null;
        Click("StartUIController.PlayBtnSound");
        Play();
        LoseStage();
        Assert.Null(Source("soundSourceNormal").lastOneShot);
        Assert.Equal(1f, music.volume, 3);

        // a reloaded scene's own controller gives way to the one kept: one theme plays
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(1);
        Wait(3);
        Assert.Single(Object.FindObjectsOfType<AudioController>());
    }

    [Fact]
    public void TaggedNodesAnimator2dScaleOpenPressAndImageFramesAnimateOverTime()
    {
        LoadMenuScene();
        // The first tagged group holds the logo and the second holds the menu body.
        UIAnimController tags = Object.FindObjectOfType<UIAnimController>();
        RectTransform logo = tags.AnimNodes[0].nodes[0].node, menu = tags.AnimNodes[1].nodes[0].node;
        Engine.Frame();
        // One frame in, the logo still sits 300–399 units up; after 3 s it has slid to zero.
        Assert.InRange(logo.anchoredPosition.y, 300f, 399f);
        Wait(3);
        Assert.Equal(Vector2.zero, logo.anchoredPosition);
        Click("StartUIController.OpenLeaderBoard");
        // The leaderboard opens at scale 0.9 and reaches 1 within 0.3 s.
        Assert.Equal(0.9f, Menu.leaderBoard.localScale.x);
        Wait(0.3f);
        Assert.Equal(Vector3.one, Menu.leaderBoard.localScale);
        Play();
        // Starting play slides the menu group to y −1200, and losing brings it back to zero.
        Assert.Equal(new Vector2(0, -1200), menu.anchoredPosition);
        LoseStage();
        Assert.Equal(Vector2.zero, menu.anchoredPosition);

        Animator2d anim = Object.FindObjectOfType<Animator2d>();
        var rt = (RectTransform)anim.transform;
        // A linear 1 s move is about halfway at 0.5 s; the 48–53 range allows for frame steps.
        anim.MoveTo(new Vector3(100, 0, 0), 1, Easing.linear);
        Wait(0.5f);
        Assert.InRange(rt.anchoredPosition.x, 48f, 53f);
        Wait(0.5f);
        // MoveBy adds to the current position, so (100, 0) + (0, 40) ends at (100, 40). At half
        // time the test expects 9–12, about a quarter of the 40.
        anim.MoveBy(new Vector3(0, 40, 0), 0.5f, Easing.easeIn);
        Wait(0.25f);
        Assert.InRange(rt.anchoredPosition.y, 9f, 12f);
        Wait(0.25f);
        Assert.Equal(new Vector2(100, 40), rt.anchoredPosition);
        // Click passes its arguments on to Animator2d methods. ScaleTo 2 followed by ScaleBy
        // (1,1,1) gives 3, and ResizeTo 200×100 followed by ResizeBy (10, −10) gives 210×90.
        Click("Animator2d.ScaleTo", 2, 0.2f);
        anim.ResizeTo(new Size(200, 100), 0.2f);
        Click("Animator2d.FadeTo", 0.5f, 0.2f);
        Wait(0.2f);
        anim.ScaleBy(Vector3.one, 0.2f);
        anim.ResizeBy(new Size(10, -10), 0.2f);
        Wait(0.2f);
        Assert.Equal(new Vector3(3, 3, 3), rt.localScale);
        Assert.Equal(new Vector2(210, 90), rt.sizeDelta);
        Assert.Equal(0.5f, anim.GetComponent<Image>().color.a, 3);
        // MoveTo returns an id, and StopAnimation with that id freezes the node. A quarter of the
        // way from x 100 back to 0 leaves it near 75, and it stays there.
        int back = anim.MoveTo(Vector3.zero, 1);
        Wait(0.25f);
        anim.StopAnimation(back);
        Vector2 stopped = rt.anchoredPosition;
        Wait(0.5f);
        Assert.Equal(stopped, rt.anchoredPosition);
        Assert.InRange(stopped.x, 70f, 80f);

        Transform pressed = Get<Transform[]>(Object.FindObjectOfType<ScrollBtnScript>(), "objectsToScale")[0];
        // Pointer down shrinks the button's target to 0.9, and pointer up restores 1.
        Click("ScrollBtnScript.OnPointerDown", "press");
        Wait(0.15f);
        Assert.Equal(0.9f, pressed.localScale.x, 3);
        Click("ScrollBtnScript.OnPointerUp", "release");
        Wait(0.5f);
        Assert.Equal(1f, pressed.localScale.x, 3);

        ImageAnimScript frames = Object.FindObjectOfType<ImageAnimScript>();
        Sprite[] sprites = Get<Sprite[]>(frames, "animSprites");
        string shown = "";
        // shown records a frame index only when it changes. So "0123" proves the order and "30"
        // proves the loop wraps back to the first frame.
        for (int i = 0; i < 180; i++, Engine.Frame())
        {
            string index = Array.IndexOf(sprites, frames.GetComponent<SpriteRenderer>().sprite).ToString();
            if (!shown.EndsWith(index))
                shown += index;
        }
        Assert.Contains("0123", shown);
        Assert.Contains("30", shown);
    }

    [Fact]
    public void ImageFramesRunOnceAfterTheFirstStartAndGoOnAfterBeingHiddenOnTheLastFrame()
    {
        Launch();
        ImageAnimScript frames = Object.FindObjectOfType<ImageAnimScript>();
        Sprite[] sprites = Get<Sprite[]>(frames, "animSprites");
        int Index() => Array.IndexOf(sprites, frames.GetComponent<SpriteRenderer>().sprite);
        string Shown(int count)
        {
            string shown = "";
            for (int i = 0; i < count; i++, Engine.Frame())
                shown += Index();
            return shown;
        }
        // After the first start each sprite is held for two frames, and the run ends on 0 instead
        // of looping to 1, hence no "31".
        string run = Shown(120);
        Assert.Contains("1122330", run);
        Assert.DoesNotContain("31", run);

        // With randomSpr off, the object is hidden while on the last frame and shown again, and
        // the sequence restarts from 1.
        Set(frames, "randomSpr", false);
        while (Index() != 3)
            Engine.Frame();
        frames.gameObject.SetActive(false);
        frames.gameObject.SetActive(true);
        Assert.StartsWith("1122330", Shown(8));
    }

    [Fact]
    public void PlaysLoginsAndPlayClicksAreCountedAndGameEventsLogged()
    {
        Launch();
        // Played counts launches and is 1 after the first.
        Assert.Equal(1, PlayerPrefs.GetInt("Played"));
        // The three events first appear on clicks 9, 19 and 49 of this loop and stay logged from
        // then on.
        for (int clicks = 1; clicks <= 49; clicks++)
        {
            Click("StartUIController.OnPlayBtnClicked");
            Assert.Equal(clicks >= 9, Logged("Event: Clicked10times"));
            Assert.Equal(clicks >= 19, Logged("Event: Clicked20times"));
            Assert.Equal(clicks >= 49, Logged("Event: Clicked50times"));
        }
        Play();
        // The play event carries a 0 index and the game-over event a count of 1.
        Assert.True(Logged("Event: GunPlay_0"));
        LoseStage();
        Assert.True(Logged("Event: GameOver_1"));

        Restart();
        Assert.Equal(2, PlayerPrefs.GetInt("Played"));
        Assert.True(Logged("Event: Played 2 Times"));
        Assert.Equal(1, PlayerPrefs.GetInt("TimeLoggin"));
        // Moving DateLogin two hours back before the relaunch raises TimeLoggin to 2 and logs
        // Logged2days.
        PlayerPrefs.SetString("DateLogin", DateTime.Now.AddHours(-2).ToBinary().ToString());
        Restart();
        Assert.Equal(2, PlayerPrefs.GetInt("TimeLoggin"));
        Assert.True(Logged("Event: Logged2days"));
    }

    [Fact]
    public void TheRatePanelOpensAfterEveryThirdGameUntilRatedAndTheSecondKnifeAsksForAReview()
    {
        Launch();
        // The panel is hidden first, so that only a later reopen counts.
        Menu.ratePanel.gameObject.SetActive(false);
        for (int game = 1; game <= 3; game++)
        {
            Assert.False(Menu.ratePanel.gameObject.activeSelf);
            Play();
            LoseStage();
        }
        // The panel reopens after the third lost game.
        Assert.True(Menu.ratePanel.gameObject.activeSelf);

        Menu.ratePanel.gameObject.SetActive(false);
        // Once rated, three more games leave the panel closed.
        Click("StartUIController.RatePressed");
        Assert.True(Logged("Event: ReviewPressed"));
        Assert.True(Logged("Review: open store page"));
        for (int game = 1; game <= 3; game++)
        {
            Play();
            LoseStage();
        }
        Assert.False(Menu.ratePanel.gameObject.activeSelf);

        // 2000 coins cover both buys. The native review is asked once, on the first knife bought,
        // and not again on the second.
        Data.curCoins = 2000;
        Assert.False(Logged("Review: ask native review"));
        for (int knife = 1; knife <= 2; knife++)
        {
            Click("StartUIController.WeaponBtnPressed", knife);
            Click("StartUIController.BuyWeapon");
            Assert.Equal(1, log.Count(l => l == "Review: ask native review"));
        }
    }

    [Fact]
    public void AReviewIsAskedOncePerLevelMarkWhenTheMenuComesBackAfterAWin()
    {
        Launch();
        int asked = 0;
        // Each call fakes a win at the given level and returns to the menu. It then checks that
        // the review-ask count grew by one exactly when askedNow is true.
        void BackAfterWinAt(int level, bool askedNow)
        {
            Data.curLvl = level;
            Data.gameWin = true;
            Assert.StartsWith("clicked", Click("StartUIController.HideGame"));
            Wait(1.2f);
            Assert.Equal(askedNow ? ++asked : asked, log.Count(l => l == "Review: ask native review"));
        }

        // Level 4 is below the first mark and asks nothing, level 5 asks and sets the first flag,
        // level 6 asks nothing, and level 15 sets the second flag.
        BackAfterWinAt(4, false);
        BackAfterWinAt(5, true);
        Assert.True(Logged("Event: GameScore_5"));
        Assert.True(Data.reviewLevel1Showed);
        Assert.False(Data.reviewLevel2Showed);
        BackAfterWinAt(6, false);
        BackAfterWinAt(15, true);
        Assert.True(Data.reviewLevel2Showed);

        // With both flags cleared, level 20 passes both marks but asks only once, and it sets both
        // flags.
        Data.reviewLevel1Showed = Data.reviewLevel2Showed = false;
        BackAfterWinAt(20, true);
        Assert.True(Data.reviewLevel1Showed && Data.reviewLevel2Showed);
    }

    [Fact]
    public void PanelsScaleInAndOutAndAnOpenPopupBlocksThrows()
    {
        Launch();
        // At the start, windows are inactive, popups are at scale zero and exactly one starter
        // pack is shown.
        Transform[] windows = { Menu.leaderBoard, Menu.ratePanel, Menu.completePurchasePanel, Game.cancelContinue };
        Assert.All(windows, w => Assert.False(w.gameObject.activeSelf));
        Transform[] popups = { Menu.unlockedPanel, Menu.powerUpTransform, Game.isSecondChancePanel.transform, Game.powerTransform };
        Assert.All(popups, p => Assert.Equal(Vector3.zero, p.localScale));
        Assert.Single(Menu.starterPack, p => p.localScale == Vector3.one);
        Click("StartUIController.OpenLeaderBoard");
        Click("StartUIController.OpenRatePanel");
        Assert.True(Menu.leaderBoard.gameObject.activeSelf && Menu.ratePanel.gameObject.activeSelf);
        Click("StartUIController.Open", "unlockedPanel");
        Wait(0.25f);
        Assert.Equal(Vector3.one, Menu.unlockedPanel.localScale);
        Click("StartUIController.Close", "unlockedPanel");
        Wait(0.25f);
        Assert.Equal(Vector3.zero, Menu.unlockedPanel.localScale);

        // In play, closing the unlock popup brings up the power-up panel with the back button
        // disabled. A tap then throws nothing (the score stays 0) until the panel scales out about
        // 2.5 s later.
        Play();
        Click("StartUIController.UnlockPopup");
        Wait(0.25f);
        Assert.Equal(Vector3.one, Menu.unlockedPanel.localScale);
        Click("StartUIController.CloseUnlockPopup");
        Wait(0.5f);
        Assert.Equal(Vector3.zero, Menu.unlockedPanel.localScale);
        Assert.Equal(Vector3.one, Menu.powerUpTransform.localScale);
        Assert.False(Menu.backPowerupBtn.interactable);
        Tap();
        Wait(0.3f);
        Assert.Equal(0, GameUIController.instance.score);
        Wait(2.5f);
        Assert.Equal(Vector3.zero, Menu.powerUpTransform.localScale);
        Assert.True(Menu.backPowerupBtn.interactable);
        Assert.False(Game.isPopupOpen);

        // isPopupOpen stays true while a closing popup is still scaling, for between 0.3 and 0.6 s
        // here; after that a throw scores again.
        Click("StartUIController.OpenPowerUpPanel");
        Click("StartUIController.ClosePopup", "powerUpTransform");
        Wait(0.3f);
        Assert.True(Game.isPopupOpen);
        Wait(0.3f);
        Assert.False(Game.isPopupOpen);
        Throw();
        Assert.Equal(1, GameUIController.instance.score);
    }
}
