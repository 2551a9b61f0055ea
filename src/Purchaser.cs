using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.Analytics;

// Deriving the Purchaser class from IStoreListener enables it to receive messages from Unity Purchasing.
public class Purchaser : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Single shared instance, kept across scene loads.
    /// </summary>
    public static Purchaser instance;

    /// <summary>
    /// These are static so a later Purchaser reuses the existing connection. IsInitialized needs
    /// both of them set.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.
    
    /// <summary>
    /// Only one pending product id is held. A later Pending result replaces it.
    /// </summary>
    private static bool purchasePending;
    private static string purchasePendingProduct = string.Empty;

    // Product identifiers for all products capable of being purchased

    public static string c100gold = "com.BrivoVex.Adventure.100_gold_pieces";
    public static string c560gold = "com.BrivoVex.Adventure.560_gold_pieces";
    public static string c1250gold = "com.BrivoVex.Adventure.1250_gold_pieces";
    public static string c3330gold = "com.BrivoVex.Adventure.3330_gold_pieces";

    /// <summary>
    /// The Google ids are the lowercase form of the Apple ids. The comparisons below are ordinal
    /// and case-sensitive, so every pack checks both forms.
    /// </summary>
    public static string c100gold_google = "com.brivovex.adventure.100_gold_pieces";
    public static string c560gold_google = "com.brivovex.adventure.560_gold_pieces";
    public static string c1250gold_google = "com.brivovex.adventure.1250_gold_pieces";
    public static string c3330gold_google = "com.brivovex.adventure.3330_gold_pieces";

    private bool deepDebug;

    void Start()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        // Keeps the listener alive across scene changes, because store callbacks arrive
        // asynchronously and may land in a different scene.
        DontDestroyOnLoad(gameObject);

        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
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

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.

        builder.AddProduct(c100gold, ProductType.Consumable, new IDs { { c100gold, AppleAppStore.Name }, { c100gold_google, GooglePlay.Name } });
        // The general id, which is the Apple string, is what definition.id reports. The Google
        // string is only its store-specific mapping.
        builder.AddProduct(c560gold, ProductType.Consumable, new IDs { { c560gold, AppleAppStore.Name }, { c560gold_google, GooglePlay.Name } });
        builder.AddProduct(c1250gold, ProductType.Consumable, new IDs { { c1250gold, AppleAppStore.Name }, { c1250gold_google, GooglePlay.Name } });
        builder.AddProduct(c3330gold, ProductType.Consumable, new IDs { { c3330gold, AppleAppStore.Name }, { c3330gold_google, GooglePlay.Name } });

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyConsumable(string productId)
    {
        // Buy the consumable product using its general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(productId);
    }

    public void BuyNonConsumable(string productId)
    {
        // Buy the non-consumable product using its general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(productId);
    }

    public void BuySubscription(string productId)
    {
        // Buy the subscription product using its the general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        // Notice how we use the general product identifier in spite of this ID being mapped to
        // custom store-specific identifiers above.
        BuyProductID(productId);
    }


    /// <summary>
    /// Failures here are only logged, and the caller gets no callback or return value.
    /// </summary>
    void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                if (deepDebug)
                {
                    Debug.Log(string.Format("[Purchaser] Purchasing product asychronously: '{0}'", product.definition.id));
                }
                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                // asynchronously.
                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.LogError("<color=red>[Purchaser] BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase</color>");
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
            // retrying initiailization.
            Debug.LogError("<color=red>[Purchaser] BuyProductID FAIL. Not initialized.</color>");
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
            Debug.LogError("<color=red>[Purchaser] RestorePurchases FAIL. Not initialized.</color>");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            if (deepDebug)
            {
                Debug.Log("[Purchaser] RestorePurchases started ...");
            }

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) =>
            {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                if (deepDebug)
                {
                    Debug.Log("[Purchaser] RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                }
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.LogError("<color=red>[Purchaser] RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform + "</color>");
        }
    }

    //  
    // --- IStoreListener
    //
    static Action<Product> deferredListener;

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        if (deepDebug)
        {
            Debug.Log("OnInitialized: PASS");
        }

        var apple = extensions.GetExtension<IAppleExtensions>();
        // The delegate is created once and kept static, so a repeated initialization registers the
        // same listener.
        if (deferredListener == null)
        {
            deferredListener = product =>
            {
                Console.WriteLine(product.definition.id);
            };
        }
        apple.RegisterPurchaseDeferredListener(deferredListener);

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;


        if (deepDebug)
        {
            // Log product details
            foreach (Product p in m_StoreController.products.all)
            {
                Debug.Log(p.metadata.localizedTitle);
                Debug.Log(p.metadata.localizedDescription);
                Debug.Log(p.metadata.localizedPriceString);
            }
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.LogError("<color=red>[Purchaser] OnInitializeFailed InitializationFailureReason:" + error + "</color>");
    }

    /// <summary>
    /// Invalid receipt: Complete, no gold. Unrecognized id: Complete. Recognized id with a
    /// character loaded: gold is credited and saved, then Complete. Recognized id with no
    /// character: Pending, and the id is kept for CompletePendingPurchase.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        int amountBought = 0;
        bool handled = false;
        bool validPurchase = true;

        // A consumable product has been purchased by this user.
        if (deepDebug)
        {
            // Log product details
            Debug.Log("[Purchaser] ProcessPurchase call received - Unity IAP ID: " + args.purchasedProduct.definition.id + ", Store ID: " + args.purchasedProduct.definition.storeSpecificId);
        }
        // Receipts are checked locally against the tangle data and this app's identifier. A
        // mismatch throws IAPSecurityException, which is caught below.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
        try
        {
            var result = validator.Validate(args.purchasedProduct.receipt);
            if (deepDebug)
            {
                Debug.Log("[Purchaser] Receipt is valid. Contents:");
                foreach (IPurchaseReceipt productReceipt in result)
                {
                    Debug.Log(productReceipt.productID);
                    Debug.Log(productReceipt.purchaseDate);
                    Debug.Log(productReceipt.transactionID);
                }
            }
        }
        catch (IAPSecurityException)
        {
            Debug.LogError("<color=red>[Purchaser] Invalid receipt, not unlocking content</color>");
            // Returning Complete for a bad receipt makes the store stop redelivering it without
            // any gold being credited.
            validPurchase = false;
        }

        if (validPurchase)
        {
            if (String.Equals(args.purchasedProduct.definition.id, c100gold, StringComparison.Ordinal) || String.Equals(args.purchasedProduct.definition.id, c100gold_google, StringComparison.Ordinal))
            {
                if (deepDebug)
                {
                    Debug.Log(string.Format("[Purchaser] ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                }
                // The consumable item has been successfully purchased, add 100 gold to the character.
                amountBought = 100;
                // Analytics always records the Apple id, so purchases from both stores report
                // under one item name.
                Analytics.CustomEvent("gold bought", new Dictionary<string, object>
                {
                    { "item", Purchaser.c100gold },
                });
            }
            else if (String.Equals(args.purchasedProduct.definition.id, c560gold, StringComparison.Ordinal) || String.Equals(args.purchasedProduct.definition.id, c560gold_google, StringComparison.Ordinal))
            {
                if (deepDebug)
                {
                    Debug.Log(string.Format("[Purchaser] ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                }
                // The consumable item has been successfully purchased, add 560 gold to the character.
                amountBought = 560;
                Analytics.CustomEvent("gold bought", new Dictionary<string, object>
                {
                    { "item", Purchaser.c560gold },
                });
            }
            else if (String.Equals(args.purchasedProduct.definition.id, c1250gold, StringComparison.Ordinal) || String.Equals(args.purchasedProduct.definition.id, c1250gold_google, StringComparison.Ordinal))
            {
                if (deepDebug)
                {
                    Debug.Log(string.Format("[Purchaser] ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                }
                // The consumable item has been successfully purchased, add 1250 gold to the character.
                amountBought = 1250;
                Analytics.CustomEvent("gold bought", new Dictionary<string, object>
                {
                    { "item", Purchaser.c1250gold },
                });
            }
            else if (String.Equals(args.purchasedProduct.definition.id, c3330gold, StringComparison.Ordinal) || String.Equals(args.purchasedProduct.definition.id, c3330gold_google, StringComparison.Ordinal))
            {
                if (deepDebug)
                {
                    Debug.Log(string.Format("[Purchaser] ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                }
                // The consumable item has been successfully purchased, add 3330 gold to the character.
                amountBought = 3330;
                Analytics.CustomEvent("gold bought", new Dictionary<string, object>
                {
                    { "item", Purchaser.c3330gold },
                });
            }
            else
            {
                Debug.LogError(string.Format("<color=red>[Purchaser] ProcessPurchase: FAIL. Unrecognized product: '{0}'</color>", args.purchasedProduct.definition.id));
                // An unrecognized id still reaches the character check below, where it adds 0
                // gold.
                handled = true;
            }
            // Check if character is loaded. If not, mark purchase as pending. If it is, add to owned gold in our character.
            if (chm.GetCharLoaded())
            {
                if (deepDebug)
                {
                    Debug.Log("[Purchaser] Character loaded, completing purchase");
                }
                // Give the player reward
                chm.pc.charGold = chm.pc.charGold + amountBought;
                // Saving happens before Complete is returned, so the gold is stored before the
                // store drops the transaction.
                chm.instance.SaveChar();
                // If you are in explore, give visual feedback
                if (SceneManager.GetActiveScene().name == GameBoss.sceneExplore)
                {
                    // The popup is shown only in the explore scene. Other scenes credit the gold
                    // silently.
                    ExploreManager.instance.PopUpMessage(String.Format(LocalizationManager.instance.GetLocalizedValue("itemBoughtGold"), amountBought));
                }
                handled = true;
            }
        }
        else
        {
            handled = true;
        }

        // Complete ends the transaction. Pending makes Unity IAP deliver it again at next launch
        // until ConfirmPendingPurchase is called.
        if (handled)
        {
            // Return a flag indicating whether this product has completely been received, or if the application needs 
            // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
            // saving purchased products to the cloud, and when that save is delayed. 
            return PurchaseProcessingResult.Complete;
        }
        else
        {
            if (deepDebug)
            {
                Debug.Log("[Purchaser] Character not loaded, marking purchase as pending");
            }
            // Static, so the pending state is visible through any instance.
            purchasePending = true;
            purchasePendingProduct = args.purchasedProduct.definition.id;
            return PurchaseProcessingResult.Pending;
        }
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.LogError(string.Format("<color=red>OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}</color>", product.definition.storeSpecificId, failureReason));
        Analytics.CustomEvent("IAP failure", new Dictionary<string, object>
        {
            { "error", failureReason },
        });
    }

    public bool GetPurchasePending()
    {
        return purchasePending;
    }

    public string GetPurchasePendingProduct()
    {
        return purchasePendingProduct;
    }

    /// <summary>
    /// Does nothing unless a purchase is pending and a character is loaded, so it can be called
    /// repeatedly. The amounts must match those in ProcessPurchase. An unmatched id adds 0 but is
    /// still confirmed.
    /// </summary>
    public void CompletePendingPurchase()
    {
        if (purchasePending)
        {
            if (deepDebug)
            {
                Debug.Log("[Purchaser] CompletePendingPurchase called");
            }
            if (chm.GetCharLoaded())
            {
                if (deepDebug)
                {
                    Debug.Log("[Purchaser] Character loaded, completing purchase");
                }
                int amountBought = 0;
                if (String.Equals(purchasePendingProduct, c100gold, StringComparison.Ordinal) || String.Equals(purchasePendingProduct, c100gold_google, StringComparison.Ordinal))
                {
                    amountBought = 100;
                }
                else if (String.Equals(purchasePendingProduct, c560gold, StringComparison.Ordinal) || String.Equals(purchasePendingProduct, c560gold_google, StringComparison.Ordinal))
                {
                    amountBought = 560;
                }
                else if (String.Equals(purchasePendingProduct, c1250gold, StringComparison.Ordinal) || String.Equals(purchasePendingProduct, c1250gold_google, StringComparison.Ordinal))
                {
                    amountBought = 1250;
                }
                else if (String.Equals(purchasePendingProduct, c3330gold, StringComparison.Ordinal) || String.Equals(purchasePendingProduct, c3330gold_google, StringComparison.Ordinal))
                {
                    amountBought = 3330;
                }
                // Give the player reward
                chm.pc.charGold = chm.pc.charGold + amountBought;
                chm.instance.SaveChar();
                // If you are in explore, give visual feedback
                if (SceneManager.GetActiveScene().name == GameBoss.sceneExplore)
                {
                    ExploreManager.instance.PopUpMessage(String.Format(LocalizationManager.instance.GetLocalizedValue("itemBoughtGold"), amountBought));
                }
                // Confirmation comes after the save so the store only forgets the purchase once
                // the gold is stored. The fields below are cleared last.
                Product product = m_StoreController.products.WithID(purchasePendingProduct);
                m_StoreController.ConfirmPendingPurchase(product);
                purchasePending = false;
                purchasePendingProduct = string.Empty;
            }
        }
    }
}
