/*
 * Drives a battle's turn flow from Unity's frame loop. Update watches the stage in BattleLogic
 * and, once per change into an attack or defence turn, calls _playBattleTurn. That method may end
 * the turn on the day limit or on lack of food, or else hand control to the player or to the AI.
 * The player path works through a queue of delayed strategies, one callback at a time. The AI path
 * repeats NextAIBattleArmy, each army's action calling back into it, until the current side is no
 * longer the AI's.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

using Game;
using Game.Data;
using Game.Logic;
using Game.AI;

public class BattleController : MonoBehaviour {
  #region 變數定義

  private BattleStage _lastStage;
  private BattleArmy _lastSelectPlayerArmy;
  private Queue<BattleDelayStrategy> _playerDelayStrategies;

  #endregion 變數定義

  #region Unity

  public void Awake() {
    BattleInstance.InitInstance();
	    // -1 is Unity's SleepTimeout.NeverSleep, so the screen stays on during battle.
	    Screen.sleepTimeout = -1;
	    ChangeIamge.Instance.ChangeCanvasImage ();

  }

  private void Start() {
    GameUI.FadeIn();
    BattleInstance.ShowAnnounce();
    // Seeding with Deployment makes the first attack or defence stage differ from it, so Update
    // starts that turn; a turn starts only on the frame the stage changes.
    _lastStage = BattleStage.Deployment;
  }

  private void Update() {
    if (BattleLogic.CurrentBattle.CurrentStage == BattleStage.Finalize) {
      _endBattle();
    } else if (BattleLogic.CurrentBattle.CurrentStage == BattleStage.AttackTurn || BattleLogic.CurrentBattle.CurrentStage == BattleStage.DefenceTurn) {
      if (_lastStage != BattleLogic.CurrentBattle.CurrentStage) {
        if (BattleLogic.GetCurrentSide() == BattleLogic.CurrentBattle.AISide) {
          // Remembers the army that is current when the AI's stage begins; StartPlayerTurn selects
          // it again if it is still active and belongs to the side whose turn it is.
          _lastSelectPlayerArmy = BattleLogic.GetCurrentBattleArmy();
          _playBattleTurn();
        } else {
          _playBattleTurn();
        }
        _lastStage = BattleLogic.CurrentBattle.CurrentStage;
      }
    }
  }

  private void LateUpdate() {
    if (GameInstance.DebugMode) {
      if (Input.GetKeyDown(KeyCode.W)) {
        CheatLogic.BattleWin(BattleLogic.CurrentBattle);
      }
      if (Input.GetKeyDown(KeyCode.E)) {
        CheatLogic.BattleNoResource(BattleLogic.CurrentBattle);
      }
      if (Input.GetKeyDown(KeyCode.D)) {
        CheatLogic.BattleNoArmy(BattleLogic.GetCurrentBattleArmy());
      }
      if (Input.GetKeyDown(KeyCode.A)) {
        CheatLogic.BattleAddActionPoint(BattleLogic.CurrentBattle.GetCorpsBySide(BattleLogic.GetCurrentSide()));
      }
    }
  }

  #endregion Unity

  private void _playBattleTurn() {
    BattleSide side = BattleLogic.GetCurrentSide();
    BattleCorps currentCorps = BattleLogic.CurrentBattle.GetCorpsBySide(side);

    // On the attackers' turn on the last day, the attackers flee once the event closes, and
    // StartTurn is not called.
    if (side == BattleSide.Attack && BattleLogic.CurrentBattle.Date == GameParams.BATTLE_MAX_DAY) {
      BattleInstance.ShowEventResult(BattleEvent.DayOut, GameData.GetText(10180), delegate {
        BattleLogic.CurrentBattle.AttackCorps.Flee(null);
      });
      return;
    }

    // StartTurn runs before the food check; a corps with zero or less food flees once the event
    // closes instead of taking its turn.
    BattleLogic.StartTurn(side);
    if (currentCorps.Food <= 0) {
      string sideText = side == BattleSide.Attack ? GameData.GetText(10181) : GameData.GetText(10182);
      BattleInstance.ShowEventResult(BattleEvent.FoodOut, sideText + GameData.GetText(10183),
        delegate {
          currentCorps.Flee(null);
        });
    } else {
      BattleInstance.ShowAnnounce();

      if (side == BattleLogic.CurrentBattle.PlayerSide) {
        _playerDelayStrategies = new Queue<BattleDelayStrategy>(BattleStrategyLogic.GetDelayStrategesBySide(side));
        _showPlayerDelayStrategy();
      } else {
        BattleInstance.MoveToAILeader();
        AIMethod.Battle_PrepareAICommand ();
        // The AI loop begins 1.5 seconds later through Unity's string-based Invoke, so the method
        // name must stay NextAIBattleArmy.
        Invoke ("NextAIBattleArmy", 1.5f);
      }
    }
  }

  private void _showPlayerDelayStrategy() {
    // Each dequeued strategy is shown and its callback recurses for the next one; strategies whose
    // location holds no player army are skipped at once, and an empty queue starts the player's
    // turn.
    if (_playerDelayStrategies.Count > 0) {
      BattleDelayStrategy delayStrategy = _playerDelayStrategies.Dequeue();
      BattleArmy army = BattleFieldLogic.GetArmyByPoint(delayStrategy.Location);
      if (army != null && army.Corps.Side == BattleLogic.CurrentBattle.PlayerSide) {
        BattleInstance.ShowStrategyDelayEffect(army, delayStrategy, delegate {
          _showPlayerDelayStrategy();
        });
      } else {
        _showPlayerDelayStrategy();
      }
    } else {
      StartPlayerTurn();
    }
  }

  private void StartPlayerTurn() {
    if (_lastSelectPlayerArmy != null && _lastSelectPlayerArmy.Status == ArmyStatus.Active && _lastSelectPlayerArmy.Corps.Side == BattleLogic.GetCurrentSide()) {
      BattleInstance.ShowArmy(_lastSelectPlayerArmy, true);
    } else {
      BattleInstance.MoveToMyLeader();
    }
  }

  internal void NextAIBattleArmy() {
    // This guard ends the AI chain: once the side changes, later callbacks return without acting.
    if (BattleLogic.GetCurrentSide() != BattleLogic.CurrentBattle.AISide) {
      return;
    }

    AIMethod.Battle_PerformAICommand ();
    BattleArmy currentArmy = BattleLogic.GetCurrentBattleArmy();
    BattleInstance.SelectBattleArmy(currentArmy);
    // A delayed strategy from an earlier turn is shown before the army acts, and the army then
    // acts from the effect's callback.
    if (currentArmy.DelayStrategy != null && currentArmy.DelayStrategy.AffectTurn < BattleLogic.CurrentBattle.Turn) {
      BattleInstance.MoveToCurrentArmy();
      BattleInstance.ShowStrategyDelayEffect(currentArmy, currentArmy.DelayStrategy, delegate {
        this.PerformAIArmy(currentArmy);
      });
    } else {
      PerformAIArmy(currentArmy);
    }
  }

  private void PerformAIArmy(BattleArmy currentArmy) {
    // A non-leader's flight continues after a 2 second message, march and strategy continue
    // through _nextAIArmy, and attack starts a fight through AIAttack after 1.5 seconds; a fleeing
    // leader makes its corps flee and calls nothing further, and any other status such as Stay
    // moves straight on.
    if (currentArmy.AIStatus != BattleAIStatus.Stay) {
      BattleInstance.ShowArmy(currentArmy, false);
    }

    if (currentArmy.AIStatus == BattleAIStatus.Flee) {
      currentArmy.Flee(null);
      if (currentArmy.IsLeader) {
        BattleInstance.HideAllCommands();
        BattleInstance.ShowOnlyMessage(string.Format(GameData.GetText(10184), GameUI.FormatSuccess(currentArmy.General.Name)), null, 0f);
        currentArmy.Corps.Flee(null);
      } else {
        BattleInstance.ShowOnlyMessage(string.Format(GameData.GetText(10185), GameUI.FormatSuccess(currentArmy.General.Name)), delegate {
          NextAIBattleArmy();
        }, 2f);
      }
    } else if (currentArmy.AIStatus == BattleAIStatus.March) {
      BattleInstance.StartMove(currentArmy.Destination, delegate {
        this._nextAIArmy();
      });
    } else if (currentArmy.AIStatus == BattleAIStatus.Strategy) {
      BattleInstance.ShowStrategyEffect(currentArmy, currentArmy.AIStrategy, _nextAIArmy);
    } else if (currentArmy.AIStatus == BattleAIStatus.Attack) {
      BattleInstance.HideAllCommands();
      BattleInstance.ShowOnlyMessage(string.Format(GameData.GetText(10186), GameUI.FormatDanger(currentArmy.General.Name), GameUI.FormatSuccess(currentArmy.TargetArmy.General.Name)), null, 0f);
      AlleriaUnity.Invoke(this, AIAttack, 1.5f);
    } else {
      NextAIBattleArmy();
    }
  }

  private void _nextAIArmy() {
    AlleriaUnity.Invoke(this, NextAIBattleArmy, 0.333f);
  }

  private void AIAttack() {
    BattleArmy ai = BattleLogic.GetCurrentBattleArmy();
    BattleInstance.StartFight(ai, ai.TargetArmy);
  }

  private void _endBattle() {
    // Called from Update on every frame in which the stage is Finalize.
    BattleInstance.ShowResult();
    BattleLogic.FinalizeBattle(BattleLogic.CurrentBattle);
  }
}
