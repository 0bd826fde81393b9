/*
 * Serializable record for one leaderboard row: rank, username, score and brand number.
 */
using System;

namespace ZenroLio
{
    [Serializable]
    public class LeaderboardEntryVO
    {
        public int rank;
        public string username;
        public int score;
        public int brand;
    }
}
