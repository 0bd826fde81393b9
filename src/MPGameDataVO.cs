using System;

namespace ZenroLio
{
    /// <summary>
    /// The shared state of a match, written whole to the server as JSON.
    /// </summary>
    [Serializable]
    public class MPGameDataVO
    {
        /// <summary>
        /// "jaguar" or "solnonor".
        /// </summary>
        public string brand;
        /// <summary>
        /// The dealer's card order, comma-separated, e.g. "3,0,4,1,2".
        /// </summary>
        public string cardIds;
        public int handSize;
        public bool burnRule;
        /// <summary>
        /// Stat choices made so far; the latest one is stat, a CardStat value.
        /// </summary>
        public int turn;
        public int stat;
    }
}
