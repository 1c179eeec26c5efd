using System.Collections.Generic;
using Soomla.Store;

/// <summary>
/// The player's gold: credited when the store reports a paid gold pack of FCStoreAssets, spent in
/// the game, and kept on the device. Not static, so CYROTO.GoldStore can stand for it.
/// </summary>
public class GoldStore
{
    private const string GOLD_BALANCE_KEY = "GoldBalance";

    public delegate void GoldChangeHandler(int gold);

    /// <summary>
    /// Raised with the new balance after every change.
    /// </summary>
    public static event GoldChangeHandler OnGoldChanged;

    private static FCStoreAssets storeAssets;
    private static GoldSyncController goldSyncController;

    /// <summary>
    /// Initializes the store with these assets; from then on every paid pack adds its gold.
    /// </summary>
    public static FCStoreAssets StoreAssets
    {
        set
        {
            storeAssets = value;
            StoreEvents.OnMarketPurchase -= HandleMarketPurchase;
            StoreEvents.OnMarketPurchase += HandleMarketPurchase;
            SoomlaStore.Initialize(value);
        }
    }

    public static GoldSyncController GoldSyncController
    {
        get
        {
            if (goldSyncController == null)
            {
                goldSyncController = new GoldSyncController();
            }
            return goldSyncController;
        }
    }

    public static int GetGoldLeft()
    {
        return PersistentStorage.GetInt(GOLD_BALANCE_KEY);
    }

    /// <summary>
    /// False, and nothing spent, when the balance is lower than amount.
    /// </summary>
    public static bool SpendGold(int amount)
    {
        int gold = GetGoldLeft();
        if (amount > gold)
        {
            return false;
        }
        SetGold(gold - amount);
        return true;
    }

    private static void SetGold(int gold)
    {
        PersistentStorage.SetInt(GOLD_BALANCE_KEY, gold);
        if (OnGoldChanged != null)
        {
            OnGoldChanged(gold);
        }
    }

    private static void HandleMarketPurchase(PurchasableVirtualItem item, string payload, Dictionary<string, string> extra)
    {
        SetGold(GetGoldLeft() + storeAssets.GetGoldAmount(item.ItemId));
    }
}
