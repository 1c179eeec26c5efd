/*
 * Sends HTTP requests for the game backend as Unity coroutines started on the engine MonoBehaviour
 * given to Init, so Init must run before any request. createWWW2 adds game id, token, version,
 * platform and optional Authorization headers to each request. The request is then polled once per
 * frame until it is done or the timeout passes, and the outcome becomes a BackendResult for the
 * caller's callback. RequestStarted and RequestStopped bracket every request that was built, and a
 * separate synchronous check opens a configured URL to report connectivity.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using System.Net;

namespace NorneRel {
    public class BackendHandler : IBackendHandler {

        public event RequestNotification RequestStarted;
        public event RequestNotification RequestStopped;

        /// <summary>
        /// When set, SendBackendRequest rewrites every ".com" in the URL so the request goes to a
        /// different host.
        /// </summary>
        public bool SimulateFailure {get {return simulateFailure;} set {simulateFailure = value;}}
        private bool simulateFailure;

        // Dependencies
        private MonoBehaviour engine;

        // State
        private string userId;
        private string userItemId;
        private string accessToken;
        private string gameId;                               // HTTP API Header
        private string gameToken;                            // HTTP API Header
        private string gameVersion;                          // HTTP API Header
        /// <summary>
        /// Seconds; compared against the running sum of frame times in SendBackendRequest.
        /// </summary>
        private float timeout;

        //
        // Public
        //

        public BackendHandler() {
        }

        /// <summary>
        /// gameId must be non-null because it is lowercased. The optional values default to null,
        /// which leaves out the Authorization header and fills URL templates with no user id.
        /// </summary>
        public void Init(MonoBehaviour engine, string gameId, string gameToken, string gameVersion, string userId=null, string userItemId=null, string accessToken=null, float timeout=20.0f) {
            this.userId = userId;
            this.userItemId = userItemId;
            this.accessToken = accessToken;
            this.engine = engine;
            this.timeout = timeout;
            this.gameId = gameId.ToLower();
            this.gameToken = gameToken;
            this.gameVersion = gameVersion;
        }

        public void MakeBackendRequest(string url, BackendCallback callback) {
            engine.StartCoroutine(SendBackendRequest(url, callback, null, IWWW2_HttpMethod.AUTO));
        }

        public void MakeBackendRequest(string url, BackendCallback callback, string body, IWWW2_HttpMethod httpMethod = IWWW2_HttpMethod.AUTO) {
            engine.StartCoroutine(SendBackendRequest(url, callback, body, httpMethod));
        }

        public void MakeBackendRequest(string url, BackendCallback callback, IJsonSerializable body, IWWW2_HttpMethod httpMethod = IWWW2_HttpMethod.AUTO, Hashtable customHeaders = null) {
            // A null body object sends no payload; otherwise its ToJson text becomes the payload.
            engine.StartCoroutine(SendBackendRequest(url, callback, body != null? body.ToJson() : null, httpMethod, customHeaders));
        }

        /// <summary>
        /// Blocks the calling thread while it opens the check URL; any exception, including the
        /// request timeout set below, counts as no connectivity.
        /// </summary>
        public bool HasInternetConnectivity() {
            try {
                using (WebClientInternetCheck client = new WebClientInternetCheck()) {
                    using (client.OpenRead(CYROTOConfig.inst.InternetCheckURL)) {
                        return true;
                    }
                }
            } catch {
                return false;
            }
        }

        public class WebClientInternetCheck : WebClient {

            public WebClientInternetCheck() : base() { }

            protected override WebRequest GetWebRequest(Uri address) {
                var objWebRequest = base.GetWebRequest(address);
                // Milliseconds, so each check gives up after 2.5 seconds.
                objWebRequest.Timeout = 2500;
                return objWebRequest;
            }
        }

        //
        // Private
        //
        IEnumerator SendBackendRequest(string url, BackendCallback callback, string body, IWWW2_HttpMethod httpMethod, Hashtable customHeaders = null) {
            if (simulateFailure) {
                url = url.Replace(".com", "pooblimau.com");
            }
            var timeElapsed = 0.0f;

            IWWW2 www = null;
            BackendResult result = new BackendResult();
            try{
                // A null or empty body gives no payload, which also leaves the content type unset
                // in createWWW2.
                var uploadData = body != null && body.Length > 0 ? Encoding.UTF8.GetBytes(body) : null;
                www = createWWW2(url, uploadData, httpMethod, customHeaders);
            } catch (FormatException e){
                result.Success = false;
                result.Body = e.Message;
                Debug.LogException(e);
                if (callback != null) {
                    callback(result);
                }
                yield break;
            }
            

            if (Debug.isDebugBuild) {
                var debugString = string.Empty;
                debugString += "url " + www.Url + " ";
                foreach (var header in www.Headers) {
                    // Secret header values are masked before logging.
                    var headerValue = (header.Key == "Authorization" || header.Key == "X-Game-Token") ? "***" : header.Value;
                    debugString += header.Key + ":" + headerValue + " ";
                }
                debugString += "body: " + body;
                Debug.Log(debugString);
            }

            if (RequestStarted != null) {
                RequestStarted(www.Url, www.HTTPMethod);
            }

            www.Execute();

            // With the default 20 s timeout at 60 frames per second, this waits about 1200 frames
            // before giving up.
            while( (!www.IsDone) && (timeElapsed < timeout) ) {
                timeElapsed += Time.deltaTime;
                yield return null;
            }

            //This means the www returned and we really have an answer from the server
            if(www.IsDone) {
                result.StatusCode = www.StatusCode;
                // Success needs no error, a non-empty body and status 200 or 201; a 204, or a 200
                // with an empty body, counts as failure.
                if (string.IsNullOrEmpty(www.Error) && !string.IsNullOrEmpty(www.Text) && ((result.StatusCode == HttpStatusCode.OK) || (result.StatusCode == HttpStatusCode.Created))) {
                    result.Success = true;
                    result.Body = www.Text;
                }else{
                    // A 401 triggers CYROTO.Relogin, and the callback below is then skipped for
                    // this request.
                    if (isReloginNeeded(www)) {
                        CYROTO.Relogin();
                    }
                    result.Success = false;
                    result.Body = string.IsNullOrEmpty(www.Text)? www.Error : www.Text;
                    Debug.LogError("Failed to load " + url + " ERROR:" + www.Error + " BODY:" + www.Text + " HTTPMethod: " + www.HTTPMethod);
                }
            }else {
                // On timeout the status becomes RequestTimeout and no body is assigned.
                result.StatusCode = HttpStatusCode.RequestTimeout;
                result.Success = false;
            }

            // Every request that started stops here: answered, failed or timed out.
            if (RequestStopped != null) {
                RequestStopped(www.Url, www.HTTPMethod);
            }

            if(callback != null && !isReloginNeeded(www)){
                callback(result);
            }
        }

        /// <summary>
        /// Public and virtual so a subclass can supply its own IWWW2. Hashtable.Add throws on a
        /// duplicate key, so custom headers must not reuse X-Game-Id, X-Game-Token, X-Game-Version,
        /// X-Game-Platform or Authorization.
        /// </summary>
        public virtual IWWW2 createWWW2(string url, byte[] payload, IWWW2_HttpMethod httpMethod, Hashtable customHeaders = null) {
            url = addUserIdToUrl(url);
            Hashtable headers = new Hashtable();
            if (!string.IsNullOrEmpty(gameId)) {
                headers.Add("X-Game-Id", gameId);
            }
            if (!string.IsNullOrEmpty(gameToken)) {
                headers.Add("X-Game-Token", gameToken);
            }
            if (!string.IsNullOrEmpty(gameVersion)) {
                headers.Add("X-Game-Version", gameVersion);
            }

            if (customHeaders != null) {
                foreach (DictionaryEntry entry in customHeaders) {
                    headers.Add(entry.Key.ToString(), entry.Value.ToString());
                }
            }

            headers.Add("X-Game-Platform", "google_play");

            var contentType = payload == null ? null : "application/json";
            if (!string.IsNullOrEmpty(accessToken)) {
                // The access token is sent with a "token " prefix, for example "token abc".
                var bearer = "token " + accessToken;
                headers.Add("Authorization", bearer);
            }

			return new WWWData(url, payload, headers, httpMethod, contentType);
        }

        public string GetUserID() {
            return userId;
        }

        public string GetUserItemID() {
            return userItemId;
        }

        /// <summary>
        /// A request still in flight (a timeout) never counts as needing relogin; only a finished
        /// 401 does.
        /// </summary>
        bool isReloginNeeded(IWWW2 www) {
            if (!www.IsDone) {
                return false;
            }
            return www.StatusCode == HttpStatusCode.Unauthorized;
        }

        /// <summary>
        /// Replaces every "{0}" with the stored user id; a null user id replaces it with nothing.
        /// </summary>
        string addUserIdToUrl(string url) {
            if (url.Contains("{0}")) {
                url = url.Replace("{0}", userId);
            }
            return url;
        }
    }
}
