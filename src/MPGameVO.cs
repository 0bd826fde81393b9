using System;
using System.Collections.Generic;

namespace ZenroLio
{
    /// <summary>
    /// A multiplayer game; gameStatus is "in_progress" or "game_over" once started. users[0] is
    /// the player who deals.
    /// </summary>
    [Serializable]
    public class MPGameVO
    {
        public int id;
        public string gameStatus;
        public List<MPGameUserVO> users;
        public MPGameDataVO gameData;
    }

    /// <summary>
    /// One player of a game; id stays 0 until an opponent joins, ready is 1 once the player has
    /// accepted.
    /// </summary>
    [Serializable]
    public class MPGameUserVO
    {
        public int id;
        public string username;
        public int ready;
    }
}
