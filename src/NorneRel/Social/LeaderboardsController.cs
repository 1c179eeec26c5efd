/*
 * Keeps the in-memory set of per-level leaderboards and saves it as JSON in local storage. Each
 * board is built by joining backend rank entries with user profile data through LeaderboardsUtil
 * and the friend store. Whole-set loads (UpdateAllRankings, LoadFromCache) replace Collection,
 * order it by LevelID and strip entries with blank names, while single-level and
 * single-participant updates patch it in place. Looking up a missing level adds an empty board as
 * a side effect. Every mutation raises dataUpdated, so GetCollectionAsTable rebuilds its
 * level-keyed dictionary lazily on its next call.
 */
using System.Collections.Generic;
using System.Linq;

namespace NorneRel.Social {
	public class LeaderboardsController : ILeaderboardsController {

		/// <summary>
		/// Storage key shared by Cache and LoadFromCache; both must use the same name for a cached
		/// set to be found again.
		/// </summary>
		private const string rankingsCacheFileName = "rankings_cache";

		/// <summary>
		/// Dirty flag for collectionByLevel. It starts false, so GetCollectionAsTable returns null
		/// until some update or cache load has set it.
		/// </summary>
		private bool		dataUpdated;

		private IFriendStore				friendStore;
		private ILocalStorage				localStorage;
		/// <summary>
		/// Lazily built lookup by LevelID over the same Leaderboard objects held in Collection; it
		/// is rebuilt only when dataUpdated is set.
		/// </summary>
		private Dictionary<int, Leaderboard>	collectionByLevel;

		private LeaderboardsUtil lUtil;

		public LeaderboardsController(IFriendStore friendStore, ILocalStorage localStorage) {
			this.friendStore = friendStore;
			this.localStorage = localStorage;

			this.Collection = new List<Leaderboard>();

			// A null storage is only logged, not rejected; Cache and LoadFromCache dereference it
			// and so need a real instance.
			if(localStorage == null) {
				UnityEngine.Debug.LogError("LeaderboardsController | localStorage cannot be null!");
			}

			lUtil = new LeaderboardsUtil();
		}

		#region Interface implementation
		public List<Leaderboard> Collection { get; private set; }

