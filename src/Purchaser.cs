/*
 * Sets up Unity IAP with one non-consumable product and handles buying it, restoring it on Apple
 * platforms, and the store callbacks. The controller and extension provider are static and are set
 * only in OnInitialized, so a purchase or restore tried before that callback just logs a failure.
 * A processed purchase of the product tells the game manager to remove ads.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
/// <summary>
/// Registered as the listener in UnityPurchasing.Initialize, so the store calls the IStoreListener
/// methods below.
/// </summary>
public class Purchaser : MonoBehaviour , IStoreListener
{
	public BakingCatManager _scM;

    //Note- Products must be made active by the product manager before being available for purchase.
    //https://docs.unity3d.com/kr/2018.4/Manual/UnityIAPAppleConfiguration.html
    //https://docs.unity3d.com/kr/2018.4/Manual/UnityIAPGooglePlayConfiguration.html
#region Application Defined Products
    static string kProductIDNonConsumable   = "com.galmevo.catbakery.removeads";

    static string kProductNameAppleNonConsumable      = "com.galmevo.catbakery.removeads";

    static string kProductNameGooglePlayNonConsumable = "com.galmevo.catbakery.removeads";

#endregion

    /// <summary>
    /// Static, so a later instance's Start sees an earlier successful initialization and skips it.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.
	
	void Start()
	{
        if (m_StoreController == null)
		{
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
	{
		if (IsInitialized())
		{
			return;
		}

        // The one product id is mapped to the App Store and Google Play ids. Initialization
        // finishes asynchronously in OnInitialized or OnInitializeFailed.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(kProductIDNonConsumable, ProductType.NonConsumable, new IDs(){
				{ kProductNameAppleNonConsumable, AppleAppStore.Name },
				{ kProductNameGooglePlayNonConsumable, GooglePlay.Name }
				});
			UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyNonConsumable()
    {
        BuyProductID(kProductIDNonConsumable);
    }

    void BuyProductID(string productId)
    {
        try{
            if (IsInitialized())
            {
                // WithID returns null for an id that is not in the configuration, and a product
                // the store marks unavailable is refused as well.
                Product product = m_StoreController.products.WithID(productId);

				if (product != null && product.availableToPurchase)
				{
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    // The result arrives later through ProcessPurchase or OnPurchaseFailed.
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
		catch (Exception e)
		{
			Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
		}
    }


    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // A restore is tried only on iOS and macOS players; other platforms only log.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // The callback's flag says only whether the restore process ran. Restored items come
            // back through ProcessPurchase.
            apple.RestoreTransactions((result) =>
			{
				if (result)
				{
					// This does not mean anything was restored,
					// merely that the restoration process succeeded.
				}
				else
				{
					// Restoration failed.
				}
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
		else
		{
			Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
    }

	
	//  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error){
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    /// <summary>
    /// Returns Complete for every product, so the store finishes the transaction at once. Only the
    /// remove-ads id calls the game manager.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
        if (String.Equals(args.purchasedProduct.definition.id, kProductIDNonConsumable, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

			_scM.purchasedRemoveAds();
        }
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
