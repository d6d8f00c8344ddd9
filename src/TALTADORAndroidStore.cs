/*
 * Defines the catalog that SoomlaStore.Initialize receives: seven lifetime goods, each bought
 * through the market and grouped in one category, with no currencies or currency packs. Each
 * good's item id and market product id are the same string, so price lookups, balance checks and
 * unlocks can use either. GetVersion returns a fixed 1.
 */
using UnityEngine;
using Soomla.Store;
using Soomla;
using System.Collections.Generic;

public class TALTADORAndroidStore : IStoreAssets
{

    /// <summary>
    /// These constants are the market product ids. The item ids and the category list repeat them
    /// as literals, so any change must be made in all three places.
    /// </summary>
    public const string Colors_Palette = "colors.palette";
    public const string Robots_Pack = "robots.pack";
    public const string Animals_Pack = "animals.pack";
    public const string Monsters_Pack = "monsters.pack";
    public const string Mermaids_Pack = "mermaids.pack";
    public const string Christmas_Pack = "christmas.pack";

    public const string Unlock_All_Packs = "unlock.all.packs";

    /// <summary>
    /// A lifetime good is owned or not, which is why TALTADORAndroidIAP restores by comparing
    /// balances with 1.
    /// </summary>
    public static VirtualGood COLORS_PALETTE = new LifetimeVG(
        "Colors Palette",
        "Unlock all colors palettes",
        "colors.palette",
        new PurchaseWithMarket(Colors_Palette, 0.99)
    );
    public static VirtualGood ROBOTS_PACK = new LifetimeVG(
        "Robots Pack",
        "Unlock Robots Pack Group",
        "robots.pack",
        new PurchaseWithMarket(Robots_Pack, 0.99)
    );
    public static VirtualGood ANIMALS_PACK = new LifetimeVG(
        "Animals Pack",
        "Unlock Animals Pack Group",
        "animals.pack",
        new PurchaseWithMarket(Animals_Pack, 0.99)
    );
    public static VirtualGood MONSTERS_PACK = new LifetimeVG(
        "Monsters Pack",
        "Unlock Monsters Pack Group",
        "monsters.pack",
        new PurchaseWithMarket(Monsters_Pack, 0.99)
    );
    public static VirtualGood MERMAIDS_PACK = new LifetimeVG(
        "Mermaids Pack",
        "Unlock Mermaids Pack Group",
        "mermaids.pack",
        new PurchaseWithMarket(Mermaids_Pack, 0.99)
    );
    public static VirtualGood CHRISTMAS_PACK = new LifetimeVG(
        "Christmas Pack",
        "Unlock Christmas Pack Group",
        "christmas.pack",
        new PurchaseWithMarket(Christmas_Pack, 0.99)
    );

    /// <summary>
    /// This bundle costs 2.99 against 0.99 for each single good. Owning it unlocks every group
    /// through UnlockAllGroups on restore.
    /// </summary>
    public static VirtualGood UNLOCK_ALL_PACKS = new LifetimeVG(
        "Unlock all Packs",
        "Unlock all Packs Group",
        "unlock.all.packs",
        new PurchaseWithMarket(Unlock_All_Packs, 2.99)
    );

    /// <summary>
    /// Each catalog id appears here once, in a different order from GetGoods: christmas.pack comes
    /// last here.
    /// </summary>
    public static VirtualCategory GENERAL_CATEGORY = new VirtualCategory
    (
        "General", new List<string>(new string[] {
                "colors.palette",
                "robots.pack",
                "animals.pack",
                "monsters.pack",
                "mermaids.pack",
                "unlock.all.packs",
                "christmas.pack"
            })
    );

    public int GetVersion()
    {
        return 1;
    }

    public VirtualCurrency[] GetCurrencies()
    {
        return new VirtualCurrency[] { };
    }

    public VirtualGood[] GetGoods()
    {
        // Every good here uses PurchaseWithMarket, which the cast in TALTADORAndroidIAP.getPrice
        // depends on. Any good added with another purchase type would fail that cast once its id
        // is priced.
        return new VirtualGood[] {
            COLORS_PALETTE,
            ROBOTS_PACK,
            ANIMALS_PACK,
            MONSTERS_PACK,
            MERMAIDS_PACK,
            UNLOCK_ALL_PACKS,
            CHRISTMAS_PACK
        };
    }

    public VirtualCurrencyPack[] GetCurrencyPacks()
    {
        return new VirtualCurrencyPack[] { };
    }

    public VirtualCategory[] GetCategories()
    {
        return new VirtualCategory[] { GENERAL_CATEGORY };
    }
}
