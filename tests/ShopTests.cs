/*
 * Covers the knife shop, the timed free gift, reward videos and store purchases in the running
 * game. Knife slots form groups by index: 0–15 cost 250 coins, 16–31 cost 1000, 32–47 need three
 * video credits, and 48 onward show neither buy button. Data.allGuns holds 1 for each owned slot.
 * Store products succeed only when UnityPurchasing.payForTests is set. Coin, offer and no-ads
 * products then wait on a verifier that cannot reach its server, so the tests grant them by
 * calling OnVerifySuccess directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELBELIA;
using ELBELIA.TimeManagerSingleton;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>Knife shop, free gift, reward-video coins, store and in-app purchases.</summary>
public class ShopTests : GameTest
{
    static WeaponsUIController Shop => WeaponsUIController._instance;

    /// <summary>
    /// A slot counts as owned only when its entry is exactly 1.
    /// </summary>
    static bool Owned(int slot) => Data.allGuns[slot] == 1;

    static Vector3 Scale(Component c) => c.transform.localScale;

    /// <summary>
    /// Reads the store controller held by InAppManager to fetch the Product that OnVerifySuccess
    /// expects.
    /// </summary>
    static Product InAppProduct(string id) =>
        Get<IStoreController>(InAppManager.instance, "_controller").products.WithID(id);

    /// <summary>
    /// Stores the gift timestamp as DateTime binary text; a negative offset puts it in the past.
    /// </summary>
    static void SetGiftStamp(double secondsFromNow) =>
        PlayerPrefs.SetString(DefaultSettings.KEY_NONGAME_LOOTBOX_FREE_TIME, DateTime.Now.AddSeconds(secondsFromNow).ToBinary().ToString());

    [Fact]
    public void TheKnifeShopSellsKnivesForCoinsAtRandomAndForVideoCredits()
    {
        // Three credits stored before launch act as three watched videos.
        PlayerPrefs.SetInt("RewardWatched", 3);
        Launch();
        Data.curCoins = 1300;

        Click("StartUIController.WeaponBtnPressed", 3);
        Wait(0.3f);
        // Slot 3 is in the 250 group, so 1300 − 250 = 1050 coins remain. The 250-group count
        // becomes 2, counting the starting knife.
        Assert.Equal("250", Menu.gunBuyCostText.text);
        Assert.Equal(Vector3.one, Scale(Menu.buyBtn.transform));
        Click("StartUIController.BuyWeapon");
        Wait(1.2f);
        Assert.True(Owned(3));
        Assert.Equal(3, Data.curSkin);
        Assert.Equal(1050, Data.curCoins);
        Assert.Equal("1050", TextOf(Menu, "allCoinsText"));
        Assert.Equal(2, PlayerPrefs.GetInt("Normal250Knife"));

        // The 1000-group random buy takes one locked slot from 16–31 and leaves 1050 − 1000 = 50
        // coins.
        Click("StartUIController.BuyRandomWeapon", 1);
        int bought = Enumerable.Range(16, 16).Single(Owned);
        Assert.Equal(bought, Data.curSkin);
        Assert.Equal(50, Data.curCoins);
        Assert.Equal(1, PlayerPrefs.GetInt("Normal1000Knife"));

        Click("StartUIController.WeaponBtnPressed", 40);
        Wait(0.3f);
        // With three credits the video button reads BUY, and unlocking spends all credits and no
        // coins.
        Assert.Equal("BUY", Menu.gunBuyVideoCost.text);
        Assert.Equal(Vector3.one, Scale(Menu.buyVideoBtn));
        Click("StartUIController.UnlockKnifeWithVideoReward");
        Assert.True(Owned(40));
        Assert.Equal(40, Data.curSkin);
        Assert.Equal(0, Shop.videoWatched);
        Assert.Equal(0, PlayerPrefs.GetInt("RewardWatched"));
        Assert.Equal(50, Data.curCoins);

        Click("StartUIController.Open", "weaponsNode");
        // Progress counts owned knives per group: one of 16 video knives and none of the 32 boss
        // knives.
        Assert.Equal("1/16 KNIVES UNLOCKED", Shop.remainTextVideo.text);
        Assert.Equal(1 / 16f, Shop.remainImgVideo.fillAmount);
        Assert.All(Shop.remainTextBoss, t => Assert.Equal("0/32 KNIVES UNLOCKED", t.text));

        // 50 coins cannot pay 250, so nothing is bought and the starter pack opens instead.
        Click("StartUIController.WeaponBtnPressed", 5);
        Click("StartUIController.BuyWeapon");
        Wait(0.6f);
        Assert.False(Owned(5));
        Assert.Equal(50, Data.curCoins);
        Assert.True(Menu.starterPackContainer.gameObject.activeSelf);
    }

    [Fact]
    public void TheFreeGiftPaysOnceItsTimerRunsOutAndThenRestartsTheTimer()
    {
        // A stamp 3590.5 s in the past leaves 00:00:07 on the timer once Launch returns. Until
        // then, pressing the gift only logs WAIT and pays nothing.
        SetGiftStamp(-3590.5);
        Launch();
        Assert.Equal(0, Data.giftFree);
        Assert.Equal("00:00:07", TextOf(Menu, "giftTimeText"));

        Click("StartUIController.GetGift");
        Assert.Equal(0, Data.curCoins);
        Assert.True(Logged("FreeGiftPressedWAIT"));

        // When the timer runs out the gift becomes ready. Claiming it pays 50, spawns ten flying
        // coin icons that are gone after 2.5 s, and restarts the countdown.
        Wait(7);
        Assert.Equal(1, Data.giftFree);
        Assert.True(Get<GameObject>(Menu, "giftReadyNode").activeSelf);
        Click("StartUIController.GetGift");
        Assert.Equal(50, Data.curCoins);
        Assert.Equal(0, Data.giftFree);
        Assert.True(Logged("FreeGiftPressedREADY"));
        Assert.Equal(10, Get<Image>(Menu, "allCoinsImg").transform.childCount);
        Assert.True(Get<GameObject>(Menu, "giftWaitNode").activeSelf);
        Wait(2.5f);
        Assert.Equal(0, Get<Image>(Menu, "allCoinsImg").transform.childCount);
        Assert.Equal("50", TextOf(Menu, "allCoinsText"));
        Assert.Equal("00:59:58", TextOf(Menu, "giftTimeText"));
        // The restarted interval reads back at 3590–3600 s remaining.
        Assert.InRange(TimeManager.Instance.FireTimeWithTimeInterval(DefaultSettings.giftFreeTime, DefaultSettings.KEY_NONGAME_LOOTBOX_FREE_TIME), 3590f, 3600f);
    }

    [Fact]
    public void ARewardVideoGivesCoinsAndAVideoCredit()
    {
        Launch();
        Click("StartUIController.WeaponBtnPressed", 40);
        Wait(0.3f);
        // A video knife needs three credits; with none the button shows "3 Remain".
        Assert.Equal("3 Remain", Menu.gunBuyVideoCost.text);

        // At this level a reward video pays 50 coins and adds one credit, stored as RewardWatched,
        // without unlocking the knife.
        Click("StartUIController.WatchRewardAD");
        Wait(2.5f);

        Assert.Equal(50, Data.curCoins);
        Assert.Equal("50", TextOf(Menu, "allCoinsText"));
        Assert.Equal(1, Shop.videoWatched);
        Assert.Equal(1, PlayerPrefs.GetInt("RewardWatched"));
        Assert.Equal("2 Remain", Menu.gunBuyVideoCost.text);
        Assert.True(Logged("Event: WatchedVideo_COINS"));
        Assert.False(Owned(40));
    }

    [Fact]
    public void StorePurchasesFailUnpaidAndWhenPaidUnlockKnivesAndStopAdsForGood()
    {
        Launch();
        Click("StartUIController.OnBuyUnlockAll");
        Wait(0.1f);
        // Without payForTests the store declines, nothing is granted and the ads stay on.
        Assert.True(Logged("OnPurchaseFailed: FAIL. Product: 'draleza.unlock.all', PurchaseFailureReason: PaymentDeclined"));
        Assert.Equal(1, Data.allGuns.Sum());
        Assert.False(PlayerPrefs.HasKey("UnlockAll"));
        Assert.True(AdsController.instance.isShowBannerAdmob);

        // Once paid, unlock-all makes all 80 slots owned and turns the ads off. It also shows the
        // completion panel and hides both random buys, since no locked knife is left.
        UnityPurchasing.payForTests = true;
        Click("StartUIController.OnBuyUnlockAll");
        Wait(0.1f);
        Assert.Equal(80, Data.allGuns.Sum());
        Assert.False(AdsController.instance.isShowBannerAdmob);
        Assert.True(Menu.completePurchasePanel.gameObject.activeSelf);
        Assert.False(Menu.random250.gameObject.activeSelf);
        Assert.False(Menu.random1000.gameObject.activeSelf);
        // banners is counted before two lost games with a restart between them; the count must not
        // grow afterwards.
        int banners = log.Count(l => l == "Ads Admob show banner");
        LoseAGame();
        Restart();
        LoseAGame();

        Assert.Equal(80, Data.allGuns.Sum());
        Assert.False(AdsController.instance.isShowBannerAdmob);
        Assert.Equal(banners, log.Count(l => l == "Ads Admob show banner"));
        Assert.False(Logged("Ads Admob show inters"));
        Assert.False(Logged("InterstitialOpening"));
    }

    /// <summary>
    /// Plays, lands one knife, throws onto it, then waits out the continue countdown until REPLAY
    /// shows.
    /// </summary>
    static void LoseAGame()
    {
        Play();
        Throw();
        ThrowOntoKnife();
        Wait(9);
        Assert.Equal("REPLAY", TextOf(Menu, "playText"));
    }

    [Fact]
    public void InAppPurchasesAreGrantedOnlyBehindTheVerifierWhoseServerCannotBeReached()
    {
        Launch();
        InAppManager shop = InAppManager.instance;
        // Store info is loaded at launch and gives each product a price text, a numeric price and
        // a currency code.
        Assert.True(shop.InfoRecieved);
        Assert.Equal("$1.99", shop.GetPriceForCoinsInApp(1));
        Assert.Equal(1.99f, shop.GetNumberPriceForCoinsInApp(1));
        Assert.Equal("USD", shop.GetISOForCoinsInApp(1));
        Assert.Equal(4.99f, shop.GetNumberPriceForOfferInApp(0));
        Assert.Equal("$7.99", shop.GetPriceForAdsInApp());
        Assert.Equal(7.99f, shop.GetNumberPriceForAdsInApp());
        int failed = 0;
        shop.OnPurchaseFailedAction += () => failed++;

        // Unpaid, the purchase fails through OnPurchaseFailedAction and grants nothing.
        Click("InAppManager.BuyCoinsByInAppIndex", 1);
        Wait(0.1f);
        Assert.Equal(1, failed);
        Assert.Equal(0, Data.curCoins);

        // Paid, the purchase goes to server verification, which logs that the network is not
        // reached. It neither grants coins nor reports a failure.
        UnityPurchasing.payForTests = true;
        Click("InAppManager.BuyCoinsByInAppIndex", 1);
        Wait(1);
        Assert.True(Logged("WWW: no network here, https://iap-verify.example/iap/v-android/ not reached"));
        Assert.Equal(1, failed);
        Assert.Equal(0, Data.curCoins);

        // OnVerifySuccess with the coins product at index 1 grants its 1200 coins.
        shop.OnVerifySuccess(InAppProduct(shop.kCoinsIAPProductIDPrefix + 1));
        Assert.Equal(1200, Data.curCoins);
    }

    [Fact]
    public void ShopButtonsFollowTheKnifeGroupAndOwnership()
    {
        Launch();
        List<int> guns = Data.allGuns;
        // Owning slot 5 and not slot 0 shows that the buttons follow ownership rather than slot
        // position.
        guns[0] = 0;
        guns[5] = 1;
        Data.allGuns = guns;

        // Columns: slot, expected cost text, and whether the coin buy button and the video button
        // are shown at scale one.
        var cases = new (int slot, string cost, bool buy, bool video)[]
        {
            (0, "250", false, false), (1, "250", true, false), (5, "250", false, false), (15, "250", true, false),
            (16, "1000", true, false), (31, "1000", true, false), (32, "0", false, true), (47, "0", false, true),
            (48, "0", false, false), (79, "0", false, false),
        };
        foreach (var c in cases)
        {
            Click("StartUIController.WeaponBtnPressed", c.slot);
            Wait(0.3f);
            Assert.True(c.cost == Menu.gunBuyCostText.text, "cost of " + c.slot);
            Assert.True(c.buy == (Scale(Menu.buyBtn.transform) == Vector3.one), "buy button of " + c.slot);
            Assert.True(c.video == (Scale(Menu.buyVideoBtn) == Vector3.one), "video button of " + c.slot);
            if (c.video)
                Assert.Equal("3 Remain", Menu.gunBuyVideoCost.text);
        }

        // once Transfer swaps slots 0 and 5, slot 5 holds the knife with globalIndex 1, not owned
        Weapons weapons = Get<Weapons>(Shop, "weapons");
        Set(weapons, "to", 5);
        weapons.Transfer();
        Shop.FirstOpen();
        Assert.Equal(Color.white, Get<Image[]>(Shop, "weaponBtnImg")[5].color);
    }

    [Fact]
    public void RandomBuysPickLockedKnivesOfTheirGroupAtTheGroupPrice()
    {
        Launch();
        // Exactly enough for every locked knife of both groups: 15 × 250 + 16 × 1000 = 19750.
        Data.curCoins = 15 * 250 + 16 * 1000;

        var picks = new HashSet<int>();
        for (int i = 0; i < 15; i++)
        {
            // Each random buy picks a different locked slot. Fifteen buys cover slots 1–15 and
            // leave 16000 coins.
            Click("StartUIController.BuyRandomWeapon", 0);
            picks.Add(Data.curSkin);
        }
        Assert.Equal(Enumerable.Range(1, 15), picks.OrderBy(p => p));
        Assert.Equal(16000, Data.curCoins);
        Assert.Equal(16, PlayerPrefs.GetInt("Normal250Knife"));
        // With its group full the 250 random buy hides, while the 1000 one stays.
        Assert.False(Menu.random250.gameObject.activeSelf);
        Assert.True(Menu.random1000.gameObject.activeSelf);

        picks.Clear();
        for (int i = 0; i < 16; i++)
        {
            Click("StartUIController.BuyRandomWeapon", 1);
            picks.Add(Data.curSkin);
        }
        Assert.Equal(Enumerable.Range(16, 16), picks.OrderBy(p => p));
        Assert.Equal(0, Data.curCoins);
        Assert.Equal(16, PlayerPrefs.GetInt("Normal1000Knife"));
        Assert.False(Menu.random1000.gameObject.activeSelf);
        // 32 knives are owned in total, which is all of both groups.
        Assert.Equal(32, Data.allGuns.Sum());
    }

    [Fact]
    public void APackThatCompletesAGroupHidesItsRandomBuy()
    {
        UnityPurchasing.payForTests = true;
        Launch();
        // Every 250-group slot except 11 is owned.
        Data.allGuns = Enumerable.Range(0, 80).Select(k => k < 16 && k != 11 ? 1 : 0).ToList();
        Assert.True(Menu.random250.gameObject.activeSelf);

        // Pack1 includes knife 11, which completes the group, so its random buy hides.
        Click("StartUIController.OnBuyStarterPack1");
        Wait(0.1f);
        Assert.False(Menu.random250.gameObject.activeSelf);
    }

    [Fact]
    public void TooFewCoinsOpenAStarterPackAndBuyNothing()
    {
        Launch();
        // Slot 16 costs 1000.
        Click("StartUIController.WeaponBtnPressed", 16);
        // Each case sets the coins one short of that buy's price.
        var buys = new (int coins, Action buy)[]
        {
            (999, () => Click("StartUIController.BuyWeapon")),
            (249, () => Click("StartUIController.BuyRandomWeapon", 0)),
            (999, () => Click("StartUIController.BuyRandomWeapon", 1)),
        };
        foreach (var b in buys)
        {
            // The container and every pack are reset first, so the checks see only this buy's
            // effect.
            Menu.starterPackContainer.gameObject.SetActive(false);
            foreach (Transform pack in Menu.starterPack)
                pack.localScale = Vector3.zero;
            Data.curCoins = b.coins;
            b.buy();
            Wait(0.6f);

            Assert.True(Menu.starterPackContainer.gameObject.activeSelf);
            Assert.Single(Menu.starterPack, p => p.localScale == Vector3.one);
            Assert.Equal(b.coins, Data.curCoins);
            Assert.Equal(1, Data.allGuns.Sum());
        }
    }

    [Fact]
    public void GiftTimerShowsHoursMinutesAndSeconds()
    {
        // A stamp 127.5 s in the future shows 01:02:05 at launch; the gift is not ready and its
        // button is disabled.
        SetGiftStamp(127.5);
        Launch();

        Assert.Equal("01:02:05", TextOf(Menu, "giftTimeText"));
        Assert.False(Get<GameObject>(Menu, "giftReadyNode").activeSelf);
        Assert.False(Menu.btnGift.GetComponent<Button>().interactable);
    }

    [Fact]
    public void AnExpiredGiftIsReadyAtStartAndOnResumeIsKeptUnclaimedAndPays58FromLevel4()
    {
        // From level 4 an expired gift pays 58 instead of 50.
        PlayerPrefs.SetInt("CurrentLevel", 4);
        SetGiftStamp(-3601);
        Launch();
        Assert.Equal(1, Data.giftFree);
        Assert.True(Menu.giffTransform.gameObject.activeSelf);
        Assert.True(Menu.btnGift.GetComponent<Button>().interactable);

        // On resume with no stamp stored, the ready gift is kept and no stamp is written.
        PlayerPrefs.DeleteKey(DefaultSettings.KEY_NONGAME_LOOTBOX_FREE_TIME);
        Engine.Pause(false);
        Wait(1);
        Assert.Equal(1, Data.giftFree);
        Assert.False(PlayerPrefs.HasKey(DefaultSettings.KEY_NONGAME_LOOTBOX_FREE_TIME));

        // Claiming pays and disables the button until the next expiry.
        Click("StartUIController.GetGift");
        Assert.Equal(58, Data.curCoins);
        Assert.False(Menu.btnGift.GetComponent<Button>().interactable);

        // An expired stamp found on resume makes the gift ready again.
        SetGiftStamp(-3601);
        Engine.Pause(false);
        Assert.Equal(1, Data.giftFree);
        Assert.True(Get<GameObject>(Menu, "giftReadyNode").activeSelf);
    }

    [Fact]
    public void RewardVideosPayMoreFromLevel6AndCreditsUnlockVideoKnives()
    {
        // From level 6 a reward video pays 60 coins.
        PlayerPrefs.SetInt("CurrentLevel", 6);
        Launch();
        Click("StartUIController.WeaponBtnPressed", 32);

        // With too few credits the unlock button plays a video instead, giving 60 coins and one
        // credit, so "2 Remain" shows.
        Click("StartUIController.UnlockKnifeWithVideoReward");
        Wait(1);
        Assert.False(Owned(32));
        Assert.Equal(60, Data.curCoins);
        Assert.Equal("2 Remain", Menu.gunBuyVideoCost.text);
        for (int i = 0; i < 2; i++)
        {
            Click("StartUIController.WatchRewardAD");
            Wait(1);
        }
        // Two more videos bring the coins to 3 × 60 = 180 and the credits to three.
        Assert.Equal(180, Data.curCoins);
        Assert.Equal(3, Shop.videoWatched);
        Assert.Equal("BUY", Menu.gunBuyVideoCost.text);

        // The unlock spends credits, not coins, and adds 1 to the VideoKnife float.
        Click("StartUIController.UnlockKnifeWithVideoReward");
        Assert.True(Owned(32));
        Assert.Equal(0, Shop.videoWatched);
        Assert.Equal(1f, PlayerPrefs.GetFloat("VideoKnife"));
        Assert.Equal("1/16 KNIVES UNLOCKED", Shop.remainTextVideo.text);
        Assert.Equal(180, Data.curCoins);
    }

    [Fact]
    public void EachPaidStoreProductGrantsWhatItSells()
    {
        UnityPurchasing.payForTests = true;
        Launch();
        // Each row lists the store button, its PlayerPrefs flag and the knives it adds.
        var sold = new (string click, string key, int[] knives)[]
        {
            ("OnBuyStarterPack1", "Pack1", new[] { 11, 16, 18, 42, 43 }),
            ("OnBuyStarterPack2", "Pack2", new[] { 17, 25, 26, 29, 30 }),
            ("OnBuyBigPack", "Bigpack", new[] { 1, 2, 3, 4, 5, 6, 7, 8, 39, 46, 47 }),
        };
        // Slot 0 is owned from the start.
        var owned = new List<int> { 0 };
        foreach (var s in sold)
        {
            Menu.completePurchasePanel.gameObject.SetActive(false);
            Menu.starterPackContainer.gameObject.SetActive(true);
            Click("StartUIController." + s.click);
            Wait(0.1f);
            owned.AddRange(s.knives);
            // After each purchase the owned set is exactly the start knife plus every pack bought
            // so far.
            Assert.Equal(owned.OrderBy(k => k), Enumerable.Range(0, 80).Where(Owned));
            Assert.Equal("true", PlayerPrefs.GetString(s.key));
            Assert.True(Menu.completePurchasePanel.gameObject.activeSelf);
            Assert.False(Menu.starterPackContainer.gameObject.activeSelf);
        }
        // The counts include slot 0. The 250 group has 0, 11 and 1–8, which makes 10; the 1000
        // group has 16, 17, 18, 25, 26, 29 and 30, which makes 7; the video group has 39, 42, 43,
        // 46 and 47, which makes 5.
        Assert.Equal(10, PlayerPrefs.GetInt("Normal250Knife"));
        Assert.Equal(7, PlayerPrefs.GetInt("Normal1000Knife"));
        Assert.Equal(5f, PlayerPrefs.GetFloat("VideoKnife"));
        Assert.False(Shop.pack1.GetComponent<Button>().interactable);
        Assert.False(Shop.pack3.GetComponent<Button>().interactable);
        // Knife packs leave the ads on.
        Assert.True(AdsController.instance.isShowBannerAdmob);
        Assert.True(BaseService._instance.isHaveAds);

        // Remove-ads turns off the banner and the ads flag and disables both remove-ads buttons,
        // while premium stays buyable.
        Click("StartUIController.OnBuyRemoveAds");
        Wait(0.1f);
        Assert.Equal("true", PlayerPrefs.GetString("RemoveAds"));
        Assert.False(AdsController.instance.isShowBannerAdmob);
        Assert.False(BaseService._instance.isHaveAds);
        Assert.False(Menu.removeAdsBtn.interactable);
        Assert.False(Menu.removeAdsMenu.interactable);
        Assert.True(Menu.premiumBtn.interactable);

        Click("StartUIController.OnBuyPremium");
        Wait(0.1f);
        Assert.Equal("true", PlayerPrefs.GetString("Premium"));
        Assert.False(Menu.premiumBtn.interactable);
        Assert.True(Logged("Event: BuyPremiumPack"));
    }

    [Fact]
    public void EveryKindOfInAppPurchaseFailsUnpaidAndStaysUngrantedWhenTheVerifierFails()
    {
        Launch();
        InAppManager shop = InAppManager.instance;
        int failed = 0, granted = 0;
        // failed counts store failures, and granted counts any of the three bought events.
        shop.OnPurchaseFailedAction += () => failed++;
        InAppManager.OnBoughtCoins += n => granted++;
        InAppManager.OnBoughtOffer += (c, n, b) => granted++;
        InAppManager.OnBoughtAds += () => granted++;
        Action[] buys =
        {
            () => Click("InAppManager.BuyCoinsByInAppIndex", 3),
            () => Click("InAppManager.BuyOfferByInAppIndex", 2),
            () => Click("InAppManager.BuyAdsByInApp"),
        };

        // Unpaid, all three kinds of purchase fail.
        foreach (Action buy in buys)
            buy();
        Wait(0.1f);
        Assert.Equal(3, failed);

        // Paid, each purchase starts verification and hits the unreachable network. There are no
        // new failures, no grants and no coins, and no purchase is left pending.
        UnityPurchasing.payForTests = true;
        foreach (Action buy in buys)
            buy();
        Wait(1);
        Assert.Equal(3, failed);
        Assert.Equal(3, log.Count(l => l.Contains("Verifyer: Starting server verification")));
        Assert.Equal(3, log.Count(l => l.StartsWith("WWW: no network here")));
        Assert.Equal(0, granted);
        Assert.Equal(0, Data.curCoins);
        Assert.False(Data.userPaying);
        Assert.Empty(UnityPurchasing.pending);
    }

    [Fact]
    public void VerifiedInAppPurchasesGrantCoinsOffersAndNoAds()
    {
        Launch();
        InAppManager shop = InAppManager.instance;
        var coins = new List<int>();
        var offers = new List<(int, int, int)>();
        int noAds = 0;
        InAppManager.OnBoughtCoins += n => coins.Add(n);
        InAppManager.OnBoughtOffer += (c, n, b) => offers.Add((c, n, b));
        InAppManager.OnBoughtAds += () => noAds++;

        // Coin products 0–3 grant 500, 1200, 2500 and 6500 coins, 10700 in total.
        for (int i = 0; i < 4; i++)
            shop.OnVerifySuccess(InAppProduct(shop.kCoinsIAPProductIDPrefix + i));
        Assert.Equal(new[] { 500, 1200, 2500, 6500 }, coins);
        Assert.Equal(10700, Data.curCoins);
        Assert.True(Logged("Event: CoinsBuyComplete_3"));

        // Each offer passes three numbers to OnBoughtOffer. The coins 1000 + 2500 + 6000 = 9500
        // bring the total to 20200.
        for (int i = 0; i < 3; i++)
            shop.OnVerifySuccess(InAppProduct(shop.kOfferIAPProductIDPrefix + i));
        Assert.Equal(new[] { (1000, 1000, 1), (2500, 2500, 2), (6000, 6000, 3) }, offers);
        Assert.Equal(20200, Data.curCoins);

        // No-ads adds no coins but marks the user as paying.
        shop.OnVerifySuccess(InAppProduct(shop.kAdsIAPProductIDPrefix));
        Assert.Equal(1, noAds);
        Assert.True(Data.userPaying);
        Assert.True(Logged("Event: AdsBuyComplete"));
        Assert.Equal(20200, Data.curCoins);
        // Across two runs with a restart between them, no banner and no interstitial are shown.
        for (int run = 0; run < 2; run++)
        {
            Assert.False(AdsController.instance.isShowBannerAdmob);
            LoseAGame();
            Assert.False(Logged("InterstitialOpening"));
            Restart();
        }
    }
}
