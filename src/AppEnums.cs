/*
 * Value sets for brand, server environment, leaderboard day, card stat and navigation behaviour;
 * they hold no logic, so their meaning comes from the code that reads them.
 */
namespace ZenroLio
{
    /// <summary>
    /// Our enums
    /// </summary>
    public enum Brand
    {
        JAGUAR,
        SOLNONOR
    }

    public enum ServerStatus
    {
        Live,
        Release,
        Staging,
        Local
    }

    public enum LeaderboardDay
    {
        THURSDAY,
        FRIDAY,
        SATURDAY,
        SUNDAY
    }

    public enum CardStat
    {
        /// <summary>
        /// Each Description attribute gives the display label for a stat, so the generic Category
        /// names map to readable text through reflection.
        /// </summary>
        [System.ComponentModel.Description("None")]
        None,

        [System.ComponentModel.Description("0-60 MPH")]
        Category1,

        [System.ComponentModel.Description("TOP SPEED")]
        Category2,

        [System.ComponentModel.Description("MAX POWER")]
        Category3,

        [System.ComponentModel.Description("COLLECTABILITY")]
        Category4,

        [System.ComponentModel.Description("DNA")]
        Category5,
    }


}

namespace Dorromex.Messaging
{
    /// <summary>
    /// NavMethod sits in a separate Dorromex.Messaging namespace from the other enums.
    /// </summary>
    public enum NavMethod
    {
        ShowOnBack,
        HideOnBack,
        Show,
        Hide,
        None
    }
}
