using System.Collections.Generic;

namespace NorneRel.Social
{
        using UnityEngine;
        
        /// <summary>
        /// One leaderboard per level; the rankings list is held in whatever order the last Sort
        /// left it in.
        /// </summary>
        public interface ILeaderboard {
                #region Public properties

                int LevelID { get; }
                List<Participant> Rankings { get; }

                #endregion

                #region Public methods

                /// <summary>
                /// Sorts the rankings according to local rank. Typically done after appending new incoming rankings into
                /// an already existing leaderboard.
                /// </summary>
                /// <param name='rankingType'>
                /// The type of ranking.
                /// </param>
                void Sort(Leaderboard.RankingType rankingType = Leaderboard.RankingType.SOCIAL);

                /// <summary>
                /// Finds a participant by social-network id. GetParticipantInfoByIxrarexID below
                /// uses the other id, and the two ids are not interchangeable.
                /// </summary>
                Participant GetParticipantInfo(string socialID);

                /// <summary>
                /// Same lookup, keyed by the ixrarex id rather than the social id.
                /// </summary>
                Participant GetParticipantInfoByIxrarexID(string ixrarexID);

                #endregion
        }
}
