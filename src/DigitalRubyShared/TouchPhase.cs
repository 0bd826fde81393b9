namespace DigitalRubyShared
{
    /// <summary>
    /// Unknown comes first, so an unset value defaults to Unknown rather than Began.
    /// </summary>
    public enum TouchPhase
    {
        Unknown,

        /// <summary>
        /// A finger touched the screen.
        /// </summary>
        Began,

        /// <summary>
        /// A finger is touching the screen but hasn't moved.
        /// </summary>
        Stationary,

        /// <summary>
        /// A finger moved on the screen.
        /// </summary>
        Moved,

        /// <summary>
        /// A finger was lifted from the screen. This is the final phase of a touch.
        /// </summary>
        Ended,

        /// <summary>
        /// The system cancelled tracking for the touch.
        /// </summary>
        Cancelled
    }
}
