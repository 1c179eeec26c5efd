/*
 * Plain field-only mirrors of Leaderboard and Participant, used for serialization. Each nested
 * class has a parameterless constructor for the serializer and a converting constructor that
 * copies from the runtime type. LeaderboardDataModel wraps one LeaderboardAttributeDataModel,
 * which holds one ParticipantDataModel per participant, so a whole leaderboard converts in a
 * single call. LeaderboardAttributes converts the other way.
 */
using System.Collections.Generic;

namespace NorneRel.Social
{
  public class CustomSerializationDataModel
  {
    [System.Serializable]
    public class ParticipantDataModel
    {
      public string ixraRexID;
      public string socialID;
      public string name;
      public int rank;
      public int score;
      public bool isFriend;

      public ParticipantDataModel()
      {
      }

      public ParticipantDataModel(Participant participant)
      {
        this.ixraRexID = participant.ixraRexID;
        this.socialID = participant.socialID;
        this.name = participant.name;
        this.rank = participant.rank;
        this.score = participant.score;
        this.isFriend = participant.isFriend;
      }
    }
    
    [System.Serializable]
    public class LeaderboardAttributeDataModel
    {
      public int level_id;
      public List<ParticipantDataModel> leaderboard;

      public LeaderboardAttributeDataModel()
      {
      }

      public LeaderboardAttributeDataModel(int levelID, List<Participant> participantList)
      {
        this.level_id = levelID;
        this.leaderboard = new List<ParticipantDataModel>();
        
        // Copies in list order and keeps each stored rank unchanged. An empty list gives an empty
        // leaderboard, and a null list throws on Count.
        for (int i = 0; i < participantList.Count; ++i)
        {
          this.leaderboard.Add( new ParticipantDataModel(participantList[i]) );
        }
      }
    }
    
    [System.Serializable]
    public class LeaderboardDataModel
    {
      public LeaderboardAttributeDataModel attributes;

      public LeaderboardDataModel()
      {
      }
      
      public LeaderboardDataModel(Leaderboard leaderboard)
      {
        this.attributes = new LeaderboardAttributeDataModel(leaderboard.LevelID, leaderboard.Rankings);
      }
    }
  }
}
