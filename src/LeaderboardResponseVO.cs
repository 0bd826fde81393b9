/*
 * Serializable leaderboard reply holding the entry list, the user's own entry and a remaining-time
 * count.
 */
using System;
using System.Collections.Generic;

namespace ZenroLio
{
    [Serializable]
    public class LeaderboardResponseVO
    {
        public int timeRemaining;
        public List<LeaderboardEntryVO> entries;
        public LeaderboardEntryVO userEntry;
    }
}
