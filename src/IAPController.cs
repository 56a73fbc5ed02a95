/*
 * Runs an in-game store over Unity IAP. It registers six consumable product IDs and starts
 * purchases for them. On each completed purchase it writes unlock flags to PlayerPrefs, updates
 * StartUIController buttons and panels, and logs an event through BaseService. The store
 * controller and extension provider are static, so every IAPController shares them, and Start
 * begins initialization only while the controller is still null. Purchases can start only after
 * Unity IAP calls OnInitialized, which fills those two fields; until then each Buy method logs a
 * failure and does nothing.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPController : MonoBehaviour, IStoreListener
{

    /// <summary>
    /// These IDs are used both to register products and, by ordinal comparison in ProcessPurchase,
    /// to recognise them, so editing one changes both sides at once.
    /// </summary>
    public static string buyRemoveAds = "draleza.removeads";
    public static string buyPremium = "draleza.premium";
    public static string buyPack1 = "draleza.pack1";
    public static string buyPack2 = "draleza.pack2";
    public static string bigPack = "draleza.bigpack";
    public static string buyUnlockAll = "draleza.unlock.all";

    private static string kProductNameAppleSubscription = "com.unity3d.subscription.new";
    private static string kProductNameGooglePlaySubscription = "com.unity3d.subscription.original";

    /// <summary>
    /// Static, so a second IAPController sees the store that the first one initialized and does not
    /// register it again from Start.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    /// <summary>
    /// Assigned in Awake, so if several instances exist, the one that woke last is the one
    /// referenced here.
    /// </summary>
    public static IAPController _instance;

    private void Awake()
    {
        _instance = this;
    }

    private void Start()
    {
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        // Returns early once OnInitialized has stored both objects, so repeated calls don't start
        // a second initialization.
        if (IsInitialized())
        {
            return;
        }
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Every product is Consumable, so the store allows buying it again; the lasting effect of
        // a purchase comes only from the PlayerPrefs flags written in ProcessPurchase.
        builder.AddProduct(buyRemoveAds, ProductType.Consumable);
        builder.AddProduct(buyPremium, ProductType.Consumable);
        builder.AddProduct(buyPack1, ProductType.Consumable);
        builder.AddProduct(buyPack2, ProductType.Consumable);
        builder.AddProduct(bigPack, ProductType.Consumable);
        builder.AddProduct(buyUnlockAll, ProductType.Consumable);
        // Asynchronous: the outcome arrives later through OnInitialized or OnInitializeFailed on
        // this object, which is passed as the listener.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        // Both references come from the same OnInitialized call, so checking both guards against a
        // partially set state.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// Each Buy wrapper passes one fixed ID from the fields above to BuyProductID.
    /// </summary>
    public void BuyRemoveAds()
    {
        BuyProductID(buyRemoveAds);
    }

    public void BuyPremium()
    {
        BuyProductID(buyPremium);
    }

    public void BuyStarterPack1()
    {
        BuyProductID(buyPack1);
    }

    public void BuyStarterPack2()
    {
        BuyProductID(buyPack2);
    }

    public void BuyBigPack()
    {
        BuyProductID(bigPack);
    }

    public void BuyUnlockAll()
    {
        BuyProductID(buyUnlockAll);
    }

    private void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            // WithID yields null for an ID that was not registered, so the null check covers an
            // unknown ID as well as an unavailable product.
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // The result comes back asynchronously, through ProcessPurchase on success or
                // OnPurchaseFailed otherwise.
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        // Storing these two is what makes IsInitialized true and unlocks BuyProductID.
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // On failure the static fields stay null, so every later buy logs "Not initialized" until
        // InitializePurchasing is called again.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Picks a branch by exact ordinal match of the product ID against the six fields, applies that
    /// product's flags and UI changes, and logs its analytics event.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {


        if (String.Equals(args.purchasedProduct.definition.id, buyRemoveAds, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            Debug.Log("You've removed Ads");
            
            // The flag is stored as the text "true", not as an int, under its own key per product.
            PlayerPrefs.SetString("RemoveAds", "true");

            StartUIController.instance.removeAdsBtn.interactable = false;
            // Reloads isHaveAds from SPlayerPrefs with "false" as the default when the key is
            // missing; bool.Parse throws if the stored text is anything other than true or false.
            BaseService._instance.isHaveAds = bool.Parse(SPlayerPrefs.GetString("IS_HAVE_ADS", "false"));
            BaseService._instance.ShowAds(true);
            StartUIController.instance.removeAdsMenu.interactable = false;
            StartUIController.instance.completePurchasePanel.gameObject.SetActive(true);
            StartUIController.instance.starterPackContainer.gameObject.SetActive(false);
            BaseService.LogEvent("BuyRemoveAds");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, buyPremium, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            Debug.Log("You are premium");

            PlayerPrefs.SetString("Premium", "true");

            BaseService._instance.ShowAds(true);
            StartUIController.instance.premiumBtn.interactable = false;
            StartUIController.instance.removeAdsBtn.interactable = false;
            StartUIController.instance.removeAdsMenu.interactable = false;
            BaseService._instance.isHaveAds = bool.Parse(SPlayerPrefs.GetString("IS_HAVE_ADS", "false"));
            StartUIController.instance.completePurchasePanel.gameObject.SetActive(true);
            StartUIController.instance.starterPackContainer.gameObject.SetActive(false);
            BaseService.LogEvent("BuyPremiumPack");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, buyPack1, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            Debug.Log("You Have Bough pack1");
            
            // The pack index passed to BuyWeaponPack follows the product order: 0 for pack1, 1 for
            // pack2, 2 for the big pack, 3 for unlock-all.
            StartUIController.instance.BuyWeaponPack(0);
            PlayerPrefs.SetString("Pack1", "true");

            StartUIController.instance.completePurchasePanel.gameObject.SetActive(true);
            StartUIController.instance.starterPackContainer.gameObject.SetActive(false);
            BaseService.LogEvent("BuyPack1");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, buyPack2, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            Debug.Log("You Have Bough pack2");

            StartUIController.instance.BuyWeaponPack(1);
            PlayerPrefs.SetString("Pack2", "true");

            StartUIController.instance.completePurchasePanel.gameObject.SetActive(true);
            StartUIController.instance.starterPackContainer.gameObject.SetActive(false);
            BaseService.LogEvent("BuyPack2");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, bigPack, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            Debug.Log("You Have Bough bigpack");

            StartUIController.instance.BuyWeaponPack(2);
            PlayerPrefs.SetString("Bigpack", "true");
            StartUIController.instance.completePurchasePanel.gameObject.SetActive(true);
            StartUIController.instance.starterPackContainer.gameObject.SetActive(false);
            BaseService.LogEvent("BuyPack3");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, buyUnlockAll, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            Debug.Log("You Have Bough unlockAll");

            // Unlock-all also writes the Premium and RemoveAds flags and disables both of those
            // buttons, so it covers the effects of those two products as well.
            StartUIController.instance.BuyWeaponPack(3);
            PlayerPrefs.SetString("UnlockAll", "true");
            PlayerPrefs.SetString("Premium", "true");
            PlayerPrefs.SetString("RemoveAds", "true");
            StartUIController.instance.completePurchasePanel.gameObject.SetActive(true);
            StartUIController.instance.starterPackContainer.gameObject.SetActive(false);

            BaseService._instance.ShowAds(false);
            StartUIController.instance.premiumBtn.interactable = false;
            StartUIController.instance.removeAdsBtn.interactable = false;
            StartUIController.instance.removeAdsMenu.interactable = false;
            BaseService._instance.isHaveAds = bool.Parse(SPlayerPrefs.GetString("IS_HAVE_ADS", "false"));
            StartUIController.instance.completePurchasePanel.gameObject.SetActive(true);
            StartUIController.instance.starterPackContainer.gameObject.SetActive(false);
            BaseService.LogEvent("BuyAllKnivesAndPremium");
        }
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Complete is returned on every branch, including an unrecognized ID, so each transaction
        // is finished here and the store treats it as delivered.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // Logs the store-specific ID rather than the product's own definition ID.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
