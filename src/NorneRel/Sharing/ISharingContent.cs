/*
 * Shares a piece of text; the url argument may be omitted.
 */
namespace NorneRel.Sharing
{
    public interface ISharingContent
    {
        void Share(string text, string url = "");
    }
}
