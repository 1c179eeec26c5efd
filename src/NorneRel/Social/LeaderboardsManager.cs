/*
 * Drives leaderboard refreshes against a backend and hands the results to an
 * ILeaderboardsController, which holds and caches the data. Each refresh is two chained requests:
 * rank data from the leaderboard service, then user profiles from the passport service for the ids
 * in those ranks. After that the controller merges both, the result is cached and the caller's
 * callback gets the success flag. Initialize must run first; it wires dependencies and loads
 * cached data synchronously. Test mode swaps the profile lookup for a built-in stub list, and the
 * local UpdateRanking calls skip the backend entirely.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace NorneRel.Social {
	public class LeaderboardsManager : ILeaderboardsManager {

		private ILeaderboardsController		controller;
		private ILocalStorage				localStorage;
		private IBackendHandler				backendHandler;

		private LeaderboardsUtil			lUtil;

		/// <summary>
		/// Base address for rank requests; paths such as /leaderboards are appended by string
		/// concatenation, so a trailing slash here would produce a double slash.
		/// </summary>
		private string						leaderboardURL;
		/// <summary>
		/// Base address for profile lookups; the game name from ServicesConfig is appended per
		/// request.
		/// </summary>
		private string						passportURL;

		/// <summary>
		/// When set, profile response bodies are ignored and GetStubData supplies the user list.
		/// </summary>
		private bool						testMode;

        /// <summary>
        /// Set false then true inside Initialize and set true again after each successful profile
        /// fetch; this class never sets it back to false elsewhere.
        /// </summary>
        public bool Initialized
        {
            get;
            set;
        }

		/// <summary>
		/// Recorded by RefreshRankings and reused by the single-level profile handler, so
		/// RefreshLevelRanking sorts with whatever type the last full refresh used, or the
		/// property's default if none ran.
		/// </summary>
		public Leaderboard.RankingType	LastRankingTypeUsed {
			get;
			private set;
		}

		public LeaderboardsManager() {
		}

        /// <summary>
        /// Must be called before the other members, since the handlers and Cache use the fields set
        /// here without null checks. The cached load happens synchronously before Initialized turns
        /// true, and the callback is always given true here.
        /// </summary>
        public void Initialize(string leaderboardsURL, string passportURL, ILeaderboardsController leaderboardsController, IBackendHandler backendHandler, Action<bool> onInitializeCallback = null)
        {
			this.leaderboardURL = leaderboardsURL;
			this.passportURL = passportURL;
			this.controller = leaderboardsController;
			this.backendHandler = backendHandler;

			this.lUtil = new LeaderboardsUtil();

			this.Initialized = false;

			LoadFromCachedData();
            this.Initialized = true;
			if (onInitializeCallback != null)
				onInitializeCallback (true);
		}

		/// <summary>
		/// Once both references are cleared, the refresh methods report false through their
		/// callbacks and the getters return null or placeholder values.
		/// </summary>
		public void Dispose() {
			this.controller = null;
			this.backendHandler = null;

			this.lUtil.Dispose();
		}

		public void SetTestMode(bool enable) {
			testMode = enable;
		}

		/// <summary>
		/// Requests a page of boards across levels; offset, limit and length go into the query
		/// string unchanged. Example with the defaults and a base of B:
		/// B/leaderboards?offset=0&amp;limit=10&amp;length=10&amp;ranking=dense. Any ranking type
		/// other than Dense is sent as standard.
		/// </summary>
		public void RefreshRankings(int offset = 0, int limit = 10, int length = 10, Leaderboard.RankingType rankingType = Leaderboard.RankingType.Dense, Action<bool> callback = null) {

			if(backendHandler == null) {
				UnityEngine.Debug.LogWarning("LeaderboardsManager.RefreshRankings | BackendHandler cannot be null!");
				if (callback != null)
					callback (false);
				return;
			}

			// Stored before the request is made, so it changes even when the request later fails.
			LastRankingTypeUsed = rankingType;

			string rankingStyle = rankingType == Leaderboard.RankingType.Dense ? "dense" : "standard";

			string url = leaderboardURL + "/leaderboards?offset=" + offset + "&limit=" + limit + "&length=" + length + "&ranking=" + rankingStyle;
			UnityEngine.Debug.Log("LeadeboardsManager.RefreshRankings | Fetching range of rank data: '" + url + "'");

			// No request body; the response is passed on, together with the caller's callback, to
			// the next stage.
			backendHandler.MakeBackendRequest(url, (BackendResult result)=>
				{
					HandleOnAllRankingsRetrieved(result, callback);
				}, (string)null, IWWW2_HttpMethod.GET);
		}

		/// <summary>
		/// Fetches one level; e.g. level 4 with length 10 gives B/leaderboards/4?length=10. No
		/// ranking style is sent in this URL.
		/// </summary>
		public void RefreshLevelRanking(int levelID, int length = 10, Action<bool> callback = null) {

			if(backendHandler == null) {
				UnityEngine.Debug.LogWarning("LeaderboardsManager.RefreshLevelRanking | BackendHandler cannot be null!");
				if (callback != null)
					callback (false);
				return;
			}

			string url = leaderboardURL + "/leaderboards/" + levelID + "?length=" + length;
			UnityEngine.Debug.Log("LeadeboardsManager.RefreshLevelRanking | Fetching level rank data: '" + url + "'");

			backendHandler.MakeBackendRequest(url, (BackendResult result)=>
				{
					HandleOnLevelRankingsRetrieved(result, callback);
				}, (string)null, IWWW2_HttpMethod.GET);
		}

		/// <summary>
		/// Fetches one player's rank entry on a level, e.g. B/leaderboards/4/users/{ixraRexID}. The
		/// levelID travels through the closure because the decoded entry is merged into that level
		/// later.
		/// </summary>
		public void RefreshParticipantRanking(string ixraRexID, int levelID, Action<bool> callback = null) {

			if(backendHandler == null) {
				UnityEngine.Debug.LogWarning("LeaderboardsManager.RefreshParticipantRanking | BackendHandler cannot be null!");
				if (callback != null)
					callback (false);
				return;
			}

			string url = leaderboardURL + "/leaderboards/" + levelID + "/users/" + ixraRexID;
			UnityEngine.Debug.Log("LeadeboardsManager.RefreshParticipantRanking | Fetching player rank data: '" + url + "'");

			backendHandler.MakeBackendRequest(url, (BackendResult result)=>
				{
					HandlOnRankDataRetrieved(result, levelID, callback);
				}, (string)null, IWWW2_HttpMethod.GET);
		}

		/// <summary>
		/// Patches the controller directly and writes the cache, with no backend call. A present
		/// backendHandler only triggers a warning; the update still proceeds.
		/// </summary>
		public void UpdateRanking(string ixraRexID, string socialID, string name, int levelID, int score, Leaderboard.RankingType rankingType = Leaderboard.RankingType.Dense) {

			if(backendHandler != null) {
				UnityEngine.Debug.LogWarning("LeaderboardsManager.UpdateRanking | Trying to update rankings locally while online is not recommended!");
			}

			if(controller == null) {
				UnityEngine.Debug.LogWarning ("LeaderboardsManager.UpdateRanking | Controller cannot be null!");
				return;
			}

			controller.UpdateParticipantRanking (ixraRexID, socialID, name, levelID, score, rankingType);
			Cache ();
		}

        /// <summary>
        /// Overload for the signed-in account: its account id, social id and user name come from
        /// the service locator and are passed as ixraRexID, socialID and name.
        /// </summary>
        public void UpdateRanking(int levelID, int score, Leaderboard.RankingType rankingType = Leaderboard.RankingType.Dense) {

            NorneRel.Account.IAccountManager accountManager = Services.GetService<NorneRel.Account.IAccountManager>();
            if(accountManager == null)
            {
                UnityEngine.Debug.LogError("Account manager seems to be null!");
                return;
            }

            UpdateRanking(accountManager.AccountId, accountManager.SocialId, accountManager.SocialUserName, levelID, score, rankingType);
		}

		/// <summary>
		/// Returns the controller's live list. The controller replaces it with a new list on each
		/// whole-set update or re-sort, so a reference kept by the caller stops following later
		/// changes.
		/// </summary>
		public List<Leaderboard> GetLeaderboardsAsList() {
			if(controller == null) {
				UnityEngine.Debug.LogWarning("LeaderboardsManager.GetLeaderboardsAsList | Controller cannot be null!");
				return null;
			}
			return controller.Collection;
		}

		/// <summary>
		/// May return null when the controller has not yet loaded or updated any data, since its
		/// table is built lazily.
		/// </summary>
		public Dictionary<int, Leaderboard> GetLeaderboardsAsTable() {
			if(controller == null) {
				UnityEngine.Debug.LogWarning("LeaderboardsManager.GetLeaderboardsAsTable | Controller cannot be null!");
				return null;
			}
			return controller.GetCollectionAsTable();
		}

		/// <summary>
		/// Delegates to the controller, which adds an empty board for an unknown level instead of
		/// returning null.
		/// </summary>
		public Leaderboard GetLeaderboardByLevel(int levelID) {
			if(controller == null) {
				UnityEngine.Debug.LogWarning("LeaderboardsManager.GetLeaderboardByLevel | Controller cannot be null");
				return null;
			}
			return controller.GetLeaderboard (levelID);
		}

		/// <summary>
		/// Without a controller a placeholder with null ids and -1 rank and score is returned,
		/// while the controller's own miss returns default(Participant); an empty check on socialID
		/// detects both.
		/// </summary>
		public Participant GetParticipantInfo (string socialID, int levelID) {
			if(controller == null) {
				UnityEngine.Debug.LogWarning("LeaderboardsManager.GetParticipantInfo | Controller cannot be null!");
				return new Participant(null, null, null, -1, -1, false);
			}
			return controller.GetParticipantInfo (socialID, levelID);
		}

		public Participant GetParticipantInfoByIxrarexID (string ixrarexID, int levelID) {
			if(controller == null) {
				UnityEngine.Debug.LogWarning("LeaderboardsManager.GetParticipantInfoByIxrarexID | Controller cannot be null!");
				return new Participant(null, null, null, -1, -1, false);
			}
			return controller.GetParticipantInfoByIxrarexID (ixrarexID, levelID);
		}

		#region Private methods
		/// <summary>
		/// Second stage for a single player. In normal mode the decoded entry's ids go in a JSON
		/// body with an X-HTTP-Method-Override: GET header, so the profile service gets the id list
		/// in the body while treating the call as a read. In test mode the request goes to the same
		/// users URL with no body, and the reply's body is later ignored in favour of the stub
		/// list.
		/// </summary>
		private void HandlOnRankDataRetrieved(BackendResult result, int levelID, Action<bool> onComplete) {
			if(result.Success) {
				string uri = passportURL + "/" + ServicesConfig.inst.GameName + "/users";
				RankData rankData = lUtil.DecodeRankData(result.Body);

				if(testMode) {
					backendHandler.MakeBackendRequest(uri, (BackendResult passportResult) => {
						HandleOnPassportDataRetrieved(passportResult, levelID, rankData, onComplete);
					}, (string)null, IWWW2_HttpMethod.AUTO);
				} else {
					Hashtable headerData = new Hashtable ();
					headerData.Add ("X-HTTP-Method-Override", "GET");

					IJsonSerializable body = lUtil.BuildListOfIDs(rankData);
					backendHandler.MakeBackendRequest(uri, (BackendResult passportResult) => {
						HandleOnPassportDataRetrieved(passportResult, levelID, rankData, onComplete);
					}, body, IWWW2_HttpMethod.AUTO, headerData);
				}

			} else {
				UnityEngine.Debug.Log("LeadeboardsManager.HandlOnRankDataRetrieved | Something went wrong with retrieving raw ranking data. Status code: " + result.StatusCode + ", Error: '" + result.Body + "'");
				if (onComplete != null)
					onComplete (false);
			}
		}

		/// <summary>
		/// Same two-stage pattern for one level's board; in test mode a fixed query URL listing
		/// three ids is used instead of sending an id list.
		/// </summary>
		private void HandleOnLevelRankingsRetrieved(BackendResult result, Action<bool> onComplete) {
			if(result.Success) {

				string uri = testMode ? passportURL + "/testcubes/users?ids=111,222,333" : passportURL + "/" + ServicesConfig.inst.GameName + "/users";
				RankDataBoard rankBoard = lUtil.DecodeRankDataBoard(result.Body);

				if(testMode) {
					backendHandler.MakeBackendRequest(uri, (BackendResult passportResult) => {
						HandleOnPassportDataRetrieved(passportResult, rankBoard, onComplete);
					}, (string)null, IWWW2_HttpMethod.AUTO);
				} else {

					Hashtable headerData = new Hashtable ();
					headerData.Add ("X-HTTP-Method-Override", "GET");

					IJsonSerializable body = lUtil.BuildListOfIDs(rankBoard);
					backendHandler.MakeBackendRequest(uri, (BackendResult passportResult) => {
							HandleOnPassportDataRetrieved(passportResult, rankBoard, onComplete);
					}, body, IWWW2_HttpMethod.AUTO, headerData);
				}

			} else {
				UnityEngine.Debug.Log("LeadeboardsManager.HandleOnLevelRankingsRetrieved | Something went wrong with retrieving raw ranking data. Status code: " + result.StatusCode + ", Error: '" + result.Body + "'");
				if (onComplete != null)
					onComplete (false);
			}
		}

		/// <summary>
		/// Same pattern for the multi-level page; the id list is built from every board in the
		/// response and logged before it is sent.
		/// </summary>
		private void HandleOnAllRankingsRetrieved(BackendResult result, Action<bool> onComplete) {
			if(result.Success) {

				string uri = testMode ? passportURL + "/testcubes/users?ids=111,222,333" : passportURL + "/" + ServicesConfig.inst.GameName + "/users";
				List<RankDataBoard> rankBoardList = lUtil.DecodeRankDataBoardList(result.Body);

				if(testMode) {
					backendHandler.MakeBackendRequest(uri, (BackendResult passportResult) => {
						HandleOnPassportDataRetrieved(passportResult, rankBoardList, onComplete);
					}, (string)null, IWWW2_HttpMethod.AUTO);
				} else {
					Hashtable headerData = new Hashtable ();
					headerData.Add ("X-HTTP-Method-Override", "GET");

					IJsonSerializable body = lUtil.BuildListOfIDs(rankBoardList);
					UnityEngine.Debug.Log("LeaderboardsManager.HandleOnAllRankingsRetrieved | Retrieving user data: '" + body.ToJson() + "'");
					backendHandler.MakeBackendRequest(uri, (BackendResult passportResult) => {
							HandleOnPassportDataRetrieved(passportResult, rankBoardList, onComplete);
					}, body, IWWW2_HttpMethod.AUTO, headerData);
				}

			} else {
				UnityEngine.Debug.Log("LeadeboardsManager.HandleOnAllRankingsRetrieved | Something went wrong with retrieving raw ranking data. Status code: " + result.StatusCode + ", Error: '" + result.Body + "'");
				if (onComplete != null)
					onComplete (false);
			}
		}

		/// <summary>
		/// Final stage of RefreshRankings: the controller's whole collection is replaced with the
		/// merged boards, then cached. On failure the controller keeps its previous data; in both
		/// cases the callback receives result.Success.
		/// </summary>
		private void HandleOnPassportDataRetrieved(BackendResult result, List<RankDataBoard> rankDataBoard, Action<bool> onComplete) {
			if(result.Success) {
				UnityEngine.Debug.Log("LeadeboardsManager.HandleOnPassportDataRetrieved | Reconciling rank data with social IDs...");

				List<RawSocialData> userDataList = testMode ? GetStubData() : lUtil.DecodeUserDataList(result.Body);

				controller.UpdateAllRankings(rankDataBoard, userDataList);
				Cache ();

				Initialized = true;
			} else {
				UnityEngine.Debug.Log("LeadeboardsManager.HandleOnPassportDataRetrieved | Something went wrong with retrieving passport data. Status code: " + result.StatusCode + ", Error: '" + result.Body + "'");
			}

			if (onComplete != null)
				onComplete (result.Success);
		}

		/// <summary>
		/// Final stage of RefreshLevelRanking: one board is replaced or added and sorted with
		/// LastRankingTypeUsed.
		/// </summary>
		private void HandleOnPassportDataRetrieved(BackendResult result, RankDataBoard rankDataBoard, Action<bool> onComplete) {
			if(result.Success) {
				UnityEngine.Debug.Log("LeadeboardsManager.HandleOnPassportDataRetrieved | Reconciling rank data with social IDs...");

				List<RawSocialData> userDataList = testMode ? GetStubData() : lUtil.DecodeUserDataList(result.Body);

				controller.UpdateLevelRankings(rankDataBoard, userDataList, LastRankingTypeUsed);
				Cache ();

				Initialized = true;
			} else {
				UnityEngine.Debug.Log("LeadeboardsManager.HandleOnPassportDataRetrieved | Something went wrong with retrieving passport data. Status code: " + result.StatusCode + ", Error: '" + result.Body + "'");
			}

			if (onComplete != null)
				onComplete (result.Success);
		}

		/// <summary>
		/// Final stage of RefreshParticipantRanking. If the level is not yet in the controller, the
		/// entry is dropped with a warning, yet the cache is still written and success is still
		/// reported.
		/// </summary>
		private void HandleOnPassportDataRetrieved(BackendResult result, int levelID, RankData rankData, Action<bool> onComplete) {
			if(result.Success) {
				UnityEngine.Debug.Log("LeadeboardsManager.HandleOnPassportDataRetrieved | Reconciling rank data with social ID...");

				List<RawSocialData> userDataList = testMode ? GetStubData() : lUtil.DecodeUserDataList(result.Body);

				controller.UpdateParticipantRanking(levelID, rankData, userDataList);
				Cache ();

				Initialized = true;
			} else {
				UnityEngine.Debug.Log("LeadeboardsManager.HandleOnPassportDataRetrieved | Something went wrong with retrieving passport data. Status code: " + result.StatusCode + ", Error: '" + result.Body + "'");
			}

			if (onComplete != null)
				onComplete (result.Success);
		}

		/// <summary>
		/// Persistence goes through the controller, which skips writing when it holds no boards.
		/// </summary>
		private void Cache() {
			controller.Cache ();
		}

		private void LoadFromCachedData() {
			controller.LoadFromCache ();
		}

        /// <summary>
        /// Fixed set of twenty users, each pairing an id, a social id and a display name, used in
        /// test mode in place of the profile service response.
        /// </summary>
        private List<RawSocialData> GetStubData()
        {
            return new List<RawSocialData>() {
				new RawSocialData("user1a", "fbUser1a", "Jane Sample"),
				new RawSocialData("user1", "fbUser1", "Kasumi Todo"),
				new RawSocialData("user2a", "fbUser2a", "Rikku"),
				new RawSocialData("user2", "fbUser2", "Penelope Pitstop"),
				new RawSocialData("user3a", "fbUser3a", "Marian Rivera"),
				new RawSocialData("user3", "fbUser3", "Bangs Garcia"),
				new RawSocialData("user4a", "fbUser4a", "Mai Shiranui"),
				new RawSocialData("user4", "fbUser4", "Yuna"),
				new RawSocialData("user5a", "fbUser5a", "Tifa Lockhart"),
				new RawSocialData("user5", "fbUser5", "Sarah Geronimo"),
				new RawSocialData("user6a", "fbUser6a", "Gerphil Flores"),
				new RawSocialData("user6", "fbUser6", "Random Chinita"),
				new RawSocialData("user7a", "fbUser7a", "Maria Mercedez"),
				new RawSocialData("user7", "fbUser7", "Alex Example"),
				new RawSocialData("user8a", "fbUser8a", "Ara Mina"),
				new RawSocialData("user8", "fbUser8", "Another Chinita"),
				new RawSocialData("user9a", "fbUser9a", "Super Girl"),
				new RawSocialData("user9", "fbUser9", "Agent Carter"),
				new RawSocialData("user10a", "fbUser10a", "Lady Sif"),
				new RawSocialData("user10", "fbUser10", "Padme Amidala")
			};
        }
		#endregion
	}
}
