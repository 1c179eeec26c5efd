using System;
using System.Collections.Generic;

namespace NorneRel.Social
{
        /// <summary>
        /// Server-facing side of the leaderboards. It is handed the controller that stores the
        /// boards, and a backend handler for the requests.
        /// </summary>
        public interface ILeaderboardsManager {
                #region Public variables

                /// <summary>
                /// Settable from outside, so a caller can mark the manager initialized without
                /// Initialize having run.
                /// </summary>
                bool Initialized { get; set; }

                /// <summary>
                /// Gets the last type of ranking used to gather any rankings.
                /// </summary>
                /// <value>
                /// The last ranking type used.
                /// </value>
                Leaderboard.RankingType LastRankingTypeUsed { get; }

                #endregion

                #region Initialization methods

                /// <summary>
                /// Makes a call to the server to gather all it's leaderboards. In the event there are no leaderboards avaliables,
                /// no error will be reported, but rather a simple null leaderboards hashtable will be sent back.
                /// </summary>
                /// <param name='onInitializeCallback'>
                /// Invoked when the initialization has finished.
                /// </param>
                void Initialize(string leaderboardsURL, string passportURL, ILeaderboardsController leaderboardsController, IBackendHandler backendHandler, Action<bool> onInitializeCallback);

                #endregion

                #region Retrieval methods

                /// <summary>
                /// Refreshs the overall rankings of all possible levels, users access to.
                /// </summary>
                /// <param name='offset'>
                /// Offset.
                /// </param>
                /// <param name='limit'>
                /// Limit.
                /// </param>
                /// <param name='length'>
                /// Length.
                /// </param>
                /// <param name='callback'>
                /// Callback.
                /// </param>
                void RefreshRankings(int offset, int limit, int length, Leaderboard.RankingType rankingType = Leaderboard.RankingType.SOCIAL, Action<bool> callback = null);

                /// <summary>
                /// Refreshes the level rankings.
                /// </summary>
                /// <param name='levelID'>
                /// Level I.
                /// </param>
                /// <param name='callback'>
                /// Callback.
                /// </param>
                void RefreshLevelRanking(int levelID, int length, Action<bool> callback = null);

                /// <summary>
                /// Refreshes one participant on one level. Like the other refresh methods, its
                /// callback can be omitted.
                /// </summary>
                void RefreshParticipantRanking(string ixraRexID, int levelID, Action<bool> callback = null);

                #endregion

                #region Update methods

                /// <summary>
                /// This overload names the participant explicitly by both ids and a name.
                /// </summary>
                void UpdateRanking(string ixraRexID, string socialID, string name, int levelID, int score, Leaderboard.RankingType rankingType = Leaderboard.RankingType.SOCIAL);

                /// <summary>
                /// This overload names no participant, so the implementation has to supply the
                /// current user's own identity itself.
                /// </summary>
                void UpdateRanking(int levelID, int score, Leaderboard.RankingType rankingType = Leaderboard.RankingType.SOCIAL);

                #endregion

                /// <summary>
                /// Dispose this instance.
                /// </summary>
                void Dispose();

                /// <summary>
                /// Sets the test mode. When set to true, web responses callback calls will not be invoked.
                /// </summary>
                /// <param name='enable'>
                /// Set true to enable test mode of false to disable testing mode, set false by default.
                /// </param>
                void SetTestMode(bool enable);

                #region Getter methods

                /// <summary>
                /// Gets the leaderboards as list.
                /// </summary>
                /// <returns>
                /// The leaderboards as list.
                /// </returns>
                List<Leaderboard> GetLeaderboardsAsList();

                /// <summary>
                /// Gets the leaderboards.
                /// </summary>
                /// <returns>
                /// The leaderboards.
                /// </returns>
                Dictionary<int, Leaderboard> GetLeaderboardsAsTable();

                /// <summary>
                /// Gets the leaderboard.
                /// </summary>
                /// <returns>
                /// The leaderboard.
                /// </returns>
                /// <param name='levelID'>
                /// Level I.
                /// </param>
                Leaderboard GetLeaderboardByLevel(int levelID);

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
                /// Same result as the social-id lookup, keyed by ixrarex id.
                /// </summary>
                Participant GetParticipantInfoByIxrarexID(string ixrarexID, int levelID);

                #endregion
        }
}
