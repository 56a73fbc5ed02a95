/*
 * Runs the start menu of a knife game and its links into play. Start loads saved counters and
 * flags from PlayerPrefs, shows a random starter pack offer and a banner, then hands control to
 * button handlers for buying, unlocking and selecting weapons, claiming a timed free gift,
 * watching reward videos, toggling settings and starting or leaving a game. Weapon ownership lives
 * in DataManager.allGuns, indexed by an arrow's globalIndex minus one; the unlock paths write 1
 * there and bump per-group counters through CheckNumberUnlocked. The gift countdown is held in
 * timeToGift, reduced in Update and restored from TimeManager on start and resume.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using ELBELIA.TimeManagerSingleton;
using ELBELIA;

public class StartUIController : MonoBehaviour {

	/// <summary>
	/// Which screen is showing; the back key reads it to close a window or to quit from the main
	/// screen, and does nothing for Game.
	/// </summary>
	private enum ScreenState {
		Main = 0,
		Game = 1,
		Window = 2,
	}

	private ScreenState screenState;
	/// <summary>
	/// Set by the first Awake only; a later copy leaves it pointing at the first one.
	/// </summary>
	public static StartUIController instance;
	/// <summary>
	/// Cached from their singletons in Start, so handlers that run before Start would find them
	/// unset.
	/// </summary>
	private DataManager dm;
	private AudioController ac;
	private InAppManager iap;
	[SerializeField] private WeaponsUIController wuc;
	[SerializeField] private Weapons weapons;
	[SerializeField] private UIAnimController animController;

	[SerializeField] private GameObject mainNiode;
	[SerializeField] private GameObject weaponsNode;
	[SerializeField] private GameObject settingsNode;

	[SerializeField] private Transform circleBG;

	[SerializeField] private RectTransform mainNiodeRT;
	[SerializeField] private RectTransform weaponsNodeRT;
	[SerializeField] private RectTransform logoRT;

	[Header("HUD")]
	[SerializeField] private Text skipCostText;
	[SerializeField] private Text allCoinsText;
	[SerializeField] private Image allCoinsImg;
	[Header("FREE")]
	[SerializeField] private Text giftTimeText;
	public Transform giffTransform;
	[SerializeField] private GameObject giftReadyNode;
	[SerializeField] private GameObject giftWaitNode;
	[SerializeField] private GameObject coinsIconPrefab;
	[SerializeField] public GameObject buyBtn;
	[SerializeField] public Text gunBuyCostText;
	[SerializeField] public Text gunSecetedText;
	public Transform buyVideoBtn;
	public Text gunBuyVideoCost;
	[Header("SETTINGS")]
	[SerializeField] private Image soundIcon;
	[SerializeField] private Image musicIcon;
	[SerializeField] private Image notifIcon;
	[SerializeField] private Image fbIcon;
	[SerializeField] private Sprite[] settingsIcons;
	[Header("PLAY")]
	[SerializeField] private Text playText;
	[SerializeField] private Text playLevelText;
	[SerializeField] private GameObject adsMainBuyBtn;
	[SerializeField] private GameObject fbBtnNode;
	[SerializeField] private VerticalLayoutGroup vlGroup;
	[SerializeField] private Image logoImg;
	[SerializeField] private Image bannerImg;
	[Header("SHOP")]
	[SerializeField] private Text[] shopCostText;
	[SerializeField] private Transform[] shopCoinsBtn;

	/// <summary>
	/// Arrow index the buy buttons currently show; set by UpdateGun and read by BuyWeapon,
	/// SelectGun, the video unlock and the reward handler.
	/// </summary>
	private int curViewGun;
	/// <summary>
	/// Seconds left until the free gift; Update only counts down while it is above zero.
	/// </summary>
	private float timeToGift;
	private bool settingsOpen;
	/// <summary>
	/// Starts at -1; UpdateGiftTimer clamps the new time into it and divides it down, so afterwards
	/// it holds only the seconds part, which Update compares with the next whole-second value.
	/// </summary>
	private int timeToGiftInt = -1;
	
	[SerializeField] private RectTransform[] logoDetails;
	[SerializeField] private RectTransform logoKnife;
	[SerializeField] private RectTransform logo;
	
	public Text highStageText;
	public Text highScoreText;

	public Transform completePurchasePanel;
	public Transform starterPackContainer;
	public Transform[] starterPack;
	public Transform lightAnim;

	public Transform random250;
	public Transform random1000;
	
	public Button removeAdsBtn;
	public Button premiumBtn;

	public Button removeAdsMenu;
	
	public Animator logoAnim;
	
	/// <summary>
	/// True until the first PlayGame calls LogoAnimEnd.
	/// </summary>
	private bool logoHere = true;

	/// <summary>
	/// Launch count from the Played key; left at 0 on the very first launch.
	/// </summary>
	private int timePlay;

	[HideInInspector]
	public int isVibration;

	private DateTime currentDate;
	private DateTime oldDate;
	private int timeLogin;

	/// <summary>
	/// Owned-weapon counts per arrow group, mirrored into PlayerPrefs; the first two groups are
	/// stored as ints, the last two as floats.
	/// </summary>
	[HideInInspector]
	public int normal250KnifeUnlocked;
	[HideInInspector]
	public int normal1000KnifeUnlocked;
	[HideInInspector]
	public float videoKnifeUnlocked;
	[HideInInspector]
	public float bossKnifeUnlocked;

	public Image marketWeaponImg;

	public Transform btnGift;

	public Animator btnGiftAnim;
	public Animator btnWeaponAnim;

	public Button[] rewardVidBtn;

	public Canvas gameCanvas;

	[HideInInspector]
	public bool isIngame;

	[HideInInspector]
	public bool isChallenge;

	/// <summary>
	/// Play clicks in this session only; it is never saved.
	/// </summary>
	private int timeClicked;
	
	public Transform leaderBoard;
	public Transform ratePanel;

	public Transform unlockedPanel;

	public Image knifeIcon;
	public Text knifeNameText;

	public Transform powerUpTransform;

	public Button backPowerupBtn;
	
	void Awake() {
		if (instance == null) {
			instance = this;
		}
	}

	/// <summary>
	/// Singletons are cached first because Variables, UpdatePlayerPrefGun and the later steps all
	/// use dm, ac and weapons.
	/// </summary>
	void Start() {
		ac = AudioController.instance;
		dm = DataManager.instance;
		iap = InAppManager.instance;

		dm.UpdateEventSystem();
		// Touches stay off until the coroutine started by LogoAnimStart turns them on 2.5 seconds
		// later.
		dm.TouchesEnabled = false;

		Variables();
		LogoAnimStart();
		ac.MusicToMain();
		mainNiode.SetActive(true);
		screenState = ScreenState.Main;
		
		// Sorting order 2 keeps the game canvas drawn for the menu; PlayGame lowers it to -1.
		gameCanvas.sortingOrder = 2;
		
		StartCoroutine(LogoStart());

		UpdatePlayerPrefGun();
		
		// Raised now; LogoStart lowers it two seconds later.
		logoAnim.SetBool("isStartGame", true);
		
		dm.curLvl = 1;
		
		// On first run the GameController values seed the stored high score and stage; on later
		// runs the stored values overwrite them.
		if(!PlayerPrefs.HasKey("HighScore"))
		{
			PlayerPrefs.SetInt("HighScore", GameController.instance.highScore);
		}
		else
		{
			GameController.instance.highScore = PlayerPrefs.GetInt("HighScore");
		}
		
		if(!PlayerPrefs.HasKey("HighStage"))
		{
			PlayerPrefs.SetInt("HighStage", GameController.instance.highStage);
		}
		else
		{
			GameController.instance.highStage = PlayerPrefs.GetInt("HighStage");
		}

		highStageText.text = "STAGE " + GameController.instance.highStage.ToString();
		highScoreText.text = "SCORE " + GameController.instance.highScore.ToString();

		// Vibration defaults to on (1) when never set.
		if(!PlayerPrefs.HasKey("Vibration"))
		{
			PlayerPrefs.SetInt("Vibration",1);
			isVibration = 1;
		}
		else
		{
			isVibration = PlayerPrefs.GetInt("Vibration");
		}
		
		OpenKnifePack();

		CheckRandomUnlocked();
		
		// Either purchase turns off its own button, and both turn off the remove-ads menu button.
		if(PlayerPrefs.HasKey("RemoveAds"))
		{
			removeAdsBtn.interactable = false;
			removeAdsMenu.interactable = false;
			
		}

		if(PlayerPrefs.HasKey("Premium"))
		{
			premiumBtn.interactable = false;
			removeAdsMenu.interactable = false;
			
		}
		
		// First launch stores 1 and leaves timePlay at 0; the second launch reads 1, stores 2 and
		// fires the two-times event.
		if(!PlayerPrefs.HasKey("Played"))
		{
			PlayerPrefs.SetInt("Played", 1);
		}
		else
		{
			timePlay = PlayerPrefs.GetInt("Played");
			timePlay++;
			PlayerPrefs.SetInt("Played", timePlay);
		}

		if(timePlay == 2)
		{
			BaseService.LogEvent("Played 2 Times");
		}

		if(timePlay == 7)
		{
			BaseService.LogEvent("Played 7 times");
		}

		// Without a saved key only the in-memory challenge level is set; nothing is written.
		if(!PlayerPrefs.HasKey("CurChallengeLvl"))
		{
			dm.curChallengeLvl = 1;
		}
		
		TimeCheck();
		ShowBanner();
	}

	/// <summary>
	/// Compares now with the stored last login and, when at least one whole hour has passed,
	/// increments TimeLoggin and logs events at 2, 7 and 50. It then stores now as the last login.
	/// On first run oldDate is now, so the difference is near zero and nothing is counted.
	/// </summary>
	void TimeCheck()
	{
		currentDate = System.DateTime.Now;
		long temp = 0;
		
		if (!PlayerPrefs.HasKey("DateLogin"))
		{
			// Kept as the ToBinary long written as text, which Convert.ToInt64 and FromBinary
			// reverse below.
			PlayerPrefs.SetString("DateLogin",currentDate.ToBinary().ToString());
			
			oldDate = DateTime.Now;
		}

		else
		{
			temp = Convert.ToInt64(PlayerPrefs.GetString("DateLogin"));
			
			oldDate = DateTime.FromBinary(temp);
		}

		if(!PlayerPrefs.HasKey("TimeLoggin"))
		{
			PlayerPrefs.SetInt("TimeLoggin", 1);
			timeLogin = 1;
		}
		
		else
		{
			timeLogin = PlayerPrefs.GetInt("TimeLoggin");
		}
		
		// The split string only feeds the debug log; the decision uses TotalHours.
		var difference = currentDate.Subtract(oldDate);
		var result = difference.ToString();
		var splitResult = result.Split(':');
		
		Debug.Log(splitResult[0] + " b0" );

		// The cast truncates, so 59 minutes gives 0 and no count, while 1.5 hours gives 1.
		if ((int)difference.TotalHours > 0)
		{
			timeLogin++;

			if(timeLogin == 2)
			{
				BaseService.LogEvent("Logged2days");
			}

			if(timeLogin == 7)
			{
				BaseService.LogEvent("Logged7days");
			}

			if(timeLogin == 50)
			{
				BaseService.LogEvent("Logged50days");
			}
		}
	
		PlayerPrefs.SetInt("TimeLoggin", timeLogin);
		PlayerPrefs.SetString("DateLogin",currentDate.ToBinary().ToString());
	}

	/// <summary>
	/// Shows one of four starter pack offers unless UnlockAll is owned. A number 0 to 7 is drawn
	/// and used modulo 4. If it points at an owned pack (Pack1 at 0, Pack2 at 1, Bigpack at 2) it
	/// is redrawn once, and later checks see the new number: drawing 4 gives 0, an owned Pack1
	/// redraws to, say, 5, and the Pack2 check then tests 5 % 4 = 1.
	/// </summary>
	void OpenKnifePack()
	{
		if(!PlayerPrefs.HasKey("UnlockAll"))
		{
			
			int randomPack = UnityEngine.Random.Range(0, 8);
		
			if(PlayerPrefs.HasKey("Pack1") && randomPack % 4 == 0)
			{
				randomPack = UnityEngine.Random.Range(0, 8);
			}

			if(PlayerPrefs.HasKey("Pack2") && randomPack % 4 == 1)
			{
				randomPack = UnityEngine.Random.Range(0, 8);
			}

			if(PlayerPrefs.HasKey("Bigpack") && randomPack % 4 == 2)
			{
				randomPack = UnityEngine.Random.Range(0, 8);
			}
			
			starterPackContainer.gameObject.SetActive(true);
			// The light grows to double size over one second while the chosen offer pops to full
			// scale in half a second.
			lightAnim.DOScale(new Vector3(2,2,2), 1);
			starterPack[randomPack % 4].DOScale(Vector3.one, .5f);
		}
	}

	IEnumerator LogoStart()
	{
		yield return new WaitForSeconds(2f);
		logoAnim.SetBool("isStartGame", false);
	}

	/// <summary>
	/// Loads the four group counters. On first run it builds each one by counting owned arrows in
	/// index ranges 0 to 15, 16 to 31, 32 to 47 and 48 to 79. The first Set stores 0 so the key
	/// exists even when none are owned. The Set inside the loop rewrites the running total.
	/// </summary>
	void UpdatePlayerPrefGun()
	{
		if(!PlayerPrefs.HasKey("Normal250Knife"))
		{
			PlayerPrefs.SetInt("Normal250Knife", normal250KnifeUnlocked);
			
			for(int i = 0; i < 16; i++)
			{
				// allGuns is addressed by globalIndex minus one, so globalIndex counts from 1.
				if (dm.allGuns[weapons.arrows[i].globalIndex - 1] > 0 )
				{
					normal250KnifeUnlocked++;
					PlayerPrefs.SetInt("Normal250Knife", normal250KnifeUnlocked);
				}
			}
			
		}

		else
		{
			normal250KnifeUnlocked = PlayerPrefs.GetInt("Normal250Knife");
		}
		
		if(!PlayerPrefs.HasKey("Normal1000Knife"))
		{
			PlayerPrefs.SetInt("Normal1000Knife", normal1000KnifeUnlocked);
			
			for(int i = 16; i < 32; i++)
			{
				if (dm.allGuns[weapons.arrows[i].globalIndex - 1] > 0 )
				{
					normal1000KnifeUnlocked++;
					PlayerPrefs.SetInt("Normal1000Knife", normal1000KnifeUnlocked);
				}
			}
			
		}

		else
		{
			normal1000KnifeUnlocked = PlayerPrefs.GetInt("Normal1000Knife");
		}
		
		if(!PlayerPrefs.HasKey("VideoKnife"))
		{
			PlayerPrefs.SetFloat("VideoKnife", videoKnifeUnlocked);
			
			for(int i = 32; i < 48; i++)
			{
				if (dm.allGuns[weapons.arrows[i].globalIndex - 1] > 0 )
				{
					videoKnifeUnlocked++;
					PlayerPrefs.SetFloat("VideoKnife", videoKnifeUnlocked);
				}
			}
			
		}

		else
		{
			videoKnifeUnlocked = PlayerPrefs.GetFloat("VideoKnife");
		}
		
		if(!PlayerPrefs.HasKey("BossKnife"))
		{
			PlayerPrefs.SetFloat("BossKnife", bossKnifeUnlocked);
			
			for(int i = 48; i < 80; i++)
			{
				if (dm.allGuns[weapons.arrows[i].globalIndex - 1] > 0 )
				{
					bossKnifeUnlocked++;
					PlayerPrefs.SetFloat("BossKnife", bossKnifeUnlocked);
				}
			}
			
		}

		else
		{
			bossKnifeUnlocked = PlayerPrefs.GetFloat("BossKnife");
		}
	}

	/// <summary>
	/// On resume the remaining gift time is recomputed from the stored timestamp, so time spent in
	/// the background counts toward the gift.
	/// </summary>
	void OnApplicationPause(bool pauseStatus) {
		if (!pauseStatus) {
			if (TimeManager.Instance.HasKey(DefaultSettings.KEY_NONGAME_LOOTBOX_FREE_TIME)) {
				timeToGift = TimeManager.Instance.FireTimeWithTimeInterval(DefaultSettings.giftFreeTime, DefaultSettings.KEY_NONGAME_LOOTBOX_FREE_TIME);
				if (timeToGift <= 0) GiftReady(); else UpdateGift();
			}
			else RunNewFreeLootBox();
		}
	}

	/// <summary>
	/// Prepares the menu at start. It enlarges the background circle and shows the Facebook button
	/// only when not logged in. It then resumes or starts the gift timer, applies weapon costs, and
	/// fills the market icon, level label and coin label.
	/// </summary>
	void Variables() {
		// Scale 10 is the menu size; PlayGame shrinks it to zero and HideGame grows it back to 10.
		circleBG.localScale = new Vector3(10, 10, 10);
		circleBG.position = new Vector3(0, weapons.CirclePosY, 0f);

		if (dm.userFBLogged) {
			fbBtnNode.SetActive(false);
		} else {
			fbBtnNode.SetActive(true);
		}

		// A stored timestamp gives the seconds remaining; zero or less makes the gift ready,
		// otherwise the buttons are set to waiting. With no timestamp a fresh countdown starts.
		if (TimeManager.Instance.HasKey(DefaultSettings.KEY_NONGAME_LOOTBOX_FREE_TIME)) {
			timeToGift = TimeManager.Instance.FireTimeWithTimeInterval(DefaultSettings.giftFreeTime, DefaultSettings.KEY_NONGAME_LOOTBOX_FREE_TIME);
			if (timeToGift <= 0) GiftReady(); else UpdateGift();
		}
		else RunNewFreeLootBox();

		// shop

		for (int i = 0; i < dm.allCoinsAmmount.Count; i++) {
		}

		// weapons
		UpdWeaponsSettings();
		UpdateMarketIcon();
		playLevelText.text = "LEVEL " + (dm.curLvl + 1);
		allCoinsText.text = dm.curCoins.ToString();

		UpdVideo();
	}

	/// <summary>
	/// Marks a window as open so the back key closes settings and returns to the main screen.
	/// </summary>
	public void OpenWindow() {
		screenState = ScreenState.Window;
		gameCanvas.sortingOrder = 2;
	}

	/// <summary>
	/// Applies dm.GUN_COST to all 80 arrows, one index at a time.
	/// </summary>
	void UpdWeaponsSettings() {
		for (int i = 0; i < 80; i++) {
			UpdWeaponSettings(i, dm.GUN_COST);
		}
	}

	/// <summary>
	/// Splits the comma-separated cost string and, when it has at least four entries, parses entry
	/// i as arrow i's buy cost; an entry that is not a number makes int.Parse throw.
	/// </summary>
	void UpdWeaponSettings(int i, string s) {
		string[] text = s.Split(',');
		if (text.Length >= 4) {
			weapons.arrows[i].buyCost = int.Parse(text[i]);
		}
	}

	public void UpdateMarket() {
		UpdateGun(dm.curSkin);
	}

	/// <summary>
	/// Shows the selected skin's sprite at its native size.
	/// </summary>
	void UpdateMarketIcon()
	{
		marketWeaponImg.sprite = WeaponsUIController._instance.weaponSpr[dm.curSkin];
		marketWeaponImg.SetNativeSize();
	}

	/// <summary>
	/// Records the viewed arrow and picks which buy button appears. An owned arrow hides both
	/// buttons. For an unowned arrow, indices 1 to 31 tween in the coin button. Indices 32 to 47
	/// show the video button with the videos still needed or BUY: a videoCost of 5 with 3 watched
	/// shows "2 Remain". Index 0 and 48 to 79 show neither button.
	/// </summary>
	public void UpdateGun(int index) {
		curViewGun = index;
		gunBuyCostText.text = weapons.arrows[index].buyCost.ToString();

		if (dm.allGuns[weapons.arrows[index].globalIndex - 1] > 0) 
		{
			// Buttons are hidden by zero scale, so their objects stay active and the tweens can
			// scale them back.
			buyBtn.transform.localScale = Vector3.zero;
			buyVideoBtn.localScale = Vector3.zero;
		} 
		
		else if (dm.allGuns[weapons.arrows[index].globalIndex - 1] <= 0)
		{

			buyBtn.transform.localScale = Vector3.zero;
			buyVideoBtn.localScale = Vector3.zero;

			if (0 < index && index < 32)
			{
				buyBtn.transform.DOScale(Vector3.one,0.2f);
				buyVideoBtn.localScale = Vector3.zero;
			}

			else if (32 <= index && index < 48)
			{
				if (weapons.arrows[curViewGun].videoCost > WeaponsUIController._instance.videoWatched)
				{
					gunBuyVideoCost.text = (weapons.arrows[curViewGun].videoCost - WeaponsUIController._instance.videoWatched) + " Remain";
				}

				else
				{
					gunBuyVideoCost.text = "BUY";
				}

				buyVideoBtn.DOScale(Vector3.one, 0.2f);
				buyBtn.transform.localScale = Vector3.zero;
			}
			
			else
			{
				buyBtn.transform.localScale = Vector3.zero;
				buyVideoBtn.localScale = Vector3.zero;
			}
		}
		
	}

	/// <summary>
	/// Grants every arrow listed for a pack: 0, 1 and 2 use the fixed lists below, and 3 uses every
	/// index from 0 to allGuns.Count - 1. Any other index keeps the one-slot array holding 0, so
	/// only arrow 0 is granted.
	/// </summary>
	public void BuyWeaponPack(int index)
	{
		var packSlots = new int[1];

		int[] knifePackAdventure = new []
		{
			43, 
			16,
			11,
			18,
			42
		};
		
		int[] knifePackBlacksmith = new []
		{
			25, 
			26,
			17,
			29,
			30
		};
		
		int[] knifePackLegendary = new []
		{
			8, 
			1,
			6,
			2,
			39, 
			7,
			3,
			4,
			5,
			46,
			47
		};

		// Filled with positions that are also used as arrow indices, so weapons.arrows needs at
		// least allGuns.Count entries.
		var knifePackAll = new int[dm.allGuns.Count];
	
		if (index == 0)
		{
			packSlots = knifePackAdventure;
		}
		
		if (index == 1)
		{
			packSlots = knifePackBlacksmith;
		}
		
		if (index == 2)
		{
			packSlots = knifePackLegendary;
		}
		
		if (index == 3)
		{
			for (int i = 0; i < dm.allGuns.Count; i++)
			{
				knifePackAll[i] = i;
			}

			packSlots = knifePackAll;
		}

		for (int i = 0; i < packSlots.Length; i++)
		{
			List<int> allGun = dm.allGuns;
			
			// Arrows already marked 1 are skipped, so owned weapons are not counted twice by
			// CheckNumberUnlocked.
			if (allGun[weapons.arrows[packSlots[i]].globalIndex - 1] != 1)
			{
				allGun[weapons.arrows[packSlots[i]].globalIndex - 1] = 1;
				dm.allGuns = allGun;
			
				int tmp = 0;
				
				// A sum of allGuns that reaches exactly 2 triggers the native review prompt.
				for (int j = 0; j < allGun.Count; j++) {
					tmp += allGun[j];
				}
				
				if (tmp == 2) dm.MakeNativeReview();
				
				CheckNumberUnlocked(packSlots[i]);
			}
			
		}
		
		// The weapons UI and the random-buy buttons are refreshed once, after all grants.
		wuc.FirstOpen();
		CheckRandomUnlocked();
	}
	
	/// <summary>
	/// Buys the viewed arrow for coins. With enough coins it marks the arrow owned, deducts the
	/// cost, counts the label down, refreshes and selects the arrow, and updates the group counter;
	/// with 300 coins and a cost of 250 the label runs from 300 to 50. Otherwise it hides all four
	/// offers and shows a new random one.
	/// </summary>
	public void BuyWeapon() 
	{
		if (dm.curCoins >= weapons.arrows[curViewGun].buyCost) 
		{
			List<int> allGun = dm.allGuns;
			allGun[weapons.arrows[curViewGun].globalIndex - 1] = 1;
			dm.allGuns = allGun;
			ac.PlayBuyBtn();
			
			dm.curCoins -= weapons.arrows[curViewGun].buyCost;
			// SpendCoins rebuilds the old total by adding the cost back, so it must run after the
			// deduction.
			SpendCoins(weapons.arrows[curViewGun].buyCost);

			UpdateGun(curViewGun);
			WeaponBtnPressed(curViewGun);
			SelectGun();

			int tmp = 0;
			for (int i = 0; i < allGun.Count; i++) {
				tmp += allGun[i];
			}
			if (tmp == 2) dm.MakeNativeReview();
			
			CheckNumberUnlocked(curViewGun);
		}
		
		else
		{
			for (int i = 0; i < 4; i++)
			{
				starterPack[i].DOScale(Vector3.zero, .1f);
			}

			OpenKnifePack();
		}
		
		
		CheckRandomUnlocked();
	}

	/// <summary>
	/// Adds one to the counter of the group the index falls in and saves it. For the video and boss
	/// groups it also updates the progress text and fill: an eighth video arrow shows 8/16 with
	/// fill 0.5. Then it sums all four saved counters and logs an event at 79 or more. Indices
	/// outside 0 to 79 change no counter.
	/// </summary>
	public void CheckNumberUnlocked(int index)
	{
		if (0 <= index && index < 16)
		{
			normal250KnifeUnlocked++;
			PlayerPrefs.SetInt("Normal250Knife", normal250KnifeUnlocked);
		}

		else if (16 <= index && index < 32)
		{
			normal1000KnifeUnlocked++;
			PlayerPrefs.SetInt("Normal1000Knife", normal1000KnifeUnlocked);
		}

		else if (32 <= index && index < 48)
		{
			videoKnifeUnlocked++;
			PlayerPrefs.SetFloat("VideoKnife", videoKnifeUnlocked);
			wuc.remainTextVideo.text = videoKnifeUnlocked + "/16 KNIVES UNLOCKED";
			wuc.remainImgVideo.fillAmount = videoKnifeUnlocked / 16f;
		}

		else if (48 <= index && index < 80)
		{
			bossKnifeUnlocked++;
			PlayerPrefs.SetFloat("BossKnife", bossKnifeUnlocked);
			
			// Both boss progress labels and fills get the same value.
			for(int i = 0; i < 2; i++)
			{
				wuc.remainTextBoss[i].text = bossKnifeUnlocked + "/32 KNIVES UNLOCKED";
				wuc.remainImgBoss[i].fillAmount = bossKnifeUnlocked / 32f;
			}
		}

		var counter =
			PlayerPrefs.GetInt("Normal250Knife") +
			PlayerPrefs.GetInt("Normal1000Knife") +
			(int)PlayerPrefs.GetFloat("VideoKnife") +
			(int)PlayerPrefs.GetFloat("BossKnife");

		if (counter >= 79)
		{
			BaseService.LogEvent("All Knives Has Been Unlocked");
		}
		
	}

	/// <summary>
	/// Buys a random arrow: number 0 costs 250 and draws from 0 to 15, number 1 costs 1000 and
	/// draws from 16 to 31. An owned draw makes it call itself to redraw, so the group needs at
	/// least one unowned arrow. An unowned draw that equals the current skin buys nothing. Each
	/// nested call ends with its own CheckRandomUnlocked.
	/// </summary>
	public void BuyRandomWeapon(int number) 
	{
		int cost = 0;
		int randomNum = 0;

		if (number == 0)
		{
			cost = 250;
		}

		else if (number == 1)
		{
			cost = 1000;
		}
		
		if (dm.curCoins >= cost) 
		{
			if (number == 0)
			{
				randomNum = UnityEngine.Random.Range(0,16);
			}

			else if (number == 1)
			{
				randomNum = UnityEngine.Random.Range(16,32);
			}
			
			if (dm.allGuns[weapons.arrows[randomNum].globalIndex - 1] > 0 && dm.curSkin == randomNum)
			{
				BuyRandomWeapon(number);
			}

			else if (dm.allGuns[weapons.arrows[randomNum].globalIndex - 1] > 0 && dm.curSkin != randomNum)
			{
				BuyRandomWeapon(number);
			}
			
			else if (dm.allGuns[weapons.arrows[randomNum].globalIndex - 1] <= 0 && dm.curSkin != randomNum)
			{
				List<int> allGun = dm.allGuns;
				allGun[weapons.arrows[randomNum].globalIndex - 1] = 1;
				dm.allGuns = allGun;
				ac.PlayBuyBtn();
            
				dm.curCoins -= cost;
				SpendCoins(cost);
            
				UpdateGun(randomNum);
				WeaponBtnPressed(randomNum);
				SelectGun();

				int tmp = 0;
				for (int i = 0; i < allGun.Count; i++) {
					tmp += allGun[i];
				}
				if (tmp == 2) dm.MakeNativeReview();

				CheckNumberUnlocked(randomNum);
			}
		}
		
		else
		{
			for (int i = 0; i < 4; i++)
			{
				starterPack[i].DOScale(Vector3.zero, .1f);
			}

			OpenKnifePack();
		}

		CheckRandomUnlocked();
	}

	/// <summary>
	/// Keeps each random-buy button on while its group still has an unowned arrow. The loop stops
	/// at the first unowned arrow with the button on, and turns it off only when all 16 are owned.
	/// </summary>
	public void CheckRandomUnlocked()
	{
		for (int i = 0; i < 16; i++)
		{
			if (dm.allGuns[weapons.arrows[i].globalIndex - 1] <= 0)
			{ 
				random250.gameObject.SetActive(true);
				break;
			}

			else
			{
				random250.gameObject.SetActive(false);
			}
		}
		
		for (int i = 16; i < 32; i++)
		{
			if (dm.allGuns[weapons.arrows[i].globalIndex - 1] <= 0)
			{ 
				random1000.gameObject.SetActive(true);
				break;
			}

			else
			{
				random1000.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// When enough reward videos are banked it spends videoCost of them and saves the rest under
	/// RewardWatched; 7 watched with a cost of 5 leaves 2. It then unlocks, shows and selects the
	/// viewed arrow. Otherwise it starts another reward video.
	/// </summary>
	public void UnlockKnifeWithVideoReward()
	{
		if (WeaponsUIController._instance.videoWatched >= weapons.arrows[curViewGun].videoCost)
		{
			List<int> allGun = dm.allGuns;
			allGun[weapons.arrows[curViewGun].globalIndex - 1] = 1;
			dm.allGuns = allGun;
			ac.PlayBuyBtn();
			
			WeaponsUIController._instance.videoWatched -= weapons.arrows[curViewGun].videoCost;
			PlayerPrefs.SetInt("RewardWatched", WeaponsUIController._instance.videoWatched);

			UpdateGun(curViewGun);
			WeaponBtnPressed(curViewGun);
			SelectGun();

			int tmp = 0;
			for (int i = 0; i < allGun.Count; i++) {
				tmp += allGun[i];
			}
			if (tmp == 2) dm.MakeNativeReview();
			
			CheckNumberUnlocked(curViewGun);
		}
		
		else
		{
			WatchRewardAD();
		}
	}

    /// <summary>
    /// Unlocks the given arrow at no cost if it is not owned. SpendCoins(0) just redraws the coin
    /// label at the current total. Unlike the paid paths it does not select the arrow or refresh
    /// the random-buy buttons.
    /// </summary>
    public void UnlockWeapon(int curBossGun)
    {
        List<int> allGun = dm.allGuns;
        if (allGun[weapons.arrows[curBossGun].globalIndex - 1] != 1)
        {
            allGun[weapons.arrows[curBossGun].globalIndex - 1] = 1;
            dm.allGuns = allGun;
            ac.PlayBuyBtn();

            dm.curCoins = dm.curCoins;
            SpendCoins(0);

            UpdateGun(curBossGun);
            WeaponBtnPressed(curBossGun);

            int tmp = 0;
            for (int i = 0; i < allGun.Count; i++)
            {
                tmp += allGun[i];
            }

            if (tmp == 2) dm.MakeNativeReview();
            CheckNumberUnlocked(curBossGun);
        }
    }

	/// <summary>
	/// Resets the video button, refreshes the buy buttons for arrow i, then lets the weapons UI
	/// mark and animate that icon.
	/// </summary>
	public void WeaponBtnPressed(int i) 
	{
		buyVideoBtn.localScale = Vector3.zero;
		UpdateGun(i);
		wuc.GunBtnTouched(i);
		wuc.IconWeaponAnimation();
	}

	/// <summary>
	/// Only an owned arrow becomes the current skin and gets its real sprite on its weapons button;
	/// the market icon is refreshed in either case.
	/// </summary>
	public void SelectGun() {
		if (dm.allGuns[weapons.arrows[curViewGun].globalIndex - 1] > 0) {
			dm.curSkin = curViewGun;

			wuc.weaponBtnIcon[curViewGun].sprite = wuc.weaponSpr[curViewGun];
		}
		
		UpdateMarketIcon();
	}

	/// <summary>
	/// Above zero, giftFree shows the ready node, enables the button and sets its active animation;
	/// otherwise it shows the waiting node, disables the button and plays its idle state.
	/// </summary>
	void UpdateGift() {
		if (dm.giftFree > 0) {
			giftReadyNode.SetActive(true);
			giftWaitNode.SetActive(false);
			btnGift.GetComponent<Button>().interactable = true;
			btnGiftAnim.SetBool("isActive", true);
		} else {
			giftReadyNode.SetActive(false);
			giftWaitNode.SetActive(true);
			btnGift.GetComponent<Button>().interactable = false;
			btnGiftAnim.Play("ButtonIdle");
			btnGiftAnim.SetBool("isActive", false);
		}
	}

	/// <summary>
	/// Formats seconds as zero-padded hh:mm:ss and shows negatives as 00:00:00. For 3725, 1 hour
	/// leaves 125, then 2 minutes leaves 5, giving 01:02:05. Hours are not capped. It also hides
	/// the gift-ready marker.
	/// </summary>
	void UpdateGiftTimer(int time) {
		timeToGiftInt = (time >= 0) ? time : 0;

		int hours = timeToGiftInt / 3600;
		timeToGiftInt %= 3600;
		int mins = timeToGiftInt / 60;
		timeToGiftInt %= 60;
		int secs = timeToGiftInt;

		giftTimeText.text = (((hours < 10) ? "0" : string.Empty) + hours.ToString() + ":" +
		                     ((mins < 10) ? "0" : string.Empty) + mins.ToString() + ":" +
		                     ((secs < 10) ? "0" : string.Empty) + secs.ToString());

		giffTransform.gameObject.SetActive(false);
	}

	void GiftReady() {
		dm.giftFree = 1;

		giffTransform.gameObject.SetActive(true);

		UpdateGift();
	}

	/// <summary>
	/// Claims the gift only when ready: it pays 58 coins at power-up level 4 or above and 50 below,
	/// restarts the countdown and logs READY. Pressing while waiting only logs WAIT.
	/// </summary>
	public void GetGift() {
		if (dm.giftFree > 0) {
			// Cleared before RunNewFreeLootBox, which restarts the timer only when giftFree is
			// zero or less.
			dm.giftFree = 0;
            if (PowerUpController._instance.currentLevel >= 4)
                GetCoinsFromGift(58);
            else
                GetCoinsFromGift(50);
			RunNewFreeLootBox();
			dm.LogEventWithParams(LogKeys.FreeGiftPressed, "READY");

			// Muted notifications are unmuted one second later by AskUserNotif.
			if (dm.notifyMute) StartCoroutine(AskUserNotif());
		} else {
			dm.LogEventWithParams(LogKeys.FreeGiftPressed, "WAIT");
		}

		giffTransform.gameObject.SetActive(false);
	}

	IEnumerator AskUserNotif()
	{
		yield return new WaitForSeconds(1f);

		dm.notifyMute = false;
	}

	/// <summary>
	/// Adds the coins, counts the label up from the old total after one second, and flies coin
	/// icons from the gift node.
	/// </summary>
	void GetCoinsFromGift(int ammount) {
		int coinsBefore = dm.curCoins;
		dm.curCoins += ammount;
		StartCoroutine(TextLabelUpdate(allCoinsText, coinsBefore, dm.curCoins, 1f));
		MakeCoins(giftReadyNode.transform.position);
	}
	/// <summary>
	/// Restarts the full countdown and resets the stored timestamp only while no gift is waiting,
	/// so a call cannot drop an unclaimed gift.
	/// </summary>
	void RunNewFreeLootBox() {
		if (dm.giftFree <= 0) {
			timeToGift = DefaultSettings.giftFreeTime;
			TimeManager.Instance.ResetTimeStampForKey(DefaultSettings.KEY_NONGAME_LOOTBOX_FREE_TIME, 0);
		}
		UpdateGift();
	}

	/// <summary>
	/// Spawns ten coin icons at pos under the coin image. Each drifts for 0.5 seconds to a random
	/// offset, then flies to the coin image after a delay of 0.5 plus 0.1 times its index. Offsets
	/// add up across coins, each step up to 50.5 per axis, so later coins can scatter further.
	/// </summary>
	public void MakeCoins(Vector3 pos) {
		Vector3 endScale = new Vector3 (1.1f, 1.1f, 1.1f);
		Vector3 tmpPos = Vector3.zero;
		for (int i = 0; i < 10; i++) {
			GameObject newCoins = Instantiate (coinsIconPrefab, allCoinsImg.transform);
			newCoins.transform.position = pos;
			tmpPos.x += UnityEngine.Random.Range (-50.5f, 50.5f);
			tmpPos.y += UnityEngine.Random.Range (-50.5f, 50.5f);
			newCoins.transform.DOMove (pos + tmpPos, 0.5f).SetEase(Ease.OutSine);
			newCoins.transform
				.DOMove(allCoinsImg.transform.position, 0.5f)
				.SetEase(Ease.InSine)
				.SetDelay(0.5f + 0.1f * i)
				.OnComplete(() => {
				Destroy (newCoins);
				// Killing earlier tweens restarts the pop from 1.1 back to 1 for every coin that
				// arrives.
				allCoinsImg.transform.DOKill ();
				allCoinsImg.transform.localScale = endScale;
				allCoinsImg.transform.DOScale (1f, 0.2f);
				ac.PlayPickUPCoin();
			});
			newCoins.transform.localScale = Vector3.one;
		}
	}

	void UpdVideo() {
		IsADAvaliable();
	}

	/// <summary>
	/// If a reward ad is ready it shows it, disables the reward, continue and video-buy buttons,
	/// and waits for the completion event. RewardBtnRoutine turns the buttons back on after five
	/// seconds whether or not a video was shown.
	/// </summary>
	public void WatchRewardAD() 
	{
		if (IsADAvaliable()) 
		{
			AdsController.instance.ShowRewardVideo();
            rewardVidBtn[0].interactable = false;
			rewardVidBtn[1].interactable = false;
			GameController.instance.btnContinueBtn.interactable = false;
			buyVideoBtn.GetComponent<Button>().interactable = false;
			
			// Subscribed once however many videos were started; the handler removes itself in
			// WatchRewardFinished, so each finished video pays out once.
			AdsController.OnRewardedVideoComplete -= WatchRewardFinished;
			AdsController.OnRewardedVideoComplete += WatchRewardFinished;
		} 
		
		else 
		{
			UpdVideo();
		}
		
		StartCoroutine(RewardBtnRoutine());
	}

	IEnumerator RewardBtnRoutine()
	{
		yield return new WaitForSeconds(5);
		
		buyVideoBtn.GetComponent<Button>().interactable = true;
		rewardVidBtn[0].interactable = true;
		rewardVidBtn[1].interactable = true;
		GameController.instance.btnContinueBtn.interactable = true;
	}

	/// <summary>
	/// Handles one finished reward video. It re-enables the buttons and unsubscribes, then pays 60
	/// coins at power-up level 6 or above and 50 below. GetCoinsFromVideo counts the video, and the
	/// remaining-video text for the viewed arrow is updated.
	/// </summary>
	void WatchRewardFinished() {
		
		rewardVidBtn[0].interactable = true;
		rewardVidBtn[1].interactable = true;
		GameController.instance.btnContinueBtn.interactable = true;
		buyVideoBtn.GetComponent<Button>().interactable = true;
		
		dm.LogEventWithParams(LogKeys.WatchedVideo, "COINS");
		AdsController.OnRewardedVideoComplete -= WatchRewardFinished;
        if (PowerUpController._instance.currentLevel >= 6)
            GetCoinsFromVideo(60);
        else
            GetCoinsFromVideo(50);

		// Saved after GetCoinsFromVideo so the stored count includes this video.
		PlayerPrefs.SetInt("RewardWatched", WeaponsUIController._instance.videoWatched);
		
		if (weapons.arrows[curViewGun].videoCost > WeaponsUIController._instance.videoWatched)
		{
			gunBuyVideoCost.text = (weapons.arrows[curViewGun].videoCost - WeaponsUIController._instance.videoWatched) + " Remain";
		}

		else
		{
			gunBuyVideoCost.text = "BUY";
		}
		
		UpdVideo();
	}

	/// <summary>
	/// Adds the coins, counts one more watched video, and animates the label after one second.
	/// </summary>
	void GetCoinsFromVideo(int ammount) 
	{
		int coinsBefore = dm.curCoins;
		dm.curCoins += ammount;
		WeaponsUIController._instance.videoWatched++;
		StartCoroutine(TextLabelUpdate(allCoinsText, coinsBefore, dm.curCoins, 1f));
	}

	/// <summary>
	/// Toggles the settings flag, redraws the icons and plays the open or close sound.
	/// </summary>
	public void SettingsBtnPressed() {
		settingsOpen = !settingsOpen;
		UpdateSettings();

		if (settingsOpen) ac.PlayPopUpUp(); else ac.PlayPopUpDown();
	}

	public void SoundPressed() {
		dm.soundMute = !dm.soundMute;
		UpdateSettings();
	}

	public void MusicPressed() {
		dm.musicMute = !dm.musicMute;
		UpdateSettings();
	}

	public void NotifPressed() {
		dm.notifyMute = !dm.notifyMute;
		UpdateSettings();
	}

	public void RatePressed() {
		dm.LogEvent(LogKeys.ReviewPressed);
		dm.MakeReview();
	}
	
	/// <summary>
	/// settingsIcons is read in pairs (unmuted, muted) for sound at 0 and 1, music at 2 and 3,
	/// notifications at 4 and 5, and Facebook at 6 when logged in and 7 when not. The array
	/// therefore needs at least eight sprites.
	/// </summary>
	void UpdateSettings() {
		soundIcon.sprite = (dm.soundMute) ? settingsIcons[1] : settingsIcons[0];
		musicIcon.sprite = (dm.musicMute) ? settingsIcons[3] : settingsIcons[2];
		notifIcon.sprite = (dm.notifyMute) ? settingsIcons[5] : settingsIcons[4];
		fbIcon.sprite = (!dm.userFBLogged) ? settingsIcons[7] : settingsIcons[6];

		if (dm.userFBLogged) {
			fbBtnNode.SetActive(false);
		} else {
			fbBtnNode.SetActive(true);
		}
	}

	/// <summary>
	/// Starts a level: playIndex 0 is normal play and any other value is challenge. It drops the
	/// game canvas behind, picks a random circle sprite except on every fifth level, and pops the
	/// star at curLvl % 5. The to-game animation plays only the first time, then the game starts
	/// and the background circle shrinks.
	/// </summary>
	public void PlayGame(int playIndex) {

		if (playIndex == 0) {
			isChallenge = false;
		} else {
			isChallenge = true;
		}
			
		gameCanvas.sortingOrder = -1;

		if (dm.curLvl % 5 != 0) CircleController._instance.RandomSprite(dm.curLvl, dm.curChallengeLvl);
		
		GameUIController.instance.starImage[dm.curLvl % 5].transform.DOScale (1f, 0.2f);
		
		screenState = ScreenState.Game;
		dm.showTutor = false;
		DataManager.instance.LogEventWithParams(LogKeys.GunPlay, dm.curSkin.ToString());
		dm.TouchesEnabled = false;

		if (!isIngame) 
		{
			animController.PlayTag(UIAnimController.AnimNodeTag.ToGame);
			isIngame = true;
		}
		
		GameController.instance.StartGame();

		// Touches were turned off above and come back only when the elastic shrink finishes.
		circleBG.DOScale(Vector3.zero, 1f).SetEase (Ease.OutElastic, 1f, 1f).OnComplete (() => {
			dm.TouchesEnabled = true;
		});
		ac.PlayCircleDown();
		if (logoHere) LogoAnimEnd();
		
		// Every fifth level shows a boss or challenge label. Its colour depends on bossChance
		// ranges 1 to 16, 17 to 24 and 25 to 32; any other value keeps the previous colour.
		if (dm.curLvl % 5 == 0)
		{
			if (CircleController._instance.bossChance >= 1 && CircleController._instance.bossChance < 17 )
			{
				GameUIController.instance.levelText.color = new Color(1f, 0.53f, 0.46f);
			}

			else if (CircleController._instance.bossChance >= 17 && CircleController._instance.bossChance < 25 )
			{
				GameUIController.instance.levelText.color = new Color(1f, 0.93f, 0.53f);
			}

			else if (CircleController._instance.bossChance >= 25 && CircleController._instance.bossChance < 33 )
			{
				GameUIController.instance.levelText.color = new Color(0.83f, 0.46f, 1f);
			}

			if (!isChallenge)
			{
				// Enum.GetName gives the CircleType member name for bossChance, or null when none
				// matches, leaving just "BOSS: ".
				GameUIController.instance.levelText.text = "BOSS: " + Enum.GetName(typeof(CircleController.CircleType), CircleController._instance.bossChance);
			}
			
			else
			{
				GameUIController.instance.levelText.text = "CHALLENGE: " + dm.curChallengeLvl;
			}
			
		}

		
		else
		{
			GameUIController.instance.levelText.color = new Color(1f, 1f, 1f);
			
			if (!isChallenge)
			{
				GameUIController.instance.levelText.text = "STAGE: " + dm.curLvl.ToString();
			}
			
			else
			{
				GameUIController.instance.levelText.text = "CHALLENGE: " + dm.curChallengeLvl;
			}
		}
		
		logo.DOAnchorPos(new Vector2(0, 2100), .15f).SetDelay(0f).SetEase (Ease.OutCirc);
		// Once the collider reaches full size, OnComplete clears isWeaponHit.
		GameController.instance.circleCollider.DOScale(Vector3.one,.5f).OnComplete(OnComplete);
		GameController.instance.isChangeLvl = false;

		GameController.instance.btnContinueBtn.interactable = true;
	}

	void OnComplete()
	{
		GameController.instance.isWeaponHit = false;
	}
	
	
	/// <summary>
	/// Shows the rate panel only when BaseService reports that the rate popup should show.
	/// </summary>
	private void OnCompleteEnable ()
	{
		if (BaseService._instance.isShowRatePopup())
		{
			ratePanel.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Counts Play clicks in this session and logs events when the count reaches 9, 19 and 49.
	/// </summary>
	public void OnPlayBtnClicked()
	{
		timeClicked++;

		if (timeClicked == 9)
		{
			BaseService.LogEvent("Clicked10times");
		}

		if (timeClicked == 19)
		{
			BaseService.LogEvent("Clicked20times");
		}

		if (timeClicked == 49)
		{
			BaseService.LogEvent("Clicked50times");
		}

		Debug.Log(timeClicked + " timeClicked");
	}
	
	/// <summary>
	/// Returns to the menu. It restores the canvas order and coin label, plays the from-game
	/// animation, and grows the background circle back to 10. When the circle finishes, a win
	/// records scores and may ask for a review, a loss logs game over, and touches come back on.
	/// The level is then reset to 1 and the five stars hidden.
	/// </summary>
	public void HideGame() {
		// The menu comes back after curLvl is reset below, so the level reached is kept here.
		int level = dm.curLvl;
		screenState = ScreenState.Main;
		gameCanvas.sortingOrder = 2;

		allCoinsText.text = dm.curCoins.ToString();

		animController.PlayTag(UIAnimController.AnimNodeTag.FromGame);

		dm.TouchesEnabled = false;

		circleBG.DOScale(10, 1f).OnComplete (() => {
			if (dm.gameWin) {
				dm.UpdateScores ();
				DataManager.instance.LogEventWithParams(LogKeys.GameScore, level.ToString());

				// The higher threshold is checked first and also marks the lower one as shown, so
				// one return asks at most once: with reviewLevel1 5 and reviewLevel2 15, a first
				// win at level 20 asks once and marks both.
				if (level >= dm.reviewLevel2 && !dm.reviewLevel2Showed) {
					dm.reviewLevel1Showed = true;
					dm.reviewLevel2Showed = true;
					dm.MakeNativeReview ();
				} else
				if (level >= dm.reviewLevel1 && !dm.reviewLevel1Showed) {
					dm.reviewLevel1Showed = true;
					dm.MakeNativeReview ();
				}

			} else {
				DataManager.instance.LogEventWithParams(LogKeys.GameOver, level.ToString());
			}
			dm.TouchesEnabled = true;
		});

		if (dm.gameWin) {
			playText.text = "PLAY";
		} else {
			playText.text = "REPLAY";
		}
		// Set before curLvl is reset below, so it shows the level reached plus one.
		playLevelText.text = "LEVEL " + (dm.curLvl + 1);

		ac.PlayCircleUp();

		UpdVideo();

		logo.DOAnchorPos(new Vector2(0, 528), .15f).SetDelay(0f).SetEase (Ease.OutCirc);
		OnCompleteEnable();

		dm.curLvl = 1;
		GameUIController.instance.score = 0;
		
		for (int i = 0; i < 5; i++)
		{
			GameUIController.instance.starImage[i].transform.localScale = Vector3.zero;
		}
	}

	private void ShowBanner() {
		// Banner
		BaseService._instance.ShowAds(true, true, false);
	}

	/// <summary>
	/// Reports whether a Unity reward ad is ready.
	/// </summary>
	public bool IsADAvaliable() {
		return AdsUnityScript.instance.IsUnityRewardAdsReady();
	}

	/// <summary>
	/// Expects the deduction to be done already: it adds the amount back to get the start value and
	/// counts the label to the current total with no delay.
	/// </summary>
	void SpendCoins(int ammount) {
		int coinsBefore = dm.curCoins + ammount;
		StartCoroutine(TextLabelUpdate(allCoinsText, coinsBefore, dm.curCoins));
	}
	
	/// <summary>
	/// After the delay, eases the label from one value to the other over one second with
	/// SmoothStep, writing a truncated integer each frame. The last frame pushes t past one, which
	/// SmoothStep clamps, so the label ends exactly at the target.
	/// </summary>
	IEnumerator TextLabelUpdate(Text label, int from, int to, float delay = 0f){
		yield return new WaitForSeconds (delay);

		float t = 0f;
		float time = 1f;
		
		while (t < time) {
			t += Time.deltaTime;
			
			label.text = "" + (int)Mathf.SmoothStep (from, to, t / time);
			yield return 0;
		}
	}

	public void NativeReview() {
		dm.MakeReview();
	}

	public void PlayBtnSound()
	{
		ac.PlayButton();
	}

	/// <summary>
	/// Counts the gift timer down each frame, clamping it at zero and making the gift ready. The
	/// shown value is timeToGift plus 0.5 rounded, so 12.3 seconds shows 13. The Escape key acts as
	/// the back button.
	/// </summary>
	void Update() {
		if (timeToGift > 0) {
			timeToGift -= Time.deltaTime;
			if (timeToGift <= 0) {
				timeToGift = 0;
				GiftReady();
			}

			int intTime = Mathf.RoundToInt(timeToGift + 0.5f);
			if (timeToGiftInt != intTime && timeToGift > 0) UpdateGiftTimer(intTime);
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			BackButtonPressed();
		} 
	}

	/// <summary>
	/// From a window it closes settings and returns to the main screen; on the main screen it
	/// quits; during a game it does nothing.
	/// </summary>
	void BackButtonPressed()
	{
		if (screenState == ScreenState.Window) {
			settingsNode.SetActive(false);
			mainNiode.SetActive(true);
			screenState = ScreenState.Main;
			gameCanvas.sortingOrder = 2;
		} else if (screenState == ScreenState.Main) {
			Application.Quit();
		}
		
	}

	/// <summary>
	/// Turns touches on 2.5 seconds after start.
	/// </summary>
	void LogoAnimStart() {
		StartCoroutine(TouchesEnabled(2.5f, true));
	}

	IEnumerator TouchesEnabled(float t, bool enabled) {
		yield return new WaitForSeconds (t);
		dm.TouchesEnabled = enabled;
	}

	/// <summary>
	/// Slides the logo off the top and clears logoHere so later games skip this step.
	/// </summary>
	void LogoAnimEnd() {
		logoHere = false;
		logo.DOAnchorPos(new Vector2(0, 1500), .5f).SetEase (Ease.OutSine);
	}

	public void OpenLeaderBoard()
	{
		leaderBoard.gameObject.SetActive(true);
	}

	public void OpenRatePanel()
	{
		ratePanel.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// The purchase buttons forward to IAPController; only remove-ads and premium also log a click
	/// event.
	/// </summary>
	public void OnBuyRemoveAds()
	{
		IAPController._instance.BuyRemoveAds();
		BaseService.LogEvent("BuyRemoveAdsClicked");
	}

	public void OnBuyPremium()
	{
		IAPController._instance.BuyPremium();
		BaseService.LogEvent("BuyPremiumClicked");
	}

	public void OnBuyStarterPack1()
	{
		IAPController._instance.BuyStarterPack1();
	}
	
	public void OnBuyStarterPack2()
	{
		IAPController._instance.BuyStarterPack2();
	}
	
	public void OnBuyBigPack()
	{
		IAPController._instance.BuyBigPack();
	}

	public void OnBuyUnlockAll()
	{
		IAPController._instance.BuyUnlockAll();
	}

	/// <summary>
	/// Marks a popup as open and shows the unlock panel for the current boss. The icon is the
	/// weapon sprite at bossChance + 47 and the name is the CircleType member name for bossChance.
	/// </summary>
	public void UnlockPopup()
	{
		GameController.instance.isPopupOpen = true;
		unlockedPanel.DOScale(Vector3.one, .2f);
		knifeIcon.sprite = WeaponsUIController._instance.weaponSpr[CircleController._instance.bossChance + 47];
		knifeNameText.text = Enum.GetName(typeof(CircleController.CircleType), CircleController._instance.bossChance) + " Knife";
		knifeIcon.SetNativeSize();
	}
	
	public void Close(Transform transform)
	{
		transform.DOScale(Vector3.zero, .2f);
	}
	
	/// <summary>
	/// Scales the panel out and clears isPopupOpen half a second later, after the 0.2 second close
	/// tween.
	/// </summary>
	public void ClosePopup(Transform transform)
	{
		transform.DOScale(Vector3.zero, .2f);
		StartCoroutine(PopupClosedRoutine());
	}

	/// <summary>
	/// The power-up panel opens only after the unlock panel has finished scaling out.
	/// </summary>
	public void CloseUnlockPopup()
	{
		unlockedPanel.DOScale(Vector3.zero, .2f).OnComplete(OpenPowerUpPanel);
	}

	/// <summary>
	/// Pops the power-up panel and runs PowerUpController.DefeatBoss once it is full size, with its
	/// back button blocked. ClosePowerUpPanel shuts it 2.5 seconds later, and PowerUpPanelClosed
	/// then re-enables the button and clears the popup flag.
	/// </summary>
	public void OpenPowerUpPanel()
	{
		GameController.instance.isPopupOpen = true;
		powerUpTransform.DOScale(Vector3.one, .2f).OnComplete(PowerUpController._instance.DefeatBoss);
		backPowerupBtn.interactable = false;
		StartCoroutine(ClosePowerUpPanel());
	}

	IEnumerator ClosePowerUpPanel()
	{
		yield return new WaitForSeconds(2.5f);
		PowerUpController._instance.expGainText.transform.DOScale(Vector3.zero, 0.2f);
		powerUpTransform.DOScale(Vector3.zero, .2f).OnComplete(PowerUpPanelClosed);
	}
	
	IEnumerator PopupClosedRoutine()
	{
		yield return new WaitForSeconds(0.5f);
		GameController.instance.isPopupOpen = false;
	}

	void PowerUpPanelClosed()
	{
		GameController.instance.isPopupOpen = false;
		backPowerupBtn.interactable = true;
	}
	
	/// <summary>
	/// Scales the panel in and refreshes the weapons UI text.
	/// </summary>
	public void Open(Transform transform)
	{
		transform.DOScale(Vector3.one, .2f);
		wuc.UpdateTextInfo();
	}
}
