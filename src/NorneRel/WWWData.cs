using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;

namespace NorneRel
{
    /// <summary>
    /// IWWW2 over Unity's WWW. WWW sends GET without post data and POST with it, so a GET drops the
    /// payload and a POST without one sends an empty body.
    /// </summary>
    public class WWWData : IWWW2
    {
        private byte[] payload;
        private WWW www;
        private int executedFrame;

        public WWWData(string url, byte[] payload, Hashtable headers, IWWW2_HttpMethod method, string contentType)
        {
            Url = url;
            HTTPMethod = method;
            Headers = new Dictionary<string, string>();
            if (headers != null)
            {
                foreach (DictionaryEntry entry in headers)
                {
                    Headers[entry.Key.ToString()] = entry.Value.ToString();
                }
            }
            if (!string.IsNullOrEmpty(contentType))
            {
                Headers["Content-Type"] = contentType;
            }

            if (method == IWWW2_HttpMethod.GET)
            {
                this.payload = null;
            }
            else if (method == IWWW2_HttpMethod.POST && payload == null)
            {
                this.payload = new byte[0];
            }
            else
            {
                this.payload = payload;
            }
        }

        public string Url { get; private set; }

        public IWWW2_HttpMethod HTTPMethod { get; private set; }

        public IDictionary<string, string> Headers { get; private set; }

        public void Execute()
        {
            executedFrame = Time.frameCount;
            www = new WWW(Url, payload, new Dictionary<string, string>(Headers));
        }

        /// <summary>
        /// Never true on the frame of Execute, so the caller has that frame to attach its handlers.
        /// </summary>
        public bool IsDone
        {
            get { return www != null && Time.frameCount > executedFrame && www.isDone; }
        }

        /// <summary>
        /// WWW reports no status line: a request without error counts as 200, an HTTP error gives the
        /// code its error text starts with ("404 Not Found"), and a request that got no answer gives 0.
        /// </summary>
        public HttpStatusCode StatusCode
        {
            get
            {
                if (!IsDone)
                {
                    return 0;
                }
                if (string.IsNullOrEmpty(www.error))
                {
                    return HttpStatusCode.OK;
                }
                int code;
                string[] parts = www.error.Split(' ');
                return int.TryParse(parts[0], out code) ? (HttpStatusCode)code : 0;
            }
        }

        public string Error
        {
            get { return IsDone ? www.error : null; }
        }

        public string Text
        {
            get { return IsDone ? www.text : string.Empty; }
        }
    }
}
