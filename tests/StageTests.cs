/*
 * Drives the running game through a launched scene: each test seeds PlayerPrefs or Data, calls
 * Launch and Play, then taps, waits and asserts on controller state and UI. The power-up roll and
 * the boss pick are steered by searching for a Random seed that replays the same sequence of
 * Random draws the game makes before them, so the wanted value comes out. Call invokes instance
 * methods such as GameWin and PowerSecondChance by name, including non-public ones. Power and
 * Circle read the shared singleton instances, so state set in one step carries over to the next.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Power-ups, boss stages, challenge; and the level, win/lose, boss and XP rules.</summary>
public class StageTests : GameTest
{
    /// <summary>
    /// One tint per boss tier; TintOf picks among them by boss number.
    /// </summary>
    static readonly Color NormalTint = new Color(1f, 0.53f, 0.46f);
    static readonly Color RareTint = new Color(1f, 0.93f, 0.53f);
    static readonly Color LegendTint = new Color(0.83f, 0.46f, 1f);

    static PowerUpController Power => PowerUpController._instance;

    static CircleController Circle => CircleController._instance;

    /// <summary>
    /// Boss 1 to 16 give NormalTint, 17 to 24 RareTint, and 25 and up LegendTint; for example, boss
    /// 17 is rare.
    /// </summary>
    static Color TintOf(int boss) => boss < 17 ? NormalTint : boss < 25 ? RareTint : LegendTint;

    /// <summary>
    /// GetMethod returns null for an unknown name, so Invoke then throws; an overloaded name throws
    /// AmbiguousMatchException, and an exception inside the method arrives wrapped in
    /// TargetInvocationException.
    /// </summary>
    static void Call(object target, string method, params object[] args) =>
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);

    /// <summary>A seed whose power-up roll (Random.Range(0, 101)) satisfies want, after the pitched
    /// sounds and the knife's push-away that come before it.</summary>
    static int SeedForRoll(Func<int, bool> want, int soundsBefore = 0, bool push = false)
    {
        // The loop has no upper bound and returns the first seed that fits, so a predicate no roll
        // from 0 to 100 can satisfy never ends.
        for (int s = 0; ; s++)
        {
            UnityEngine.Random.InitState(s);
            // Each skipped draw must match the type and range of the game's own call, an int from
            // 90 to 109 per sound and then one float for the push, or the seed yields a different
            // roll.
            for (int i = 0; i < soundsBefore; i++)
                UnityEngine.Random.Range(90, 110);
            if (push)
                UnityEngine.Random.Range(0.005f, 0.01f);
            if (want(UnityEngine.Random.Range(0, 101)))
                return s;
        }
    }

    /// <summary>
    /// Range(1, 33) yields 1 to 32, and the seed only works if this is the first draw after
    /// seeding, as it is when GameWin is called next.
    /// </summary>
    static int SeedForBoss(int boss)
    {
        for (int s = 0; ; s++)
        {
            UnityEngine.Random.InitState(s);
            if (UnityEngine.Random.Range(1, 33) == boss)
                return s;
        }
    }

    /// <summary>Two quick taps, the second knife landing on the first with the roll wanted: between
    /// the second tap and the hit come its throw sound and the first knife's contact sound.</summary>
    static void ThrowOntoKnifeRolling(Func<int, bool> want = null)
    {
        // The seed is set after the first tap and a 0.05 second wait, so the first throw's draws
        // are already spent. Only two sounds and the push come before the roll, hence
        // SeedForRoll(want, 2, true).
        WaitForSlot(8);
        Tap();
        Wait(0.05f);
        if (want != null)
            UnityEngine.Random.InitState(SeedForRoll(want, 2, true));
        Tap();
        Wait(0.3f);
    }

    [Fact]
    public void SecondChanceRevivesForFreeAndExtraContinueOpensTheContinuePopup()
    {
        // Player level 3 must be stored before Launch so the power controller loads it. At level
        // 1, PowerUpsNeedTheirPlayerLevel shows that Second Chance gives the popup instead.
        PlayerPrefs.SetInt("CurrentLevel", 3);
        Launch();
        Data.curLvl = 8;
        Play();

        // Rolls 0 to 6 are the Second Chance range, as the roll table below confirms.
        ThrowOntoKnifeRolling(r => r < 7);
        Assert.Equal("Second Chance", Game.powerText.text);
        Assert.True(Game.powerAnim.GetBool("isPowerSecondChance"));
        Wait(2.5f);
        // After 2.5 seconds the run is back in Play with the hit cleared and the free revive
        // spent.
        Assert.Equal(GameController.GameState.Play, Game.gState);
        Assert.False(Game.isWeaponHit);
        Assert.True(Game.isSecondChance);

        // Extra Continue only once the ad continue is spent: roll 15 now gives the ad popup.
        ThrowOntoKnifeRolling(r => r == 15);
        Wait(1.2f);
        Assert.Equal("Second Chance", Game.powerText.text);
        // A scale of one means the ad continue popup is open.
        Assert.Equal(Vector3.one, Game.isSecondChancePanel.transform.localScale);
        Click("GameController.WatchSecondChanceRewardVideo");
        Wait(1);
        Assert.Equal(GameController.GameState.Play, Game.gState);

        // Rolls 10 to 19 give Extra Continue only now that the ad continue is used. The run still
        // ends, yet levelFailed stays 0.
        ThrowOntoKnifeRolling(r => r >= 10 && r < 20);
        Assert.Equal("Extra Continue", Game.powerText.text);
        Wait(3.5f);
        Assert.Equal(GameController.GameState.GameOver, Game.gState);
        Assert.Equal(Vector3.one, Game.isSecondChancePanel.transform.localScale);
        Assert.Equal(0, Data.levelFailed);
    }

    [Fact]
    public void ABossStageNamesTheBossAndItsWinUnlocksTheKnifeThenGivesXp()
    {
        // Starting at 95 EXP, any boss gain crosses into level 2. For example, boss 5 adds 8,
        // giving 103 EXP and a fill of 103/200.
        PlayerPrefs.SetFloat("CurrentEXP", 95);
        Launch();
        Data.curLvl = 4;
        Play();
        // Clearing level 4 makes level 5 a boss stage. The boss is random, so every later assert
        // derives from Circle.bossChance.
        ClearStage();
        Wait(3.5f);

        int boss = Circle.bossChance;
        Assert.True(Circle.isBoss);
        Assert.Equal(5, Data.curLvl);
        Assert.Equal("BOSS: " + (CircleController.CircleType)boss, GameUIController.instance.levelText.text);
        Assert.Equal(TintOf(boss), GameUIController.instance.levelText.color);
        // A boss knife's slot is boss + 47: boss 1 is slot 48 and boss 32 is slot 79. Here 0 means
        // locked.
        Assert.Equal(0, Data.allGuns[boss + 47]);

        ClearStage();
        Wait(1);
        Assert.Equal(1, Data.allGuns[boss + 47]);
        Assert.Equal(Vector3.one, Menu.unlockedPanel.localScale);
        Assert.Equal((CircleController.CircleType)boss + " Knife", Menu.knifeNameText.text);
        Assert.True(Game.isPopupOpen);

        Wait(1.5f);
        Assert.StartsWith("clicked", Click("StartUIController.CloseUnlockPopup"));
        Wait(1.5f);
        // The gain is 8, 15 or 20 by tier, the same split as TintOf.
        int gain = boss < 17 ? 8 : boss < 25 ? 15 : 20;
        Assert.Equal(Vector3.zero, Menu.unlockedPanel.localScale);
        Assert.Equal(Vector3.one, Menu.powerUpTransform.localScale);
        Assert.Equal("+" + gain + " Exp", Power.expGainText.text);
        Assert.Equal(95 + gain, Power.currentEXP);
        Assert.Equal(2, Power.currentLevel);
        Assert.Equal(2, PlayerPrefs.GetInt("CurrentLevel"));
        Assert.Equal(Power.unlockedSprite[0], Power.levelUnlockedImg[0].sprite);
        // The fill is checked between the new total over 200 and 2 points above it.
        Assert.InRange(Power.expFillBar.fillAmount, (95f + gain) / 200, (95f + gain + 2) / 200);
        Wait(2);
        Assert.Equal(Vector3.zero, Menu.powerUpTransform.localScale);
        Assert.False(Game.isPopupOpen);
    }

    [Fact]
    public void AChallengeShowsItsLevelAndABossWonRaisesIt()
    {
        Launch();
        Data.curLvl = 4;
        // Play(1) starts challenge mode, labelled "CHALLENGE: n" instead of a level.
        Play(1);
        Assert.Equal("CHALLENGE: 1", GameUIController.instance.levelText.text);
        ClearStage();
        Wait(3.5f);

        // In a challenge the boss stage keeps the challenge label and a normal tint with boss 1.
        Assert.Equal(1, Circle.bossChance);
        Assert.Equal("CHALLENGE: 1", GameUIController.instance.levelText.text);
        Assert.Equal(NormalTint, GameUIController.instance.levelText.color);
        ClearStage();
        Wait(1.5f);

        Assert.Equal(2, Data.curChallengeLvl);
        Assert.True(Logged("2 current Challenge Lvl"));
        // Winning a challenge boss raises the challenge level but leaves slot 48 locked.
        Assert.Equal(0, Data.allGuns[48]);
        Assert.Equal("CHALLENGE: 2", GameUIController.instance.levelText.text);

        // After Restart the raised challenge level is still shown.
        Restart();
        Play(1);
        Assert.Equal("CHALLENGE: 2", GameUIController.instance.levelText.text);
    }

    [Fact]
    public void DegreePairsPickTheRotationType()
    {
        Launch();
        Play();

        // Only 180/0, 90/180 and 0/0 name a rotation type; any other pair gives Undefined. The
        // type is read from the rType field by reflection.
        var pairs = new[] { (180, 0, "Balance"), (90, 180, "Cycle"), (0, 0, "Infinite"), (0, 90, "Undefined"), (-90, 0, "Undefined") };
        foreach (var (first, second, type) in pairs)
        {
            Game.SetupLevel(first, second, 100f, 3);
            Assert.Equal(type, Get<object>(Game, "rType").ToString());
        }
        Wait(0.5f);
        // The last pair set up is Undefined, and it leaves the circle at 0°.
        Assert.Equal(0f, Game.circleCollider.eulerAngles.z);

        // Balance swings to and fro within its degrees; Infinite goes all the way round
        Game.SetupLevel(60, 0, 100f, 3);
        // Over 120 frames a 60° Balance must swing at least 55° from zero and never past 60°.
        float widest = 0;
        for (int frame = 0; frame < 120; frame++)
        {
            Engine.Frame();
            widest = Math.Max(widest, Math.Abs(Turn(Game.circleCollider.eulerAngles.z)));
        }
        Assert.InRange(widest, 55f, 60.01f);

        Game.SetupLevel(0, 0, 100f, 3);
        // Summing the per-frame change rather than reading the angle counts full turns, so a total
        // over 360 proves at least one revolution in 240 frames.
        float turned = 0, last = 0;
        for (int frame = 0; frame < 240; frame++)
        {
            Engine.Frame();
            turned += Turn(Game.circleCollider.eulerAngles.z - last);
            last = Game.circleCollider.eulerAngles.z;
        }
        Assert.True(turned > 360, "turned " + turned);
    }

    [Fact]
    public void LevelStringsPlaceObstaclesOnlyWithMarksCoinsPerSlotAndWrapPastTheList()
    {
        Launch();
        Play();
        // stringText is a private field of LevelGenerator that shows the level's comma-separated
        // string.
        Text stringText = Get<Text>(UnityEngine.Object.FindObjectOfType<LevelGenerator>(), "stringText");

        // level -> (string, obstacles, coins)
        var levels = new[]
        {
            (8, "0,0,90,4,0,8,8", 0, 8),
            (13, "0,0,-100,2,2,4,8", 2, 4),
            (16, "0,0,-100,3,1,6,8", 3, 6),
            (18, "0,0,105,4,1,2,9", 4, 2),
            (69, "0,0,165,5,3,5,12", 5, 5),
            (70, "180,90,-150,4,2,4,11", 4, 4),
            (76, "180,0,70,3,0,3,7", 0, 3),
        };
        // In this table the obstacle count equals the fourth field when the fifth is nonzero and
        // is 0 otherwise; coins equal the sixth field and knives the seventh. For example, level
        // 18 has obstacles 4, a fifth field of 1, and 2 coins.
        foreach (var (level, text, obstacles, coins) in levels)
        {
            Data.curLvl = level;
            Game.StartGame();
            Assert.Equal(text, stringText.text);
            Assert.Equal(obstacles, Game.circleObjArray.Count(t => t.gameObject.layer == Layers.Obstacle));
            Assert.Equal(coins, Game.circleObjArray.Count(t => t.gameObject.layer == Layers.Coin));
            Assert.Equal(int.Parse(text.Split(',')[6]), Get<int>(Game, "weaponsCount"));
        }

        // two marks pull the obstacles 0.05 in from the rim; coins sit 0.3 outside it
        Data.curLvl = 13;
        Game.StartGame();
        // With two marks the rim radius is 1.3: obstacles sit at 1.3 − 0.05 = 1.25, and coins at
        // 1.3 + 0.3 = 1.6.
        Assert.Equal(new Vector3(0, 1.25f, 0), Game.circleObjArray.First(t => t.gameObject.layer == Layers.Obstacle).localPosition);
        Assert.Equal(1.6f, Game.circleObjArray.First(t => t.gameObject.layer == Layers.Coin).localPosition.magnitude, 4);
    }

    [Fact]
    public void ASlowLastKnifeLosesOnTheKnifeAheadAndAContinueWatchedTwiceWinsOnce()
    {
        Launch();
        Play();
        for (int i = 0; i < 3; i++)
            Throw();
        // With the speed lowered, the knife thrown after the landing is still travelling when the
        // following tap's knife reaches it. The level is not won, curLvl stays 1 and the game
        // ends.
        Get<Weapons>(Game, "weapons").WeaponSpeed = 0.5f;
        WaitForClearLanding();
        Tap();
        Wait(0.3f);
        Tap();
        Wait(0.6f);
        Assert.Equal(1, Data.curLvl);
        Assert.Equal(GameController.GameState.GameOver, Game.gState);

        Wait(1);
        // Two clicks in a row still advance the level only once, from 1 to 2.
        Click("GameController.WatchSecondChanceRewardVideo");
        Click("GameController.WatchSecondChanceRewardVideo");
        Wait(1.5f);
        Assert.Equal(2, Data.curLvl);
    }

    [Fact]
    public void AWinPendingWhenTheLastKnifeHitsAKnifeIsIgnoredAndCancelEndsTheGameOnce()
    {
        Launch();
        Play();
        for (int i = 0; i < 3; i++)
        {
            WaitForSlot(8);
            Tap();
            Wait(0.3f);
        }
        // With no roll wanted, no seed is set. The fourth knife lands on a knife, and the score
        // reaches 4 with no knives left, yet the hit overrides the pending win.
        ThrowOntoKnifeRolling();
        Wait(1.2f);

        Assert.Equal(4, GameUIController.instance.score);
        Assert.Equal(0, Get<int>(Game, "weaponsCount"));
        Assert.Equal(1, Data.curLvl);
        Assert.False(Game.isChangeLvl);
        Assert.Equal(GameController.GameState.GameOver, Game.gState);
        Assert.Equal(Vector3.one, Game.isSecondChancePanel.transform.localScale);
        Assert.False(Game.isSecondChance);

        // Cancel closes the popup, counts one failure, shows REPLAY and restores isSecondChance
        // for the next run.
        Assert.StartsWith("clicked", Click("GameController.CancelContinue"));
        Wait(7);
        Assert.Equal(Vector3.zero, Game.isSecondChancePanel.transform.localScale);
        Assert.Equal(1, Data.levelFailed);
        Assert.False(Data.gameWin);
        Assert.Equal("REPLAY", TextOf(Menu, "playText"));
        Assert.True(Game.isSecondChance);

        // the next run has its ad continue again
        Play();
        ThrowOntoKnife();
        Wait(1.2f);
        // levelFailed stays 1 because the popup only opens again.
        Assert.Equal(Vector3.one, Game.isSecondChancePanel.transform.localScale);
        Assert.Equal(1, Data.levelFailed);
    }

    [Fact]
    public void PowerRollsGrantSecondChanceAndExtraContinueOnlyInTheirRanges()
    {
        Launch();
        Play();

        var rolls = new[] { (0, true, true), (6, true, true), (7, false, false), (9, false, false), (10, false, true), (19, false, true), (20, false, false), (100, false, false) };
        foreach (var (roll, second, extra) in rolls)
        {
            // The start value is the opposite of the expected result wherever PowerSecondChance
            // should write Extra Continue, so a missing write fails the assert. For example, roll
            // 10 starts false and must end true.
            Power.isExtraContinue = second || !extra;
            UnityEngine.Random.InitState(SeedForRoll(r => r == roll));
            // Without sounds or a push, the roll is the first draw after seeding.
            Call(Game, "PowerSecondChance");
            Assert.Equal(second, Power.isPowerSecondChance);
            // a granted Second Chance leaves Extra Continue as it was (here: true)
            Assert.Equal(extra, Power.isExtraContinue);
        }
    }

    [Fact]
    public void PowerUpsNeedTheirPlayerLevel()
    {
        Launch();
        Play();

        // level 1, Second Chance roll: the ad continue popup instead
        UnityEngine.Random.InitState(SeedForRoll(r => r < 7));
        // At player level 1 the roll still sets the flag, but no power text shows and the revive
        // is not granted.
        Game.WeaponOnWeapon();
        Assert.True(Power.isPowerSecondChance);
        Assert.NotEqual("Second Chance", Game.powerText.text);
        Assert.False(Game.isSecondChance);
        Wait(1.2f);
        Assert.Equal(Vector3.one, Game.isSecondChancePanel.transform.localScale);
        Click("GameController.WatchSecondChanceRewardVideo");
        Wait(1);
        Assert.Equal(GameController.GameState.Play, Game.gState);

        // level 2, Extra Continue roll after the ad continue: game over
        Power.currentLevel = 2;
        UnityEngine.Random.InitState(SeedForRoll(r => r >= 10 && r < 20));
        Game.WeaponOnWeapon();
        Assert.True(Power.isExtraContinue);
        Assert.NotEqual("Extra Continue", Game.powerText.text);
        Assert.Equal(1, Data.levelFailed);
        Wait(3);
        Assert.Equal("REPLAY", TextOf(Menu, "playText"));
    }

    [Fact]
    public void BossTiersPickNameColourShieldsAndTheKnifeSlot()
    {
        Launch();
        Play();

        // The shield index 0, 2 or 4 selects both the tier title and the sprite pair
        // partShield[shield] and partShield[shield + 1].
        var bosses = new[] { (1, "Apple", 0), (16, "Clock", 0), (17, "Knight", 2), (24, "Pirate", 2), (25, "Dragon", 4), (32, "Basilisk", 4) };
        string[] titles = { "BOSS", "", "RARE BOSS", "", "LEGENDARY BOSS" };
        foreach (var (boss, name, shield) in bosses)
        {
            Data.curLvl = 4;
            UnityEngine.Random.InitState(SeedForBoss(boss));
            // The first GameWin at level 4 picks the seeded boss; the second wins the boss stage
            // and unlocks its knife.
            Call(Game, "GameWin");
            Assert.Equal(boss, Circle.bossChance);
            Assert.Equal(titles[shield], Game.bossTextName.text);
            Assert.Equal(TintOf(boss), Game.bossTextName.color);
            Assert.Equal(TintOf(boss), Game.lightShield.color);
            Assert.Equal(Game.partShield[shield], Game.leftShield.sprite);
            Assert.Equal(Game.partShield[shield + 1], Game.rightShield.sprite);
            Wait(3.5f);
            Assert.Equal("BOSS: " + name, GameUIController.instance.levelText.text);
            Assert.Equal(TintOf(boss), GameUIController.instance.levelText.color);

            Call(Game, "GameWin");
            Wait(0.8f);
            Assert.Equal(1, Data.allGuns[boss + 47]);
            Assert.Equal(name + " Knife", Menu.knifeNameText.text);
            Assert.Equal(WeaponsUIController._instance.weaponSpr[boss + 47], Menu.knifeIcon.sprite);
            Wait(2.5f);
            Assert.StartsWith("clicked", Click("StartUIController.Close", "unlockedPanel"));
            Wait(0.3f);
        }
        // One knife was owned before, plus one per boss, so the sum is 1 + 6 = 7.
        Assert.Equal(1 + bosses.Length, Data.allGuns.Sum());

        // a boss whose knife is owned opens the power-up panel instead
        Data.curLvl = 4;
        UnityEngine.Random.InitState(SeedForBoss(32));
        Call(Game, "GameWin");
        Wait(3.5f);
        Call(Game, "GameWin");
        Wait(0.5f);
        Assert.Equal(Vector3.zero, Menu.unlockedPanel.localScale);
        Assert.Equal(Vector3.one, Menu.powerUpTransform.localScale);
        // The back button stays disabled while the power-up panel shows; boss 32 is legendary,
        // hence +20.
        Assert.False(Menu.backPowerupBtn.interactable);
        Assert.Equal("+20 Exp", Power.expGainText.text);
        Assert.Equal(1 + bosses.Length, Data.allGuns.Sum());
    }

    [Fact]
    public void XpGainsAddUpAndLevelsRiseOncePerFrameAtCumulativeThresholds()
    {
        PlayerPrefs.SetInt("CurrentLevel", 6);
        PlayerPrefs.SetFloat("CurrentEXP", 550);
        Launch();

        // At level 6 the threshold is 600, with badges 0 to 4 unlocked and badge 5 still locked.
        Assert.Equal(6, Power.currentLevel);
        Assert.Equal(600, Power.LevelupEXP);
        for (int badge = 0; badge < 5; badge++)
            Assert.Equal(Power.unlockedSprite[badge], Power.levelUnlockedImg[badge].sprite);
        Assert.NotEqual(Power.unlockedSprite[5], Power.levelUnlockedImg[5].sprite);

        // gains by tier add to the run's gain: +8, then +23, then +43 (no bonus below level 7)
        var steps = new[] { (16, 8f, 558f), (17, 23f, 581f), (25, 43f, 624f) };
        foreach (var (boss, gain, total) in steps)
        {
            Circle.bossChance = boss;
            Power.DefeatBoss();
            Wait(0.6f);
            Assert.Equal("+" + gain + " Exp", Power.expGainText.text);
            Assert.Equal(total, Power.currentEXP);
        }
        Wait(0.3f);
        Assert.Equal(7, Power.currentLevel);
        Assert.Equal(624f, PlayerPrefs.GetFloat("CurrentEXP"));
        Assert.Equal(Power.unlockedSprite[5], Power.levelUnlockedImg[5].sprite);

        // 6% bonus from level 7
        Power.expGain = 0;
        Circle.bossChance = 32;
        Power.DefeatBoss();
        Wait(0.6f);
        Assert.Equal(645.2f, Power.currentEXP, 3);

        // 850 is due for levels 8 and 9: one a frame, and past level 7 no badges are left
        Power.currentEXP = 850;
        Engine.Frame();
        Assert.Equal(8, Power.currentLevel);
        Wait(0.5f);
        Assert.Equal(9, Power.currentLevel);
        Assert.Equal(900, Power.LevelupEXP);
        Assert.Equal(9, PlayerPrefs.GetInt("CurrentLevel"));
    }
}
