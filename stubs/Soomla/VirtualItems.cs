// Stand-in for Soomla Store's economy model (namespace Soomla.Store): the virtual items a game
// declares in its IStoreAssets, and the market way of buying them with its MarketItem.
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

    public abstract class VirtualItem
    {
        public string ID;

        /// <summary>
        /// The name and description are dropped in this stub. Soomla keeps them on the item as Name
        /// and Description.
        /// </summary>
        protected VirtualItem(string name, string description, string itemId)
        {
            ID = itemId;
        }

        public string ItemId { get { return ID; } }
    }

    public class VirtualCurrency : VirtualItem
    {
        public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId) { }
    }

    public abstract class PurchasableVirtualItem : VirtualItem
    {
        protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId)
        {
            PurchaseType = purchaseType;
        }

        public PurchaseType PurchaseType { get; private set; }
    }

    public class VirtualCurrencyPack : PurchasableVirtualItem
    {
        /// <summary>
        /// The currency amount and currency item id are ignored in this stub, unlike Soomla, which
        /// keeps them as CurrencyAmount and CurrencyItemId.
        /// </summary>
        public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType) { }
    }

    public abstract class VirtualGood : PurchasableVirtualItem
    {
        protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
    }

    public class LifetimeVG : VirtualGood
    {
        public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
    }

    public class VirtualCategory { }

    public abstract class PurchaseType { }

    public class PurchaseWithMarket : PurchaseType
    {
        public PurchaseWithMarket(string productId, double price)
        {
            MarketItem = new MarketItem(productId, price);
        }

        public MarketItem MarketItem { get; private set; }
    }

    /// <summary>A product in the platform's store. Its price text is known once the market items
    /// are refreshed.</summary>
    public class MarketItem
    {
        public MarketItem(string productId, double price)
        {
            ProductId = productId;
            Price = price;
        }

        public string ProductId { get; private set; }

        public double Price { get; private set; }

        public string MarketPriceAndCurrency { get; internal set; }
    }
}
