/*
 * Registers every product in IAPProductstTable with the shared payment manager, keeps the table's
 * prices in step with the store, and offers static purchase, restore and price-label helpers. Init
 * runs once per session: it initializes the payment manager with a callback that fetches prices,
 * registers each product as consumable or non-consumable, then sets the environment. Purchases
 * look a product up by enum type or purchase ID and pass it to Buyinternal, which fills the
 * options delegate matching the product's consumable kind.
 */
using System;
using UnityEngine;

using Game.Managers;

/// <summary>
/// IAP关联的manager
/// </summary>
public class GameIAPManager
{
    /// <summary>
    /// Static guard, so every Init call after the first does nothing.
    /// </summary>
    static bool IsInitialized = false;

    public static void Init()
    {
        if (IsInitialized)
        {
            return;
        }
        IsInitialized = true;
        InitAllProducts();
    }

    private static void InitAllProducts()
    {
        // Prices are requested from the payment manager's init callback, so they are fetched only
        // once that callback fires.
        com.norriria.gameworks.SingletonMono<com.norriria.gameworks.GameworkPaymentMgr>.Instance.Init(() =>
        {
            RequestNetworkPrice(UpdateItems);
        });

        foreach (var item in IAPProductstTable.Data)
        {
            // Each product is registered with exactly one kind, taken from its IsConsumable flag.
            if (item.IsConsumable == true)
            {
                com.norriria.gameworks.SingletonMono<com.norriria.gameworks.GameworkPaymentMgr>.Instance.AddProducts(new com.norriria.gameworks.GameStoreProduct(item.PurchaseID, com.norriria.gameworks.E_GameStoreConsumable.Consumable));
            }
            else
            {
                com.norriria.gameworks.SingletonMono<com.norriria.gameworks.GameworkPaymentMgr>.Instance.AddProducts(new com.norriria.gameworks.GameStoreProduct(item.PurchaseID, com.norriria.gameworks.E_GameStoreConsumable.NonConsumable));
            }
        }

        com.norriria.gameworks.SingletonMono<com.norriria.gameworks.GameworkPaymentMgr>.Instance.SetEnvironment();
    }


    /// <summary>
    /// 请求定价
    /// </summary>
    public static void RequestNetworkPrice(Action onDoneAction)
    {
        com.norriria.gameworks.SingletonMono<com.norriria.gameworks.GameworkPaymentMgr>.Instance.GetPriceTable((p) =>
        {
            // The callback's argument is not used; prices come from the static PriceDict on the
            // payment manager.
            IAPProductstTable.UpdatePrice(com.norriria.gameworks.GameworkPaymentMgr.PriceDict);
            onDoneAction();
        });
    }

    static void UpdateItems()
    {
    }

    /// <summary>
    /// 购买道具(自动判断是否消耗品)
    /// </summary>
    /// <param name="type"></param>
    public static void BuyItem(E_ITEMIAPType type, Action<string> onSuccess, Action<string> onFail)
    {
        var cfg = IAPProductstTable.GetItem(type);

        if (cfg != null)
        {
            BuyItem(cfg.PurchaseID, onSuccess, onFail);
        }
        else
        {
            if (onFail != null)
            {
                // The lookup by type failed, so only the failure callback runs, with a message
                // carrying code 6001.
                onFail("[6001]错误的参数，当前商品已下架，请稍后重试。");
            }
        }
    }


    public static void BuyItem(string productId, Action<string> onSuccess, Action<string> onFail)
    {
        Debug.LogFormat("GameIAPManager::BuyItem(),{0}", productId);

        var cfg = IAPProductstTable.GetItem(productId);
        if (cfg == null)
        {
            if (onFail != null)
                onFail("IAPProdcutItem is null, check your productId: " + productId);
            return;
        }

        Buyinternal(cfg,
            (com.norriria.gameworks.IPaymentCallbackMsg msg) =>
            {
                if (onSuccess != null)
                    onSuccess(productId);
            },
            (com.norriria.gameworks.IPaymentCallbackMsg msg) =>
            {
                if (onFail != null)
                    onFail(msg.GetMsg());
            }
        );
    }

    static void Buyinternal(IAPProdcutItem item, Action<com.norriria.gameworks.IPaymentCallbackMsg> successCallback, Action<com.norriria.gameworks.IPaymentCallbackMsg> failCallback)
    {
        // Only the delegate matching the product's kind is set and the other stays null, so the
        // payment manager gets a single success path.
        if (item.IsConsumable == true)
        {
            com.norriria.gameworks.SingletonMono<com.norriria.gameworks.GameworkPaymentMgr>.Instance.BuyProduct(new com.norriria.gameworks.GameStorePurchaserOptions()
            {
                product = item.PurchaseID,
                consumableDelegate = successCallback,
                nonconsumableDelegate = null,
                failDelegate = failCallback
            });
        }
        else
        {
            com.norriria.gameworks.SingletonMono<com.norriria.gameworks.GameworkPaymentMgr>.Instance.BuyProduct(new com.norriria.gameworks.GameStorePurchaserOptions()
            {
                product = item.PurchaseID,
                consumableDelegate = null,
                nonconsumableDelegate = successCallback,
                failDelegate = failCallback
            });
        }
    }

    /// <summary>
    /// 恢复内购
    /// </summary>
    /// <param name="onDoneAction"></param>
    public static void RestorePurchase(Action<string[]> onDoneAction)
    {
        com.norriria.gameworks.SingletonMono<com.norriria.gameworks.GameworkPaymentMgr>.Instance.RestorePurchases(onDoneAction);
    }

    /// <summary>
    /// 获取货币符号
    /// </summary>
    /// <returns>The curreny tag.</returns>
    /// <param name="tag">Tag.</param>
    public static string GetCurrencyTag(string tag)
    {
        return com.norriria.gameworks.GameworkPaymentMgr.GetCurrencyTag(tag);
    }

    /// <summary>
    /// 通过序列索引获取价格标签
    /// </summary>
    /// <returns>The label by index.</returns>
    /// <param name="no">No.</param>
    public static string GetPriceLabelByIndex(int no)
    {
        // Joins the tag from GetCurrencyTag, the price and the currency code; for example tag "$",
        // price 0.99 and code "USD" give "$0.99 USD". no must be a valid index into Data.
        return string.Format("{0}{1} {2}",GetCurrencyTag(IAPProductstTable.Data[no].CurrencyType),IAPProductstTable.Data[no].Price,IAPProductstTable.Data[no].CurrencyType);
    }

}
