/*
 * Concrete account manager whose record is PassportData, talking to a Passport service whose base
 * URL and game name come from ServicesConfig. Device login and social login post to the same login
 * URL and differ only in the request body: the device body may carry the stored account id, and
 * the social body carries the social helper's token. PassportLoginRequestBody.ToJson drops
 * whichever of these is null. The social id is read live from the social helper, while item id and
 * user name are always empty. GetUserData is a separate lookup that returns user entries for a
 * list of ids through its callback.
 */
namespace NorneRel.Account
{
    using System.Collections.Generic;
    using JsonFx.Json;
    using UnityEngine;

    public class PassportManager : BaseAccountManager<PassportData>
    {
        #region Public Overrides

        public PassportManager(MonoBehaviour engine, ISocialHelper socialHelper, ILocalStorage localStorage, IBackendHandler backendHandler, string[] extraPermissions = null) :
            base(engine, socialHelper, localStorage, backendHandler, extraPermissions)
        {
        }

        public override string AccountId
        {
            get
            {
                return accountData.AccountId;
            }
        }

        public override string SocialId
        {
            get
            {                
                // A null helper gives an empty id instead of an exception.
                if (socialHelper != null) {
                    return socialHelper.SocialUserId;
                } else {
                    return string.Empty;
                }
            }
        }

        public override string AccessToken
        {
            get
            {
                return accountData.AccessToken;
            }
        }

        public override string UserItemId
        {
            get
            {
                return string.Empty;
            }
        }

        public override string SocialUserName
        {
            get
            {
                return string.Empty;
            }
        }

        #endregion

        #region Protected Virtuals

        protected override bool HasAccount()
        {
            return !string.IsNullOrEmpty(accountData.AccountId) && accountData.AccountId != "NoId";
        }

        /// <summary>
        /// Any stored account makes this false; the base InitialisationPath still reaches token
        /// login through HasAccount when that account's social flag is set.
        /// </summary>
        protected override bool IsSocialLogin()
        {
            return socialHelper.IsSessionValid && accountData.IsSocialLogin && !HasAccount();
        }

        protected override bool IsDeviceLogin()
        {
            return HasAccount() && !accountData.IsSocialLogin;
        }

        /// <summary>
        /// Only id and access_token are read from the reply; IsSocialLogin records whether the
        /// social session is valid at this moment.
        /// </summary>
        protected override PassportData ConvertToAccountData(string jsonResult)
        {
            PassportLoginResult result = JsonReader.Deserialize<PassportLoginResult>(jsonResult);
            return new PassportData
            {
                AccountId = result.id,
                AccessToken = result.access_token,
                IsSocialLogin = socialHelper.IsSessionValid
            };
        }

        protected override IJsonSerializable GetDeviceRequestBody()
        {
            PassportLoginRequestBody jsonBody = new PassportLoginRequestBody();
            jsonBody.device = new PassportDeviceInfo();
            jsonBody.device.id = GetDeviceId();
            jsonBody.device.model = SystemInfo.deviceModel;
            // The stored id is sent only for a real account created by device login; for "NoId" or
            // a social record it is null and ToJson leaves it out. Example: id "abc" with
            // IsSocialLogin false sends "abc".
            jsonBody.id = accountData.AccountId.Equals("NoId") || accountData.IsSocialLogin ? null : accountData.AccountId;
            jsonBody.facebook_token = null;
            
            return jsonBody;
        }

        protected override IJsonSerializable GetSocialRequestBody()
        {
            PassportLoginRequestBody jsonBody = new PassportLoginRequestBody();
            jsonBody.device = new PassportDeviceInfo();
            jsonBody.device.id = GetDeviceId();
            jsonBody.device.model = SystemInfo.deviceModel;            
            // The social route never sends an account id, only the social token and the device
            // info.
            jsonBody.id = null;
            jsonBody.facebook_token = socialHelper.AccessToken;            
            return jsonBody;
        }

        protected override string GetDeviceLoginURL()
        {
            // Both routes build the same "<passport base>/<game name>/login" URL.
            return string.Format("{0}/{1}/login", ServicesConfig.inst.GetURL(ServicesConfigData.Server.Passport), ServicesConfig.inst.GameName);
        }

