// Stand-in for Unity's WWW: the request starts in the constructor and runs in the background;
// isDone turns true when it has finished. file:// URLs read the file; http(s) go out over HttpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : YieldInstruction
    {
        static readonly HttpClient client = new HttpClient();
        static int pending;
        readonly Task task;
        string responseText;
        string requestError;

        /// <summary>Requests still running, for the player loop.</summary>
        internal static int Pending { get { return pending; } }

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Interlocked.Increment(ref pending);
            task = Task.Run(async () =>
            {
                try
                {
                    if (url.StartsWith("file://")) responseText = File.ReadAllText(new Uri(url).LocalPath);
                    else
                    {
                        var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                        if (postData != null) request.Content = new ByteArrayContent(postData);
                        if (headers != null)
                            foreach (var header in headers)
                                if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                                    request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        HttpResponseMessage response = await client.SendAsync(request);
                        responseText = await response.Content.ReadAsStringAsync();
                        if (!response.IsSuccessStatusCode) requestError = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    requestError = e.Message;
                }
                finally
                {
                    Interlocked.Decrement(ref pending);
                }
            });
        }

        public string url { get; private set; }
        public bool isDone { get { return task.IsCompleted; } }
        public string error { get { return isDone ? requestError : null; } }
        public string text { get { return isDone ? responseText ?? "" : ""; } }

        /// <summary>Pictures are not decoded: a blank texture stands in for the downloaded one.</summary>
        public Texture2D texture { get { return new Texture2D(1, 1); } }

        internal override bool keepWaiting { get { return !isDone; } }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }
}
