// Stand-in for DOTween (DG.Tweening): tweens and sequences, played on the frame loop on scaled time.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening {
  public delegate void TweenCallback();

  /// <summary>
  /// Accepted for the callers; every tween moves evenly.
  /// </summary>
  public enum Ease { Linear, InOutQuad, InOutSine, InOutCubic, InOutCirc }

  /// <summary>
  /// Fast turns each angle the short way round; FastBeyond360 turns to the given angles as they are.
  /// </summary>
  public enum RotateMode { Fast, FastBeyond360 }

  /// <summary>
  /// A timed change: it waits its delay, starts (OnStart), moves over its duration (OnUpdate at each
  /// step), repeats for its loops (-1 = for ever) and then completes (OnComplete).
  /// </summary>
  public abstract class Tween {
    internal object target;
    internal float delay, duration, position, at, born = Time.time;
    internal int loops = 1;
    internal bool started, killed, done;
    internal TweenCallback onStart, onUpdate, onComplete;

    protected Tween() {
      DOTween.Add( this );
    }

    /// <summary>
    /// Moves the tween on by dt seconds; true once it has completed.
    /// </summary>
    internal bool Advance( float dt ) {
      position += dt;
      while( position >= delay ) {
        if( !started ) {
          started = true;
          Begin();
          onStart?.Invoke();
        }
        Apply( Math.Min( position - delay, duration ) );
        onUpdate?.Invoke();
        if( position - delay < duration ) return false;
        if( loops == 1 || duration <= 0 ) {
          onComplete?.Invoke();
          return true;
        }
        // Later loops start again from the values read at the first start; the delay is not waited again.
        if( loops > 0 ) loops--;
        position -= duration;
        Rewind();
      }
      return false;
    }

    internal void Complete() {
      loops = 1;
      Advance( float.PositiveInfinity );
    }

    internal virtual void Begin() { }

    /// <summary>
    /// Shows the tween t seconds after its start (0..duration).
    /// </summary>
    internal abstract void Apply( float t );

    internal virtual void Rewind() { }

    internal virtual int Kill( object t, bool complete ) {
      if( killed || t != target ) return 0;
      if( complete && !done ) Complete();
      killed = true;
      return 1;
    }
  }

  /// <summary>
  /// A tween of one value: setup reads the start value when the tween starts and gives the setter
  /// of the value at a fraction 0..1 of the way.
  /// </summary>
  public class Tweener : Tween {
    readonly Func<Action<float>> setup;
    Action<float> set;

    internal Tweener( object target, float duration, Func<Action<float>> setup ) {
      this.target = target;
      this.duration = duration;
      this.setup = setup;
    }

    internal override void Begin() {
      set = setup();
    }

    internal override void Apply( float t ) {
      set( duration > 0 ? t / duration : 1 );
    }
  }

  /// <summary>
  /// Tweens on one timeline: Append puts a tween after everything so far, Join alongside the last
  /// appended one. It completes after all of them.
  /// </summary>
  public sealed class Sequence : Tween {
    readonly List<Tween> tweens = new List<Tween>();
    float lastAt;

    internal Sequence() { }

    public Sequence Append( Tween t ) {
      return Insert( duration, t );
    }

    public Sequence Join( Tween t ) {
      return Insert( lastAt, t );
    }

    Sequence Insert( float at, Tween t ) {
      DOTween.tweens.Remove( t );
      t.at = lastAt = at;
      tweens.Add( t );
      duration = Math.Max( duration, at + t.delay + t.duration );
      return this;
    }

    internal override void Apply( float t ) {
      for( int i = 0; i < tweens.Count; i++ ) {
        Tween c = tweens[i];
        if( !c.done && !c.killed && t >= c.at ) {
          c.done = c.Advance( ( t >= duration ? float.PositiveInfinity : t - c.at ) - c.position );
        }
      }
    }

    internal override void Rewind() {
      foreach( Tween c in tweens ) {
        c.position = 0;
        c.started = c.done = false;
        c.Rewind();
      }
    }

    internal override int Kill( object t, bool complete ) {
      int n = 0;
      foreach( Tween c in tweens ) n += c.Kill( t, complete );
      return n + base.Kill( t, complete );
    }
  }

  public static class DOTween {
    internal static readonly List<Tween> tweens = new List<Tween>();
    static Driver driver;

    public static Sequence Sequence() {
      return new Sequence();
    }

    public static TweenerCore<float, float, FloatOptions> To( DOSetter<float> setter, float startValue, float endValue, float duration ) {
      return new TweenerCore<float, float, FloatOptions>( duration, () => f => setter( startValue + ( endValue - startValue ) * f ) );
    }

    internal static void Add( Tween t ) {
      if( driver == null ) driver = new GameObject( "[DOTween]" ).AddComponent<Driver>();
      tweens.Add( t );
    }

    /// <summary>
    /// Kills the tweens whose target is the given object, also inside sequences, completing them first
    /// when asked; returns how many.
    /// </summary>
    internal static int Kill( object target, bool complete ) {
      int n = 0;
      foreach( Tween t in tweens.ToArray() ) n += t.Kill( target, complete );
      return n;
    }

    /// <summary>
    /// Plays the tweens each frame by Time.deltaTime. A tween starts on the frame after the one it was
    /// made in; one whose target was destroyed, or that throws, is killed.
    /// </summary>
    sealed class Driver : MonoBehaviour {
      void Update() {
        foreach( Tween t in tweens.ToArray() ) {
          if( t.born >= Time.time ) continue;
          bool end;
          try {
            end = t.killed || ( t.target != null && ( t.target as UnityEngine.Object ) == null ) || t.Advance( Time.deltaTime );
          }
          catch( Exception e ) {
            Debug.LogError( e );
            end = true;
          }
          if( end ) {
            t.killed = true;
            tweens.Remove( t );
          }
        }
      }
    }
  }
}

namespace DG.Tweening.Core {
  public delegate void DOSetter<in T>( T pNewValue );

  public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct {
    internal TweenerCore( float duration, Func<Action<float>> setup ) : base( null, duration, setup ) { }
  }
}

namespace DG.Tweening.Plugins.Options {
  public struct FloatOptions { }
}
