using System.IO;
using System.Xml.Serialization;

/// <summary>
/// XmlSerializer in one call each way.
/// </summary>
public static class XML
{
    public static string SerializeObject(object data)
    {
        using (StringWriter writer = new StringWriter())
        {
            new XmlSerializer(data.GetType()).Serialize(writer, data);
            return writer.ToString();
        }
    }

    /// <summary>
    /// default(T) for empty text, as a missing file reads.
    /// </summary>
    public static T DeserializeObject<T>(string xml)
    {
        if (string.IsNullOrEmpty(xml))
        {
            return default(T);
        }
        using (StringReader reader = new StringReader(xml))
        {
            return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }
    }
}
