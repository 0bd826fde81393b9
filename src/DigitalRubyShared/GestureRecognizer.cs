using System;
using System.Collections.Generic;

namespace DigitalRubyShared
{
    /// <summary>
    /// Each value is a distinct power of two, so states can be combined and tested as bit flags.
    /// For example, Began | Executing gives 6. No member has the value zero, so
    /// default(GestureRecognizerState) matches none of them.
    /// </summary>
    public enum GestureRecognizerState
    {
        /// <summary>
        /// A touch is being examined to see if it meets the criteria of the gesture recognizer to continue the state machine.
        /// </summary>
        Possible = 1,

        /// <summary>
        /// The gesture has been recognized for the first time, this is usually when the gesture begins.
        /// </summary>
        Began = 2,

        /// <summary>
        /// The gesture has become more defined.
        /// </summary>
        Executing = 4,

        /// <summary>
        /// A touch ended, for discrete gestures, this is the resulting state if the gesture is recognized.
        /// </summary>
        Ended = 8,

        /// <summary>
        /// End pending - if the gesture requires some additional steps to consider the gesture ended, it should set this state. The state machine will automatically transition to ended upon a call to GestureRecognizer.Update. Note that when in this state, continuous gestures will be decoupled for the GestureRecognizer.Ended or Canceled states. If you have code to do a clean up at the end of a gesture, you should put it in the setter for GestureRecognizer.State in the Ended or Canceled case as appropriate.
        /// </summary>
        EndPending = 16,

        /// <summary>
        /// A discrete gesture was not recognized or a continuous gesture failed.
        /// </summary>
        Failed = 32,
    }

    /// <summary>
    /// Delegate for gesture recognizer state updates
    /// </summary>
    /// <param name="gesture">Gesture</param>
    public delegate void GestureRecognizerStateUpdatedDelegate(GestureRecognizer gesture);

    /// <summary>
    /// A callback for gesture triggered events
    /// </summary>
    /// <param name="gesture">Gesture that was triggered</param>
    /// <param name="touches">All current touches from start to finish of the current gesture</param>
    public delegate void GestureRecognizerUpdated(GestureRecognizer gesture, ICollection<GestureTouch> touches);
}
