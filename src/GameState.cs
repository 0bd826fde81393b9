/*
 * Runs a card game round. NewGame reloads the brand's card data, drops locked premium cards, fills
 * the shared Deck, recreates the players, deals from the shuffled deck and activates the current
 * player before switching screens. Each turn, WhoWinsTurn compares the current and next player's
 * current cards on one stat: the winner collects the loser's card plus any cards in the shared
 * deck, and a draw moves both cards into the shared deck. HasAnyoneWon ends play once one player,
 * or none, holds cards. currentPlayer indexes players in creation order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dorromex.Messaging;
using Dorromex.ExtensionMethods;
using UnityEngine.Events;

namespace ZenroLio {
  /// <summary>
  /// Concrete subclass so a UnityEvent carrying a Player can be serialized and shown in the
  /// inspector.
  /// </summary>
  [Serializable]
  public class WinnerEvent:UnityEvent<Player> {
    
  }
  
  public class GameState:MonoBehaviour {
    public int currentPlayer;
    
    /// <summary>
    /// Static, so one value is shared by every GameState; Awake copies it into handSize, replacing
    /// the inspector value.
    /// </summary>
    public static int startingHandSize = 5;
    public static bool burnRule = false;
    
    public WinnerEvent winnerEvent = new WinnerEvent();

    public int handSize = 15;
    protected List<Player> players;
    protected Deck deck;
    protected DeckVO deckVO;

    protected virtual void Awake() {
      deck = GetComponent<Deck>();
      players = new List<Player>();
      LoadCardJSON();
      handSize = startingHandSize;
    }

    public virtual void NewGame() {
      // Reloaded on every new game, so card locks reflect the user's current brand and QR codes.
      LoadCardJSON();
      deck.Populate( deckVO );
      RemovePreviousPlayers();
      AddPlayers();
      Deal();
      players[currentPlayer].Activate();
      EventManager.TriggerEvent<NavMethod>( "Processing",NavMethod.Hide );
      EventManager.TriggerEvent<NavMethod>( "Game",NavMethod.Show );
    }

    public virtual void EndGameEarly() {
      CancelInvoke();
    }

    public Player GetCurrentPlayer() {
      return players[currentPlayer];
    }

    public Player GetPlayer( int playerNum ) {
      return players[playerNum];
    }

    public virtual string GetGameStateString() {
      return "GameState";
    }

    protected virtual void Deal() {
      deck.Shuffle();
      deck.Deal( currentPlayer,players,handSize );
    }

    protected virtual void LoadCardJSON() {
      string json = Resources.Load<TextAsset>( PlayerModel.brand == Brand.JAGUAR ? "Data/jaguarCardData" : "Data/solnoNorCardData" ).text;
      deckVO = JsonUtility.FromJson<DeckVO>( json );
      RemoveLockedCardsFromDeckVO( deckVO );
    }
    
    /// <summary>
    /// Premium cards leave the deck unless the user has scanned the matching code or sylezaOver
    /// is nonzero. With no user details nothing is removed and locked flags stay as loaded.
    /// </summary>
    protected void RemoveLockedCardsFromDeckVO( DeckVO deckVO ) {
      List<CardVO> cardsToRemove = new List<CardVO>();

      if( PlayerModel.userDetails != null ) {
        foreach( CardVO cardVO in deckVO.cards ) {
          cardVO.locked = false;
          if( cardVO.carType == "Super ZenroLio" && PlayerModel.userDetails.sylezaOver == 0 ) {
            cardVO.locked = true;
            foreach( QRCodeVO qrCodeVO in PlayerModel.userQRCodes ) {
              if( qrCodeVO.hash == cardVO.qrCode ) {
                cardVO.locked = false;
                break;
              }
            }

            if( cardVO.locked ) {
              cardsToRemove.Add( cardVO );
            }
          }
        }
      }

      // Removal runs after the scan because removing from a List inside its own foreach throws
      // InvalidOperationException.
      foreach( CardVO cardVO in cardsToRemove ) {
        deckVO.cards.Remove( cardVO );
      }
    }

    private void RemovePreviousPlayers() {
      // Destroy previous players
      for( int i = 0; i < players.Count; i++ ) {
        // Destroy takes effect at the end of the frame, but the list is cleared at once, so new
        // players are never mixed with old ones in players.
        Destroy( players[i].gameObject );
      }

      players.Clear();
    }

    public virtual void AddPlayers() {
      CreatePlayer<Player>( "P1" );
      CreatePlayer<AIPlayer>( "P2-AI" );
    }

    public virtual void CleanUp() {
      RemovePreviousPlayers();
    }

    protected virtual void CreatePlayer<T>( string name ) where T : Player {
      // Each player gets its own GameObject under this one; its position in players follows
      // creation order and is the index currentPlayer uses.
      GameObject playerGO = new GameObject( name,typeof( T ) );
      playerGO.transform.SetParent( transform );

      T newPlayer = playerGO.GetComponent<T>();
      newPlayer.categorySelected.AddListenerOnce( OnPlayerCategorySelect );

      players.Add( newPlayer );
    }

    protected virtual void OnPlayerCategorySelect( CardStat stat ) {}

    public virtual Player WhoWinsTurn( CardStat stat ) {
      // The opponent is the next index, wrapping to 0: with two players, current 1 is compared
      // against player 0. A Compare result that is neither card counts as a draw and returns null.
      int nextPlayer = currentPlayer < players.Count - 1 ? currentPlayer + 1 : 0;

      Player player1 = players[currentPlayer];
      Player player2 = players[nextPlayer];

      Card card1 = player1.deck.GetCurrentCard();
      Card card2 = player2.deck.GetCurrentCard();

      Card winner = card1.Compare( card2,stat );

      if( winner == card1 ) {
        CardWon( player1,player2,stat );
        return player1;
      }

      if( winner == card2 ) {
        CardWon( player2,player1,stat );
        return player2;
      }

      CardDraw( player1,player2 );
      return null;
    }

    protected virtual void CardWon( Player winner,Player loser,CardStat cardStat ) {
      // Both current cards are read before any deck changes. The winner takes the shared deck's
      // cards, plus the loser's card unless burnRule is set, and moves its own card to the bottom;
      // the loser's card always leaves its deck.
      Card winnerCard = winner.deck.GetCurrentCard();
      Card loserCard = loser.deck.GetCurrentCard();

      winner.deck.AddCards( deck.cards );

      if( !burnRule) {
        winner.deck.AddCard( loserCard );
      }
      
      winner.deck.MoveToBottom( winnerCard );
      loser.deck.RemoveCard( loserCard );
      deck.Clear();
    }

    protected virtual void CardDraw( Player p1,Player p2 ) {
      Card card1 = p1.deck.GetCurrentCard();
      Card card2 = p2.deck.GetCurrentCard();

      // Removed drawn cards and put them in the shared deck
      p1.deck.RemoveCard( card1 );
      p2.deck.RemoveCard( card2 );

      // With burnRule the drawn cards are discarded; otherwise they wait in the shared deck for
      // the next CardWon.
      if(!burnRule ){
        deck.AddCard( card1 );
        deck.AddCard( card2 );
      }
    }

    public virtual void StartPlayersTurn( Player player ) {
      Player lastPlayer = players[currentPlayer];

      // currentPlayer is read before it changes, so the last player is deactivated even when the
      // turn passes; that comes first, so a player who keeps the turn ends up active.
      lastPlayer.Deactivate();
      player.Activate();
      currentPlayer = players.IndexOf( player );
    }

    public virtual Player HasAnyoneWon() {
      List<Player> playersWithCards = new List<Player>();

      foreach( Player player in players ) {
        if( player.deck.cards.Count > 0 ) {
          playersWithCards.Add( player );
        }
      }

      // A winner exists once exactly one player still has cards. When a draw has taken the last
      // cards of all, the player who chose the stat wins.
      if( playersWithCards.Count == 1 ) {
        return playersWithCards[0];
      }

      if( playersWithCards.Count == 0 ) {
        return players[currentPlayer];
      }

      return null;
    }
  }

  /// <summary>
  /// Per-player record of a game; the three score fields start at -1 rather than 0.
  /// </summary>
  public class PlayerSummary {
    public List<CardVO> startingHand = new List<CardVO>();
    public int score = -1;
    public int baseScore = -1;
    public int multiplierScore = -1;
    public int turnsTaken;
    public bool won;
  }
}