		/// <summary>
		/// Builds a fresh list rather than editing Collection, so levels absent from rankBoardList
		/// disappear. The user list is keyed by its "id" field, and each board's rankings are
		/// joined with it and the friend store to produce Participant entries.
		/// </summary>
		public void UpdateAllRankings(List<RankDataBoard> rankBoardList, List<RawSocialData> userDataList) {
			List<Leaderboard> leaderboards = new List<Leaderboard>();
			for(int i = 0; i < rankBoardList.Count; ++i) {
				RankDataBoard rankBoard = rankBoardList[i];
				Dictionary<string, RawSocialData> dict = lUtil.ConvertToDictionary<RawSocialData>("id", userDataList);
				Participant[] participants = lUtil.ReconcileRankAndUserData(rankBoard.rankings.ToArray(), dict, friendStore);

				leaderboards.Add(new Leaderboard(rankBoard.level_id, participants));
			}

			this.Collection = leaderboards;
			// Sorting by LevelID keeps Collection and the cached file in ascending level order;
			// RemoveNulls then drops null boards and participants with a blank name.
			SortCollection ();
            RemoveNulls();

			dataUpdated = true;
		}
		/// <summary>
		/// Rebuilds one level from fresh rank data and sorts its participants with the given
		/// ranking type before storing it. An existing board for that level is replaced in its
		/// slot, which keeps the LevelID order intact; an unknown level goes through
		/// AddLevelLeaderboard, which re-sorts the collection and strips blank-name participants.
		/// </summary>
		public void UpdateLevelRankings(RankDataBoard rankDataBoard, List<RawSocialData> userDataList, Leaderboard.RankingType rankingType = Leaderboard.RankingType.Dense) {
			Dictionary<string, RawSocialData> dict = lUtil.ConvertToDictionary<RawSocialData>("id", userDataList);
			Participant[] participants = lUtil.ReconcileRankAndUserData(rankDataBoard.rankings.ToArray(), dict, friendStore);

			Leaderboard newLeaderboard = new Leaderboard(rankDataBoard.level_id, participants);
			newLeaderboard.Sort(rankingType);

			// Guard so the replace loop and the Add inside AddLevelLeaderboard have a list to work
			// on.
			if(Collection == null) {
				Collection = new List<Leaderboard>();
			}

			// Replace existing leaderboard if it exists
			for(int i = 0; i < Collection.Count; ++i) {
				if(Collection[i].LevelID == newLeaderboard.LevelID) {
					Collection[i] = newLeaderboard;

					dataUpdated = true;
					return;
				}
			}

			UnityEngine.Debug.LogWarning("LeaderboardsController.UpdateLevelRankings | Could not find level " + newLeaderboard.LevelID + " in leaderboards data. Adding new level leaderboard");
			AddLevelLeaderboard(newLeaderboard);
		}
		/// <summary>
		/// Reconciles a single rank entry with user data, then patches it into the named level.
		/// Unlike UpdateLevelRankings, an unknown level is only logged: no board is created and
		/// dataUpdated stays unchanged.
		/// </summary>
		public void UpdateParticipantRanking(int levelID, RankData rankData, List<RawSocialData> userDataList) {
			Dictionary<string, RawSocialData> dict = lUtil.ConvertToDictionary<RawSocialData>("id", userDataList);
			Participant newParticipant = lUtil.ReconcileRankAndUserData(rankData, dict, friendStore);

			for(int i = 0; i < Collection.Count; ++i) {
				if(Collection[i].LevelID == levelID) {
					// The level is known to exist here, so the GetLeaderboard call inside this
					// method finds it rather than creating an empty board.
					UpdateParticipantAtLevel(levelID, newParticipant);

					dataUpdated = true;
					return;
				}
			}

			UnityEngine.Debug.LogWarning("LeaderboardsController.UpdateParticipantRanking | Could not find level " + levelID + " in leaderboards data. Consider refreshing level leaderboard data.");
		}
		/// <summary>
		/// Local score update that needs no backend data; the private overload creates the level
		/// and the participant if either is missing.
		/// </summary>
		public void UpdateParticipantRanking(string ixraRexID, string socialID, string name, int levelID, int score, Leaderboard.RankingType rankingType = Leaderboard.RankingType.Dense) {
			this.UpdateParticipantAtLevel(ixraRexID, socialID, name, levelID, score, rankingType);

			dataUpdated = true;
		}
		/// <summary>
		/// Returns the stored dictionary unless a mutation has happened since the last call, in
		/// which case it is rebuilt from Collection. Edits made inside an existing Leaderboard show
		/// up without a rebuild, since the dictionary holds the same objects.
		/// </summary>
		public Dictionary<int, Leaderboard> GetCollectionAsTable() {
			if(dataUpdated) {
				dataUpdated = false;
				collectionByLevel =	BuildLeaderboardCollectionByLevel(Collection);
			}
			return collectionByLevel;
		}

		/// <summary>
		/// Linear search by LevelID that skips null entries. When nothing matches, an empty board
		/// is created and inserted through AddLevelLeaderboard, so a plain read can reorder
		/// Collection and mark the table dirty; null is returned only when Collection itself is
		/// null.
		/// </summary>
		public Leaderboard GetLeaderboard(int levelID) {
			if(Collection == null) {
				UnityEngine.Debug.LogWarning("LeaderboardController.GetLeaderboard | Collection seems to be null..");
				return null;
			}

			Leaderboard leaderboard = null;
			for(int i = 0; i < this.Collection.Count; ++i) {

				Leaderboard ldrboard = this.Collection[i];

				if(ldrboard == null) {
					UnityEngine.Debug.LogWarning("LeaderboarsController.GetLeaderboard | Encountered null leaderboard at index '" + i + "'. Skipping.");
					continue;
				}

				if(ldrboard.LevelID == levelID) {
					leaderboard = this.Collection[i];
					break;
				}
			}

            if (leaderboard == null) {
				UnityEngine.Debug.LogWarning("LeaderboardsController.GetLeaderboard | No leaderboard found for level '" + levelID + "'. Adding to Collection.");
				
				leaderboard = new Leaderboard(levelID, new Participant[0]);
				AddLevelLeaderboard(leaderboard);
			}

			return leaderboard;
		}
		/// <summary>
		/// A participant whose socialID is null or empty counts as not found and
		/// default(Participant) is returned, so callers can test the same field to detect a miss.
		/// The lookup may add an empty board for an unknown level.
		/// </summary>
		public Participant GetParticipantInfo(string socialID, int levelID) {

			Leaderboard leaderboard = GetLeaderboard (levelID);

			Participant participantInfo = (leaderboard == null) ? default(Participant) : leaderboard.GetParticipantInfo (socialID);
			if (string.IsNullOrEmpty (participantInfo.socialID)) {
				UnityEngine.Debug.LogWarning("LeaderboardsController.GetParticipantInfo | Participant with social ID: '" + socialID + "' does not seem to exist.");
				return default(Participant);
			}

			return participantInfo;
		}
		/// <summary>
		/// Same flow as GetParticipantInfo, but both the match and the not-found check use
		/// ixraRexID.
		/// </summary>
		public Participant GetParticipantInfoByIxrarexID(string ixrarexID, int levelID) {

			Leaderboard leaderboard = GetLeaderboard (levelID);

			Participant participantInfo = (leaderboard == null) ? default(Participant) : leaderboard.GetParticipantInfoByIxrarexID (ixrarexID);
			if (string.IsNullOrEmpty (participantInfo.ixraRexID)) {
				UnityEngine.Debug.LogWarning("LeaderboardsController.GetParticipantInfoByIxrarexID | Participant with IxraRex ID: '" + ixrarexID + "' does not seem to exist.");
				return default(Participant);
			}

			return participantInfo;
		}

