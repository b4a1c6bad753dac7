/*
 * Wraps Unity IAP for in-app purchases on Android and iOS. Init turns the shop table's
 * google_pay_id column into lowercase consumable products, configures the Google Play key or the
 * Apple interceptor for the running platform, and registers this object as the store listener.
 * OnInitialized keeps the controller and the Apple extensions and fills allProducts. Pay maps a
 * shop id to one of those products, and Buy starts one purchase at a time. Both outcomes end in
 * OnProcessPurchaseCallBack, which clears the in-progress flag and either credits through
 * ShopModel or shows an alert.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

public class IOSPurchasing : IStoreListener
{
    private static readonly IOSPurchasing _inst = new IOSPurchasing();
    public static IOSPurchasing GetInstence()
    {
        return _inst;
    }


    private IStoreController m_Controller;
    private IAppleExtensions m_AppleExtensions;

    /// <summary>
    /// Set by Buy and cleared on both the success and the failure path, so a second Buy while a
    /// purchase is pending is refused.
    /// </summary>
    private bool m_PurchaseInProgress;
    string Googlepublickey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
    /// <summary>
    /// Filled when store initialization succeeds, keyed by the lowercase product id.
    /// </summary>
    private Dictionary<string, Product> allProducts = new Dictionary<string, Product>();
    public UnityEngine.Purchasing.AppStore appStore;
    public void Init()
    {
        //得到所有的商品
        var shopData = PlayerModel.GetInstence().ShopData();

        var list2 = shopData.TableIDs;


        var curProduct = new List<string>();

        for (var i = 0; i < list2.Count; i++)
        {
            var item = shopData.GetLineFromKey(list2[i]);
            var platIdName1 = item.GetString("google_pay_id");

            // "0" marks a shop row with no store product, and that row is left out.
            if (platIdName1 == "0")
            {
                continue;
            }
            curProduct.Add(platIdName1);
        }

        var products = new ProductDefinition[curProduct.Count];
        for (int i = 0, count = curProduct.Count; i < count; i++)
        {
            var uniqueProductId = string.Empty;
            // Ids are lowercased here and again in Pay, so allProducts lookups match whatever case
            // the table uses.
            uniqueProductId = curProduct[i].ToLower();
            products[i] = new UnityEngine.Purchasing.ProductDefinition(uniqueProductId, ProductType.Consumable);
        }
        Dictionary<string, object> dic = new Dictionary<string, object>();


        var module = StandardPurchasingModule.Instance();

        //The FakeStore supports: no-ui (always succeeding), basic ui (purchase/cancel), and 
        //developer ui (initialization, purchase, failure code setting). These correspond to 
        //the FakeStoreUIMode Enum values passed into StandardPurchasingModule.useFakeStoreUIMode.
        module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;

        var builder = ConfigurationBuilder.Instance(module);
        // Starts as the module's value and is replaced below on Android or iPhone.
        appStore = module.appStore;

        if (Application.platform == RuntimePlatform.Android)
        {
            appStore = AppStore.GooglePlay;
            Debug.Log("======Android========");
            var guConfiguration = builder.Configure<IGooglePlayConfiguration>();
            guConfiguration.SetPublicKey(Googlepublickey);
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            appStore = AppStore.AppleAppStore;
            Debug.Log("======IOS========");
            var gConfiguration = builder.Configure<IAppleConfiguration>();
            // Promotional purchases started from the App Store are routed to this callback, which
            // takes no action on them.
            gConfiguration.SetApplePromotionalPurchaseInterceptorCallback((p) => { });
        }


        builder.AddProducts(products);
        Debug.Log("====Init==>");
        // Initialization is asynchronous; the result arrives in OnInitialized or
        // OnInitializeFailed, and Pay refuses to buy until then.
        UnityPurchasing.Initialize(this, builder);





    }

    private void OnDeferred(Product item)
    {
        Debug.Log("Purchase deferred: " + item.definition.id);
    }

    private void OnInitializedCallBack(Product[] products, bool isSuccess, InitializationFailureReason error)
    {
        Debug.Log("====OnInitializedCallBack isSuccess:" + isSuccess);
        if (isSuccess)
        {
            foreach (var pro in products)
            {
                allProducts.Add(pro.definition.id, pro);
            }
        }
        else
        {
            Debug.LogError("OnInitializedCallBack failed：" + error);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Overall Purchasing system, configured with products for this application.
        m_Controller = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();
        m_AppleExtensions.RegisterPurchaseDeferredListener(OnDeferred);
        // The reason is read only when isSuccess is false, so the value passed here has no effect.
        OnInitializedCallBack(controller.products.all, true, InitializationFailureReason.AppNotKnown);
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        OnInitializedCallBack(new Product[] { }, false, error);
    }

    public void OnPurchaseFailed(Product item, PurchaseFailureReason p)
    {
        // A product purchase attempt did not succeed. Check PurchaseFailureReason for more detail. 
        m_PurchaseInProgress = false;


        OnProcessPurchaseCallBack(false, item, p);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // The item is credited synchronously through ShopModel.PayBack before Complete is
        // returned, and Complete tells Unity IAP the transaction is finished. The failure reason
        // is ignored on success.
        OnProcessPurchaseCallBack(true, e.purchasedProduct, PurchaseFailureReason.DuplicateTransaction);

        return PurchaseProcessingResult.Complete;
    }

    private bool IsInitialized()
    {
        // Both fields are set only in OnInitialized.
        return m_Controller != null && m_AppleExtensions != null;
    }

    public void Pay(string id)
    {
        if (IsInitialized())
        {
            var dt = PlayerModel.GetInstence().ShopData();

            var item = dt.GetLineFromKey(id);
            var platIdName1 = item.GetString("google_pay_id");

            var productId = string.Empty;
            productId = platIdName1.ToLower();

            // An id the store did not return is logged and not bought.
            if (!allProducts.ContainsKey(productId))
            {
                Debug.LogError("Not have Shop ID:" + productId);
                return;
            }

            var product = allProducts[productId];
            Buy(product);
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    private void Buy(Product product)
    {
        if (m_PurchaseInProgress)
        {
            Debug.Log("Please wait, purchasing ...");
            return;
        }

        // A null or unavailable product is refused without setting the flag.
        if (product != null && product.availableToPurchase)
        {
            m_PurchaseInProgress = true;
            m_Controller.InitiatePurchase(product);
        }
        else
        {
            Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
        }
    }



    private void OnProcessPurchaseCallBack(bool isSuccess, Product product, PurchaseFailureReason r, string buytype = "")
    {
        m_PurchaseInProgress = false;
        if (isSuccess)
        {
            var buyid = product.definition.id;
            ShopModel.PayBack(new PayData { isOK = true, buyid = buyid });

        }
        else
        {
            AlterManager.GetInstence().Alter ("Purchase failed");
        }
    }
}
