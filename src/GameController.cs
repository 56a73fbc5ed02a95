/*
 * Runs one round of a throw-at-a-rotating-target game. StartGame picks a weapon skin and hands
 * this controller to the level generator. SetupLevel takes a stage's rotation degrees, speed and
 * weapon count, builds the weapon queue, picks a rotation mode and ramps up the spin. Each frame
 * Update turns the target and, while the state is Play, a tap throws the front weapon. The public
 * WeaponOnCircle, WeaponOnWeapon and coin methods react to impacts: the last weapon landing wins
 * the stage, while a weapon-on-weapon hit can grant a power-up, open a timed continue popup backed
 * by a reward video, or end the game. GameWin and GameOver commit coins, level and failure counts
 * to the data manager and return control to the start UI, and the high score and stage are stored
 * in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameController : MonoBehaviour {
    /// <summary>
    /// Only the first controller whose Awake runs stores itself here; later ones leave it
    /// unchanged.
    /// </summary>
    public static GameController instance;

    public enum GameState { Undefined, Wait, Play, GameOver };
    public GameState gState;
    private enum RotationType { Undefined, Infinite, Cycle, Balance };
    /// <summary>
    /// Set in SetupLevel from the two cycle degrees. A pairing none of its checks match, such as
    /// first 0 with second above 0, leaves it Undefined, and RotateCircle then advances the phase
    /// without ever setting the circle's angle.
    /// </summary>
    private RotationType rType;

    AudioController ac;
    GameUIController ui;
    StartUIController sui;
    DataManager dm;
    [SerializeField]
    LevelGenerator lg;

    Vector3 circleColliderRot = Vector3.zero;
    Vector3 weaponSpotPos = Vector3.zero;

    [SerializeField]
    public Transform circleCollider;

	[SerializeField]
	Weapons weapons;
	[SerializeField]
	int weaponIndex;

    [HideInInspector]
    public int allWeaponNum;

    int curCoins;
    float shootForce;
    /// <summary>
    /// Weapons still waiting to be thrown, front first; Shoot removes index 0 on each throw, while
    /// circleObjArray keeps every created weapon so StartGame can destroy them later.
    /// </summary>
    List<Weapon> arrowsArray;
    [HideInInspector]
    public List<Transform> circleObjArray = new List<Transform>();
    float weaponPenetration;

    Vector3 cameraStartPos = new Vector3(0f, 0f, -10f);
    Vector3 cameraShakePos = new Vector3(0f, -0.05f, -10f);
    Transform cameraMainTR;

    /// <summary>
    /// Throws left in this stage; Touches lowers it on the tap, so it is already 0 while the last
    /// weapon is still moving.
    /// </summary>
    int weaponsCount;
    /// <summary>
    /// Weapons shot but not yet reported by WeaponOnCircle or WeaponOnWeapon, each of which lowers
    /// it by one.
    /// </summary>
    int weaponsInFlight;

    int firstCycleDegree;
    int secondCycleDegree;

    // для плавного запуска
    int step = 1;
    /// <summary>
    /// Spin rate read by RotateCircle. MakeGameSpeed eases it toward a target, and SetupLevel ramps
    /// it to the absolute level speed, so it stays non-negative and the sign lives in
    /// rotationDirection.
    /// </summary>
    float gameSpeed;
    /// <summary>
    /// In Cycle mode the circle's angle is fromRotDegree plus addRotDegree times the sine, so these
    /// two are the centre and amplitude of the current swing; RotateCircle moves both at each peak.
    /// </summary>
    float fromRotDegree;
    float addRotDegree;
    float sin;

    /// <summary>
    /// +1 or -1 from the sign of the level speed; every rotation mode multiplies its final angle by
    /// it.
    /// </summary>
    int rotationDirection = 1;
    /// <summary>
    /// Stays true until WeaponOnWeapon has offered the ad-backed continue popup, and GameOver sets
    /// it back. While true, only the Second Chance power-up can appear; while false, only Extra
    /// Continue can.
    /// </summary>
    public bool isSecondChance = true;
    bool isSecond = true;

    [HideInInspector]
    public List<Weapon> newWeaponList = new List<Weapon>();
    public GameObject isSecondChancePanel;
    public Text scoreText;
    public Transform cancelContinue;

    public Sprite[] continueSprite;
    public Button btnContinueBtn;

    // power up
    public Transform powerTransform;
    public Image powerIcon;
    public Text powerText;
    public Animator powerAnim;

    public Sprite[] powerSprite;

    bool isUsePower;
    bool isExtra;

    public int highScore;
    public int highStage;

    public Animator canvasAnim;
    public Sprite[] partShield;
    public Image leftShield;
    public Image rightShield;
    public Image lightShield;
    public Text bossTextName;

    // modal
    public bool isChangeLvl;
    /// <summary>
    /// While true, Touches ignores taps. It is set when a win is pending or an unlock popup opens,
    /// and WatchRewardFinished clears it.
    /// </summary>
    public bool isWeaponHit;
    public bool isPopupOpen;

    void Awake() {
        if (instance == null) { instance = this; }
    }

	void Start() {
		ui = GameUIController.instance;
		sui = StartUIController.instance;
		dm = DataManager.instance;
        ac = AudioController.instance;
        cameraMainTR = Camera.main.transform;

        // setup base circle
        circleCollider.position = new Vector3(0f, weapons.CirclePosY, 0f);
        shootForce = weapons.WeaponSpeed;

		// setup ui
		ui.CenterWeapons(weapons.CirclePosY);

		// for debug
		if (weapons.autoPlay) {
			StartGame();
		}

        // calc push position weapon
        weaponSpotPos.y = weapons.WeaponSpotPosY;
        // Y each thrown weapon tweens to: circle centre minus circle scale plus penetration depth.
        // With CirclePosY 2, CircleScale 1.5 and WeaponPenetration 0.3, the target is 0.8.
        weaponPenetration = weapons.CirclePosY - weapons.CircleScale + weapons.WeaponPenetration;

        // high score
        if (!PlayerPrefs.HasKey("HighScore"))
        {
            // On first launch the inspector values are written as the stored baseline; on later
            // launches the stored values replace them.
            PlayerPrefs.SetInt("HighScore", highScore);
        }
        else
        {
            highScore = PlayerPrefs.GetInt("HighScore");
        }
        // high stage
        if (!PlayerPrefs.HasKey("HighStage"))
        {
            PlayerPrefs.SetInt("HighStage", highStage);
        }
        else
        {
            highStage = PlayerPrefs.GetInt("HighStage");
        }
    }

	public void StartGame() {
		// destroy base circle
		for (int i = 0; i < circleObjArray.Count; i++) {
			Destroy(circleObjArray[i].gameObject);
		}

		// set curent weapon index
		if (weapons.randomWeapon) {
			// The int overload of Random.Range excludes its upper bound, so any arrows entry can
			// be picked.
			weaponIndex = Random.Range(0, weapons.arrows.Length);
		} else {
			weaponIndex = dm.curSkin;
        }

		// setup ui
		ui.ShowHideWeapons(1);

		// build lvl
		lg.BuildLevel(this, weapons.CircleScale);
    }

	/// <summary>
	/// Resets all per-stage state and builds the hidden weapon queue. Because arrowsArray[0] is
	/// used after the loop, weaponsCount must be at least 1. gameSpeed was zeroed above, so the
	/// spin always ramps up from rest to the magnitude of the passed speed.
	/// </summary>
	public void SetupLevel(int firstCycleDegree, int secondCycleDegree, float gameSpeed, int weaponsCount) {
		rType = RotationType.Undefined;
		gState = GameState.Undefined;

		arrowsArray = new List<Weapon> ();
		circleObjArray = new List<Transform> ();
		circleColliderRot = Vector3.zero;
		circleCollider.eulerAngles = circleColliderRot;

		curCoins = 0;

		step = 1;
		this.gameSpeed = 0f;
		fromRotDegree = 0f;
		addRotDegree = 0f;

		this.firstCycleDegree = firstCycleDegree;
		this.secondCycleDegree = secondCycleDegree;
		this.weaponsCount = weaponsCount;
		weaponsInFlight = 0;
		allWeaponNum = weaponsCount;

		// Cycle's first swing starts at angle 0 with amplitude firstCycleDegree, so the circle
		// climbs to firstCycleDegree before the first switch.
		addRotDegree = firstCycleDegree;

		// First above 0 with second at 0 gives Balance, a swing of plus or minus first. Both above
		// 0 gives Cycle. Both at 0 gives Infinite, a steady spin.
		if (firstCycleDegree > 0 && secondCycleDegree == 0) {
			rType = RotationType.Balance;
		} else if (firstCycleDegree > 0 && secondCycleDegree > 0) {
			rType = RotationType.Cycle;
		} else if (firstCycleDegree == 0 && secondCycleDegree == 0) {
			rType = RotationType.Infinite;
        }

		// generate tr weapons
		for (int i = 0; i < weaponsCount; i++) {
			// Each weapon starts hidden at the throw spot; only the front one is shown below, and
			// Shoot reveals the next one after each throw.
			Weapon arrow = Instantiate(weapons.arrows[weaponIndex].arrow);
			arrow.SetupWeapon(weapons.arrows[weaponIndex].color);

			arrow.transform.position = weaponSpotPos;
			arrow.gameObject.SetActive(false);
			arrow.name = "Weapon_" + i;

			arrowsArray.Add(arrow);
			newWeaponList.Add(arrow);
			circleObjArray.Add(arrow.transform);
        }

		// set direction roation
		if (gameSpeed < 0f) {
			rotationDirection = -1;
		} else {
			rotationDirection = 1;
		}

		// set start weapon
		arrowsArray[0].gameObject.SetActive(true);

		// setup ui
		ui.SetWeapons(weaponsCount);
		StartCoroutine(MakeGameSpeed(Mathf.Abs(gameSpeed)));

		// set state
		if (dm.showTutor) {
			// With the tutorial flag the state stays Wait, so the circle turns but taps are
			// ignored until HideTutor sets Play.
			gState = GameState.Wait;
		} else {
			gState = GameState.Play;
		}
	}

    public void HideTutor() {
		gState = GameState.Play;
	}

    void Update() {
		// Rotation runs in every state, so after GameOver the circle keeps turning while
		// MakeGameSpeed(0) winds it down; only input is gated on Play.
		RotateCircle();
        if (gState != GameState.Play) {
			return;
		}

		Touches();
    }

	void Shoot() {
		if (arrowsArray.Count > 0) {
            ac.PlayThrow();
			arrowsArray[0].Shot();
			arrowsArray[0].gameObject.SetActive(true);
			// DOMoveY takes a duration, so WeaponSpeed is the flight time in seconds, and a larger
			// value gives a slower throw.
			arrowsArray[0].tr.DOMoveY(weaponPenetration, weapons.WeaponSpeed);
			arrowsArray.RemoveAt(0);
			weaponsInFlight++;

			if (arrowsArray.Count > 0) {
                // A zero-second WaitForSeconds still yields, so the next weapon appears on a later
                // frame rather than the frame of the throw.
                StartCoroutine(AppearWeapon(arrowsArray[0].gameObject));
            }
		}
	}

    IEnumerator AppearWeapon(GameObject arrow) {
        yield return new WaitForSeconds(0f);
        arrow.SetActive(true);
    }

    public void WeaponOnCircle() {
        ac.PlayContact();
        weaponsInFlight--;
        // weaponsCount drops on tap, not on impact, so the stage is won when it is zero and no
        // thrown weapon is still on its way.
        if (weaponsCount <= 0 && weaponsInFlight <= 0) {
            isWeaponHit = true;
            StartCoroutine(WinWait());
        }

        ShakeCamera();
		ColorController.instance.FlashBG();
	}

    void PowerSecondChance()
    {
        // Range(0, 101) yields 0 to 100, so 0 to 6 (7 of 101 values) grant Second Chance. Only
        // when that roll fails do 10 to 19 grant Extra Continue. When 0 to 6 is rolled,
        // isExtraContinue keeps its earlier value.
        int i = UnityEngine.Random.Range(0, 101);
        if (i >= 0 && i < 7)
        {
            PowerUpController._instance.isPowerSecondChance = true;
        }
        else
        {
            PowerUpController._instance.isPowerSecondChance = false;
        }
        if (!PowerUpController._instance.isPowerSecondChance)
        {
            if (i >= 10 && i < 20)
            {
                PowerUpController._instance.isExtraContinue = true;
            }
            else
            {
                PowerUpController._instance.isExtraContinue = false;
            }
        }
    }

	/// <summary>
	/// A thrown weapon hit another weapon. After a fresh roll, the outcome is tried in order:
	/// Second Chance (level 2 or more, continue not yet used), Extra Continue (level 3 or more,
	/// continue used, reward ad ready), the continue popup (unused and ad ready), and otherwise
	/// GameOver.
	/// </summary>
	public void WeaponOnWeapon(){
        weaponsInFlight--;
        ShakeCamera();

        // roll dice msg
        PowerSecondChance();
        // if power
        if (PowerUpController._instance.currentLevel >= 2 && PowerUpController._instance.isPowerSecondChance && isSecondChance)
        {
            powerIcon.sprite = powerSprite[0];
            powerText.text = "Second Chance";
            powerIcon.SetNativeSize();
            powerTransform.DOScale(Vector3.one, 0.2f);
            StartCoroutine(PowerupSecondChanceRoutine());
        }
        else if (PowerUpController._instance.currentLevel >= 3 && PowerUpController._instance.isExtraContinue && !isSecondChance && AdsUnityScript.instance.IsUnityRewardAdsReady())
        {
            powerIcon.sprite = powerSprite[1];
            powerText.text = "Extra Continue";
            powerIcon.SetNativeSize();
            powerTransform.DOScale(Vector3.one, 0.2f);
            // The banner's tween ends in WatchVideoSecondChance, which opens the continue popup a
            // second time.
            StartCoroutine(PowerupExtraContinue());
            instance.btnContinueBtn.interactable = true;
        }
        else
        {
            if (isSecondChance)
            {
                if (AdsUnityScript.instance.IsUnityRewardAdsReady())
                {
                    // Only whether the Premium key exists is checked; its stored value is not
                    // read.
                    if (!PlayerPrefs.HasKey("Premium"))
                    {
                        btnContinueBtn.GetComponent<Image>().sprite = continueSprite[0];
                    }
                    else
                    {
                        btnContinueBtn.GetComponent<Image>().sprite = continueSprite[1];
                    }


                    btnContinueBtn.GetComponent<Image>().SetNativeSize();
                    StartCoroutine(OpenPopup());
                    // GameOver state blocks taps while the popup counts down. Clearing
                    // isSecondChance keeps later collisions out of this branch until GameOver
                    // resets it.
                    gState = GameState.GameOver;
                    isSecondChance = false;
                }
                else
                {
                    GameOver();
                }
            }
            else
            {
                GameOver();
            }
        }

        ac.PlayFail();
    }
    IEnumerator PowerupSecondChanceRoutine()
    {
        yield return new WaitForSeconds(0.2f);
        powerAnim.SetBool("isPowerSecondChance", true);
        yield return new WaitForSeconds(2f);
        // OnComplete runs WatchRewardFinished once the banner has shrunk, resuming the stage
        // without any video.
        powerTransform.DOScale(Vector3.zero, 0.2f).OnComplete(WatchRewardFinished);

        powerAnim.SetBool("isPowerSecondChance", false);
    }
    IEnumerator PowerupExtraContinue()
    {
        yield return new WaitForSeconds(0.2f);
        powerAnim.SetBool("isPowerSecondChance", true);
        yield return new WaitForSeconds(2f);
        powerTransform.DOScale(Vector3.zero, 0.2f).OnComplete(WatchVideoSecondChance);
        powerAnim.SetBool("isPowerSecondChance", false);
    }
    private void WatchVideoSecondChance()
    {
        if (!PlayerPrefs.HasKey("Premium"))
        {
            btnContinueBtn.GetComponent<Image>().sprite = continueSprite[0];
        }
        else
        {
            btnContinueBtn.GetComponent<Image>().sprite = continueSprite[1];
        }
        btnContinueBtn.GetComponent<Image>().SetNativeSize();
        StartCoroutine(OpenPopup());
        gState = GameState.GameOver;
    }

    // show PopupContinue
    IEnumerator OpenPopup()
    {
        yield return new WaitForSeconds(1f);
        isSecondChancePanel.transform.DOScale(Vector3.one, 0.2f);
        scoreText.text = GameUIController.instance.score.ToString();
        sui.gameCanvas.sortingOrder = 2;
        canvasAnim.SetBool("IsSecond", true);
        // Started by name so that CancelCoundown can stop it with StopCoroutine(string), which
        // only stops coroutines started by name.
        StartCoroutine("Coundown");
    }
    // show cancelBtn
    IEnumerator OpenClosePopupContinue()
    {
        // The cancel button appears 2 seconds into the 5-second countdown.
        yield return new WaitForSeconds(2f);
        cancelContinue.gameObject.SetActive(true);
    }

    // cancel continue
    public void CancelContinue()
    {
        GameOver();
        isSecondChancePanel.transform.DOScale(Vector3.zero, 0.1f);
        canvasAnim.SetBool("IsSecond", false);
        CancelCoundown();
    }
    // Corutine if not click cancelContinue
    IEnumerator Coundown()
    {        
        StartCoroutine("OpenClosePopupContinue");
        yield return new WaitForSeconds(5f);
        // If 5 seconds pass with neither cancel nor video, the round ends the same way
        // CancelContinue ends it.
        GameOver();
        isSecondChancePanel.transform.DOScale(Vector3.zero, 0.1f);
        canvasAnim.SetBool("IsSecond", false);
        CancelCoundown();
    }
    void CancelCoundown()
    {
        StopCoroutine("Coundown");
        StopCoroutine("OpenClosePopupContinue");
        cancelContinue.gameObject.SetActive(false);
    }

    // watch reward video to get weapon
    public void WatchSecondChanceRewardVideo()
    {
        // Players with the Premium key skip the video and resume at once.
        if (!PlayerPrefs.HasKey("Premium"))
        {
            CancelCoundown();
            BaseService._instance.ShowRewardVideo();
            // The handler is added only after the ad is requested, once however often this is
            // pressed. WatchRewardFinished removes it once the video finishes.
            AdsController.OnRewardedVideoComplete -= WatchRewardFinished;
            AdsController.OnRewardedVideoComplete += WatchRewardFinished;
        }
        else
        {
            WatchRewardFinished();
        }
    }

    void WatchRewardFinished()
    {
        // Clears isWeaponHit so taps work again, restores Play and lowers the game canvas, then
        // WinRoutine checks whether the collision happened on the last throw.
        isWeaponHit = false;
        isSecondChancePanel.transform.DOScale(Vector3.zero, 0.1f);
        gState = GameState.Play;
        sui.gameCanvas.sortingOrder = -1;
        canvasAnim.SetBool("IsSecond", false);
        CancelCoundown();
        StartCoroutine("WinRoutine");
        AdsController.OnRewardedVideoComplete -= WatchRewardFinished;
    }

    IEnumerator WinRoutine()
    {
        yield return new WaitForSeconds(0f);
        // If the failed weapon was the last one, no throws remain, so the stage is won right after
        // resuming.
        if (weaponsCount == 0)
        {
            isWeaponHit = true;
            StartCoroutine(WinWait());
        }
    }

	/// <summary>
	/// Coins are counted per stage and added to dm.curCoins only by GameWin or GameOver.
	/// </summary>
	public void WeaponOnCoin() {
		ac.PlayPickUPCoin();
		curCoins += 1;
	}

	public void WeaponOnGoldenCoin() {
		ac.PlayPickUPCoin();
		curCoins += 10;
	}

	IEnumerator WinWait() {
        yield return new WaitForSeconds(0.1f);
        GameWin();
    }

	void ShakeCamera() {
        cameraMainTR.DOLocalMove(cameraShakePos, 0.05f);
        // The return move is delayed by the 0.05 s the first move takes, so the camera dips 0.05
        // units and then settles back in sequence.
        cameraMainTR.DOLocalMove(cameraStartPos, 0.1f).SetDelay(0.05f);
	}

    public void CheckHighScore()
    {
        // Only non-challenge runs count. A new high score also stores the current level as the
        // high stage, so the stored stage belongs to the run that set the score.
        if (!sui.isChallenge && GameUIController.instance.score > highScore)
        {
            highScore = GameUIController.instance.score;
            PlayerPrefs.SetInt("HighScore", highScore);
            StartUIController.instance.highScoreText.text = "SCORE " + highScore.ToString();
            Debug.Log(highScore+ " highscore");

            highStage = dm.curLvl;
            PlayerPrefs.SetInt("HighStage", highStage);
            StartUIController.instance.highStageText.text = "STAGE " + highStage.ToString();
            Debug.Log(highStage + " highStage");
            sui.OpenLeaderBoard();
        }
    }

	/// <summary>
	/// Commits a loss: clears the win flag, adds one to the failure streak, keeps the stage's
	/// coins, eases rotation to 0 and after 1 second returns to the start screen. It also restores
	/// isSecondChance and zeroes power-up experience for the next round.
	/// </summary>
	void GameOver() {
        BaseService._instance.ShowAds(false, true, false);
		ac.StoreMusicTime();

		dm.gameWin = false;
		dm.levelFailed++;
		dm.curCoins += curCoins;

        ac.PlayGameOver();

		gState = GameState.GameOver;

		StartCoroutine(MakeGameSpeed(0f));
		StartCoroutine(GoToStart());

		sui.isIngame = false;
        CheckHighScore();

        // reset power up var
        isSecondChance = true;
        PowerUpController._instance.expGain = 0;
        isUsePower = false;
    }

	void GameWin() {
		// A win that WinWait delivers after the round has already ended is dropped.
		if (gState == GameState.GameOver) {
			return;
        }

        isChangeLvl = true;

		circleCollider.DOScale(Vector3.zero, 0.5f);

        // unlock weapon case
        if (CircleController._instance.isBoss)
        {
            if (!sui.isChallenge)
            {
                // A stored value other than 1 at the gun's globalIndex minus 1 means the boss
                // weapon is still locked. It is then unlocked with a popup; otherwise the power-up
                // panel opens.
                if (dm.allGuns[weapons.arrows[CircleController._instance.bossChance + 47].globalIndex - 1] != 1)
                {
                    // unlock item
                    sui.UnlockWeapon(CircleController._instance.bossChance + 47);
                    StartCoroutine(UnLockPopupRoutine(0.5f));
                    // Keeps taps blocked while the unlock popup is up.
                    isWeaponHit = true;
                }
                else
                {
                    sui.OpenPowerUpPanel();
                }
            }
            else
            {
                // In challenge mode a boss win advances the challenge level instead of unlocking
                // anything.
                dm.curChallengeLvl++;
                Debug.Log(dm.curChallengeLvl + " current Challenge Lvl");
            }
        }

        // store stats 
        ac.StoreMusicTime();

		dm.gameWin = true;
		// The level is raised before the modulo checks below, so winning level 4 leads into boss
		// level 5.
		dm.curLvl++;
		dm.curCoins += curCoins;

		dm.levelFailed = 0;

		// play customer win
        ac.PlayWin();

        if (dm.curLvl % 5 == 0)
        {
            // if level = 5 , % boss each color
            CircleController._instance.RandomSprite(dm.curLvl,dm.curChallengeLvl);
            // Boss tier is read from bossChance after RandomSprite: 1 to 16 is normal, 17 to 24
            // rare, 25 to 32 legendary; any other value keeps the previous sprites and text.
            StartUIController.instance.gameCanvas.sortingOrder = 2;

            // setup sprite

            if (CircleController._instance.bossChance >= 1 && CircleController._instance.bossChance < 17)
            {
                // normal boss
                leftShield.sprite = partShield[0];
                rightShield.sprite = partShield[1];
                bossTextName.text = "BOSS";
                bossTextName.color = new Color(1f, 0.53f, 0.46f);
                lightShield.color = new Color(1f, 0.53f, 0.46f);

            }
            else if (CircleController._instance.bossChance >= 17 && CircleController._instance.bossChance < 25)
            {
                // rare boss
                leftShield.sprite = partShield[2];
                rightShield.sprite = partShield[3];
                bossTextName.text = "RARE BOSS";
                bossTextName.color = new Color(1f, 0.93f, 0.53f);
                lightShield.color = new Color(1f, 0.93f, 0.53f);
            }
            else if (CircleController._instance.bossChance >= 25 && CircleController._instance.bossChance < 33)
            {
                // legendary boss
                leftShield.sprite = partShield[4];
                rightShield.sprite = partShield[5];
                bossTextName.text = "LEGENDARY BOSS";
                bossTextName.color = new Color(0.83f, 0.46f, 1f);
                lightShield.color = new Color(0.83f, 0.46f, 1f);
            }

            canvasAnim.SetBool("IsBoss", true);
            // The boss path waits 2 seconds for the banner before starting the next stage, and the
            // normal path waits 1 second and regrows the circle.
            StartCoroutine(PrePlaygame());
        }
        else
        {
            StartCoroutine(PlayGame());
        }
        // Levels 6, 11 and so on begin a new block of five, so the five star images are collapsed
        // again.
        if (dm.curLvl % 5 == 1)
        {
            for (int i = 0; i < 5; i++)
                GameUIController.instance.starImage[i].transform.localScale = Vector3.zero;
        }
        btnContinueBtn.interactable = true;
    }

    IEnumerator UnLockPopupRoutine(float time)
    {
        yield return new WaitForSeconds(time);
        sui.UnlockPopup();
    }
    IEnumerator PrePlaygame()
    {
        yield return new WaitForSeconds(2f);
        canvasAnim.SetBool("IsBoss", false);
        for (int i = 0; i < 2; i++)
        {
            CircleController._instance.shieldImg[i].transform.DOScale(new Vector3(0, 0, 0), 0.05f);
        }

        // PlayGame gets 0 in regular mode and 1 in challenge mode.
        if (!sui.isChallenge)
        {
            sui.PlayGame(0);
        }
        else
        {
            sui.PlayGame(1);
        }
    }
    IEnumerator PlayGame()
    {
        yield return new WaitForSeconds(1f);
        circleCollider.DOScale(Vector3.one, 0.5f);
        if (!sui.isChallenge)
        {
            sui.PlayGame(0);
        }
        else
        {
            sui.PlayGame(1);
        }
    }

	IEnumerator GoToStart() {
		// Touches are disabled at once, but the UI switch happens only after 1 second.
		dm.TouchesEnabled = false;
		dm.afterGame = true;

		yield return new WaitForSeconds(1f);

		ui.ShowHideWeapons(0);
		sui.HideGame();
	}

	// difference speed game for smoooth start
	IEnumerator MakeGameSpeed(float value) {
		float t = 0f;
		float _time = 0.1f;
		// Captures the speed at call time and lerps to value over 0.1 s, one step per frame; Lerp
		// clamps past the end. From 0 to 120 at 0.02 s frames it gives 24, 48, 72, 96, 120.
		float _curGS = gameSpeed;

		while (t < _time) {
			t += Time.deltaTime;

			gameSpeed = Mathf.Lerp(_curGS, value, t / _time);

			yield return 0;
		}
	}

	void RotateCircle() {		
		// The phase grows by gameSpeed per second. Infinite uses it directly as the angle, while
		// Balance and Cycle pass it through the sine, so they swing back and forth at a rate set
		// by gameSpeed.
		circleColliderRot.z += gameSpeed * Time.deltaTime;
		sin = Mathf.Sin (circleColliderRot.z * 0.037453294f);

		if (rType == RotationType.Infinite) {
			circleCollider.eulerAngles = circleColliderRot * rotationDirection;
		} else if (rType == RotationType.Balance) {
			// The angle stays within plus or minus firstCycleDegree, so 60 swings between -60 and
			// 60.
			circleCollider.eulerAngles = new Vector3 (0f, 0f, firstCycleDegree * sin * rotationDirection);
		} else if (rType == RotationType.Cycle) {
			if (step == 1) {
				circleCollider.eulerAngles = new Vector3 (0f, 0f, (fromRotDegree + addRotDegree * sin) * rotationDirection);

				// Uses 0.998 rather than 1 because a frame step rarely lands exactly on the sine's
				// peak.
				if (sin >= 0.998f) {
					step = 2;

					// With first 90 and second 60: step 1 climbs to 90, then from becomes 120 and
					// add 30, so step 2 runs from 90 to 150. At the trough, from becomes 195 and
					// add 45, so step 1 goes on from 150 to 240.
					fromRotDegree += addRotDegree + secondCycleDegree / 2;
					addRotDegree = secondCycleDegree / 2;
				}
			} else {
				circleCollider.eulerAngles = new Vector3 (0f, 0f, (fromRotDegree + addRotDegree * -sin) * rotationDirection);

				if (sin <= -0.998f) {
					step = 1;

					fromRotDegree += addRotDegree + firstCycleDegree / 2;
					addRotDegree = firstCycleDegree / 2;
				}
			}
		}
	}

	void Touches() {
        if (Input.GetMouseButtonDown(0))
        {
            // A tap throws only when no win or unlock is pending, no popup is open and throws
            // remain; the counter UI gets the new count before the weapon leaves.
            if (isWeaponHit == false && !isPopupOpen && weaponsCount > 0)
            {
                weaponsCount--;

                ui.UpdateWeapons(weaponsCount);
                Shoot();
            }
        }
	}
}
