/*
 * Pools card objects under this transform, where a card counts as free while the pool is its
 * parent. ClaimCard returns the first free card without reparenting it, so the caller must move it
 * elsewhere or the next claim returns the same card. When no card is free, ClaimCard creates one
 * more. ReleaseCard puts a card back, resets its flip state and drops its selection listeners.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZenroLio {
  public class CardPool:MonoBehaviour {
    private List<GameObject> cards = new List<GameObject>();
    public int totalCards;

    public GameObject cardPrefab;

    private void Start() {
      InstantiateCards();
    }

    public GameObject ClaimCard() {
      foreach( GameObject obj in cards ) {
        if( obj.transform.parent == transform ) {
          return obj;
        }
      }

      return InstantiateCard();
    }

    public void ReleaseCard( GameObject card ) {
      card.transform.SetParent( transform,false );
      card.transform.localPosition = Vector3.zero;
      card.transform.localScale = Vector3.one;

      card.GetComponent<CardFlip>().Reset();
      // Clearing listeners stops the next user of this card from receiving callbacks added by the
      // previous one.
      card.GetComponent<Card3D>().selected.RemoveAllListeners();
    }

    private void InstantiateCards() {
      if( cards.Count > 0 ) {
        return;
      }

      for( int i = 0; i < totalCards; i++ ) {
        InstantiateCard();
      }
    }

    private GameObject InstantiateCard() {
      GameObject card = Instantiate( cardPrefab,Vector3.zero,Quaternion.identity );
      card.transform.SetParent( transform,false );
      card.transform.localPosition = Vector3.zero;
      card.transform.localScale = Vector3.one;
      card.GetComponent<CardFlip>().Reset();
      cards.Add( card );
      return card;
    }
  }
}
