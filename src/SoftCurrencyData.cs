/// <summary>
/// The player's beans.
/// </summary>
public class SoftCurrencyData : IUserData
{
	public int Amount;

	public void GenerateDefaultData()
	{
		Amount = 0;
	}
}
