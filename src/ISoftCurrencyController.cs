using System;

/// <summary>
/// The player's beans (soft currency).
/// </summary>
public interface ISoftCurrencyController
{
	/// <summary>
	/// Raised with the new count after every change.
	/// </summary>
	event Action<int> OnSoftCurrencyChanged;

	int GetSoftCurrencyCount();

	/// <summary>
	/// Adds beans bought (a negative amount takes beans away); false, and no change, when that
	/// would leave fewer than none.
	/// </summary>
	bool Purchase(int amount);

	/// <summary>
	/// Takes beans away; nothing is taken when there are fewer.
	/// </summary>
	void Spend(int amount);

	void Reward(int amount);

	/// <summary>
	/// Reads the stored count again (after a login).
	/// </summary>
	void Reload();
}
