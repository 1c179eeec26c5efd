/*
 * Read-only item data: name, quantity, ItemKey, IAPKey, default price, and whether the item is
 * consumable.
 */
namespace NorneRel.Purchase
{
	public interface IItemData
	{
	
		string Name { get; }
		int Quantity { get; }
		string ItemKey { get; }
		string IAPKey { get; }
		double DefaultPrice { get; }
		bool IsConsumable { get; }
	
	}
}
