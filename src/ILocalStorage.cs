/// <summary>
/// Files of one folder under the user data path.
/// </summary>
public interface ILocalStorage
{
    /// <summary>
    /// Reads the JSON stored under key (an empty key uses the name of T). When the file is missing
    /// or cannot be read, returns a new T filled by GenerateDefaultData, never null. useTypeHints
    /// restores subclasses from their "__type" hints.
    /// </summary>
    T LoadUserData<T>(string key, bool useTypeHints = false) where T : IUserData, new();

    /// <summary>
    /// Writes data as JSON with "__type" hints under key (an empty key uses the name of T).
    /// </summary>
    bool SaveUserData<T>(T data, string key = "") where T : IUserData;

    bool SaveUserData(string data, string fileName);

    /// <summary>
    /// The stored text, or an empty string when the file is missing.
    /// </summary>
    string LoadData(string fileName);
}
