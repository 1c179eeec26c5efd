using JsonFx.Json;
using NorneRel;

/// <summary>
/// Reports what the player spent gold on to the game server (BackendURL.GoldSpent). Offline there
/// is no backend and nothing is sent.
/// </summary>
public class GoldSyncController
{
    public void reportBuyFullHearts()
    {
        Report("fullHearts", new string[0]);
    }

    public void reportBuyPermanentBooster(string itemDetails)
    {
        Report("permanentBooster", new[] { itemDetails });
    }

    public void reportBuyInGameBooster(string[] items)
    {
        Report("inGameBooster", items);
    }

    private void Report(string type, string[] items)
    {
        IBackendHandler backendHandler = Services.GetService<IBackendHandler>();
        if (backendHandler == null)
        {
            return;
        }

        backendHandler.MakeBackendRequest(BackendURL.GoldSpent, null, new GoldSpentBody { type = type, items = items }, IWWW2_HttpMethod.POST);
    }

    private class GoldSpentBody : IJsonSerializable
    {
        public string type;
        public string[] items;

        public string ToJson()
        {
            return JsonWriter.Serialize(this);
        }
    }
}
