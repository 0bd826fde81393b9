using System.Collections.Generic;
using UnityEngine;
using Dorromex.Messaging;

namespace ZenroLio {
  /// <summary>
  /// A match against the opponent of MultiplayerModel.game. players[0] is this device's user,
  /// whom the match screen shows as YOU, and players[1] the opponent. users[0] is dealt first and
  /// starts on both devices, so it is player 0 on its own device and player 1 on the other.
  /// </summary>
  public class MultiplayerMode : GameState {
    /// <summary>
    /// Seconds between reads of the server's copy of the game while the match is on.
    /// </summary>
    public float pollInterval = 1f;

    ZenroLioService service;
    int gameId;
    /// <summary>
    /// Stat choices made so far in this match. MPGameDataVO.turn carries the count, so the
    /// opponent's choice is new when the server's turn is one more than this.
    /// </summary>
    int turn;
    /// <summary>
    /// True from the start of the opponent's turn until its choice is played, so a choice is
    /// played only once the match screen has finished the round before.
    /// </summary>
    bool opponentToPlay;
    bool polling;
    /// <summary>
    /// True once this device has sent EndGame, so it is sent at most once.
    /// </summary>
    bool matchOver;

    public override void NewGame() {
      MPGameDataVO gameData = MultiplayerModel.game.gameData;

      service = FindObjectOfType<ZenroLioService>();
      gameId = MultiplayerModel.game.id;
      handSize = gameData.handSize;
      burnRule = gameData.burnRule;
      currentPlayer = MultiplayerModel.game.users[0].username == PlayerModel.userDetails.username ? 0 : 1;
      turn = 0;
      matchOver = false;

      base.NewGame();

      opponentToPlay = currentPlayer == 1;
      polling = true;
      Invoke( "Poll",pollInterval );
    }

    public override void AddPlayers() {
      CreatePlayer<Player>( "P1" );
      CreatePlayer<Player>( "P2-Opponent" );
    }

    public override string GetGameStateString() {
      return "MultiplayerMode";
    }

    /// <summary>
    /// The brand's cards without the locked ones, numbered 0..n-1 as the dealer numbered them,
    /// in the dealer's cardIds order.
    /// </summary>
    protected override void LoadCardJSON() {
      MPGameDataVO gameData = MultiplayerModel.game.gameData;
      DeckVO brandDeckVO = JsonUtility.FromJson<DeckVO>( Resources.Load<TextAsset>( gameData.brand == "jaguar" ? "Data/jaguarCardData" : "Data/solnoNorCardData" ).text );
      RemoveLockedCardsFromDeckVO( brandDeckVO );

      deckVO = new DeckVO();
      deckVO.cards = new List<CardVO>();

      foreach( string cardId in gameData.cardIds.Split( ',' ) ) {
        int id = int.Parse( cardId );
        CardVO cardVO = brandDeckVO.cards[id];
        cardVO.id = id;
        deckVO.cards.Add( cardVO );
      }
    }

    /// <summary>
    /// No shuffle: the dealer's order is kept, and the starting player (users[0]) gets the first
    /// card.
    /// </summary>
    protected override void Deal() {
      deck.Deal( currentPlayer,players,handSize );
    }

    /// <summary>
    /// The local player's choice goes to the server before the turn is settled.
    /// </summary>
    public override Player WhoWinsTurn( CardStat stat ) {
      if( currentPlayer == 0 ) {
        turn++;
        MPGameDataVO gameData = MultiplayerModel.game.gameData;
        gameData.turn = turn;
        gameData.stat = (int)stat;
        service.SetGameData( gameId,gameData,( response ) => { },( request ) => { } );
      }

      return base.WhoWinsTurn( stat );
    }

    public override void StartPlayersTurn( Player player ) {
      base.StartPlayersTurn( player );
      opponentToPlay = currentPlayer == 1;
    }

    public override Player HasAnyoneWon() {
      Player winner = base.HasAnyoneWon();

      // Both devices reach the winner on the same turn; polling stops so the other device's
      // EndGame is not taken for a player leaving.
      if( winner != null ) {
        StopPolling();
      }

      return winner;
    }

    public override void EndGameEarly() {
      base.EndGameEarly();
      EndMatch();
    }

    public override void CleanUp() {
      base.CleanUp();
      EndMatch();
    }

    void Poll() {
      if( !polling ) {
        return;
      }

      service.GetGameData( gameId,OnGameData,( request ) => Invoke( "Poll",pollInterval ) );
    }

    /// <summary>
    /// A game the server has ended (the opponent left) ends the match here; otherwise the
    /// opponent's new choice is played through its categorySelected, as the AI plays its own.
    /// </summary>
    void OnGameData( MPGameResponseVO response ) {
      if( !polling ) {
        return;
      }

      if( response.game.gameStatus == "game_over" ) {
        StopPolling();
        EventManager.TriggerEvent<MultiplayerMatchEvent>( "PrematureMatchEnd",new MultiplayerMatchEvent() );
        return;
      }

      if( opponentToPlay && response.game.gameData.turn == turn + 1 ) {
        opponentToPlay = false;
        turn++;
        players[1].categorySelected.Invoke( (CardStat)response.game.gameData.stat );
      }

      Invoke( "Poll",pollInterval );
    }

    void StopPolling() {
      polling = false;
      CancelInvoke();
    }

    void EndMatch() {
      StopPolling();

      if( !matchOver ) {
        matchOver = true;
        service.EndGame( gameId,( response ) => { },( request ) => { } );
      }
    }
  }
}
