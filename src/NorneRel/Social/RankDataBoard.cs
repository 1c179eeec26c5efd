using System.Collections.Generic;

namespace NorneRel.Social
{
    /// <summary>
    /// The rankings of one level as the leaderboards server sends them:
    /// {"level_id":..,"rankings":[{"id","rank","score"}]}.
    /// </summary>
    public class RankDataBoard
    {
        public int level_id;
        public List<RankData> rankings;
    }
}
