/*
 * Reads the player's pending Facebook app requests and turns them into Request objects, and asks
 * for, sends and accepts items through the social network. Asking and sending report their outcome
 * through a pair of one-shot handlers attached to the network's completed and failed events;
 * whichever fires first detaches both and calls the caller back. Accepting ends by deleting each
 * request with a Graph API DELETE, and the caller hears once all deletes have answered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NorneRel.Social.Facebook;

/// <summary>
/// Items asked for and sent between friends as Facebook app requests. An item type travels as the
/// request object id that CYROTOConfig lists under the type's name. While nobody is logged in there
/// are no requests, and asking or answering fails.
/// </summary>
public class RequestCenter
{
    private FacebookSocialNetwork network;

    public RequestCenter(FacebookSocialNetwork network)
    {
        this.network = network;
    }

    /// <summary>
    /// The pending requests that carry a known item.
    /// </summary>
    public void GetMessage(Action<List<Request>> onComplete)
    {
        // A response with an error is reported as an empty list, the same as having no requests.
        FB.API("v2.0/me/apprequests", Facebook.HttpMethod.GET, result =>
        {
            onComplete(string.IsNullOrEmpty(result.Error) ? ParseRequests(result.Text) : new List<Request>());
        });
    }

    public void GetMessageCount(Action<int> onComplete)
    {
        GetMessage(requests => onComplete(requests.Count));
    }

    /// <summary>
    /// Asks friends the player picks for one item.
    /// </summary>
    public void AskFromFriend(Request.ItemType itemType, Action<bool> onComplete)
    {
        // Both handlers are declared as null first so each lambda can detach the other as well as
        // itself; the caller is called back only once, by whichever event fires first.
        Action<FacebookRequestResult, string> completed = null;
        Action<string> failed = null;
        completed = (result, itemId) =>
        {
            network.AskItemCompleted -= completed;
            network.AskItemFailed -= failed;
            onComplete(true);
        };
        failed = itemId =>
        {
            network.AskItemCompleted -= completed;
            network.AskItemFailed -= failed;
            onComplete(false);
        };
        network.AskItemCompleted += completed;
        network.AskItemFailed += failed;
        network.AskItem("Could you send me a " + itemType + "?", "Ask friends for a " + itemType, GetItemId(itemType));
    }

    /// <summary>
    /// Sends the asked items to the friends who asked, then removes their requests.
    /// </summary>
    public void AcceptAskRequest(List<Request> requests, Action<bool> onComplete)
    {
        // The first request's item type stands for the whole list, so the list must not be empty
        // and should hold a single item type.
        Request.ItemType itemType = requests[0].itemType;
        // A friend who asked several times gets one item: requests from A, A and B send to A and
        // B, yet all three requests are deleted afterwards.
        List<string> askers = new List<string>();
        foreach (Request request in requests)
        {
            if (!askers.Contains(request.fromSocialId))
            {
                askers.Add(request.fromSocialId);
            }
        }

        Action<FacebookRequestResult, string> completed = null;
        Action<string> failed = null;
        completed = (result, itemId) =>
        {
            network.SendItemCompleted -= completed;
            network.SendItemFailed -= failed;
            // Requests are deleted only after the send has completed, and the caller's result then
            // comes from the deletes.
            DeleteRequests(requests, onComplete);
        };
        failed = itemId =>
        {
            network.SendItemCompleted -= completed;
            network.SendItemFailed -= failed;
            onComplete(false);
        };
        network.SendItemCompleted += completed;
        network.SendItemFailed += failed;
        network.SendItem("Here is a " + itemType + " for you!", askers.ToArray(), "Send a " + itemType, GetItemId(itemType));
    }

    /// <summary>
    /// Takes the sent items: their requests are removed, and the caller gives the items.
    /// </summary>
    public void AcceptSendRequest(List<Request> requests, Action<bool> onComplete)
    {
        DeleteRequests(requests, onComplete);
    }

    private void DeleteRequests(List<Request> requests, Action<bool> onComplete)
    {
        // Each DELETE callback counts down, and the last one to answer reports true only if no
        // delete returned an error. With an empty list no call is made and onComplete is never
        // invoked.
        int left = requests.Count;
        bool allDeleted = true;
        foreach (Request request in requests)
        {
            FB.API(request.requestId, Facebook.HttpMethod.DELETE, result =>
            {
                allDeleted &= string.IsNullOrEmpty(result.Error);
                if (--left == 0)
                {
                    onComplete(allDeleted);
                }
            });
        }
    }

    /// <summary>
    /// Reads {"data":[{"id", "from":{"id"}, "action_type":"askfor"|"send", "object":{"id"}}]}.
    /// </summary>
    private List<Request> ParseRequests(string text)
    {
        List<Request> requests = new List<Request>();
        IDictionary response = Facebook.MiniJSON.Json.Deserialize(text) as IDictionary;
        // A body that is not a JSON object, or that has no "data" list, gives no requests.
        IList data = response == null ? null : response["data"] as IList;
        if (data == null)
        {
            return requests;
        }

        foreach (IDictionary item in data)
        {
            IDictionary from = item["from"] as IDictionary;
            IDictionary requestObject = item["object"] as IDictionary;
            string actionType = item["action_type"] as string;
            // Entries without a sender or object, or with any other action type, are skipped.
            if (from == null || requestObject == null || (actionType != "askfor" && actionType != "send"))
            {
                continue;
            }

            // A request is kept only when its object id equals the id configured for an item type;
            // requests for unknown objects are dropped.
            foreach (Request.ItemType itemType in Enum.GetValues(typeof(Request.ItemType)))
            {
                if (GetItemId(itemType) == requestObject["id"].ToString())
                {
                    requests.Add(new Request
                    {
                        requestId = item["id"].ToString(),
                        actionType = actionType == "askfor" ? Request.RequestActionType.Ask : Request.RequestActionType.Send,
                        itemType = itemType,
                        fromSocialId = from["id"].ToString()
                    });
                }
            }
        }
        return requests;
    }

    private static string GetItemId(Request.ItemType itemType)
    {
        // The enum name is the config key, so Heart is looked up under "Heart".
        return CYROTOConfig.inst.GetItemIdByKey(itemType.ToString());
    }
}
