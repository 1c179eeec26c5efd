/*
 * Holds the client name, version and URL, preset to fixed values by the constructor and changeable
 * afterwards.
 */
namespace Mindscape.Raygun4Unity.Messages
{
  public class RaygunClientMessage
  {
    public RaygunClientMessage()
    {
      Name = "Raygun4Unity";
      Version = "0.2.0.0";
      ClientUrl = "https://github.com/MindscapeHQ/raygun4unity";
    }

    public string Name { get; set; }
    public string Version { get; set; }
    public string ClientUrl { get; set; }

  }
}
