using NorneRel;
using NorneRel.Data;

/// <summary>
/// Holds the player's items (hearts) once Initialize has run (after the data center is ready).
/// </summary>
public class UserItemHandler
{
	private static UserItemHandler instance;

	/// <summary>
	/// Null until Initialize.
	/// </summary>
	public UserItemController Controller { get; private set; }

	public static UserItemHandler GetInstance()
	{
		if (instance == null)
		{
			instance = new UserItemHandler();
		}
		return instance;
	}

	public void Initialize()
	{
		Controller = new UserItemController(Services.GetService<IDataCenter>());
	}
}
