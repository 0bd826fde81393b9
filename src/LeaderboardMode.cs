using System;

namespace ZenroLio {
  /// <summary>
  /// The Syleza challenge: a game against the computer that scores player 1 for the leaderboard.
  /// </summary>
  public class LeaderboardMode : GameState {
    /// <summary>
    /// Player 1's result, filled once somebody has won.
    /// </summary>
    public PlayerSummary player1Summary = new PlayerSummary();

    int wonPoints;
    int turnsTaken;

    public override void NewGame() {
      currentPlayer = 0;
      wonPoints = 0;
      turnsTaken = 0;
      player1Summary = new PlayerSummary();
      base.NewGame();
    }

    public override void AddPlayers() {
      CreatePlayer<Player>( "P1" );
      CreatePlayer<AIPlayer>( "P2-AI" );
    }

    public override string GetGameStateString() {
      return "LeaderboardMode";
    }

    public override Player WhoWinsTurn( CardStat stat ) {
      turnsTaken++;
      return base.WhoWinsTurn( stat );
    }

    protected override void CardWon( Player winner,Player loser,CardStat cardStat ) {
      if( winner == players[0] ) {
        wonPoints += loser.deck.GetCurrentCard().vo.points;
        foreach( Card card in deck.cards ) {
          wonPoints += card.vo.points;
        }
      }

      base.CardWon( winner,loser,cardStat );
    }

    public override Player HasAnyoneWon() {
      Player winner = base.HasAnyoneWon();

      if( winner != null ) {
        // Rule: baseScore = CardVO.points of every card player 1 took in the rounds it won (the
        // beaten card and any drawn pile); a win adds multiplierScore = baseScore * (20 - turns) / 10,
        // at least baseScore / 10, so quicker wins earn more; a loss adds 0; score = base + multiplier.
        player1Summary.startingHand = players[0].startingHand;
        player1Summary.turnsTaken = turnsTaken;
        player1Summary.won = winner == players[0];
        player1Summary.baseScore = wonPoints;
        player1Summary.multiplierScore = player1Summary.won ? wonPoints * Math.Max( 1,20 - turnsTaken ) / 10 : 0;
        player1Summary.score = player1Summary.baseScore + player1Summary.multiplierScore;
        PlayerModel.latestScore = player1Summary.score;
      }

      return winner;
    }
  }
}