		/// <summary>
		/// Caches the leaderboard data this instance.
		/// </summary>
		public void Cache() {
            // An empty or null collection writes nothing, so a previously cached file is left
            // untouched. The Leaderboard objects are first converted to serializable models, then
            // written as one JSON string.
            if (Collection != null && Collection.Count > 0)
            {
                List<CustomSerializationDataModel.LeaderboardDataModel> serializableModel = lUtil.ConvertToSerializableLeaderboardsList(Collection);

                string jsonData = NorneRel.Data.DataSerializer.GetSerializer().Serialize(serializableModel);

                if (localStorage.SaveUserData(jsonData, rankingsCacheFileName))
                {
                    UnityEngine.Debug.Log("LeaderboardsController.Cache | rankings successfully cached");
                }
                else
                {
                    UnityEngine.Debug.Log("LeaderboardsController.Cache | something went wrong saving leaderboards data");
                }
            }
		}
		/// <summary>
		/// Loads local leaderboards data into this instance.
		/// </summary>
		public void LoadFromCache() {
            // Load stringified data from local storage
			string cachedString = this.localStorage.LoadData(rankingsCacheFileName);
            // A missing or empty cache leaves Collection and the dirty flag as they were.
            if (string.IsNullOrEmpty(cachedString))
            {
                UnityEngine.Debug.LogWarning("LeaderboardsController.LoadFromCache | couldn't retrieve anything from " + rankingsCacheFileName);
                return;
            }
            // The JSON is read as an array of models, matching the list that Cache writes.
            var cachedObj = NorneRel.Data.DataSerializer.GetSerializer().Deserialize<CustomSerializationDataModel.LeaderboardDataModel[]>(cachedString);

            Collection = lUtil.ConvertToLeaderboardsList(cachedObj);

            // Fall back to an empty list so later methods that index Collection do not meet null.
            if (Collection == null)
            {
                Collection = new List<Leaderboard>();
            }

            // Sort and remove null participants
            if (Collection != null && Collection.Count > 0)
            {
                SortCollection();
                RemoveNulls();
            }

            // Marks the table dirty so GetCollectionAsTable reflects the loaded set.
            dataUpdated = true;
		}
		#endregion

		private void SortCollection() {
			// OrderBy with ToList produces a new list, so Collection gets a new reference after
			// each sort and a list obtained earlier from Collection no longer follows later
			// changes. Example: levels 3, 1, 2 become 1, 2, 3.
			this.Collection = Collection.OrderBy((Leaderboard leaderboard) => leaderboard.LevelID).ToList();
		}

		/// <summary>
		/// Sometimes there could be null participants. This will remove them from the leaderboards collection and in rankings list.
		/// </summary>
		private void RemoveNulls() {

			// Walks both lists from the end so RemoveAt does not shift items not yet visited.
			for(int i = this.Collection.Count - 1; i >= 0; --i) {
				if (this.Collection [i] == null) {
					this.Collection.RemoveAt (i);
				} else {
					for(int j = this.Collection[i].Rankings.Count - 1; j >= 0; --j) {
						if(string.IsNullOrEmpty(this.Collection[i].Rankings [j].name)) {
							UnityEngine.Debug.Log("LeaderboardsController.RemoveNulls | Found participant info with blank name. Removing.");
							this.Collection [i].Rankings.RemoveAt (j);
						}
					}
				}
			}
		}

