using System;
using System.Collections.Generic;

namespace NorneRel
{
    /// <summary>
    /// Value types of ServicesConfig: NorneRel's own servers and their addresses.
    /// </summary>
    public class ServicesConfigData
    {
        public enum Server
        {
            Passport,
            Leaderboards
        }

        [Serializable]
        public class Endpoint
        {
            public Server server;
            public string address;
        }

        /// <summary>
        /// One local address per server; a ServicesConfig asset points them at real servers.
        /// </summary>
        public static List<Endpoint> GenerateDefaultEndpoints()
        {
            return new List<Endpoint>
            {
                new Endpoint { server = Server.Passport, address = "http://localhost/passport" },
                new Endpoint { server = Server.Leaderboards, address = "http://localhost/leaderboards" }
            };
        }
    }
}