        protected override string GetSocialLoginURL()
        {
            return string.Format("{0}/{1}/login", ServicesConfig.inst.GetURL(ServicesConfigData.Server.Passport), ServicesConfig.inst.GameName);
        }

        #endregion

        #region Public Functions
        /// <summary>
        /// Sends a GET with the ids as a JSON body. The callback gets the users array only on
        /// success with at least one entry, and null on a failed request, on a reply without
        /// "users" or on an empty list; with a null callback the reply is dropped.
        /// </summary>
        public void GetUserData(string[] ids, System.Action<UserData[]> getUserDataCallback) {
            PassportGetUserRequest jsonBody = new PassportGetUserRequest();
            jsonBody.ids = ids;

            backendHandler.MakeBackendRequest(
                string.Format("{0}/{1}/users", ServicesConfig.inst.GetURL(ServicesConfigData.Server.Passport), ServicesConfig.inst.GameName),
                new BackendCallback(
                    delegate(BackendResult result)
                    {
                        if (result.Success)
                        {
                            PassportGetUserResult userResult = PassportGetUserResult.CreateFromJson(result.Body);
                            if (getUserDataCallback != null)
                            {                                
                                if (userResult != null && userResult.users.Length > 0) {
                                    getUserDataCallback.Invoke(userResult.users);
                                } else {
                                    getUserDataCallback.Invoke(null);
                                }   
                            }
                        }
                        else
                        {
                            Debug.Log("ERROR!!");
                            if (getUserDataCallback != null) {
                                getUserDataCallback.Invoke(null);
                            }
                        }
                    }
                ),
                jsonBody,
                IWWW2_HttpMethod.GET
            );
        }
        #endregion

        #region Internal Classes

        class PassportGetUserRequest : IJsonSerializable {
            public string[] ids = new string[0];

            public string ToJson()
            {
                return JsonWriter.Serialize(this);
            }
        }

        class PassportGetUserResult {
            public UserData[] users;

            /// <summary>
            /// Round-trips through JSON: the untyped value under "users" is written back to text
            /// and read again as UserData[]. Returns null when the reply does not parse to an
            /// object or lacks that key.
            /// </summary>
            public static PassportGetUserResult CreateFromJson(string data) {
                Dictionary<string, object> jsonList = JsonReader.Deserialize<Dictionary<string, object>>(data);
                if (jsonList != null && jsonList.ContainsKey("users")) {
                    string userJson = JsonWriter.Serialize(jsonList["users"]);
                    PassportGetUserResult info = new PassportGetUserResult();
                    info.users =  JsonReader.Deserialize<UserData[]>(userJson);
                    return info;
                }
                return null;
            }
        }
        public class UserData {
            public string id;
            public string facebook_id;
            public string facebook_name;
        }

        class PassportLoginResult
        {
            public string id;
            public string access_token;

            public static PassportLoginResult CreateFromJson(string data)
            {
                PassportLoginResult info = JsonReader.Deserialize<PassportLoginResult>(data);
                return info;
            }
        }

        class PassportLoginRequestBody : IJsonSerializable
        {
            public string id;
            public string facebook_token;
            public PassportDeviceInfo device;

            /// <summary>
            /// Serialises, parses back to a dictionary, removes id and facebook_token when they are
            /// null, then serialises again, so the server sees those keys only when they are set.
            /// Example: id null and token "t" give a body with only facebook_token and device.
            /// </summary>
            public string ToJson() {
                string json = JsonWriter.Serialize(this);
                var bodyFields = JsonReader.Deserialize<Dictionary<string, object>>(json);
                if (bodyFields["id"] == null) {
                    bodyFields.Remove("id");
                }
                if (bodyFields["facebook_token"] == null) {
                    bodyFields.Remove("facebook_token");
                }
                return JsonWriter.Serialize(bodyFields);
            }
        }

        class PassportDeviceInfo
        {
            public string id;
            public string model;
        }

        #endregion
    }
}
