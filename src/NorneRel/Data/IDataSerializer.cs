using System;

namespace NorneRel.Data
{
    /// <summary>
    /// Turns data to text and back; DataSerializer hands out the one in use.
    /// </summary>
    public interface IDataSerializer
    {
        string Serialize(object data);

        object Deserialize(string dataString);

        object Deserialize(string dataString, Type type);

        T Deserialize<T>(string dataString);
    }
}
