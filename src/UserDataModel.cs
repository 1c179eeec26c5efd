using NorneRel.Data;

/// <summary>
/// Model for the game's own player data classes: the default data is whatever the class itself
/// generates.
/// </summary>
public class UserDataModel<T> : DataModelAbstract<T> where T : IUserData, new()
{
	public override void GenerateDefaultData()
	{
		this.Data = new T();
		this.Data.GenerateDefaultData();
	}
}
