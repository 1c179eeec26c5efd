using System.Collections.Generic;
using System.Net;

namespace NorneRel
{
    /// <summary>
    /// One HTTP exchange: built with its request, sent by Execute, then polled through IsDone.
    /// </summary>
    public interface IWWW2
    {
        string Url { get; }

        IWWW2_HttpMethod HTTPMethod { get; }

        IDictionary<string, string> Headers { get; }

        void Execute();

        bool IsDone { get; }

        /// <summary>
        /// Meaningful once IsDone is true.
        /// </summary>
        HttpStatusCode StatusCode { get; }

        string Error { get; }

        string Text { get; }
    }
}
