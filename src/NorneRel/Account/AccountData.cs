using System;

namespace NorneRel.Account
{
    /// <summary>
    /// Stored account data of AccountManager's login. The defaults give the "NoId" placeholder
    /// with IsSocialLogin true, so a fresh install counts as neither a device nor a social account.
    /// </summary>
    public class AccountData : IUserData
    {
        public string AccountId;
        public string AccessToken;
        public DateTime AccessTokenExpiredDate;
        public string UserItemId;
        public string SocialName;
        public string SocialUserId;
        public bool IsSocialLogin;

        public void GenerateDefaultData()
        {
            AccountId = "NoId";
            AccessToken = string.Empty;
            AccessTokenExpiredDate = new DateTime();
            UserItemId = string.Empty;
            SocialName = string.Empty;
            SocialUserId = string.Empty;
            IsSocialLogin = true;
        }
    }
}
