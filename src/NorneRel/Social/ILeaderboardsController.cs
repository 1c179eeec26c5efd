using UnityEngine;
using System.Collections.Generic;

namespace NorneRel.Social
{
        /// <summary>
        /// Holds every per-level leaderboard. Collection gives a list view, and
        /// GetCollectionAsTable gives the same boards keyed by level id.
        /// </summary>
        public interface ILeaderboardsController {
                #region Public variables

                /// <summary>
                /// Kept in step with the table view; a board added to only one of the two views
                /// will be missing from the other.
                /// </summary>
                List<Leaderboard> Collection { get; }

                #endregion

                #region Public methods

                /// <summary>
                /// Updates all rankings.
                /// </summary>
                /// <param name='rankDataList'>
                /// Rank data list.
                /// </param>
                /// <param name='userDataList'>
                /// User data list.
                /// </param>
                void UpdateAllRankings(List<RankDataBoard> rankDataList, List<RawSocialData> userDataList);

                /// <summary>
                /// Updates the given level rankings.
                /// </summary>
                /// <param name='rankDataBoard'>
                /// Rank data board.
                /// </param>
                void UpdateLevelRankings(RankDataBoard rankDataBoard, List<RawSocialData> userDataList, Leaderboard.RankingType rankingType = Leaderboard.RankingType.SOCIAL);

                /// <summary>
                /// Applies one ranking entry to one level. The userData list is what supplies names
                /// and social ids for the id carried in rankData, so entries that have no matching
                /// user data cannot be resolved to a participant.
                /// </summary>
                void UpdateParticipantRanking(int levelID, RankData rankData, List<RawSocialData> userData);

                /// <summary>
                /// Updates the participant ranking based on unique id.
                /// </summary>
                /// <param name='ixraRexID'>
                /// Play lab I.
                /// </param>
                /// <param name='socialID'>
                /// Social I.
                /// </param>
                /// <param name='name'>
                /// Name.
                /// </param>
                /// <param name='levelID'>
                /// Level I.
                /// </param>
                /// <param name='score'>
                /// Score.
                /// </param>
                void UpdateParticipantRanking(string ixraRexID, string socialID, string name, int levelID, int score, Leaderboard.RankingType rankingType = Leaderboard.RankingType.SOCIAL);

                /// <summary>
                /// Cache this instance.
                /// 
                /// Cached data will be saved in the format as the following:
                /// 
                /// CachedLeaderboards = [
                ///                         levelID:socialID~scoreSource~rank~score;socialID~scoreSource~rank~score;socialID~scoreSource~rank~score;
                /// 			levelID:socialID~scoreSource~rank~score;socialID~scoreSource~rank~score;socialID~scoreSource~rank~score
                /// 		     ];
                /// </summary>
                void Cache();

                /// <summary>
                /// Loads from cache.
                /// </summary>
                void LoadFromCache();

                /// <summary>
                /// Gets the collection as table.
                /// </summary>
                /// <returns>
                /// The collection as table.
                /// </returns>
                Dictionary<int, Leaderboard> GetCollectionAsTable();

                /// <summary>
                /// Gets the leaderboard.
                /// </summary>
                /// <returns>
                /// The leaderboard.
                /// </returns>
                /// <param name='levelID'>
                /// Level I.
                /// </param>
                Leaderboard GetLeaderboard(int levelID);

                /// <summary>
                /// Gets the participant info.
                /// </summary>
                /// <returns>
                /// The participant info.
                /// </returns>
                /// <param name='socialID'>
                /// Social I.
                /// </param>
                /// <param name='levelID'>
                /// Level I.
                /// </param>
                Participant GetParticipantInfo(string socialID, int levelID);

                /// <summary>
                /// Lookup within a single level's board by ixrarex id, not by social id.
                /// </summary>
                Participant GetParticipantInfoByIxrarexID(string ixrarexID, int levelID);

                #endregion
        }
}
