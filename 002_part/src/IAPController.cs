using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.Purchasing;
using ExtensionPlugins;

// In-app purchases through the store: the products sold, and a purchase whose reward is given only once the store says it was paid.
public class IAPController : Singleton<IAPController>, IStoreListener
{
    const string KEYBASEDATAONSERVER = "IAPBaseData";

    [Serializable]
    public class IAPProduct
    {
        public string SKU = string.Empty;
        public ProductType Type = ProductType.Consumable;
    }

    [Serializable]
    public class BaseData
    {
        public List<IAPProduct> ListProduct = new List<IAPProduct>();
    }
    public BaseData baseData = new BaseData();

    IStoreController storeController;
    Action onInitializeDone;

    string purchasingSKU;
    Action onPurchaseSuccess;
    Action onPurchaseFail;

    // Completes once the store has answered, ready or not: without a store nothing can be bought, but the game goes on.
    public void GetAndSetData(Action onComplete = null, Action onFail = null)
    {
        GetBaseDataOnServer(() =>
        {
            InitializePurchasing(onComplete);
        }, onFail);
    }

    public void GetBaseDataOnServer(Action onComplete = null, Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.GetTitleData(KEYBASEDATAONSERVER, (json) =>
        {
            // The whole base data is replaced, so the product list is the server's.
            baseData = json.DeserializeObject<BaseData>();
            if (onComplete != null)
            {
                onComplete();
            }
        }, (error) =>
        {
            if (onFail != null)
            {
                onFail();
            }
        });
    }

    void InitializePurchasing(Action onDone)
    {
        // Already set up or nothing to sell: done at once. With no products storeController stays
        // null, so every purchase fails.
        if (storeController != null || baseData.ListProduct.Count == 0)
        {
            if (onDone != null)
            {
                onDone();
            }
            return;
        }

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (IAPProduct product in baseData.ListProduct)
        {
            builder.AddProduct(product.SKU, product.Type);
        }
        // Stored for OnInitialized or OnInitializeFailed, whichever the store calls.
        onInitializeDone = onDone;
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        Debug.Log("IAP: store ready");
        InitializeDone();
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogWarning("IAP: store not available: " + error);
        InitializeDone();
    }

    void InitializeDone()
    {
        // Cleared before the call, so a second store answer cannot run it twice.
        Action onDone = onInitializeDone;
        onInitializeDone = null;
        if (onDone != null)
        {
            onDone();
        }
    }

    public void PurchaseProduct(string sku, Action onSuccess, Action onFail = null)
    {
        if (storeController == null)
        {
            PurchaseFailed(sku, "the store is not available", onFail);
            return;
        }
        // One purchase at a time: purchasingSKU stays set until the store answers.
        if (purchasingSKU != null)
        {
            PurchaseFailed(sku, "another purchase is in progress", onFail);
            return;
        }

        Product product = storeController.products.WithID(sku);
        if (product == null || !product.availableToPurchase)
        {
            PurchaseFailed(sku, "the product is not sold", onFail);
            return;
        }

        // Set before InitiatePurchase, as the store's answer reads it.
        purchasingSKU = sku;
        onPurchaseSuccess = onSuccess;
        onPurchaseFail = onFail;
        storeController.InitiatePurchase(product);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        string sku = e.purchasedProduct.definition.id;
        // A purchase not asked for, including one with none in flight, is completed with the store
        // but gives nothing.
        if (sku != purchasingSKU)
        {
            Debug.LogWarning("IAP: a purchase of " + sku + " that was not asked for; nothing given");
            return PurchaseProcessingResult.Complete;
        }

        // Taken before clearing, so onSuccess may start another purchase.
        Action onSuccess = onPurchaseSuccess;
        ClearPurchase();
        Debug.Log("IAP: purchase of " + sku + " paid");
        if (onSuccess != null)
        {
            onSuccess();
        }
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // Without a product, the SKU being bought is reported.
        string sku = product != null ? product.definition.id : purchasingSKU;
        Action onFail = onPurchaseFail;
        ClearPurchase();
        PurchaseFailed(sku, failureReason.ToString(), onFail);
    }

    void ClearPurchase()
    {
        purchasingSKU = null;
        onPurchaseSuccess = null;
        onPurchaseFail = null;
    }

    void PurchaseFailed(string sku, string reason, Action onFail)
    {
        Debug.Log("IAP: purchase of " + sku + " failed: " + reason);
        // The reason shown is the untranslated text passed in.
        DialogController.ShowConfirmAlertDialog(ScriptLocalization.Get("PurchaseFailed"), reason);
        if (onFail != null)
        {
            onFail();
        }
    }
}
