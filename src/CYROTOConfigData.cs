using System;
using System.Collections.Generic;

/// <summary>
/// Value types of CYROTOConfig: the servers, the environments, and the endpoint list.
/// </summary>
public class CYROTOConfigData
{
    public enum Environment
    {
        Any,
        Staging,
        Production
    }

    public enum Server
    {
        Game,
        Asset
    }

    /// <summary>
    /// Equal when server, environment and address are equal, so Except can find missing ones.
    /// </summary>
    [Serializable]
    public class Endpoint
    {
        public Server server;
        public Environment environment;
        public string address;

        public override bool Equals(object obj)
        {
            Endpoint other = obj as Endpoint;
            return other != null && other.server == server && other.environment == environment && other.address == address;
        }

        public override int GetHashCode()
        {
            return ((int)server * 31 + (int)environment) * 31 + (address == null ? 0 : address.GetHashCode());
        }
    }

    /// <summary>
    /// One local address per server; a config asset points them at a real server.
    /// </summary>
    public static List<Endpoint> GenerateDefaultEndpoints()
    {
        return new List<Endpoint>
        {
            new Endpoint { server = Server.Game, environment = Environment.Any, address = "http://localhost/farmcubes" },
            new Endpoint { server = Server.Asset, environment = Environment.Any, address = "http://localhost/assets" }
        };
    }
}
