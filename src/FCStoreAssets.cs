using System.Collections.Generic;
using NorneRel.Purchase;

/// <summary>
/// FarmCubes' store products: the gold packs, each one's item key being its store product id.
/// </summary>
public class FCStoreAssets
{
    private static readonly GoldPack[] packs =
    {
        new GoldPack("farm.currency.15", 15, 1.99),
        new GoldPack("farm.currency.50", 50, 4.99),
        new GoldPack("farm.currency.210", 210, 19.99),
        new GoldPack("farm.currency.560", 560, 49.99),
        new GoldPack("farm.currency.1200", 1200, 99.99),
        new GoldPack("farm.pack.210", 210, 9.99)
    };

    /// <summary>
    /// The packs, for the purchase manager.
    /// </summary>
    public IEnumerable<IItemData> Items
    {
        get { return packs; }
    }

    /// <summary>
    /// The gold a pack gives; 0 for an unknown item.
    /// </summary>
    public int GetGoldAmount(string itemKey)
    {
        GoldPack pack = System.Array.Find(packs, p => p.ItemKey == itemKey);
        return pack == null ? 0 : pack.Quantity;
    }

    private class GoldPack : IItemData
    {
        public GoldPack(string productId, int gold, double price)
        {
            ItemKey = productId;
            Quantity = gold;
            DefaultPrice = price;
        }

        public string Name { get { return Quantity + " Gold"; } }
        public int Quantity { get; private set; }
        public string ItemKey { get; private set; }
        public string IAPKey { get { return ItemKey; } }
        public double DefaultPrice { get; private set; }
        public bool IsConsumable { get { return true; } }
    }
}
