namespace NorneRel.Social
{
    /// <summary>
    /// A user as the Passport server describes one: {"id","facebook_id","facebook_name"}.
    /// </summary>
    public class RawSocialData
    {
        public string id;
        public string facebook_id;
        public string facebook_name;

        public RawSocialData()
        {
        }

        public RawSocialData(string id, string socialId, string name)
        {
            this.id = id;
            this.facebook_id = socialId;
            this.facebook_name = name;
        }
    }
}
