/*
 * Connects the Soomla store to the game's purchase flow. Start subscribes to store events and to
 * TALTADORInAppPurchase's requests, then initializes the store with the TALTADORAndroidStore
 * catalog. Once the store is ready, it refreshes inventory and market details, restores
 * transactions and copies prices into TALTADORInAppPurchase.ProductsPrices. Purchase requests go
 * to SoomlaStore.BuyMarketItem, and completed purchases go to TALTADORInAppPurchase.FullFill.
 * Restored goods unlock the palettes or groups through ENKUIMainMenu.
 */
using UnityEngine;
using Soomla.Store;
using Soomla;
using System.Collections.Generic;

public class TALTADORAndroidIAP : MonoBehaviour {
			
	void Start () {
        // Handlers are attached before SoomlaStore.Initialize at the end, so events raised from
        // initialization reach them.
        StoreEvents.OnSoomlaStoreInitialized += Store_OnSoomlaStoreInitialized;

        TALTADORInAppPurchase.Instance.OnPurchaseProductEvent += Instance_OnPurchaseProductEvent;
        TALTADORInAppPurchase.Instance.OnCheckUnFullfilledItemsEvent += Instance_OnCheckUnFullfilledItemsEvent;


		StoreEvents.OnItemPurchased += onItemPurchased;

        StoreEvents.OnMarketItemsRefreshFinished += OnMarketItemsRefreshed;

        StoreEvents.OnRestoreTransactionsFinished += Store_OnRestoreTransactionsFinished;
        SoomlaStore.Initialize (new TALTADORAndroidStore ());
	}

    private void Store_OnRestoreTransactionsFinished(bool res)
    {
        Debug.Log("Store_OnRestoreTransactionsFinished :" + res);
        // Each product is checked on its own, so every owned one is restored. Lifetime goods never
        // go above 1.
        if (res) {
            if (StoreInventory.GetItemBalance("colors.palette") == 1) {
                // The value 99 is stored under the product id, then CheckPurchasedColors updates
                // the menu from it.
                PlayerPrefs.SetInt("colors.palette", 99);
                ENKUIMainMenu.Instance.CheckPurchasedColors();
            }
            // The single-pack checks below still run when the bundle is owned, so a group may be
            // unlocked twice.
            if (StoreInventory.GetItemBalance("unlock.all.packs") == 1) {
                ENKUIMainMenu.Instance.m_Library.UnlockAllGroups();
            }
            if (StoreInventory.GetItemBalance("mermaids.pack") == 1) {
                ENKUIMainMenu.Instance.m_Library.UnlockGroup("mermaids.pack");
            }
            if (StoreInventory.GetItemBalance("animals.pack") == 1) {
                ENKUIMainMenu.Instance.m_Library.UnlockGroup("animals.pack");
            }
            if (StoreInventory.GetItemBalance("monsters.pack") == 1) {
                ENKUIMainMenu.Instance.m_Library.UnlockGroup("monsters.pack");
            }
            if (StoreInventory.GetItemBalance("robots.pack") == 1) {
                ENKUIMainMenu.Instance.m_Library.UnlockGroup("robots.pack");
            }
            if (StoreInventory.GetItemBalance("christmas.pack") == 1) {
                ENKUIMainMenu.Instance.m_Library.UnlockGroup("christmas.pack");
            }
            // Writes the PlayerPrefs changes made above in one save.
            PlayerPrefs.Save();
        }
    }

    void Store_OnSoomlaStoreInitialized()
    {
        Debug.Log("Store_OnSoomlaStoreInitialized");
        SoomlaStore.RefreshInventory();
        SoomlaStore.RefreshMarketItemsDetails();
        SoomlaStore.RestoreTransactions();
        // Prices are read here from whatever market details the store holds now.
        // OnMarketItemsRefreshed runs InitPrices again, so the entries are rewritten once
        // refreshed details arrive.
        InitPrices();

    }
    void InitPrices() {
        // Each entry is overwritten by key. For example, ProductsPrices["colors.palette"] receives
        // that good's MarketPriceAndCurrency string.
        TALTADORInAppPurchase.ProductsPrices["colors.palette"] = getPrice("colors.palette");
        TALTADORInAppPurchase.ProductsPrices["unlock.all.packs"] = getPrice("unlock.all.packs");

        TALTADORInAppPurchase.ProductsPrices["animals.pack"] = getPrice("animals.pack");
        TALTADORInAppPurchase.ProductsPrices["mermaids.pack"] = getPrice("mermaids.pack");
        TALTADORInAppPurchase.ProductsPrices["monsters.pack"] = getPrice("monsters.pack");
        TALTADORInAppPurchase.ProductsPrices["robots.pack"] = getPrice("robots.pack");
        TALTADORInAppPurchase.ProductsPrices["christmas.pack"] = getPrice("christmas.pack");
    }
    /// <summary>
    /// Assumes the id belongs to a PurchaseWithMarket good. Any other purchase type fails the cast.
    /// Every good in TALTADORAndroidStore is sold this way.
    /// </summary>
    string getPrice(string id) {
        PurchasableVirtualItem pvi = StoreInfo.GetPurchasableItemWithProductId(id);
        MarketItem mi = ((PurchaseWithMarket)pvi.PurchaseType).MarketItem;
        return mi.MarketPriceAndCurrency;
    }
    void OnMarketItemsRefreshed(List<MarketItem> items) {
        // Prices are updated before the refreshed items are logged.
        InitPrices();

        foreach(MarketItem me in items) {
            Debug.Log(me.ToJSONObject());
        }
    }

    public void onItemPurchased(PurchasableVirtualItem pvi, string str) {
        Debug.Log("Purchase Complete");
        Debug.Log(str);
		
		if (pvi != null)
		{
            // Only the item id is forwarded. In TALTADORAndroidStore every item id equals its
            // product id (for example "robots.pack"), so FullFill sees the same id that was
            // requested.
            TALTADORInAppPurchase.FullFill(pvi.ID);
        }
	}
    private void Instance_OnCheckUnFullfilledItemsEvent(string productID)
    {
    }

    private void Instance_OnPurchaseProductEvent(string productID)
    {
        Debug.Log("Purchase iteam:" + productID);
        // The id from TALTADORInAppPurchase goes to the store unchanged as the market product id.
        SoomlaStore.BuyMarketItem(productID, string.Empty);
    }



    
    void Update () 
	{
		
	}
}
