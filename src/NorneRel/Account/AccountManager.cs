/*
 * Concrete account manager whose record is AccountData. It builds login request bodies from the
 * device identifier and the social helper's access token, posts them to BackendURL endpoints
 * through the base class, and turns the backend's JSON reply into a new AccountData through
 * PPLLoginData. Its HasAccount, IsSocialLogin and IsDeviceLogin checks read the current
 * accountData and steer the base InitialisationPath.
 */
namespace NorneRel.Account
{
    using System.Collections.Generic;
    using JsonFx.Json;
    using UnityEngine;

    public class AccountManager : BaseAccountManager<AccountData>
    {
        #region Public Overrides

        public AccountManager(MonoBehaviour engine, ISocialHelper socialHelper, ILocalStorage localStorage, IBackendHandler backendHandler, string[] extraPermisssions = null) :
            base(engine, socialHelper, localStorage, backendHandler, extraPermisssions)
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
                return accountData.SocialUserId;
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
                return accountData.UserItemId;
            }
        }

        public override string SocialUserName
        {
            get
            {
                return accountData.SocialName;
            }
        }

        #endregion

        #region Protected Virtuals

        /// <summary>
        /// A null id, an empty id and the literal "NoId" all count as no account.
        /// </summary>
        protected override bool HasAccount()
        {
            return !string.IsNullOrEmpty(accountData.AccountId) && accountData.AccountId != "NoId";
        }

        /// <summary>
        /// Needs a valid social session and the stored social flag, plus either no account or an
        /// unexpired token. Example: account "42" with an expiry one day past gives false, yet the
        /// base still takes the token route because HasAccount is true.
        /// </summary>
        protected override bool IsSocialLogin()
        {
            // This flag is true once the stored expiry no longer lies after the current local time.
            bool expiredUserData = accountData.AccessTokenExpiredDate <= System.DateTime.Now;
            return socialHelper.IsSessionValid
                   && accountData.IsSocialLogin
                   && (!HasAccount() || (HasAccount() && !expiredUserData));
        }

        protected override bool IsDeviceLogin()
        {
            return HasAccount() && !accountData.IsSocialLogin;
        }

        /// <summary>
        /// The integer ids become strings, and IsSocialLogin records whether the social session is
        /// valid at conversion time rather than anything in the reply.
        /// </summary>
        protected override AccountData ConvertToAccountData(string jsonResult)
        {
            PPLLoginData result = JsonReader.Deserialize<PPLLoginData>(jsonResult);
            return new AccountData
            {
                AccessToken = result.accessToken,
                AccessTokenExpiredDate = result.accessTokenExpiry,
                AccountId = result.userId.ToString(),
                UserItemId = result.userItemId.ToString(),
                SocialName = result.firstName,
                SocialUserId = result.facebookId,
                IsSocialLogin = socialHelper.IsSessionValid
            };
        }

        /// <summary>
        /// The device body carries only the identifier from GetDeviceId.
        /// </summary>
        protected override IJsonSerializable GetDeviceRequestBody()
        {
            return new PPLLoginByDeviceIdRequestBody
            {
                deviceId = GetDeviceId()
            };
        }

        /// <summary>
        /// Reads the social helper's current token each time it is called, so every retry attempt
        /// in LoginTriesByToken sends a freshly built body.
        /// </summary>
        protected override IJsonSerializable GetSocialRequestBody()
        {
            return new PPLLoginRequestBody
            {
                accessToken = socialHelper.AccessToken,
                deviceId = GetDeviceId()
            };
        }

        protected override string GetDeviceLoginURL()
        {
            return BackendURL.LoginDeviceUrl;
        }

        protected override string GetSocialLoginURL()
        {
            return BackendURL.LoginFacebookUrl;
        }

        #endregion

        #region Internal Classes

        /// <summary>
        /// Target shape for the login reply; JsonFx fills the fields whose names match the reply's
        /// keys.
        /// </summary>
        internal class PPLLoginData
        {
            public int userId;
            public int userItemId;
            public string firstName;
            public string lastName;
            public string gender;
            public string locale;
            public string link;
            public string timeZone;
            public string device;
            public string email;
            public Dictionary<string, string> location;
            public int totalFriends;
            public string facebookId;
            public string accessToken;
            /// <summary>
            /// new DateTime() is DateTime.MinValue, which is never later than now, so an expiry
            /// left at this value makes IsSocialLogin treat the token as expired.
            /// </summary>
            public System.DateTime accessTokenExpiry = new System.DateTime();

            public static PPLLoginData CreateFromJson(string data)
            {
                PPLLoginData info = JsonReader.Deserialize<PPLLoginData>(data);
                return info;
            }
        }

        internal class PPLLoginRequestBody : IJsonSerializable
        {
            public string deviceId;
            public string accessToken;

            /// <summary>
            /// JsonWriter writes the public fields, giving an object with deviceId and accessToken
            /// keys.
            /// </summary>
            public string ToJson()
            {
                return JsonWriter.Serialize(this);
            }
        }

        internal class PPLLoginByDeviceIdRequestBody : IJsonSerializable
        {
            public string deviceId;

            public string ToJson()
            {
                return JsonWriter.Serialize(this);
            }
        }

        #endregion
    }
}
