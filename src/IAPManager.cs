/*
 * Sells in-game money packs and an ad-removal item through Unity IAP. Start stores the instance
 * and registers five products; Unity later calls OnInitialized, which saves the store controller
 * and extension provider in static fields that IsInitialized checks. Each Buy method passes a
 * product id to BuyProductID. BuyProductID starts a purchase only when the displayed balance is
 * under the cap and the store is ready. On success, ProcessPurchase matches the id, hands the
 * transaction id and receipt to MainMenuController, then credits money or quits depending on the
 * receipt text.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class IAPManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// These ids must match the store catalog exactly, since ProcessPurchase compares them
    /// ordinally and is case-sensitive.
    /// </summary>
    public static string PRODUCT_MONEY_5000 = "newmoney5000";
    public static string PRODUCT_MONEY_25000 = "newmoney25000";
    public static string PRODUCT_MONEY_100000 = "newmoney100000";
    public static string PRODUCT_MONEY_500000 = "newmoney500000";
    public static string PRODUCT_NO_ADS = "noads";

    public Button money_500_Button;
    public Button money_5000_Button;
    public Button money_50000_Button;
    public Button money_500000_Button;
    public Text moneyText;

    public MainMenuController mainController;

    private static IAPManager iapobject;
    public static IAPManager Instance { get; set; }
    /// <summary>
    /// Stays null until OnInitialized runs, and stays null for good if OnInitializeFailed is called
    /// instead.
    /// </summary>
    private static IStoreController m_StoreController = null;    // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider = null;    // The store-specific Purchasing subsystems.

    #region IAP Operations
    void Start()
    {
        Instance = this;
        InitializePurchasing();
    }

    public void InitializePurchasing()
    {
        // StandardPurchasingModule selects the store for the platform the app runs on.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(PRODUCT_MONEY_5000, ProductType.Consumable);
        builder.AddProduct(PRODUCT_MONEY_25000, ProductType.Consumable);
        builder.AddProduct(PRODUCT_MONEY_100000, ProductType.Consumable);
        builder.AddProduct(PRODUCT_MONEY_500000, ProductType.Consumable);
        // The money packs are consumable and can be bought again. The no-ads item is
        // non-consumable and is owned once.
        builder.AddProduct(PRODUCT_NO_ADS, ProductType.NonConsumable);

        // Initialization is asynchronous, and its result arrives through OnInitialized or
        // OnInitializeFailed. Until then, BuyProductID refuses every purchase.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    

    private void setAttachment()
    {
        // Looks up the controller on the main camera, then binds each button to a Buy method.
        mainController = Camera.main.GetComponent<MainMenuController>();
        money_500_Button.onClick.AddListener(BuyMoney500);
        money_5000_Button.onClick.AddListener(BuyMoney5000);
        money_50000_Button.onClick.AddListener(BuyMoney50000);
        money_500000_Button.onClick.AddListener(BuyMoney500000);
    }


    /// <summary>
    /// The method name and the pack differ here: BuyMoney500 buys the 5000 pack, and BuyMoney50000
    /// below buys the 100000 pack.
    /// </summary>
    public void BuyMoney500()
    {
        BuyProductID(PRODUCT_MONEY_5000);
    }

    public void BuyMoney5000()
    {
        BuyProductID(PRODUCT_MONEY_25000);
    }

    public void BuyMoney50000()
    {
        BuyProductID(PRODUCT_MONEY_100000);
    }

    public void BuyMoney500000()
    {
        BuyProductID(PRODUCT_MONEY_500000);
    }

    public void BuyNoAds()
    {
        BuyProductID(PRODUCT_NO_ADS);
    }


    void BuyProductID(string productId)
    {
        // The displayed balance caps purchases. Text "2000000" blocks the purchase silently, while
        // "1999999" lets it proceed.
        if(int.Parse(moneyText.text) >= 2000000)
        {
            return;
        }
        if (IsInitialized())
        {
            // Returns null when the id isn't in the catalog built by InitializePurchasing.
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // Returns at once. The outcome arrives later through ProcessPurchase or
                // OnPurchaseFailed.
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

        // Purchasing has succeeded initializing. Collect our Purchasing references.
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (string.Equals(args.purchasedProduct.definition.id, PRODUCT_MONEY_5000, StringComparison.Ordinal))
        {
            Debug.Log("You've purchased 5000 money!");
            // The transaction id and receipt are passed on before the receipt check, so they are
            // recorded even when the app then quits.
            mainController.setOrderSettings(args.purchasedProduct.transactionID, args.purchasedProduct.receipt);
            // The pack is credited only if the receipt contains neither "developer" nor "fake" and
            // does contain "GPA"; any other receipt closes the app. The three later branches
            // repeat this test.
            if (args.purchasedProduct.receipt.Contains("developer") || args.purchasedProduct.receipt.Contains("fake") || !args.purchasedProduct.receipt.Contains("GPA"))
            {
                Application.Quit();
            }
            else
            {
                // The amount credited equals the pack named by the product id.
                mainController.setMoneyAmount(5000,1);
            }
        }
        else if (string.Equals(args.purchasedProduct.definition.id, PRODUCT_MONEY_25000, StringComparison.Ordinal))
        {
            Debug.Log("You've purchased 25000 money!");
            mainController.setOrderSettings(args.purchasedProduct.transactionID, args.purchasedProduct.receipt);
            if (args.purchasedProduct.receipt.Contains("developer") || args.purchasedProduct.receipt.Contains("fake") || !args.purchasedProduct.receipt.Contains("GPA"))
            {
                Application.Quit();
            }
            else
            {
                mainController.setMoneyAmount(25000,1);
            }
        }
        else if (string.Equals(args.purchasedProduct.definition.id, PRODUCT_MONEY_100000, StringComparison.Ordinal))
        {
            Debug.Log("You've purchased 100000 money!");
            mainController.setOrderSettings(args.purchasedProduct.transactionID, args.purchasedProduct.receipt);
            if (args.purchasedProduct.receipt.Contains("developer") || args.purchasedProduct.receipt.Contains("fake") || !args.purchasedProduct.receipt.Contains("GPA"))
            {
                Application.Quit();
            }
            else
            {
                mainController.setMoneyAmount(100000, 1);
            }
        }
        else if (string.Equals(args.purchasedProduct.definition.id, PRODUCT_MONEY_500000, StringComparison.Ordinal))
        {
            Debug.Log("You've purchased 500000 money!");
            mainController.setOrderSettings(args.purchasedProduct.transactionID, args.purchasedProduct.receipt);
            if (args.purchasedProduct.receipt.Contains("developer") || args.purchasedProduct.receipt.Contains("fake") || !args.purchasedProduct.receipt.Contains("GPA"))
            {
                Application.Quit();
            }
            else
            {
                mainController.setMoneyAmount(500000, 1);
            }
        }
        else
        {
            // The no-ads product also ends up here, because it has no branch of its own.
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Every path returns Complete, including the quit and unrecognized cases. This tells Unity
        // IAP the transaction is finished, so it won't deliver it again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // Logs the store-specific id rather than the catalog id used elsewhere.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
    #endregion
}
