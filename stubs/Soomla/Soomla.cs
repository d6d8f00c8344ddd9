// Stand-in for the Soomla store SDK (billing): it keeps the game's goods and answers unpaid.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Soomla.Store
{
    public interface IStoreAssets
    {
        int GetVersion();
        VirtualCurrency[] GetCurrencies();
        VirtualGood[] GetGoods();
        VirtualCurrencyPack[] GetCurrencyPacks();
        VirtualCategory[] GetCategories();
    }

    public class VirtualCurrency
    {
    }

    public class VirtualCurrencyPack
    {
    }

    public class VirtualCategory
    {
        public VirtualCategory(string name, List<string> goodItemIds)
        {
        }
    }

    public class MarketItem
    {
        public string ProductId;
        public double Price;

        public MarketItem(string productId, double price)
        {
            ProductId = productId;
            Price = price;
        }

        public string MarketPriceAndCurrency
        {
            // Always a dollar sign and two decimals in this stub, where Soomla gives the market's
            // localized price.
            get { return "$" + Price.ToString("0.00", CultureInfo.InvariantCulture); }
        }

        public string ToJSONObject()
        {
            return "{\"productId\":\"" + ProductId + "\",\"marketPriceAndCurrency\":\"" + MarketPriceAndCurrency + "\"}";
        }
    }

    public class PurchaseType
    {
    }

    public class PurchaseWithMarket : PurchaseType
    {
        public MarketItem MarketItem;

        public PurchaseWithMarket(string productId, double price)
        {
            MarketItem = new MarketItem(productId, price);
        }
    }

    public class PurchasableVirtualItem
    {
        public string ID;
        public PurchaseType PurchaseType;

        public PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
        {
            ID = itemId;
            PurchaseType = purchaseType;
        }
    }

    public class VirtualGood : PurchasableVirtualItem
    {
        public VirtualGood(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType)
        {
        }
    }

    /// <summary>
    /// A good bought once and kept.
    /// </summary>
    public class LifetimeVG : VirtualGood
    {
        public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType)
        {
        }
    }

    public static class StoreEvents
    {
        public static Action OnSoomlaStoreInitialized;
        public static Action<PurchasableVirtualItem, string> OnItemPurchased;
        public static Action<List<MarketItem>> OnMarketItemsRefreshFinished;
        public static Action<bool> OnRestoreTransactionsFinished;

        internal static void ResetForHost()
        {
            OnSoomlaStoreInitialized = null;
            OnItemPurchased = null;
            OnMarketItemsRefreshFinished = null;
            OnRestoreTransactionsFinished = null;
        }
    }

    /// <summary>
    /// Nothing is paid here unless a test marks a product paid with MarkPaid.
    /// </summary>
    public static class SoomlaStore
    {
        internal static IStoreAssets s_Assets;
        internal static HashSet<string> s_Paid = new HashSet<string>();

        public static void Initialize(IStoreAssets assets)
        {
            s_Assets = assets;
            StoreEvents.OnSoomlaStoreInitialized?.Invoke();
        }

        /// <summary>
        /// Does nothing in this stub; Soomla refreshes the inventory from the billing service.
        /// </summary>
        public static void RefreshInventory()
        {
        }

        public static void RefreshMarketItemsDetails()
        {
            var items = new List<MarketItem>();
            foreach (var good in s_Assets.GetGoods())
            {
                items.Add(((PurchaseWithMarket)good.PurchaseType).MarketItem);
            }
            StoreEvents.OnMarketItemsRefreshFinished?.Invoke(items);
        }

        public static void RestoreTransactions()
        {
            StoreEvents.OnRestoreTransactionsFinished?.Invoke(true);
        }

        /// <summary>
        /// No billing flow starts here, unlike Soomla: an unpaid product only logs, and a paid one
        /// fires OnItemPurchased at once.
        /// </summary>
        public static void BuyMarketItem(string productId, string payload)
        {
            if (!s_Paid.Contains(productId))
            {
                Debug.Log("SoomlaStore: " + productId + " not bought, nothing was paid");
                return;
            }
            // A product outside the goods (such as the ads removal) is bought as a good of its own id.
            var item = StoreInfo.GetPurchasableItemWithProductId(productId) ?? new LifetimeVG(productId, string.Empty, productId, new PurchaseWithMarket(productId, 0));
            StoreEvents.OnItemPurchased?.Invoke(item, payload);
        }

        public static void MarkPaid(string productId)
        {
            s_Paid.Add(productId);
        }

        internal static void ResetForHost()
        {
            s_Assets = null;
            s_Paid.Clear();
        }
    }

    public static class StoreInfo
    {
        public static PurchasableVirtualItem GetPurchasableItemWithProductId(string productId)
        {
            foreach (var good in SoomlaStore.s_Assets.GetGoods())
            {
                if (((PurchaseWithMarket)good.PurchaseType).MarketItem.ProductId == productId)
                {
                    return good;
                }
            }
            return null;
        }
    }

    public static class StoreInventory
    {
        public static int GetItemBalance(string itemId)
        {
            // The balance is 1 or 0 from the paid set in this stub, not a stored balance as in
            // Soomla.
            return SoomlaStore.s_Paid.Contains(itemId) ? 1 : 0;
        }
    }
}