		/// <summary>
		/// Dictionary.Add throws ArgumentException when two boards share a LevelID, so the
		/// collection must hold at most one board per level.
		/// </summary>
		private Dictionary<int, Leaderboard> BuildLeaderboardCollectionByLevel(List<Leaderboard> collection) {
			Dictionary<int, Leaderboard> collByLevel = new Dictionary<int, Leaderboard>();

			for(int i = 0; i < collection.Count; ++i) {
				Leaderboard leaderboard = collection[i];
				collByLevel.Add(leaderboard.LevelID, leaderboard);
			}

			return collByLevel;
		}

		/// <summary>
		/// Appending breaks the LevelID order, so the collection is re-sorted; the blank-name sweep
		/// then runs over every level, not just the new one.
		/// </summary>
		private void AddLevelLeaderboard(Leaderboard leaderboard) {
			this.Collection.Add(leaderboard);
			SortCollection();
            RemoveNulls();
			this.dataUpdated = true;
		}

		/// <summary>
		/// Because GetLeaderboard creates an empty board for an unknown level, the null branch
		/// below is reached only when Collection is null.
		/// </summary>
		private void UpdateParticipantAtLevel(int levelID, Participant participant, Leaderboard.RankingType rankingType = Leaderboard.RankingType.Dense) {
			Leaderboard leaderboard = GetLeaderboard(levelID);

			if(leaderboard == null) {
				UnityEngine.Debug.LogError("LeaderboardsController.UpdateParticipantAtLevel | Couldn't find leaderboard for level '" + levelID + "'");
				return;
			}

			List<Participant> participants = leaderboard.Rankings;

			for(int i = 0; i < participants.Count; ++i) {
				// Matches by ixraRexID only. A match is re-sorted, but a new participant is
				// appended unsorted at the end.
				if(participants[i].ixraRexID == participant.ixraRexID) {
					leaderboard.Rankings[i] = participant;
					leaderboard.Sort(rankingType);
					return;
				}
			}

			UnityEngine.Debug.LogWarning("LeaderboardsController.UpdateParticipantAtLevel | Adding participant with id '" + participant.ixraRexID + "' (" + participant.name + ") in level " + leaderboard.LevelID);
			leaderboard.Rankings.Add(participant);
		}

		/// <summary>
		/// Builds the participant from the raw values with rank -1, which marks it as not yet on
		/// the board. If ixraRexID matches an existing entry, that entry's socialID, name, rank and
		/// friend flag are kept and only the score changes; the passed socialID and name are used
		/// only for a new entry.
		/// </summary>
		private void UpdateParticipantAtLevel(string ixraRexID, string socialID, string name, int levelID, int score, Leaderboard.RankingType rankingType = Leaderboard.RankingType.Dense) {
			Leaderboard leaderboard = GetLeaderboard (levelID);

			if(leaderboard == null) {
				UnityEngine.Debug.LogWarning("LeaderboardsController.UpdateParticipantAtLevel | Couldn't find leaderboard for level '" + levelID + "'");
				return;
			}

			List<Participant> participantsList = leaderboard.Rankings;

			// The sixth argument fills the same slot as isFriend in the matched-case constructor
			// below, so a new entry is marked as a friend.
			Participant updated = new Participant(ixraRexID, socialID, name, -1, score, true);

			for (int i = 0; i < participantsList.Count; ++i) {
				Participant participant = participantsList[i];
				if (participant.ixraRexID == ixraRexID) {
					updated = new Participant(ixraRexID,
						participant.socialID,
						participant.name,
						participant.rank,
						score,
						participant.isFriend);

					leaderboard.Rankings[i] = updated;

					break;
				}
			}

			// The rank stays negative when no entry matched, e.g. a first score on a level, and
			// the new entry is appended; the whole board is then sorted in either case.
			if(updated.rank < 0) {
				UnityEngine.Debug.LogWarning("LeaderboardsController.UpdateParticipantAtLevel | Adding participant with id '" + ixraRexID + "' to level " + levelID);
				leaderboard.Rankings.Add (updated);
			}

			leaderboard.Sort (rankingType);
		}
	}
}
