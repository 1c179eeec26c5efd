/*
 * Holds an id with its rank and score as readonly fields.
 */
namespace NorneRel.Social
{
        public struct RankData {
                public readonly string id;
                public readonly int rank;
                public readonly int score;
        }
}
