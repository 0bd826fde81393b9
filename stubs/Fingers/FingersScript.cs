// Stand-in for Fingers (DigitalRubyShared): FingersScript, which hands the typed swipe and tap to the added gestures.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRubyShared {
  /// <summary>
  /// The scene's gesture hub. `swipe left|right` ends the added swipe gestures of that direction (or
  /// Any); `tap` ends the added tap gestures, unless CaptureGestureHandler says the tapped object
  /// captures it (the tapped object is what Physics.Raycast then hits).
  /// </summary>
  public class FingersScript : MonoBehaviour {
    static FingersScript instance;
    readonly List<GestureRecognizer> gestures = new List<GestureRecognizer>();

    /// <summary>
    /// The last FingersScript to wake; one is made on a new object if there is none.
    /// </summary>
    public static FingersScript Instance {
      get {
        if( instance == null ) new GameObject( "FingersScript" ).AddComponent<FingersScript>();
        return instance;
      }
    }

    public Func<GameObject, bool?> CaptureGestureHandler { get; set; }

    public bool AddGesture( GestureRecognizer gesture ) {
      if( gestures.Contains( gesture ) ) return false;
      gestures.Add( gesture );
      return true;
    }

    public bool RemoveGesture( GestureRecognizer gesture ) {
      return gestures.Remove( gesture );
    }

    void Awake() {
      instance = this;
      Host.Swiped += OnSwiped;
      Host.Tapped += OnTapped;
    }

    void OnDestroy() {
      Host.Swiped -= OnSwiped;
      Host.Tapped -= OnTapped;
    }

    void OnSwiped( string direction ) {
      SwipeGestureRecognizerDirection d = direction == "left" ? SwipeGestureRecognizerDirection.Left : SwipeGestureRecognizerDirection.Right;
      foreach( GestureRecognizer g in gestures.ToArray() ) {
        SwipeGestureRecognizer swipe = g as SwipeGestureRecognizer;
        if( swipe != null && ( swipe.Direction == d || swipe.Direction == SwipeGestureRecognizerDirection.Any ) ) swipe.End( 0, 0 );
      }
    }

    void OnTapped( GameObject target ) {
      if( CaptureGestureHandler != null && CaptureGestureHandler( target ) == true ) return;
      foreach( GestureRecognizer g in gestures.ToArray() ) {
        if( g is TapGestureRecognizer ) g.End( 0, 0 );
      }
    }
  }
}
