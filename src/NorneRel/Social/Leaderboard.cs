/*
 * Holds one level's ranked participant list, with fields mapped for JsonFx by their JsonName
 * attributes. Sort recomputes ranks and replaces the list with new Participant objects. The
 * lookups scan the list linearly and return a blank Participant with a warning when nothing
 * matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JsonFx.Json;
using NorneRel.Utilities;
using UnityEngine;

namespace NorneRel.Social
{
  [Serializable]
  public class Leaderboard : ILeaderboard
  {
    [JsonName("attributes")]
    public LeaderboardAttributes attributes;

    public enum RankingType
    {
      Dense, // Same result is treated as same rank. eg 1, 1, 2, 3
      Standard, // Same result is still ranked differently. eg. 1, 1, 3, 4
      /// <summary>
      /// Shares Dense's value, so Sort treats it exactly as Dense.
      /// </summary>
      SOCIAL = Dense
    }

    public Leaderboard()
    {
      // The participant list stays null here until another constructor or deserialization sets it.
      attributes = new LeaderboardAttributes();
    }

    public Leaderboard(int levelID) : this()
    {
      attributes.level_id = levelID;
    }

    public Leaderboard(int levelID, Participant[] participantsList) : this()
    {
      attributes.level_id = levelID;
      // Copies the array into a new list, so later changes to the array are not seen here.
      attributes.leaderboard = new List<Participant>(participantsList);
    }

    public Leaderboard(LeaderboardAttributes data)
    {
      // Uses the given instance directly, so changes made through either reference are shared.
      attributes = data;
    }

    public int LevelID
    {
      get { return attributes.level_id; }
    }

    public List<Participant> Rankings
    {
      // Returns the live list. Sort assigns a new list, so a reference taken before sorting keeps
      // the old ranks.
      get { return attributes.leaderboard; }
    }

    public void Sort(RankingType ranktingType = RankingType.Dense)
    {
      if (ranktingType == RankingType.Dense)
      {
        // Each participant is rebuilt with the rank the extension computes from its score; ranks
        // are never edited in place.
        attributes.leaderboard = attributes.leaderboard.DenseRankByDescending(p => p.score,
            (p, updatedRank) => new Participant(p.ixraRexID, p.socialID, p.name, updatedRank, p.score, p.isFriend)).ToList();
      }
      else if (ranktingType == RankingType.Standard)
      {
        attributes.leaderboard = attributes.leaderboard.RankByDescending(p => p.score,
            (p, updatedRank) => new Participant(p.ixraRexID, p.socialID, p.name, updatedRank, p.score, p.isFriend)).ToList();
      }
    }

    // Returns participant info with matching social Id
    public Participant GetParticipantInfo(string socialID)
    {
      // The first match in list order wins. A miss returns a new empty Participant rather than
      // null, so callers cannot use null to detect absence.
      for (int i = 0; i < attributes.leaderboard.Count; ++i)
      {
        Participant participant = attributes.leaderboard[i];

        if (participant.socialID == socialID)
        {
          return participant;
        }
      }

      Debug.LogWarning("Leaderboard.GetParticipantInfo | Could not find participant with social id '" + socialID + "'");

      return new Participant();
    }

    // Returns participant info with matching ixrarexID
    public Participant GetParticipantInfoByIxrarexID(string ixrarexID)
    {
      for (int i = 0; i < attributes.leaderboard.Count; ++i)
      {
        Participant participant = attributes.leaderboard[i];

        if (participant.ixraRexID == ixrarexID)
        {
          return participant;
        }
      }

      Debug.LogWarning("Leaderboard.GetParticipantInfoByIxrarexID | Could not find participant with Ixrarex ID '" + ixrarexID + "'");

      return new Participant();
    }
  }

  [Serializable]
  public class LeaderboardAttributes
  {
    [JsonName("level_id")]
    public int level_id;

    [JsonName("leaderboard")]
    public List<Participant> leaderboard;

    public LeaderboardAttributes()
    {
    }

    /// <summary>
    /// Rebuilds each Participant from its data model, keeping stored ranks. A null model list
    /// throws on Count.
    /// </summary>
    public LeaderboardAttributes(CustomSerializationDataModel.LeaderboardAttributeDataModel deserializedAttributes)
    {
      this.level_id = deserializedAttributes.level_id;
      this.leaderboard = new List<Participant>();

      for (int i = 0; i < deserializedAttributes.leaderboard.Count; ++i)
      {
        leaderboard.Add(new Participant(deserializedAttributes.leaderboard[i]));
      }
    }
  }
}
