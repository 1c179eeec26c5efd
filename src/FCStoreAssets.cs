using System.Collections.Generic;
using Soomla.Store;

/// <summary>
/// FarmCubes' store for Soomla: the gold currency and the packs that sell it, each pack's item id
/// being its store product id.
/// </summary>
public class FCStoreAssets : IStoreAssets
{
    private const string GOLD_CURRENCY_ITEM_ID = "currency_gold";

    private static readonly Dictionary<string, int> goldAmounts = new Dictionary<string, int>
    {
        { "farm.currency.15", 15 },
        { "farm.currency.50", 50 },
        { "farm.currency.210", 210 },
        { "farm.currency.560", 560 },
        { "farm.currency.1200", 1200 },
        { "farm.pack.210", 210 }
    };

    private static readonly Dictionary<string, double> prices = new Dictionary<string, double>
    {
        { "farm.currency.15", 1.99 },
        { "farm.currency.50", 4.99 },
        { "farm.currency.210", 19.99 },
        { "farm.currency.560", 49.99 },
        { "farm.currency.1200", 99.99 },
        { "farm.pack.210", 9.99 }
    };

    public int GetVersion()
    {
        return 1;
    }

    public VirtualCurrency[] GetCurrencies()
    {
        return new[] { new VirtualCurrency("Gold", "", GOLD_CURRENCY_ITEM_ID) };
    }

    public VirtualGood[] GetGoods()
    {
        return new VirtualGood[0];
    }

    public VirtualCurrencyPack[] GetCurrencyPacks()
    {
        List<VirtualCurrencyPack> packs = new List<VirtualCurrencyPack>();
        foreach (KeyValuePair<string, int> pack in goldAmounts)
        {
            packs.Add(new VirtualCurrencyPack(pack.Value + " Gold", "", pack.Key, pack.Value, GOLD_CURRENCY_ITEM_ID, new PurchaseWithMarket(pack.Key, prices[pack.Key])));
        }
        return packs.ToArray();
    }

    public VirtualCategory[] GetCategories()
    {
        return new VirtualCategory[0];
    }

    /// <summary>
    /// The gold a pack gives; 0 for an unknown item.
    /// </summary>
    public int GetGoldAmount(string itemId)
    {
        int amount;
        return goldAmounts.TryGetValue(itemId, out amount) ? amount : 0;
    }
}
