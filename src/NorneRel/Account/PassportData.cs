/*
 * Minimal persisted record for PassportManager: account id, access token and social flag.
 * GenerateDefaultData marks it as having no account ("NoId") with social login assumed, and Clone
 * copies all three fields into a new instance.
 */
namespace NorneRel.Account
{
    using System;

    public class PassportData : IUserData, ICloneable
    {
        public string AccountId;
        public string AccessToken;
        public bool IsSocialLogin;

        public PassportData()
        {
        }

        public void GenerateDefaultData()
        {
            AccountId = "NoId";
            AccessToken = string.Empty;
            IsSocialLogin = true;
        }

        public object Clone()
        {
            PassportData clone = new PassportData
            {
                AccountId = AccountId,
                AccessToken = AccessToken,
                IsSocialLogin = IsSocialLogin
            };
            return clone;
        }
    }
}
