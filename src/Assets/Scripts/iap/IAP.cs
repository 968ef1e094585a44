using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAP :  MonoBehaviour, IStoreListener
{
    /// <summary>
    /// These are static, so a second IAP instance shares the same store state and callbacks.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    private static System.Action<string> _successCallback;
    private static System.Action _failCallback;
    private static System.Action _initCallBack;
    public static List<ProductDefinition> products = new List<ProductDefinition>();
    private static IAP Inst;
    private static int _cents;

    /// <summary>
    /// Acts only while no store controller exists. Once set up, later calls do nothing and the
    /// passed callback is never run.
    /// </summary>
    public void Init(Action a_initCallBack)
    {
        if (m_StoreController == null)
        {
            _initCallBack = a_initCallBack;
            Inst = this;
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }
        Debug.Log("InitializePurchasing");
        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // products must be filled before Init. Later additions are not registered with the store.
        builder.AddProducts(products);

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }


    private static bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// Only one purchase can be pending because the callbacks and cents are shared statics that
    /// each call overwrites. Neither callback runs on the failure paths in this method.
    /// </summary>
    public static void BuyProductID(string productId, System.Action<string> a_successCallback, System.Action a_failCallback, int a_cents)
    {
        _successCallback = a_successCallback;
        _failCallback = a_failCallback;
        // ProcessPurchase treats zero cents as a restore and applies the reward without the
        // success callback.
        _cents = a_cents;

        
        // For identifier "a.b" and id "gems" this gives "a.b.gems". makeGameNeutralProductID
        // reverses it.
        productId = makeGameSpecificProductID(productId);
        
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: " + productId + " FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else {
            // ... report the product look-up failure situation  
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }


    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }


    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Both references are stored before the callback, so the callback may already buy.
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
        if (_initCallBack != null)
        {
            _initCallBack();
            // Cleared so it fires once.
            _initCallBack = null;
        }
    }


    /// <summary>
    /// The store controller stays null, so a later Init call retries set-up. The init callback does
    /// not run on failure.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Debug.Log("ProcessPurchase - " + args.purchasedProduct.definition.id);

        // For "a.b.gems" under identifier "a.b", the reward is "item:gems".
        string reward = "item:" + makeGameNeutralProductID(args.purchasedProduct.definition.id);
        if (_cents == 0)
        {
            Debug.Log("restoring IAP: " + reward);
            SceneController.ProcessReward(null, reward);
        }
        else
        {
            // Money spent is counted only for paid purchases, never for restores.
            Storage.MoneySpent = Storage.MoneySpent + _cents;
            Debug.Log("spent: " + _cents);

            _successCallback(reward);
            _successCallback = null;
        }
        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(product.definition.id + " - " + failureReason);
        // Fires at most once per stored callback, then clears it.
        if (_failCallback != null)
        {
            _failCallback();
            _failCallback = null;
        }
    }

    public static string makeGameSpecificProductID(string a_productId)
    {
        return Application.identifier + "." + a_productId;
    }


    public static string makeGameNeutralProductID(string a_productId)
    {
        // Replace removes every occurrence of the prefix, not only a leading one. Ids without it
        // pass through unchanged.
        return a_productId.Replace(Application.identifier + ".", string.Empty);
    }

    /// <summary>
    /// Expects the full store ID. It needs set-up to have finished, since the controller is null
    /// before that.
    /// </summary>
    public static Product GetProduct(string a_id)
    {
        return m_StoreController.products.WithID(a_id);
    }
}
