/*
 * Turns the leaderboards service's JSON into rank records and the Passport answer into social user
 * records, then joins the two. The usual path is: decode the boards, build one id list with
 * BuildListOfIDs for the user query, key the returned users by a field with ConvertToDictionary,
 * and reconcile each rank with its user and the friend store into a Participant. The remaining
 * methods convert leaderboards to and from their serializable models.
 */
using System.Collections.Generic;
using System.Reflection;
using JsonFx.Json;

namespace NorneRel.Social
{
    /// <summary>
    /// Reads the leaderboards and Passport answers, builds the Passport user query, and joins
    /// ranks with users into leaderboards.
    /// </summary>
    public class LeaderboardsUtil
    {
        /// <summary>
        /// Nothing to release: the util keeps no state between calls.
        /// </summary>
        public void Dispose()
        {
        }

        public RankData DecodeRankData(string json)
        {
            return JsonReader.Deserialize<RankData>(json);
        }

        public RankDataBoard DecodeRankDataBoard(string json)
        {
            return JsonReader.Deserialize<RankDataBoard>(json);
        }

        public List<RankDataBoard> DecodeRankDataBoardList(string json)
        {
            // A null decode becomes an empty list, so callers can loop over the result without a
            // null check.
            return JsonReader.Deserialize<List<RankDataBoard>>(json) ?? new List<RankDataBoard>();
        }

        /// <summary>
        /// Reads {"users":[{"id","facebook_id","facebook_name"}]}.
        /// </summary>
        public List<RawSocialData> DecodeUserDataList(string json)
        {
            UserList users = JsonReader.Deserialize<UserList>(json);
            // A null answer and an answer with no users field both give an empty list.
            return users == null || users.users == null ? new List<RawSocialData>() : users.users;
        }

        public IJsonSerializable BuildListOfIDs(RankData rankData)
        {
            return new IdList(new List<string> { rankData.id });
        }

        public IJsonSerializable BuildListOfIDs(RankDataBoard rankDataBoard)
        {
            return BuildListOfIDs(new List<RankDataBoard> { rankDataBoard });
        }

        /// <summary>
        /// Every ranked id of the boards once: {"ids":[..]}.
        /// </summary>
        public IJsonSerializable BuildListOfIDs(List<RankDataBoard> rankDataBoards)
        {
            List<string> ids = new List<string>();
            foreach (RankDataBoard board in rankDataBoards)
            {
                foreach (RankData rankData in board.rankings)
                {
                    // Contains keeps the first-seen order. Example: boards ranking [a,b] and [b,c]
                    // give ids [a,b,c]. Each check scans the whole list, so the cost grows with
                    // the square of the number of ids.
                    if (!ids.Contains(rankData.id))
                    {
                        ids.Add(rankData.id);
                    }
                }
            }
            return new IdList(ids);
        }

        /// <summary>
        /// The items keyed by the value of their public field fieldName; a later duplicate wins.
        /// </summary>
        public Dictionary<string, T> ConvertToDictionary<T>(string fieldName, List<T> list)
        {
            // GetField looks up a public field by name. If there is no such field it returns null,
            // and the loop then throws on the first item of a non-empty list.
            FieldInfo field = typeof(T).GetField(fieldName);
            Dictionary<string, T> result = new Dictionary<string, T>();
            foreach (T item in list)
            {
                // Items whose field is null are left out. Other keys go through ToString, so a
                // field holding 42 is keyed as "42".
                object key = field.GetValue(item);
                if (key != null)
                {
                    // Indexer assignment, unlike Add, does not throw on a duplicate key.
                    result[key.ToString()] = item;
                }
            }
            return result;
        }

        public Participant[] ReconcileRankAndUserData(RankData[] rankData, Dictionary<string, RawSocialData> users, IFriendStore friendStore)
        {
            // The output keeps the input order, with one Participant per rank.
            Participant[] participants = new Participant[rankData.Length];
            for (int i = 0; i < rankData.Length; ++i)
            {
                participants[i] = ReconcileRankAndUserData(rankData[i], users, friendStore);
            }
            return participants;
        }

        /// <summary>
        /// A ranked id with no user gets no social id and no name (LeaderboardsController drops
        /// nameless participants).
        /// </summary>
        public Participant ReconcileRankAndUserData(RankData rankData, Dictionary<string, RawSocialData> users, IFriendStore friendStore)
        {
            RawSocialData user;
            // A null id is looked up as the empty string because Dictionary keys cannot be null. A
            // miss leaves user null.
            users.TryGetValue(rankData.id ?? string.Empty, out user);
            string socialId = user == null ? null : user.facebook_id;
            string name = user == null ? null : user.facebook_name;
            // The player counts as a friend only when there is a social id, a friend store, and a
            // match in that store; anything missing gives false.
            bool isFriend = socialId != null && friendStore != null && friendStore.GetFriendDataBySocialId(socialId) != null;
            return new Participant(rankData.id, socialId, name, rankData.rank, rankData.score, isFriend);
        }

        public List<Leaderboard> ConvertToLeaderboardsList(CustomSerializationDataModel.LeaderboardDataModel[] models)
        {
            if (models == null)
            {
                // A null array gives null, not an empty list.
                return null;
            }
            List<Leaderboard> leaderboards = new List<Leaderboard>();
            foreach (CustomSerializationDataModel.LeaderboardDataModel model in models)
            {
                leaderboards.Add(new Leaderboard(new LeaderboardAttributes(model.attributes)));
            }
            return leaderboards;
        }

        public List<CustomSerializationDataModel.LeaderboardDataModel> ConvertToSerializableLeaderboardsList(List<Leaderboard> leaderboards)
        {
            List<CustomSerializationDataModel.LeaderboardDataModel> models = new List<CustomSerializationDataModel.LeaderboardDataModel>();
            foreach (Leaderboard leaderboard in leaderboards)
            {
                models.Add(new CustomSerializationDataModel.LeaderboardDataModel(leaderboard));
            }
            return models;
        }

        /// <summary>
        /// The shape JsonReader fills from the Passport answer; the field name must match the
        /// "users" key.
        /// </summary>
        private class UserList
        {
            public List<RawSocialData> users;
        }

        private class IdList : IJsonSerializable
        {
            /// <summary>
            /// A public field named ids, so JsonWriter writes it as {"ids":[..]}.
            /// </summary>
            public List<string> ids;

            public IdList(List<string> ids)
            {
                this.ids = ids;
            }

            public string ToJson()
            {
                return JsonWriter.Serialize(this);
            }
        }
    }
}
