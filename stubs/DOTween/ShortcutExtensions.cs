// Stand-in for DOTween (DG.Tweening): the shortcut tweens on Transform, RectTransform, Image and CanvasGroup, and the tween settings.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
  /// <summary>
  /// Each shortcut's target is the object it is called on; the start value is read when the tween starts.
  /// The blendable ones and the punch add their change to whatever else moves the value.
  /// </summary>
  public static class ShortcutExtensions {
    public static Tweener DOLocalMove( this Transform t, Vector3 to, float duration ) {
      return Vector( t, to, duration, () => t.localPosition, v => t.localPosition = v );
    }

    public static Tweener DOLocalMoveX( this Transform t, float to, float duration ) {
      return Float( t, to, duration, () => t.localPosition.x, x => { Vector3 p = t.localPosition; p.x = x; t.localPosition = p; } );
    }

    public static Tweener DOLocalMoveY( this Transform t, float to, float duration ) {
      return Float( t, to, duration, () => t.localPosition.y, y => { Vector3 p = t.localPosition; p.y = y; t.localPosition = p; } );
    }

    public static Tweener DOLocalMoveZ( this Transform t, float to, float duration ) {
      return Float( t, to, duration, () => t.localPosition.z, z => { Vector3 p = t.localPosition; p.z = z; t.localPosition = p; } );
    }

    public static Tweener DOLocalRotate( this Transform t, Vector3 to, float duration, RotateMode mode = RotateMode.Fast ) {
      return Rotate( t, to, duration, mode, () => t.localEulerAngles, v => t.localEulerAngles = v );
    }

    public static Tweener DORotate( this Transform t, Vector3 to, float duration, RotateMode mode = RotateMode.Fast ) {
      return Rotate( t, to, duration, mode, () => t.eulerAngles, v => t.eulerAngles = v );
    }

    public static Tweener DOScale( this Transform t, Vector3 to, float duration ) {
      return Vector( t, to, duration, () => t.localScale, v => t.localScale = v );
    }

    /// <summary>
    /// Goes out by punch and back once over the duration.
    /// </summary>
    public static Tweener DOPunchPosition( this Transform t, Vector3 punch, float duration ) {
      return Blend( t, duration, () => t.localPosition, v => t.localPosition = v,
                    f => Add( Vector3.zero, punch, f < 1 ? (float)Math.Sin( Math.PI * f ) : 0 ) );
    }

    public static Tweener DOBlendableLocalMoveBy( this Transform t, Vector3 by, float duration ) {
      return Blend( t, duration, () => t.localPosition, v => t.localPosition = v, f => Add( Vector3.zero, by, f ) );
    }

    public static Tweener DOBlendableLocalRotateBy( this Transform t, Vector3 by, float duration, RotateMode mode = RotateMode.Fast ) {
      return Blend( t, duration, () => t.localEulerAngles, v => t.localEulerAngles = v, f => Add( Vector3.zero, by, f ) );
    }

    public static Tweener DOAnchorPosX( this RectTransform t, float to, float duration ) {
      return Float( t, to, duration, () => t.anchoredPosition.x, x => { Vector2 p = t.anchoredPosition; p.x = x; t.anchoredPosition = p; } );
    }

    public static Tweener DOColor( this Image i, Color to, float duration ) {
      return new Tweener( i, duration, () => {
        Color a = i.color;
        return f => i.color = new Color( a.r + ( to.r - a.r ) * f, a.g + ( to.g - a.g ) * f, a.b + ( to.b - a.b ) * f, a.a + ( to.a - a.a ) * f );
      } );
    }

    public static Tweener DOFade( this Image i, float to, float duration ) {
      return Float( i, to, duration, () => i.color.a, a => { Color c = i.color; c.a = a; i.color = c; } );
    }

    public static Tweener DOFade( this CanvasGroup g, float to, float duration ) {
      return Float( g, to, duration, () => g.alpha, a => g.alpha = a );
    }

    /// <summary>
    /// Kills the tweens whose target is this object (completing them first if asked); returns how many.
    /// </summary>
    public static int DOKill( this Component target, bool complete = false ) {
      return DOTween.Kill( target, complete );
    }

    static Tweener Float( Component target, float to, float duration, Func<float> get, Action<float> set ) {
      return new Tweener( target, duration, () => {
        float from = get();
        return f => set( from + ( to - from ) * f );
      } );
    }

    static Tweener Vector( Component target, Vector3 to, float duration, Func<Vector3> get, Action<Vector3> set ) {
      return new Tweener( target, duration, () => {
        Vector3 from = get();
        return f => set( Lerp( from, to, f ) );
      } );
    }

    static Tweener Rotate( Component target, Vector3 to, float duration, RotateMode mode, Func<Vector3> get, Action<Vector3> set ) {
      return new Tweener( target, duration, () => {
        Vector3 from = get();
        Vector3 end = mode == RotateMode.FastBeyond360 ? to : new Vector3( Near( from.x, to.x ), Near( from.y, to.y ), Near( from.z, to.z ) );
        return f => set( Lerp( from, end, f ) );
      } );
    }

    /// <summary>
    /// Adds the change of offset(f) since the last step to the current value.
    /// </summary>
    static Tweener Blend( Component target, float duration, Func<Vector3> get, Action<Vector3> set, Func<float, Vector3> offset ) {
      return new Tweener( target, duration, () => {
        Vector3 last = Vector3.zero;
        return f => {
          Vector3 now = offset( f );
          set( Add( Add( get(), now, 1 ), last, -1 ) );
          last = now;
        };
      } );
    }

    /// <summary>
    /// The angle equal to to (mod 360) nearest to from.
    /// </summary>
    static float Near( float from, float to ) {
      return from + ( ( to - from ) % 360 + 540 ) % 360 - 180;
    }

    static Vector3 Lerp( Vector3 a, Vector3 b, float f ) {
      return new Vector3( a.x + ( b.x - a.x ) * f, a.y + ( b.y - a.y ) * f, a.z + ( b.z - a.z ) * f );
    }

    static Vector3 Add( Vector3 a, Vector3 b, float k ) {
      return new Vector3( a.x + b.x * k, a.y + b.y * k, a.z + b.z * k );
    }
  }

  /// <summary>
  /// Settings chained on a tween; each gives back the same tween.
  /// </summary>
  public static class TweenSettingsExtensions {
    public static T SetEase<T>( this T t, Ease ease ) where T : Tween {
      return t;
    }

    public static T SetDelay<T>( this T t, float delay ) where T : Tween {
      t.delay = delay;
      return t;
    }

    public static T SetLoops<T>( this T t, int loops ) where T : Tween {
      t.loops = loops;
      return t;
    }

    /// <summary>
    /// The object that DOKill finds the tween by.
    /// </summary>
    public static T SetTarget<T>( this T t, object target ) where T : Tween {
      t.target = target;
      return t;
    }

    public static T OnStart<T>( this T t, TweenCallback action ) where T : Tween {
      t.onStart = action;
      return t;
    }

    public static T OnUpdate<T>( this T t, TweenCallback action ) where T : Tween {
      t.onUpdate = action;
      return t;
    }

    public static T OnComplete<T>( this T t, TweenCallback action ) where T : Tween {
      t.onComplete = action;
      return t;
    }
  }
}
