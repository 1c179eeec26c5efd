using System;
using System.Collections.Generic;

namespace NorneRel.Purchase
{
	/// <summary>
	/// The game's side of a purchase system: items are asked for by their ItemKey, which the manager
	/// turns into the store's IAPKey; the system's events are passed on as they come.
	/// </summary>
	public class PurchaseManager : IPurchaseManager
	{
		public event Action InitComplete;
		public event Action InitFailed;
		public event Action<string> PurchaseComplete;
		public event Action<string> PurchaseFailed;

		private IPurchaseSystem purchaseSystem;
		private Dictionary<string, IItemData> items = new Dictionary<string, IItemData>();

		public void Init(IPurchaseSystem purchaseSystem, IEnumerable<IItemData> itemDataList)
		{
			this.purchaseSystem = purchaseSystem;
			foreach (IItemData item in itemDataList)
			{
				items[item.ItemKey] = item;
			}
			purchaseSystem.InitComplete += () => { if (InitComplete != null) InitComplete(); };
			purchaseSystem.InitFailed += () => { if (InitFailed != null) InitFailed(); };
			purchaseSystem.PurchaseComplete += productId => { if (PurchaseComplete != null) PurchaseComplete(productId); };
			purchaseSystem.PurchaseFailed += productId => { if (PurchaseFailed != null) PurchaseFailed(productId); };
			purchaseSystem.Init(itemDataList);
		}

		public void PurchaseItem(string itemKey)
		{
			purchaseSystem.PurchaseItem(items[itemKey].IAPKey);
		}

		public string GetProductPrice(string itemKey)
		{
			return purchaseSystem.GetProductPrice(items[itemKey].IAPKey);
		}
	}
}
