/// <summary>
/// Data kept through ILocalStorage; GenerateDefaultData fills a fresh instance when nothing is
/// stored yet.
/// </summary>
public interface IUserData
{
    void GenerateDefaultData();
}
