/*
 * Hands out one shared settings object. On first use it loads the Resources asset, or falls back
 * to a fresh instance with the field defaults. GetURL then looks up a server's address in the
 * endpoint list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NorneRel
{
    /// <summary>
    /// NorneRel's settings, read from Resources/ServicesConfig when that asset exists; otherwise the
    /// field defaults below apply.
    /// </summary>
    public class ServicesConfig : ScriptableObject
    {
        private static ServicesConfig _inst;

        [Tooltip("Seconds between automatic pushes of queued data operations; 0 disables them")]
        public int AutoPushInterval = 30;

        [Tooltip("Game name used in the Passport paths")]
        public string GameName = "farmcubes";

        public List<ServicesConfigData.Endpoint> Endpoints;

        public static ServicesConfig inst
        {
            get
            {
                if (_inst == null)
                {
                    _inst = Resources.Load("ServicesConfig") as ServicesConfig;
                    if (_inst == null)
                    {
                        _inst = ScriptableObject.CreateInstance<ServicesConfig>();
                    }
                    // An asset with a missing or empty list also gets the default list, which
                    // holds an entry for each Server value.
                    if (_inst.Endpoints == null || _inst.Endpoints.Count == 0)
                    {
                        _inst.Endpoints = ServicesConfigData.GenerateDefaultEndpoints();
                    }
                }

                return _inst;
            }
        }

        public string GetURL(ServicesConfigData.Server server)
        {
            // Find returns null for a server that is not in the list, so reading address then
            // throws.
            return Endpoints.Find(e => e.server == server).address;
        }
    }
}
