using System;
using NorneRel;
using NorneRel.Purchase;
using NorneRel.Purchase.Soomla;

/// <summary>
/// The player's gold: bought as the packs of FCStoreAssets through the purchase manager over the
/// Soomla purchase system, spent in the game, and kept on the device. Online, each paid pack's
/// receipt is verified by the game server. Not static, so CYROTO.GoldStore can stand for it.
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
    private static SoomlaPurchaseSystem purchaseSystem;
    private static IPurchaseManager purchaseManager;
    private static PurchaseVerificationBatcher verificationBatcher;
    private static IPurchaseVerifier purchaseVerifier;
    private static bool storeReady;
    private static string pendingItemKey;
    private static Action<int> pendingDone;

    /// <summary>
    /// Sets the store up with these assets; from then on every paid pack adds its gold. The store
    /// is set up once a run of the app: a later start in the same process (as the tests start the
    /// game again) keeps it, since what subscribed to the store's static events stays subscribed.
    /// </summary>
    public static FCStoreAssets StoreAssets
    {
        set
        {
            storeAssets = value;
            if (purchaseManager != null)
            {
                return;
            }
            verificationBatcher = new PurchaseVerificationBatcher();
            purchaseVerifier = new GooglePlayVerification(verificationBatcher);
            purchaseSystem = new SoomlaPurchaseSystem();
            purchaseManager = new PurchaseManager();
            purchaseManager.InitComplete += () => storeReady = true;
            purchaseManager.InitFailed += () => storeReady = false;
            purchaseManager.PurchaseComplete += HandlePurchaseComplete;
            purchaseManager.PurchaseFailed += productId => FinishPurchase(0);
            purchaseManager.Init(purchaseSystem, value.Items);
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

    /// <summary>
    /// With the account's backend handler (online), paid purchases are queued for the account and
    /// their receipts sent to the game server, with what an earlier run could not send; with none
    /// (offline) nothing is verified.
    /// </summary>
    public static void StartPurchaseVerification(IBackendHandler backendHandler)
    {
        if (backendHandler != null)
        {
            verificationBatcher.Init(backendHandler);
        }
        purchaseSystem.SetPurchaseVerifier(backendHandler == null ? null : purchaseVerifier);
    }

    /// <summary>
    /// Buys a pack: done gets the gold it added once the store reports it paid, 0 when the buy is
    /// cancelled or fails. Returns false, calling nothing, when the store could not be set up (it
    /// could not be reached) or does not sell the pack.
    /// </summary>
    public static bool Purchase(string itemKey, Action<int> done)
    {
        if (!storeReady || storeAssets.GetGoldAmount(itemKey) == 0)
        {
            return false;
        }
        pendingItemKey = itemKey;
        pendingDone = done;
        purchaseManager.PurchaseItem(itemKey);
        return true;
    }

    /// <summary>
    /// The pack's price as the store states it; null while the store is not set up.
    /// </summary>
    public static string GetProductPrice(string itemKey)
    {
        return storeReady ? purchaseManager.GetProductPrice(itemKey) : null;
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

    private static void HandlePurchaseComplete(string productId)
    {
        int amount = storeAssets.GetGoldAmount(productId);
        SetGold(GetGoldLeft() + amount);
        if (productId == pendingItemKey)
        {
            FinishPurchase(amount);
        }
    }

    private static void FinishPurchase(int amount)
    {
        Action<int> done = pendingDone;
        pendingDone = null;
        pendingItemKey = null;
        if (done != null)
        {
            done(amount);
        }
    }
}
