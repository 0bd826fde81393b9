/*
 * Two-player mode, human P1 against AI P2; player 0 starts every game because currentPlayer is
 * reset before the base NewGame deals and activates.
 */
using UnityEngine;
using UnityEngine.Events;

namespace ZenroLio {
  public class ClassicMode : GameState {
    protected override void Awake() {
      base.Awake();
    }

    public override void NewGame() {
      currentPlayer = 0;
      base.NewGame();
    }

    public override void AddPlayers() {
      CreatePlayer<Player>( "P1" );
      CreatePlayer<AIPlayer>( "P2-AI" );
    }

    public override string GetGameStateString() {
      return "ClassicMode";
    }
  }
}
