using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace ZenroLio {
  [Serializable]
  public class CategorySelected:UnityEvent<CardStat> {

  }

  /// <summary>
  /// One side of a game. The human player's stat taps reach the match screen through its
  /// CardDeck3D; AIPlayer and the multiplayer opponent choose by invoking categorySelected, which
  /// the deck showing this player plays as a tap.
  /// </summary>
  public class Player:MonoBehaviour {
    public Deck deck;
    public List<CardVO> startingHand = new List<CardVO>();
    public CategorySelected categorySelected = new CategorySelected();

    /// <summary>
    /// The deck is added here, so it exists as soon as the player is created.
    /// </summary>
    protected virtual void Awake() {
      deck = gameObject.AddComponent<Deck>();
    }

    /// <summary>
    /// Called when this player's turn starts; the human player needs nothing here.
    /// </summary>
    public virtual void Activate() {}

    public virtual void Deactivate() {}
  }
}
