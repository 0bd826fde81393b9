using DG.Tweening;
using UnityEngine;

namespace ZenroLio {
  /// <summary>
  /// The camera rig that frames the card decks. The match screen also tweens its transform
  /// directly.
  /// </summary>
  public class DeckCameraControl:MonoBehaviour {
    /// <summary>
    /// Added to the deck's position when framing it.
    /// </summary>
    public Vector3 offset;
    /// <summary>
    /// How far in front of a deck (towards -z) the rig stands when zoomed in.
    /// </summary>
    public float distance = 363f;
    /// <summary>
    /// The rig's z in My Cards, further back so a whole carousel is in view.
    /// </summary>
    public float myCardsZ = -600f;

    Vector3 startPosition;
    Vector3 startRotation;

    void Start() {
      startPosition = transform.localPosition;
      startRotation = transform.localEulerAngles;
    }

    /// <summary>
    /// Frames the deck: instant places the rig at once, tween moves it there over a second
    /// (My Cards passes true, false; the match screen false, true).
    /// </summary>
    public void ZoomIn( CardDeck3D deck,bool instant,bool tween ) {
      Vector3 target = deck.transform.localPosition + offset + new Vector3( 0,0,-distance );

      if( instant ) {
        transform.localPosition = target;
      }

      if( tween ) {
        transform.DOLocalMove( target,1f );
      }
    }

    /// <summary>
    /// Slides across to the deck, keeping the current distance.
    /// </summary>
    public void MoveTo( CardDeck3D deck ) {
      Vector3 target = deck.transform.localPosition + offset;
      transform.DOLocalMove( new Vector3( target.x,target.y,transform.localPosition.z ),0.5f );
    }

    public void SetToMyCards() {
      transform.localPosition = new Vector3( transform.localPosition.x,transform.localPosition.y,myCardsZ );
      transform.localEulerAngles = Vector3.zero;
    }

    /// <summary>
    /// Back to where the scene placed the rig.
    /// </summary>
    public void Reset() {
      transform.DOKill();
      transform.localPosition = startPosition;
      transform.localEulerAngles = startRotation;
    }
  }
}
