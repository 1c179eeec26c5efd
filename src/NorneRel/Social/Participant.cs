namespace NorneRel.Social
{
    /// <summary>
    /// One player's entry on a leaderboard. A struct: default(Participant), with a null socialID,
    /// stands for "not found".
    /// </summary>
    public struct Participant
    {
        public string ixraRexID;
        public string socialID;
        public string name;
        public int rank;
        public int score;
        public bool isFriend;

        public Participant(string ixraRexID, string socialID, string name, int rank, int score, bool isFriend)
        {
            this.ixraRexID = ixraRexID;
            this.socialID = socialID;
            this.name = name;
            this.rank = rank;
            this.score = score;
            this.isFriend = isFriend;
        }

        public Participant(CustomSerializationDataModel.ParticipantDataModel model)
            : this(model.ixraRexID, model.socialID, model.name, model.rank, model.score, model.isFriend)
        {
        }
    }
}
