/*
 * Animates one card with DOTween: it flips the card between face and back, slides it to the bottom
 * or top of a deck, and lifts garage cards toward the camera. faceUp is the resting state, which
 * UpdateFlipState turns into a rotation, a scale and a visible canvas; during a tween OnFlipUpdate
 * picks the canvas from the card's actual facing instead. Flip tweens set flipping through
 * OnStartFlip, then clear it and toggle faceUp in OnCompleteFlip. Flip, FlipWithoutAnimation,
 * MoveToBottomOfDeck and MoveToTopOfDeck return early while flipping is set. SetGarageCard chooses
 * which back canvas currentBack refers to, and Reset returns the card to its face-down pooled
 * state.
 */
using DG.Tweening;
using Dorromex.Attributes;
using Dorromex.ExtensionMethods;
using Dorromex.Utils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenroLio {
  [RequireComponent( typeof( Card3D ))]

  public class CardFlip:MonoBehaviour {
    /// <summary>
    /// Duration in seconds of flips and moves; deck moves scale it, so speed 1 gives a 0.25 s first
    /// slide and a 0.5 s push to topZ.
    /// </summary>
    public float speed = 1f;
    public float punch = 6f;
    public bool swipingCard;

    /// <summary>
    /// Resting side, changed only by OnCompleteFlip, SetGarageCard and Reset, so during a rotation
    /// it still names the side shown before the flip.
    /// </summary>
    public bool faceUp;
    public Image cardImage;
    public Canvas frontCanvas;
    public Canvas backCanvas;
    public Canvas backInfoCanvas;
    public bool garageCard;
    public List<Button> flipButtons;

    private Card3D card3D;
    private Canvas currentBack;
    private bool flipping;
    public bool isMovedTowardsCamera;

    public bool Flipping => flipping;

    private void Awake() {
      card3D = GetComponent<Card3D>();
      currentBack = backCanvas;
      swipingCard = false;
    }

    /// <summary>
    /// Garage cards rest face up and use the info back, so a later flip reveals backInfoCanvas
    /// instead of backCanvas. Both back canvases are set explicitly here because UpdateFlipState
    /// only touches currentBack.
    /// </summary>
    public void SetGarageCard( bool value ) {
      garageCard = value;
      faceUp = value;

      if( garageCard ) {
        backCanvas.enabled = false;
        backInfoCanvas.enabled = true;
        currentBack = backInfoCanvas;
      }
      else {
        backCanvas.enabled = true;
        backInfoCanvas.enabled = false;
        currentBack = backCanvas;
      }

      UpdateFlipState();
    }

    private void Start() {
      UpdateFlipState();
    }

    /// <summary>
    /// Snaps the card to its resting pose with no tween. Face up is y rotation 180 with x scale -1,
    /// the same negative x scale OnFlipUpdate applies once the card faces backward; face down is
    /// identity rotation and unit scale.
    /// </summary>
    private void UpdateFlipState() {
      if( faceUp ) {
        transform.eulerAngles = new Vector3( 0, 180, 0 );
        transform.localScale = new Vector3( -1, 1, 1 );
        frontCanvas.enabled = true;
        currentBack.enabled = false;
        card3D.Activate();
      }
      else {
        transform.eulerAngles = Vector3.zero;
        transform.localScale = Vector3.one;
        frontCanvas.enabled = false;
        currentBack.enabled = true;
        card3D.Deactivate();
      }
    }

    [ExposeMethodInEditor]
    public void Flip() {
      // Ignored while a flip is running; flipping is set only by OnStartFlip and cleared by
      // OnCompleteFlip or Reset.
      if( flipping ) {
        return;
      }

      AudioManager.instance.PlaySfx( "zapsplat_warfare_knife_swish_air_slash_movement_004" );

      // The target y angle comes from MathUtils.FindNearestMultiple on the current y angle;
      // FastBeyond360 lets the tween turn through the full difference to that target instead of
      // the shortest path.
      int multiple = MathUtils.FindNearestMultiple( 180, transform.eulerAngles.y, 180 );

      transform.DOLocalRotate( new Vector3( 0, multiple, 0 ), speed, RotateMode.FastBeyond360 )
               .OnStart( OnStartFlip )
               .OnUpdate( OnFlipUpdate ).OnComplete( OnCompleteFlip );

      transform.DOPunchPosition( new Vector3( 0, 0, -punch ), speed );

      // For garage cards the lift depends on the side showing when the flip begins: with the info
      // back hidden the card rises toward the camera, and with it visible the card lowers back.
      if( garageCard ) {
        if( !backInfoCanvas.enabled ) {
          MoveUpAndTowardsCamera();
        }
        else {
          MoveDownAndAwayFromCamera();
        }
      }
    }

    /// <summary>
    /// Kills running tweens first so an animation in flight cannot move the card after it has been
    /// returned to the pool; a flip killed that way never completes, so flipping is cleared here.
    /// </summary>
    public void Reset() {
      transform.DOKill();
      flipping = false;
      transform.localEulerAngles = Vector3.zero;
      transform.localPosition = Vector3.zero;
      transform.localScale = Vector3.one;
      garageCard = false;
      currentBack = backCanvas;
      faceUp = false;
      frontCanvas.enabled = false;
      backCanvas.enabled = false;
      backInfoCanvas.enabled = false;
      card3D.Deactivate();
      isMovedTowardsCamera = false;
      // All canvases were disabled above; with faceUp false this re-enables currentBack, which is
      // now backCanvas, so a released card shows its plain back.
      UpdateFlipState();
    }

    private void MoveUpAndTowardsCamera() {
      isMovedTowardsCamera = true;
      FindObjectOfType<MyCardsUI>().ToggleBrandButtons( false );
      transform.DOLocalMoveZ( -5, 1 );
      transform.DOLocalMoveY( 1, 1 );
    }

    private void MoveDownAndAwayFromCamera() {
      isMovedTowardsCamera = false;
      transform.DOLocalMoveZ( 0, 1 );
      transform.DOLocalMoveY( 0, 1 );

      this.Invoke( () => {
        FindObjectOfType<MyCardsUI>().ToggleBrandButtons( true );
      }, 0.35f );
    }

    [ExposeMethodInEditor]
    public void FlipWithoutAnimation() {
      if( flipping ) {
        return;
      }

      // A relative 0.1 s turn of 180 degrees with the same callbacks as Flip, but with no punch,
      // sound or garage lift.
      DOTween.Sequence().Append( transform.DOBlendableLocalRotateBy( new Vector3( 0, 180, 0 ), 0.1f, RotateMode.Fast )
                                          .OnStart( OnStartFlip )
                                          .OnUpdate( OnFlipUpdate ).OnComplete( OnCompleteFlip ) );
    }

    /// <summary>
    /// Only a face-up card moves. It slides sideways by 8.5 (right when toRight) while punching,
    /// optionally turning face down, then takes sort order 0, pushes to bottomZ and slides back to
    /// x 0. With speed 1 the first phase takes 1 s, the push 0.5 s, and the return slide runs from
    /// 0.25 s to 0.5 s into the push.
    /// </summary>
    [ExposeMethodInEditor]
    public void MoveToBottomOfDeck( float bottomZ, bool doFlip = true, bool toRight = true ) {
      if( flipping ) {
        return;
      }
      if( faceUp ) {
        float x = toRight ? 8.5f : -8.5f;

        Sequence flipSequence = DOTween.Sequence();

        if( doFlip ) {
          flipSequence.Append( transform.DOBlendableLocalRotateBy( new Vector3( 0, 180, 0 ), speed, RotateMode.Fast )
                                        .OnStart( OnStartFlip )
                                        .OnUpdate( OnFlipUpdate ).OnComplete( OnCompleteFlip ) );
        }

        flipSequence.Join( transform.DOLocalMoveX( x, speed ) );
        flipSequence.Join( transform.DOPunchPosition( new Vector3( 0, 0, -punch ), speed ).OnComplete( () => { SetSortOder( 0 ); } ) );
        flipSequence.Append( transform.DOLocalMoveZ( bottomZ, speed * 0.5f ) );
        flipSequence.Join( transform.DOLocalMoveX( 0, speed * 0.25f ).SetDelay( speed * 0.25f ) );
      }
    }

    /// <summary>
    /// Swipes a face-up card to bottomZ without the flipping guard or flip callbacks, so faceUp and
    /// flipping keep their values. The scale and x moves to the given values start a quarter of
    /// speed into the push.
    /// </summary>
    [ExposeMethodInEditor]
    public void MoveToBottomOfDeckWhilstFaceUp( float bottomZ, Vector3 scale, float x, bool carouselToLeft ) {
      swipingCard = true;
      float xPos = carouselToLeft ? 8.5f : -8.5f;

      Sequence flipSequence = DOTween.Sequence();

      flipSequence.Join( transform.DOLocalMoveX( xPos, speed ) );
      flipSequence.Join( transform.DOPunchPosition( new Vector3( 0, 0, -punch ), speed ).OnComplete( () => { SetSortOder( 0 ); } ) );
      flipSequence.Append( transform.DOLocalMoveZ( bottomZ, speed * 0.5f ) );

      flipSequence.Join( transform.DOScale( scale, speed * 0.25f ).SetDelay( speed * 0.25f ) );
      flipSequence.Join( transform.DOLocalMoveX( x, speed * 1.0f ).SetDelay( speed * 0.25f ) );

      // A 0.01 s absolute turn to y -180 at the start of the second phase; OnFlipUpdate picks the
      // visible canvas from the new facing without touching faceUp.
      flipSequence.Join( transform.DOLocalRotate( new Vector3( 0, -180, 0 ), 0.01f, RotateMode.Fast )
                                                            .OnUpdate( OnFlipUpdate ) );
      
      flipSequence.OnComplete(() =>
      {
        swipingCard = false;
      });
    }

    /// <summary>
    /// Slides the card out to x 8.5, applies sortOrder when that slide ends while moving to topZ,
    /// then turns it by -180 relative with the flip callbacks while it slides back to 0 and
    /// punches. Both branches turn the card, so faceUp toggles either way; the face-up branch only
    /// stretches the first slide to 2.25 times speed.
    /// </summary>
    [ExposeMethodInEditor]
    public void MoveToTopOfDeck( float topZ, int sortOrder ) {
      if( flipping ) {
        return;
      }
      if( !faceUp ) {
        Sequence flipSequence = DOTween.Sequence();
        flipSequence.Append( transform.DOLocalMoveX( 8.5f, speed * 0.25f ).OnComplete( () => { SetSortOder( sortOrder ); } ) );
        flipSequence.Join( transform.DOLocalMoveZ( topZ, speed * 0.5f ).SetDelay( speed * 0.25f ) );
        flipSequence.Append( transform.DOBlendableLocalRotateBy( new Vector3( 0, -180, 0 ), speed, RotateMode.Fast )
                                      .OnStart( OnStartFlip )
                                      .OnUpdate( OnFlipUpdate ).OnComplete( OnCompleteFlip ) );
        flipSequence.Join( transform.DOLocalMoveX( 0, speed ) );
        flipSequence.Join( transform.DOPunchPosition( new Vector3( 0, 0, -punch ), speed ) );
      }
      else {
        Sequence sequence = DOTween.Sequence();
        sequence.Append( transform.DOLocalMoveX( 8.5f, speed * 2.25f ).OnComplete( () => { SetSortOder( sortOrder ); } ) );
        sequence.Join( transform.DOLocalMoveZ( topZ, speed * 0.5f ).SetDelay( speed * 0.25f ) );
        sequence.Append( transform.DOBlendableLocalRotateBy( new Vector3( 0, -180, 0 ), speed, RotateMode.Fast )
                                  .OnStart( OnStartFlip )
                                  .OnUpdate( OnFlipUpdate ).OnComplete( OnCompleteFlip ) );
        sequence.Join( transform.DOLocalMoveX( 0, speed ) );
        sequence.Join( transform.DOPunchPosition( new Vector3( 0, 0, -punch ), speed ) );
      }
    }

    /// <summary>
    /// Like the face-down top move but with no turn, and with the slide direction taken from
    /// carouselToLeft. All four tweens begin at time zero, the z move after a delay, and
    /// swipingCard is cleared when the sequence finishes.
    /// </summary>
    [ExposeMethodInEditor]
    public void MoveToTopOfDeckWhilstFaceUp( float topZ, int sortOrder, bool carouselToLeft ) {
      swipingCard = true;
      float x = carouselToLeft ? 8.5f : -8.5f;

      Sequence flipSequence = DOTween.Sequence();
      flipSequence.Append( transform.DOLocalMoveX( x, speed * 0.25f ).OnComplete( () => { SetSortOder( sortOrder ); } ) );
      flipSequence.Join( transform.DOLocalMoveZ( topZ, speed * 0.5f ).SetDelay( speed * 0.25f ) );
      flipSequence.Join( transform.DOLocalMoveX( 0, speed ) );
      flipSequence.Join( transform.DOPunchPosition( new Vector3( 0, 0, -punch ), speed ) );

      flipSequence.OnComplete(() =>
      {
        swipingCard = false;
      });
    }

    [ExposeMethodInEditor]
    public void MoveHome() {
      Vector3 pos = transform.localPosition;
      pos.x = 0;
      pos.y = 0;
      transform.DOLocalMove( pos, speed ).SetEase( Ease.InOutSine );
    }

    public void ForceFaceUp() {
      if( !faceUp ) {
        FlipWithoutAnimation();
      }
    }

    /// <summary>
    /// Both back canvases take the front's order, so whichever back is current layers like the
    /// front. With reposition, world y becomes 0 and world x and z are kept.
    /// </summary>
    public void SetSortOder( int value, bool reposition = true ) {
      frontCanvas.sortingOrder = value;
      backCanvas.sortingOrder = backInfoCanvas.sortingOrder = value;

      if( reposition ) {
        transform.position = new Vector3( transform.position.x, 0, transform.position.z );
      }
    }

    private void OnStartFlip() {
      flipping = true;
    }

    /// <summary>
    /// Runs once for each completed flip tween. faceUp is toggled rather than read from the
    /// rotation, so it depends on how many flips have finished.
    /// </summary>
    private void OnCompleteFlip() {
      flipping = false;
      faceUp = !faceUp;
    }

    /// <summary>
    /// Called every tween frame. The dot product is positive once the card's forward has turned
    /// more than 90 degrees away from +z. At y 0 it is -1 and the back shows; at y 180 it is 1 and
    /// the front shows; at exactly 90 it is 0 and the back still shows.
    /// </summary>
    private void OnFlipUpdate() {
      if( Vector3.Dot( transform.forward, Vector3.back ) > 0 ) {
        transform.localScale = new Vector3( -Mathf.Abs( transform.localScale.x ), transform.localScale.y, transform.localScale.z );
        frontCanvas.enabled = true;
        currentBack.enabled = false;
        card3D.Activate();
      }
      else {
        transform.localScale = new Vector3( Mathf.Abs( transform.localScale.x ), transform.localScale.y, transform.localScale.z );
        frontCanvas.enabled = false;
        currentBack.enabled = true;
        card3D.Deactivate();
      }
    }
  }
}
