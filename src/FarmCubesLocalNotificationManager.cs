/// <summary>
/// The game's local notifications: reminders after 2, 24, 48, 72 and 168 hours away, and one
/// when the hearts are full again.
/// </summary>
public class FarmCubesLocalNotificationManager : LocalNotificationManager
{
	private static FarmCubesLocalNotificationManager instance;

	/// <summary>
	/// Made with new on first access rather than found in a scene; every later access returns that
	/// same object.
	/// </summary>
	public static FarmCubesLocalNotificationManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new FarmCubesLocalNotificationManager();
			}
			return instance;
		}
	}

	protected override string getTextForInterval(int hours)
	{
		// Any hours other than 2, 24, 48 and 72 get the default text, so the 168-hour reminder, or
		// any other interval, needs no case of its own.
		switch (hours)
		{
			case 2:
				return "Your animals are waiting for you on the farm!";
			case 24:
				return "The farm misses you! Come back and play a level.";
			case 48:
				return "The crops are ready and the animals are hungry. Come back to the farm!";
			case 72:
				return "New farm tasks are waiting for you!";
			default:
				return "It has been a while! Your farm needs you.";
		}
	}

	protected override string getTextForHeartFull()
	{
		return "Your hearts are full! Come back and play.";
	}

	protected override string getTextAction()
	{
		return "Play";
	}

	protected override string getTextTitle()
	{
		return "Farm Cubes";
	}
}
