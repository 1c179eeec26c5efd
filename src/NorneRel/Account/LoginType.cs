namespace NorneRel.Account
{
    /// <summary>
    /// How the account last logged in to the game server; Offline until a login succeeds.
    /// </summary>
    public enum LoginType
    {
        Offline,
        OnlineDevice,
        OnlineSocial
    }
}
