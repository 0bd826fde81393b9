namespace DigitalRubyShared
{
    /// <summary>
    /// Swipe directions
    /// </summary>
    public enum SwipeGestureRecognizerDirection
    {
        /// <summary>
        /// Fixed values keep stored or serialized directions stable if members are reordered. Any,
        /// at 4, sits after the four real directions.
        /// </summary>
        Left = 0,
        Right = 1,
        Down = 2,
        Up = 3,
        Any = 4
    }

    /// <summary>
    /// End mode for swipes
    /// </summary>
    public enum SwipeGestureRecognizerEndMode
    {
        /// <summary>
        /// Make the swipe executing first, then the swipe will end as soon as the gesture updates
        /// </summary>
        EndImmediately,

        /// <summary>
        /// Make the swipe executing first, then the swipe will continue until all touches end
        /// </summary>
        EndContinusously,

        /// <summary>
        /// Make the swipe executing first, then the swipe will end when all touches end
        /// </summary>
        EndWhenTouchEnds
    }
}
