/// <summary>
/// Endpoints of the game server, under the Game address of CYROTOConfig. "{0}" stands for the
/// user id, which BackendHandler fills in.
/// </summary>
public static class BackendURL
{
    static string GameServer
    {
        get { return CYROTOConfig.inst.GetURL(CYROTOConfigData.Server.Game); }
    }

    public static string LoginDeviceUrl
    {
        get { return GameServer + "/login/device"; }
    }

    public static string LoginFacebookUrl
    {
        get { return GameServer + "/login/facebook"; }
    }

    public static string PurchaseVerify
    {
        get { return GameServer + "/purchases/verify"; }
    }

    public static string AddDeviceToken
    {
        get { return GameServer + "/users/{0}/devices"; }
    }

    /// <summary>
    /// The user's key-value data: GET pulls it, POST sends operations.
    /// </summary>
    public static string UserData
    {
        get { return GameServer + "/users/{0}/data"; }
    }

    /// <summary>
    /// Gold spent in the game, reported by GoldSyncController.
    /// </summary>
    public static string GoldSpent
    {
        get { return GameServer + "/users/{0}/gold"; }
    }
}
