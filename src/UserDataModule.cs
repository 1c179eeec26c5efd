using NorneRel.Data;

/// <summary>
/// Data center module for one of the game's player data classes (progress, items, beans, bean
/// rewards). It is kept locally and on the server, under the name of the data class; merges keep
/// the furthest progress, and what is spent or claimed as the device has it (UserDataMerger).
/// </summary>
public class UserDataModule<T> : DataModuleAbstract<T> where T : IUserData, new()
{
	/// <summary>
	/// Loads at once (the base constructor does); Data is the default data when nothing is stored.
	/// </summary>
	public UserDataModule(IDataCenter dataCenter) : base(dataCenter, new UserDataModel<T>(), new UserDataMerger<T>(), SyncMode.BOTH)
	{
	}

	public override string GetID()
	{
		return typeof(T).Name;
	}
}
