using System;
using NorneRel.Data;

/// <summary>
/// The player's beans, kept in the data center.
/// </summary>
public class SoftCurrencyController : ISoftCurrencyController
{
	private UserDataModule<SoftCurrencyData> softCurrency;

	public event Action<int> OnSoftCurrencyChanged;

	public SoftCurrencyController(IDataCenter dataCenter)
	{
		this.softCurrency = new UserDataModule<SoftCurrencyData>(dataCenter);
	}

	public int GetSoftCurrencyCount()
	{
		return softCurrency.Data.Amount;
	}

	public bool Purchase(int amount)
	{
		return change(amount);
	}

	public void Spend(int amount)
	{
		change(-amount);
	}

	public void Reward(int amount)
	{
		change(amount);
	}

	public void Reload()
	{
		softCurrency.Load();
		raiseChanged();
	}

	/// <summary>
	/// The count never goes below zero: such a change is refused.
	/// </summary>
	private bool change(int amount)
	{
		if (GetSoftCurrencyCount() + amount < 0)
		{
			return false;
		}

		softCurrency.Data.Amount += amount;
		softCurrency.Save();
		raiseChanged();
		return true;
	}

	private void raiseChanged()
	{
		if (OnSoftCurrencyChanged != null)
		{
			OnSoftCurrencyChanged(GetSoftCurrencyCount());
		}
	}
}
