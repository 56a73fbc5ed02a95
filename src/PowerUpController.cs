/*
 * Tracks the player's experience and level, keeping both in PlayerPrefs, and drives an EXP bar,
 * the level text and a row of unlock icons. DefeatBoss picks a gain and banks it half a second
 * later. Update moves the bar toward the total and raises the level at most once per frame once
 * EXP reaches level × 100, with an icon shrink, a sprite swap and a regrow. EXP is not reset on
 * level-up, so every threshold is checked against the running total.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PowerUpController : MonoBehaviour
{
    public float expGain;
    public float currentEXP;
    public float LevelupEXP;
    public int currentLevel;
    public Image expFillBar;
    public static PowerUpController _instance;
    public bool isComplete;

    public Image[] levelUnlockedImg;

    public Sprite[] unlockedSprite;
    public Sprite lockedSprite;

    public bool isPowerSecondChance;
    public bool isExtraContinue;
    public Text currentLevelText;
    public Text expGainText;

    public Text expTextTotal;

    private float timeAnim;

    void Awake()
    {
        _instance = this;

    }
    // Start is called before the first frame update
    void Start()
    {
        if (!PlayerPrefs.HasKey("CurrentEXP"))
        {
            PlayerPrefs.SetFloat("CurrentEXP", 0);
        }
        else
        {
            currentEXP = PlayerPrefs.GetFloat("CurrentEXP");
        }


        // A missing or stored level below 1 is reset to 1, so the icon indices level − 2 never go
        // below −1.
        if (!PlayerPrefs.HasKey("CurrentLevel") || PlayerPrefs.GetInt("CurrentLevel") < 1)
        {
            PlayerPrefs.SetInt("CurrentLevel", 1);
            currentLevel = 1;
        }
        else
        {
            currentLevel = PlayerPrefs.GetInt("CurrentLevel");

        }

        CheckUnlocked();

        currentLevelText.text = "Level: " + currentLevel.ToString();

        LevelupEXP = currentLevel * 100;


        timeAnim = currentEXP;
    }

    // Update is called once per frame
    void Update()
    {
        // The bar chases the real total at 100 EXP per second and can overshoot it by one frame's
        // step.
        if (timeAnim < currentEXP)
            timeAnim += Time.deltaTime * 100;

        expFillBar.fillAmount = timeAnim / LevelupEXP;

        expTextTotal.text = currentEXP + " / " + LevelupEXP;

        currentLevelText.text = "Level: " + currentLevel.ToString();


        if (currentEXP >= LevelupEXP && currentEXP != 0)
        {
            currentLevel += 1;
            LevelupEXP = currentLevel * 100;
            PlayerPrefs.SetInt("CurrentLevel", currentLevel);

            // Icons exist only for levels 2–7, at indices 0–5; from level 8 on, the level still
            // rises but no icon animates.
            if (currentLevel <= 7)
            {


                levelUnlockedImg[currentLevel - 2].transform.DOScale(Vector3.zero, 0.2f).OnComplete(OnLevelUp);

            }

        }


    }

    public void DefeatBoss()
    {
        if (CircleController._instance.bossChance >= 1 && CircleController._instance.bossChance < 17)
        {
            // expGain is added to and not replaced, so it grows with each boss; a bossChance below
            // 1, or 33 and above, adds nothing.
            expGain += 8;
        }
        else if (CircleController._instance.bossChance >= 17 && CircleController._instance.bossChance < 25)
        {
            expGain += 15;
        }
        else if (CircleController._instance.bossChance >= 25 && CircleController._instance.bossChance < 33)
        {
            expGain += 20;
        }

        expGainText.transform.DOScale(Vector3.one, 0.2f);
        expGainText.text = "+" + expGain.ToString() + " Exp";


        StartCoroutine(DefeatBossRoutine());



    }

    IEnumerator DefeatBossRoutine()
    {
        yield return new WaitForSeconds(0.5f);

        if (currentLevel >= 7)
        {
            // From level 7 on there is a 6% bonus, so an expGain of 20 adds 21.2.
            currentEXP += expGain + expGain * 0.06f;
        }
        else
        {
            currentEXP += expGain;
        }

        PlayerPrefs.SetFloat("CurrentEXP", currentEXP);

    }


    void OnLevelUp()
    {
        levelUnlockedImg[currentLevel - 2].sprite = unlockedSprite[currentLevel - 2];
        StartCoroutine(OpenLvlUp());
    }

    IEnumerator OpenLvlUp()
    {
        yield return new WaitForSeconds(0.5f);
        levelUnlockedImg[currentLevel - 2].transform.DOScale(Vector3.one, 0.2f);
    }

    public void CheckUnlocked()
    {
        if (currentLevel <= 7)
        {

            // Level 1 runs no iterations; level 4 unlocks indices 0–2.
            for (int i = 2; i <= currentLevel; i++)
            {

                levelUnlockedImg[i - 2].sprite = unlockedSprite[i - 2];

            }

        }
        else
        {
            for (int i = 2; i <= 7; i++)
            {

                levelUnlockedImg[i - 2].sprite = unlockedSprite[i - 2];

            }
        }
    }




}
