using System.Reflection;
using NorneRel;

namespace FarmCubesHost
{
    /// <summary>
    /// The host's --online switch: the game's server stand-in (stubs/Backend) on a free local port,
    /// with the config's Game endpoint and connectivity check, and the services' Passport and
    /// Leaderboards endpoints, pointed at it. Without it the check has no address to open, so the
    /// game runs offline and calls no outside address.
    /// </summary>
    public static class Online
    {
        static BackendServer server;

        /// <summary>Starts a new stand-in, in place of one that runs, and points the game at it.</summary>
        public static BackendServer Start()
        {
            Offline();
            server = new BackendServer();
            CYROTOConfig config = CYROTOConfig.inst;
            config.Endpoints.RemoveAll(endpoint => endpoint.server == CYROTOConfigData.Server.Game);
            config.Endpoints.Add(new CYROTOConfigData.Endpoint { server = CYROTOConfigData.Server.Game, address = server.Address });
            // GetURL keeps the addresses it has looked up (a player's config is set before it
            // starts); it looks the Game endpoint up again.
            typeof(CYROTOConfig).GetField("cachedEndpoints", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(config, null);
            config.InternetCheckURL = server.Address;
            // The services' servers, Passport and Leaderboards, are the stand-in too.
            ServicesConfig.inst.Endpoints.ForEach(endpoint => endpoint.address = server.Address);
            return server;
        }

        /// <summary>Stops the stand-in if one runs; the game starts offline from then on. Profile
        /// pictures come from the Facebook stand-in's graph, on or offline.</summary>
        public static void Offline()
        {
            if (server != null) server.Stop();
            server = null;
            CYROTOConfig.inst.InternetCheckURL = string.Empty;
            CYROTOConfig.inst.FacebookPictureURL = SocialGraph.PictureUrl + "?id={0}&size={1}";
        }
    }
}
