/*
 * Declares a store that maps string keys to string values, with Add, Get, Set and Contains, key
 * listing, bulk Deserialize from a dictionary, and Dispose.
 */
using System.Collections.Generic;

namespace NorneRel.Data
{
    public interface IKeyValueStorage
    {
        void Dispose();

        bool Add(string key, string value);

        string Get(string key);

        bool Set(string key, string value);

        bool Contains(string key);

        bool Deserialize(Dictionary<string, string> data);

        IEnumerable<string> GetKeys();
    }
}
