using UnityEngine;

namespace ZenroLio {
  /// <summary>
  /// What the end screens read about the last finished game.
  /// </summary>
  public class GameSummary {
    public string gameStateType;
    /// <summary>
    /// Index of the winning player; 0 is the player on this device.
    /// </summary>
    public int winner;
    public PlayerSummary player1 = new PlayerSummary();
  }

  /// <summary>
  /// The scene's game object: starts a mode and answers the match screen through its GameState.
  /// </summary>
  public class ZenroLioGame:MonoBehaviour {
    /// <summary>
    /// Never null, as the end screens may read it before any game has finished.
    /// </summary>
    public static GameSummary lastGameSummary = new GameSummary();

    public GameState gameState;
    public WinnerEvent winnerEvent = new WinnerEvent();

    /// <summary>
    /// Replaces the previous mode with a new T, whose Awake reads the current static hand size,
    /// and starts a game. The Deck on this object is the draw pile GameState.Awake looks for.
    /// </summary>
    public void PlayGame<T>() where T : GameState {
      Deck deck = GetComponent<Deck>();
      if( deck == null ) {
        deck = gameObject.AddComponent<Deck>();
      }
      // A game left early can leave drawn cards on the pile.
      deck.Clear();

      if( gameState != null ) {
        gameState.CleanUp();
        Destroy( gameState );
      }

      gameState = gameObject.AddComponent<T>();
      gameState.NewGame();
    }

    public Player GetPlayer( int playerNum ) {
      return gameState.GetPlayer( playerNum );
    }

    public Player GetCurrentPlayer() {
      return gameState.GetCurrentPlayer();
    }

    public Player WhoWinsTurn( CardStat stat ) {
      return gameState.WhoWinsTurn( stat );
    }

    public void StartPlayersTurn( Player player ) {
      gameState.StartPlayersTurn( player );
    }

    public void CleanUp() {
      gameState.CleanUp();
    }

    /// <summary>
    /// Once somebody has won, records lastGameSummary and raises winnerEvent.
    /// </summary>
    public Player HasAnyoneWonGame() {
      Player winner = gameState.HasAnyoneWon();

      if( winner != null ) {
        LeaderboardMode leaderboardMode = gameState as LeaderboardMode;

        lastGameSummary = new GameSummary();
        lastGameSummary.gameStateType = gameState.GetGameStateString();
        lastGameSummary.winner = winner == GetPlayer( 0 ) ? 0 : 1;
        lastGameSummary.player1 = leaderboardMode != null ? leaderboardMode.player1Summary : new PlayerSummary();
        winnerEvent.Invoke( winner );
      }

      return winner;
    }
  }
}
