/*
 * Checks the core loop end to end. A launch loads data and the menu texts, a throw that lands
 * scores and can win a stage, a knife on a knife opens the continue offer, and a watched video
 * resumes play. Program.Main is also driven with scripted standard input to check how the console
 * front end answers bad lines and grant commands.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

/// <summary>Start, play, lose, continue, power-ups, bosses, challenge.</summary>
public class PlayTests : GameTest
{
    [Fact]
    public void StartLoadsDataShowsTheMenuAndAsksForABanner()
    {
        Launch();

        Assert.NotNull(Data);
        // A fresh start has 80 knife slots and zeroed texts.
        Assert.Equal(80, Data.allGuns.Count);
        Assert.Equal("STAGE 0", TextOf(Menu, "highStageText"));
        Assert.Equal("SCORE 0", TextOf(Menu, "highScoreText"));
        Assert.Equal("LEVEL 2", TextOf(Menu, "playLevelText"));
        Assert.Equal("0", TextOf(Menu, "allCoinsText"));
        Assert.True(AdsController.instance.isShowBannerAdmob);
        // The first launch must write each of these keys.
        foreach (string key in new[] { "Played", "Vibration", "DateLogin", "TimeLoggin", "HighScore", "HighStage" })
            Assert.True(PlayerPrefs.HasKey(key), key);
    }

    [Fact]
    public void TheStartAnswersMistypedLinesReadsOnAndRefusesTheGrants()
    {
        TextReader stdin = Console.In;
        TextWriter stdout = Console.Out;
        var output = new StringWriter();
        // Three of the lines get a "? " answer and the two grant commands are refused. Only one
        // knife stays owned, and the end of input quits.
        Console.SetIn(new StringReader("wait 3\nclick\nclick InAppManager.OnVerifySuccess x\nclick StartUIController.Close starterPack\n"
            + "click StartUIController.BuyWeaponPack 3\nclick StartUIController.UnlockWeapon 50\n"));
        Console.SetOut(output);
        try
        {
            Program.Main();
        }
        finally
        {
            // Both streams are restored in finally, so a failing Main cannot leave later tests on
            // the scripted input.
            Console.SetIn(stdin);
            Console.SetOut(stdout);
        }
        string[] lines = output.ToString().Split('\n');
        Assert.Equal(3, lines.Count(l => l.StartsWith("? ")));
        Assert.Equal(2, lines.Count(l => l.StartsWith("refused: ") && l.EndsWith("only by a paid purchase or a boss win")));
        Assert.Equal(1, Data.allGuns.Sum());
        Assert.True(Engine.HasQuit);
    }

    [Fact]
    public void KnivesThatReachTheCircleStickScoreAndWinTheStage()
    {
        Launch();
        Play();

        // For stage 1 the generator yields this level string and seven circle objects, two of them
        // coins.
        Assert.Equal("0,0,60,2,0,2,5", Get<UnityEngine.UI.Text>(Object.FindObjectOfType<LevelGenerator>(), "stringText").text);
        Assert.Equal(7, Game.circleObjArray.Count);
        Assert.Equal(2, Game.circleObjArray.Count(t => t.gameObject.layer == Layers.Coin));
        float turned = Game.circleCollider.eulerAngles.z;
        Wait(0.5f);
        // The circle turns roughly 30° per half second.
        Assert.InRange(Game.circleCollider.eulerAngles.z - turned, 25f, 35f);

        var coins = Game.circleObjArray.Where(t => t.gameObject.layer == Layers.Coin).ToList();
        // Frames run until a coin is at the bottom of the circle near x = 0, so the next throw
        // hits it.
        while (!coins.Any(c => Mathf.Abs(c.position.x) < 0.1f && c.position.y < 1))
            Engine.Frame();
        Tap();
        Wait(0.3f);
        Assert.Equal(1, GameUIController.instance.score);
        // A landed knife is parented to the circle, and the coin it reached is deactivated.
        Assert.Equal(Game.circleCollider, Game.newWeaponList[0].transform.parent);
        Assert.Equal(1, coins.Count(c => !c.gameObject.activeSelf));
        for (int i = 0; i < 4; i++)
            Throw();
        Wait(1.5f);

        // Five landed knives win the stage: the level becomes 2 and the coin total equals the
        // number of collected coins.
        Assert.Equal(5, GameUIController.instance.score);
        Assert.Equal(2, Data.curLvl);
        Assert.Equal("STAGE: 2", GameUIController.instance.levelText.text);
        Assert.Equal(coins.Count(c => !c.gameObject.activeSelf), Data.curCoins);
    }

    [Fact]
    public void AKnifeOnAKnifeOpensTheContinuePopupThenEndsTheGame()
    {
        Launch();
        Play();
        Throw();
        ThrowOntoKnife();
        Wait(1.2f);

        Assert.Equal(GameController.GameState.GameOver, Game.gState);
        Assert.Equal(Vector3.one, Game.isSecondChancePanel.transform.localScale);
        // After the 7 s countdown the popup scales out, the menu shows REPLAY and the 2-point
        // score becomes the high score.
        Wait(7);

        Assert.Equal(Vector3.zero, Game.isSecondChancePanel.transform.localScale);
        Assert.Equal("REPLAY", TextOf(Menu, "playText"));
        Assert.Equal(2, PlayerPrefs.GetInt("HighScore"));
        Assert.Equal("SCORE 2", TextOf(Menu, "highScoreText"));
        Assert.True(Menu.leaderBoard.gameObject.activeSelf);
    }

    [Fact]
    public void AWatchedRewardVideoResumesPlay()
    {
        Launch();
        Play();
        ThrowOntoKnife();
        Wait(1.2f);

        // A watched video clears the hit flag and resumes Play, and the next throw scores.
        Click("GameController.WatchSecondChanceRewardVideo");
        Wait(1);

        Assert.Equal(GameController.GameState.Play, Game.gState);
        Assert.False(Game.isWeaponHit);
        Throw();
        Assert.Equal(2, GameUIController.instance.score);
        Wait(1);
        Assert.False(Game.cancelContinue.gameObject.activeSelf);
    }
}
