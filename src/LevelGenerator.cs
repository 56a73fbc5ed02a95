/*
 * Spawns obstacles and coins around a circle from a comma-separated level string, and passes four
 * of the string's values to the game controller. The inspector flags pick where the string comes
 * from: it is generated at random, taken from the field as set, or drawn from DataManager's level
 * list by level number or from a random pool. Fields 0, 1, 2 and 6 go to SetupLevel, and fields 3
 * to 5 are the obstacle, mark and coin counts. Every spawned object is parented to mainCircle and
 * added to gc.circleObjArray.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class LevelGenerator : MonoBehaviour
{
    [SerializeField]
    private Transform mainCircle;
    [SerializeField]
    private GameObject obstacle;
    [SerializeField]
    private GameObject coin;
    [SerializeField]
    private bool randomLevel;
    [SerializeField]
    private bool buildFromString;

    [SerializeField]
    private string levelString;

    [SerializeField]
    private bool randomLevelFromDB;


    [SerializeField]
    private GameObject goldenCoin;

    public Text stringText;

    /// <summary>
    /// A scratch flag that is rewritten for each coin and read only inside the coin loop.
    /// </summary>
    private bool isGoldenChance = false;

    public void BuildLevel(GameController gc, float circleScale)
    {

        if (randomLevel)
        {
            if (!buildFromString)
            {
                GenerateRandomLevel();
            }
        }
        else if (!buildFromString && !randomLevelFromDB)
        {
            // Past the end of the list, levels cycle through the last 70 entries, which needs at
            // least 70 entries. Example: with 100 levels and curLvl 150, the index is 100 - 70 +
            // 150 % 70 = 40.
            int curLevel = DataManager.instance.curLvl;
            if (DataManager.instance.curLvl > DataManager.instance.GameLevels.Length - 1)
            {
                curLevel = DataManager.instance.GameLevels.Length - 70 + DataManager.instance.curLvl % 70;
            }
            levelString = DataManager.instance.GameLevels[curLevel];

        }
        else if (randomLevelFromDB)
        {
            // The pool depends on the level. Below 5 it is entries 0 to 12, from 6 to 9 it is 13
            // to 24, and above 10 (when not a multiple of 5) it is 25 up to the end. Integer
            // Random.Range excludes its upper bound.
            int poolIndex = 0;

            if (DataManager.instance.curLvl < 5)
            {
                poolIndex = UnityEngine.Random.Range(0, 13);
            }
            else if (DataManager.instance.curLvl > 5 && DataManager.instance.curLvl < 10)
            {
                poolIndex = UnityEngine.Random.Range(13, 25);
            }
            else if (DataManager.instance.curLvl > 10 && DataManager.instance.curLvl % 5 != 0)
            {
                poolIndex = UnityEngine.Random.Range(25, DataManager.instance.GameLevels.Length);
            } else if (DataManager.instance.curLvl % 5 == 0)
            {
                if (StartUIController.instance.isChallenge)
                {
                    poolIndex = UnityEngine.Random.Range(0, DataManager.instance.GameLevels.Length);
                }
                else
                {
                    // Multiples of 5 outside challenge mode treat bossChance as one-based, so
                    // bossChance 1 selects entry 0.
                    poolIndex = CircleController._instance.bossChance - 1;
                }

            }

            levelString = DataManager.instance.GameLevels[poolIndex];
        }
        
        // The string needs at least seven comma fields. Field 5 is parsed as a float, which allows
        // half counts.
        string[] s = levelString.Split(',');
        gc.SetupLevel(int.Parse(s[0]), int.Parse(s[1]), float.Parse(s[2]), int.Parse(s[6]));
        stringText.text = levelString;
        int obstCount = int.Parse(s[3]);
        int markCount = int.Parse(s[4]);
        float coinCount = float.Parse(s[5]);
        
        int angleToStep = 360;
        // Obstacles are spread over 360 degrees using integer division, and a count of 0 uses a
        // divisor of 1. Example: 5 obstacles give 72°, while 7 give 51°, so the last gap is 3°
        // wider.
        int angleStep = angleToStep / ((obstCount != 0) ? obstCount : 1);

        // With markCount 0, no obstacles are placed. Each extra mark pulls the obstacles 0.05
        // units inward.
        if (markCount > 0)
        {
            for (int i = 0; i < obstCount; i++)
            {
                GameObject go = Instantiate(obstacle, mainCircle);
                // Angles run clockwise from local +Y, with sin giving x and cos giving y. The
                // negative Z rotation lines each obstacle up with its radius.
                go.transform.localPosition = new Vector3(Mathf.Sin(angleStep * i * Mathf.Deg2Rad) * (circleScale - 0.05f * (markCount - 1)), Mathf.Cos(angleStep * i * Mathf.Deg2Rad) * (circleScale - 0.05f * (markCount - 1)), 0);
                go.transform.eulerAngles = new Vector3(0, 0, -angleStep * i);
                go.name = "Obstacle_" + i;
                gc.circleObjArray.Add(go.transform);
            }
        }

        

        // The number of coins per obstacle gap, truncated. Example: 10 coins over 5 obstacles give
        // 2.
        int coinStep = (int)(coinCount / ((obstCount != 0) ? obstCount : 1));

        
        int spawnStep = 1;

        // Half a coin per obstacle becomes one coin in every second gap. Example: 2 coins and 4
        // obstacles put coins in gaps 0 and 2.
        if (coinStep == 0 && coinCount / obstCount == 0.5f)
        {
            spawnStep = 2;
            coinStep = 1;
        }

        // Each gap is split into coinStep + 1 parts, so the coins sit between obstacles. Example:
        // a 72° gap with 2 coins puts them at +24° and +48°.
        int coinAngleStep = angleStep / (coinStep + 1);
        
        // With no obstacles, this loop never runs, so no coins spawn.
        for (int i = 0; i < obstCount; i += spawnStep)
        {
            for (int j = 0; j < coinStep; j++)
            {

                // The result runs from 0 to 100, so values 0 to 3 give a golden chance of 4 in
                // 101.
                int goldenValue = UnityEngine.Random.Range(0, 100 + 1);
                if (goldenValue >= 0 && goldenValue < 4)
                {
                    isGoldenChance = true;
                }
                else
                {
                    isGoldenChance = false;
                }
                GameObject go;
                // Golden coins appear only from PowerUpController level 5 up.
                if (PowerUpController._instance.currentLevel >= 5 && isGoldenChance)
                {
                    go = Instantiate(goldenCoin, mainCircle);
                }
                else
                {
                    go = Instantiate(coin, mainCircle);
                }

                // Coins sit 0.3 units outside the radius, while obstacles sit on it or inside it.
                go.transform.localPosition = new Vector3(Mathf.Sin((angleStep * i + coinAngleStep * (j + 1)) * Mathf.Deg2Rad) * (circleScale + 0.3f), Mathf.Cos((angleStep * i + coinAngleStep * (j + 1)) * Mathf.Deg2Rad) * (circleScale + 0.3f), 0);
                go.name = "Coin_" + j;
                gc.circleObjArray.Add(go.transform);
            }
        }
    }

    /// <summary>
    /// Writes seven fields in the layout BuildLevel reads. The first two are 180 or 360 followed by
    /// 0, or two multiples of 90 from 90 to 270, or two zeros. Then come a signed value of
    /// magnitude 40 to 79, 0 to 5 obstacles, marks from 0 to 3, coins equal to the obstacle count
    /// times 0, 1 or 2, and a final value from 10 to 20.
    /// </summary>
    private void GenerateRandomLevel()
    {
        levelString = string.Empty;
        int angleRotate = UnityEngine.Random.Range(0, 3);

        if (angleRotate == 0)
        {
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                levelString += "180" + "," + "0" + ",";
            }
            else
            {
                levelString += "360" + "," + "0" + ",";
            }
        }
        else if (angleRotate == 1)
        {
            levelString += 90 * UnityEngine.Random.Range(1, 4) + ",";
            levelString += 90 * UnityEngine.Random.Range(1, 4) + ",";
        }
        else if (angleRotate == 2)
        {
            levelString += "0" + "," + "0" + ",";
        }

        // A roll of 0 makes the value negative, so each sign comes up half the time.
        levelString += UnityEngine.Random.Range(40, 80) * ((UnityEngine.Random.Range(0, 2) != 1) ? -1 : 1) + ",";

        int obstacleCount = UnityEngine.Random.Range(0, 6);
        int markLevel = UnityEngine.Random.Range(0, 4);

        int coinCount = obstacleCount * UnityEngine.Random.Range(0, 3);
        levelString += obstacleCount + ",";
        levelString += markLevel + ",";
        levelString += coinCount + ",";

        levelString += UnityEngine.Random.Range(10, 21);


    }


}
