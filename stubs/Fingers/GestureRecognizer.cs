// Stand-in for Fingers (DigitalRubyShared): the gesture recognizers, ended by the typed swipe and tap.
namespace DigitalRubyShared {
  /// <summary>
  /// A touch of a gesture; nothing reads one.
  /// </summary>
  public struct GestureTouch { }

  /// <summary>
  /// A gesture added to FingersScript.Instance. It waits as Possible; when its gesture is made it
  /// becomes Ended, raises StateUpdated and waits again.
  /// </summary>
  public abstract class GestureRecognizer {
    public event GestureRecognizerStateUpdatedDelegate StateUpdated;
    public GestureRecognizerState State { get; private set; } = GestureRecognizerState.Possible;
    public float FocusX { get; private set; }
    public float FocusY { get; private set; }

    internal void End( float focusX, float focusY ) {
      FocusX = focusX;
      FocusY = focusY;
      State = GestureRecognizerState.Ended;
      StateUpdated?.Invoke( this );
      State = GestureRecognizerState.Possible;
    }
  }

  /// <summary>
  /// Ended by a swipe in its Direction (or any swipe for Any).
  /// </summary>
  public class SwipeGestureRecognizer : GestureRecognizer {
    public SwipeGestureRecognizerDirection Direction { get; set; } = SwipeGestureRecognizerDirection.Any;
    public float DirectionThreshold { get; set; }
    public float MinimumDistanceUnits { get; set; }
  }

  /// <summary>
  /// Ended by a tap.
  /// </summary>
  public class TapGestureRecognizer : GestureRecognizer { }

  /// <summary>
  /// Typed input has no drag, so a pan never moves.
  /// </summary>
  public class PanGestureRecognizer : GestureRecognizer {
    public float DeltaX { get; private set; }
    public float DeltaY { get; private set; }
  }

  /// <summary>
  /// Typed input has no pinch, so the scale never changes.
  /// </summary>
  public class ScaleGestureRecognizer : GestureRecognizer {
    public float ScaleMultiplier { get; private set; } = 1;
  }
}
