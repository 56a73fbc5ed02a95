/*
 * Sells coin packs, special offers and an ad-removal product through Unity IAP, and sends each
 * purchase of them to an InAppVerifier before granting it. Product IDs are a prefix plus an index
 * taken from DataManager lists, and BuyProduct parses that index back out of the ID to decide the
 * reward. A Buy method hides the screen and starts the purchase; ProcessPurchase passes it to the
 * verifier and leaves it pending. The verifier callbacks then confirm it, grant the reward, raise
 * the static events and unhide the screen. DataManager must exist by Start, because product
 * registration and rewards both read from it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.Purchasing;
using Purchasing = UnityEngine.Purchasing;

public class InAppManager : MonoBehaviour,IStoreListener
{
    public static InAppManager instance;
    /// <summary>
    /// Returned as the price text while the store is not yet initialized.
    /// </summary>
    private const string kDefaultPriceString = "$";

    [SerializeField]
    private bool _testSubsMode = false;
    [SerializeField]
    private InAppVerifier _verifier;

    private DataManager dm;

    /// <summary>
    /// Becomes true only in OnInitialized; the Buy methods do nothing until then.
    /// </summary>
    private bool _infoRecieved;

    private IStoreController _controller;
    private IExtensionProvider _extensions;
    private ConfigurationBuilder _builder;

    private Product _lastProduct;

    public readonly string kCoinsIAPProductIDPrefix = "com.zenvotro.kd.iap.coins";
    public readonly string kOfferIAPProductIDPrefix = "com.zenvotro.kd.iap.offer";
    public readonly string kAdsIAPProductIDPrefix = "com.zenvotro.kd.iap.noads";

    public event Action OnNeedToHideScreen;
    public event Action OnNeedToUnHideScreen;
    public static event Action<int> OnBoughtCoins;    // coins
    public static event Action<int, int, int> OnBoughtOffer; //Coins,codes,boxes in specialOffer
    public static event Action OnBoughtAds;


    public bool InfoRecieved
    {
        get { return _infoRecieved; }
    }

    #region Monodevelop methods

    private void Awake()
    {
        // Only the first instance is kept as the singleton, but DontDestroyOnLoad keeps every
        // instance's object alive across scene loads.
        if (instance == null)
            instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        // DataManager has to be cached before BuildConfiguration, which reads its lists to
        // register products.
        dm = DataManager.instance;

        BuildConfiguration();
    }

    #endregion



    #region Public methods

    /// <summary>
    /// The price getters return 0, an empty ISO code or "$" until the store controller is set.
    /// </summary>
    public float GetNumberPriceForCoinsInApp(int coinsInAppIndex)
    {
        return GetNumberPriceForProductID(kCoinsIAPProductIDPrefix + coinsInAppIndex.ToString());
    }

    public float GetNumberPriceForAdsInApp()
    {
        return GetNumberPriceForProductID(kAdsIAPProductIDPrefix);
    }

    public string GetISOForCoinsInApp(int coinsInAppIndex)
    {
        return GetISOPriceForProductID(kCoinsIAPProductIDPrefix + coinsInAppIndex.ToString());
    }

    public event Action OnPurchaseFailedAction;

    public string GetPriceForCoinsInApp(int coinsInAppIndex)
    {
        return GetPriceForProductID(kCoinsIAPProductIDPrefix + coinsInAppIndex.ToString());
    }

    public string GetPriceForAdsInApp()
    {
        return GetPriceForProductID(kAdsIAPProductIDPrefix);
    }

    public float GetNumberPriceForOfferInApp(int offerInAppIndex)
    {
        return GetNumberPriceForProductID(kOfferIAPProductIDPrefix + offerInAppIndex.ToString());
    }

    /// <summary>
    /// Grosses up a coin count by the discount, then rounds up to a multiple of 5. Example: 100
    /// coins at 0.3 gives 142.86, rounded to 143, then to 145; at 0.4 it gives 167, then 170. The
    /// discount is expected to be below 1 so the divisor stays positive.
    /// </summary>
    public int CalcCoinsNumberBySpecialOfferDiscount(int standartCoinsNumber, float discount)
    {
        float retFloat = standartCoinsNumber / (1f - discount);
        int retInt = Mathf.RoundToInt(retFloat);
        int mdl10 = retInt / 10;
        int mdl = retInt % 10;
        // A last digit of 6 to 9 rounds up to the next ten, and 1 to 5 becomes the same ten plus
        // 5. A last digit of 0 leaves the value unchanged.
        if (mdl > 5 && mdl <= 9)
        {
            mdl10 += 1;
            retInt = mdl10 * 10;
        }
        else if (mdl <= 5 && mdl >= 1)
        {
            retInt = mdl10 * 10 + 5;
        }

        return retInt;
    }

    public void RestorePurchases()
    {
        NotifyIAPNeedToHideScreen();
    }

    public void BuyCoinsByInAppIndex(int coinsInAppIndex)
    {
        // Returns silently before initialization, because _controller is still null at that point.
        if (!InfoRecieved)
            return;

        // The ID is the prefix with the index appended, matching the loop in BuildConfiguration.
        BuyItem(_controller.products.WithID(kCoinsIAPProductIDPrefix + coinsInAppIndex.ToString()));
    }

    public void BuyOfferByInAppIndex(int offerInAppIndex)
    {
        if (!InfoRecieved)
            return;

        BuyItem(_controller.products.WithID(kOfferIAPProductIDPrefix + offerInAppIndex.ToString()));
    }

    public void BuyAdsByInApp()
    {
        if (!InfoRecieved)
            return;

        BuyItem(_controller.products.WithID(kAdsIAPProductIDPrefix));
    }

    #endregion



    #region Private methods

    /// <summary>
    /// Grants the reward for an already verified product; it is called from OnVerifySuccess, not
    /// from the Buy methods.
    /// </summary>
    private void BuyProduct(Product product)
    {
        _lastProduct = product;
        string productID = product.definition.id;
        Log.Red("PID");
        if (productID.Contains(kCoinsIAPProductIDPrefix))
        {
            // Revenue tracking through LogPurchase is skipped in debug builds.
            if (!Debug.isDebugBuild)
                LogPurchase(product);

            // Takes everything after the prefix; for the coins prefix plus "2" this yields "2",
            // which is parsed next as the index into allCoinsAmmount.
            string countCoinsStr = productID.Substring(kCoinsIAPProductIDPrefix.Length, productID.Length - kCoinsIAPProductIDPrefix.Length);

            dm.LogEventWithParams(LogKeys.CoinsBuyComplete, countCoinsStr);
            int coinsInAppIndex = int.Parse(countCoinsStr);
            PurchaseCoins(coinsInAppIndex);
        }
        else if (productID.Contains(kOfferIAPProductIDPrefix))
        {
            if (!Debug.isDebugBuild)
                LogPurchase(product);

            string offerIndexStr = productID.Substring(kOfferIAPProductIDPrefix.Length, productID.Length - kOfferIAPProductIDPrefix.Length);
            int offerInAppIndex = int.Parse(offerIndexStr);
            PurchaseOffer(offerInAppIndex);
        }
        else if (productID.Contains(kAdsIAPProductIDPrefix))
        {
            if (!Debug.isDebugBuild)
                LogPurchase(product);

            dm.LogEvent(LogKeys.AdsBuyComplete);
            // Marks the user as paying once the ad-removal product is granted.
            dm.userPaying = true;
            if (OnBoughtAds != null)
                OnBoughtAds();
        }
    }

    #endregion


    #region VERIFIER'S CALLBACKS
    public void OnVerifyFail(Product product)
    {
        // Confirms the pending purchase even when verification fails, so the store stops holding
        // it, but grants nothing.
        _controller.ConfirmPendingPurchase(product);
        NotifyIAPNeedToUnHideScreen();
    }
    public void OnVerifySuccess(Product product)
    {
        // Confirms with the store first, then grants the reward through BuyProduct.
        _controller.ConfirmPendingPurchase(product);
        Log.Red("InAppManager: Purchasing after validate");
        _lastProduct = product;
        BuyProduct(product);
        NotifyIAPNeedToUnHideScreen();
    }
    public void OnVerifyServerError(Product product)
    {
        // No ConfirmPendingPurchase here, so the purchase stays pending with the store and no
        // reward is given.
        NotifyIAPNeedToUnHideScreen();
    }

    #endregion

    #region Unity IAP CALLBACKS

    //PreSet Call back methods

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        _controller = controller;
        _extensions = extensions;
        // Setting this flag is what allows the Buy methods to proceed.
        _infoRecieved = true;
        Debug.Log("InAppManager: Init OK");
    }
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("InAppManager: Initialization error!");
    }
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Log.Red("InAppManager: Processing incoming purchase");

        Product product = e.purchasedProduct;
        // Unity IAP receipts are JSON with Store, TransactionID and Payload fields, and
        // ReceiptInfo mirrors them for JsonUtility.
        ReceiptInfo receip_info = JsonUtility.FromJson<ReceiptInfo>(product.receipt);
        string receipt = receip_info.Payload;

        if (product.definition.id.Contains(kCoinsIAPProductIDPrefix) ||
            product.definition.id.Contains(kOfferIAPProductIDPrefix) ||
            product.definition.id.Contains(kAdsIAPProductIDPrefix))
        {
            Log.Red("InAppManager: Validating purchase, Starting server verifier");
            Debug.Log("InAppManager: Validating purchase, Starting server verifier");
            // The verification strength is an int from DataManager, cast to the verifier's enum.
            _verifier.VerifyPurchaseAndroidGoogle(product, OnVerifySuccess, OnVerifyFail, OnVerifyServerError, (InAppVerifier.VerificationStrenght)dm.IAPCheckStrengthDroid);
        }

        Log.Red("InAppManager: Purchase pending for check");
        // Always Pending; the purchase is finished only when a verifier callback calls
        // ConfirmPendingPurchase.
        return PurchaseProcessingResult.Pending;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        Log.Red("InAppManager: Error purchasing: " + p.ToString());

        // Unhides the screen that BuyItem hid, so a failed purchase does not leave it covered.
        NotifyIAPNeedToUnHideScreen();

        if (OnPurchaseFailedAction != null)
            OnPurchaseFailedAction();
    }
    #endregion



    #region Helpers


    #region Get price routines

    private float GetNumberPriceForProductID(string productID)
    {
        if (_controller != null)
        {
            // localizedPrice is a decimal and is narrowed to float here.
            return (float)_controller.products.WithID(productID).metadata.localizedPrice;
        }
        else
        {
            return 0f;
        }
    }

    private string GetISOPriceForProductID(string productID)
    {
        if (_controller != null)
        {
            return (_controller.products.WithID(productID).metadata.isoCurrencyCode);
        }
        else
        {
            return string.Empty;
        }
    }

    private string GetPriceForProductID(string productID)
    {
        if (_controller != null)
        {
            return _controller.products.WithID(productID).metadata.localizedPriceString;
        }
        else
        {
            return kDefaultPriceString;
        }
    }
    #endregion


    #region Buying routines

    private void BuyItem(Product product)
    {
        // The screen is hidden before the purchase starts and unhidden by a verifier callback or
        // by OnPurchaseFailed.
        NotifyIAPNeedToHideScreen();
        _controller.InitiatePurchase(product);
    }

    private void PurchaseCoins(int coinsInAppIndex)
    {
        // The index is the same one used to build the product ID, so it points at the matching
        // coin amount.
        int num = dm.allCoinsAmmount[coinsInAppIndex];
        dm.curCoins += num;

        if (OnBoughtCoins != null)
            OnBoughtCoins(num);
    }

    private void PurchaseOffer(int offerInAppIndex)
    {
        string offerStr = string.Empty;
        for (int i = 0; i < dm.SpecialOffer.Count; ++i)
        {
            // Offer product IDs are numbered from 0 while OfferLvl starts at 1, hence the +1.
            if ((int)dm.SpecialOffer[i]["OfferLvl"] == offerInAppIndex + 1)
            {
                offerStr = dm.SpecialOffer[i]["OfferStr"] as string;
                break;
            }
        }

        int numCoins = 0;
        int amCodes = 0;
        //Разбираем на отдельные покупки и производим
        string[] offerMenuItemsStr = offerStr.Split('|');
        for (int i = 0; i < offerMenuItemsStr.Length; ++i)
        {
            string[] currItemParams = offerMenuItemsStr[i].Split('-');

            if (currItemParams[0] == "coin")
            {
                numCoins = int.Parse(currItemParams[1]);
                dm.curCoins += numCoins;
            }
            else if (currItemParams[0] == "box")
            {
                amCodes = int.Parse(currItemParams[1]);
            }
        }

        if (OnBoughtOffer != null)
            OnBoughtOffer(numCoins, numCoins, amCodes);
    }
#endregion

    private void BuildConfiguration()
    {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Registers one coins product for each entry in allCoinsAmmount, suffixed with that
        // entry's index.
        for (int i = 0; i < dm.allCoinsAmmount.Count; i++)
        {
            builder.AddProduct(kCoinsIAPProductIDPrefix + i.ToString(), ProductType.Consumable);
        }

        // PurchaseOffer looks up the offer with OfferLvl == index + 1
        for (int i = 0; i < dm.SpecialOffer.Count; i++)
        {
            builder.AddProduct(kOfferIAPProductIDPrefix + i.ToString(), ProductType.Consumable);
        }

        // The ad-removal product uses the bare prefix as its whole ID, with no index.
        builder.AddProduct(kAdsIAPProductIDPrefix, ProductType.Consumable);

        _builder = builder;
        UnityPurchasing.Initialize(this, _builder);
    }

    private void LogPurchase(Product p)
    {
        string currencyCode = p.metadata.isoCurrencyCode;
        float currencyPrice = (float)p.metadata.localizedPrice;
        // The logged revenue is 0.7 times the local price; for example, 4.99 is logged as about
        // 3.49.
        currencyPrice *= 0.7f;

        //ДОБАВЛЯЕМ ПАРАМЕТР
        Dictionary<string, object> tagValues = new Dictionary<string, object>();
        tagValues.Add("curCoins", dm.curCoins);

        //Appsflyer
        string eventName = "af_purchase";
        Dictionary<string, string> eventValue = new Dictionary<string, string>();
        eventValue.Add("af_currency", currencyCode);
        // Concatenating with an empty string converts the float to text with the current culture's
        // formatting.
        eventValue.Add("af_revenue", "" + currencyPrice);
        eventValue.Add("af_quantity", "1");
        // Sends the purchase to AppsFlyer as an af_purchase event with currency, revenue and a
        // quantity of 1.
        AppsFlyer.trackRichEvent(eventName, eventValue);
    }




    private void NotifyIAPNeedToHideScreen()
    {
        Log.Red("InAppManager: Hiding screen");

        if (OnNeedToHideScreen != null)
            OnNeedToHideScreen();
    }

    private void NotifyIAPNeedToUnHideScreen()
    {
        Log.Red("InAppManager: Unhiding screen");

        if (OnNeedToUnHideScreen != null)
            OnNeedToUnHideScreen();
    }
    #endregion



    #region Classes
    /// <summary>
    /// JsonUtility needs the class marked Serializable and the field names matching the receipt's
    /// JSON keys.
    /// </summary>
    [Serializable]
    public class ReceiptInfo
    {
        public string Store;
        public string TransactionID;
        public string Payload;
    }

    #endregion

}
