/*
 * Drives a fight turn by turn through the shared CurrentFight. StartTurn counts down strategies on
 * both armies and fills a queue with active units in descending Priority, one entry per action.
 * ActionNextUnit dequeues and runs one unit at a time and starts a new turn when the queue runs
 * out, while MarkNextUnit flags the unit that acts next. TestEndFight checks the leaders'
 * statuses, and FinalizeFight writes the outcome back to both generals and battle armies.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Game.Core;
using Game.Data;

namespace Game.Logic
{
    static class FightLogic
    {
        #region Fields 
        /// <summary>
        /// Must be set before any method here or in FightFieldLogic runs, since all of them read it
        /// directly.
        /// </summary>
        internal static Fight CurrentFight = null;
        /// <summary>
        /// Holds one entry per remaining action this turn; a unit appears several times when its
        /// ActionCount is above one.
        /// </summary>
        private static Queue<FightUnit> _unitActionQueue = new Queue<FightUnit>();
        /// <summary>
        /// The unit that last received a command; while its Action flag is set, ActionNextUnit does
        /// nothing.
        /// </summary>
        private static FightUnit _currentActionUnit = null;
        #endregion

        public static void FinalizeFight()
        {
            FightArmy playerArmy = CurrentFight.PlayerArmy;
            FightUnit playerLeader = playerArmy.Leader;
            General playerGeneral = playerArmy.BattleArmy.General;
            FightArmy aiArmy = CurrentFight.AIArmy;
            FightUnit aiLeader = aiArmy.Leader;
            General aiGeneral = aiArmy.BattleArmy.General;

            // These counts include fled units but not dead ones.
            int playerAmount = playerArmy.GetArmyAmount(true);
            int aiAmount = aiArmy.GetArmyAmount(true);

            // Each general gains experience from the soldiers the other side lost. Example: an
            // enemy that began with 800 and ends with 500 passes 300. This must run before Army is
            // overwritten below, because it reads the starting size.
            CoreMethod.General_GetExperience(playerGeneral, aiGeneral.Army - aiAmount);
            CoreMethod.General_GetExperience(aiGeneral, playerGeneral.Army - playerAmount);

            playerGeneral.Army = playerAmount;
            aiGeneral.Army = aiAmount;

            // The leader unit's Amount is the general's stamina, so it is copied back. A fled
            // leader then takes flee damage and is marked Dead if that leaves zero stamina.
            playerGeneral.CurrentStamina = playerLeader.Amount;
            if (playerLeader.Status == FightUnitStatus.Flee)
            {
                CoreMethod.Fight_FleeDamage(playerGeneral);
                if (playerGeneral.CurrentStamina == 0)
                {
                    playerLeader.Status = FightUnitStatus.Dead;
                }
            }

            aiGeneral.CurrentStamina = aiLeader.Amount;
            if (aiLeader.Status == FightUnitStatus.Flee)
            {
                CoreMethod.Fight_FleeDamage(aiGeneral);
                if (aiGeneral.CurrentStamina == 0)
                {
                    aiLeader.Status = FightUnitStatus.Dead;
                }
            }

            if (playerLeader.Status == FightUnitStatus.Capture)
            {
                playerArmy.BattleArmy.Capture();
            }
            if (aiLeader.Status == FightUnitStatus.Capture)
            {
                aiArmy.BattleArmy.Capture();
            }

            if (playerLeader.Status == FightUnitStatus.Dead)
            {
                playerArmy.BattleArmy.Die();
            }
            if (aiLeader.Status == FightUnitStatus.Dead)
            {
                aiArmy.BattleArmy.Die();
            }

            // The player wins only if the AI leader fled, was captured or died; every other
            // ending, including Leave, counts as an AI win for the special refresh.
            bool isPlayerDefeatAI = (aiLeader.Status == FightUnitStatus.Flee || aiLeader.Status == FightUnitStatus.Capture || aiLeader.Status == FightUnitStatus.Dead);
            GeneralLogic.RefreshSpecialAfterFight(playerGeneral, aiGeneral, isPlayerDefeatAI);
            GeneralLogic.RefreshSpecialAfterFight(aiGeneral, playerGeneral, !isPlayerDefeatAI);
        }

        #region Turn / action process
        public static FightUnit[] GetAllActiveUnits()
        {
            // Union drops duplicate units; dead and fled units are excluded.
            return (from u in CurrentFight.Attacker.Units.Union(CurrentFight.Defender.Units) where u.Status != FightUnitStatus.Dead && u.Status != FightUnitStatus.Flee select u).ToArray();
        }

        public static bool TestEndFight(out string message)
        {
            FightUnitStatus playerLeaderStatus = CurrentFight.PlayerArmy.Leader.Status;
            FightUnitStatus aiLeaderStatus = CurrentFight.AIArmy.Leader.Status;

            message = null;
            // Later checks overwrite earlier messages, so AI outcomes take precedence over player
            // outcomes and Leave over everything. The text ids are used as they stand.
            if (playerLeaderStatus == FightUnitStatus.Dead) { message = GameData.GetText(10107); }
            if (playerLeaderStatus == FightUnitStatus.Flee) { message = GameData.GetText(10108); }
            if (playerLeaderStatus == FightUnitStatus.Capture) { message = GameData.GetText(10109); }
            if (aiLeaderStatus == FightUnitStatus.Flee) { message = GameData.GetText(10110); }
            if (aiLeaderStatus == FightUnitStatus.Dead) { message = GameData.GetText(10111); }
            if (aiLeaderStatus == FightUnitStatus.Capture) { message = GameData.GetText(10112); }
            if (aiLeaderStatus == FightUnitStatus.Leave || playerLeaderStatus == FightUnitStatus.Leave) { message = GameData.GetText(10113); }

            // Any message ends the fight by setting Status to End, which makes ActionNextUnit
            // return immediately.
            bool result = (message != null);
            if (result)
            {
                CurrentFight.Status = FightStatus.End;
            }
            return result;
        }

        public static void StartTurn()
        {
            // Turn starts at 0, so the first call makes it 1.
            CurrentFight.Turn++;
            _currentActionUnit = null;
            CurrentFight.Attacker.RefreshStrategy();
            CurrentFight.Defender.RefreshStrategy();

            // Append units for the turn
            _unitActionQueue.Clear();
            // Units with higher Priority act first; each is queued once per action.
            foreach (FightUnit unit in GetAllActiveUnits().OrderByDescending(u => u.Priority))
            {
                for (int i = 0; i < unit.ActionCount; i++)
                {
                    _unitActionQueue.Enqueue(unit);
                }
            }

            // Mark the first unit
            MarkNextUnit();

            // Do action
            ActionNextUnit();
        }

        public static void ActionNextUnit()
        {
            // Acts only while Status is Fight.
            if (CurrentFight.Status != FightStatus.Fight) { return; }

            // If some unit is in action, ignore
            if (_currentActionUnit != null && _currentActionUnit.Action) { return; }

            // Check turn
            if (_unitActionQueue == null || _unitActionQueue.Count == 0)
            {
                // An empty queue begins a new turn, which refills the queue and runs its first
                // unit straight away.
                StartTurn();
                return;
            }

            // Find the next unit act
            _currentActionUnit = _unitActionQueue.Dequeue();
            // Clears the next-to-act mark set by MarkNextUnit.
            _currentActionUnit.Prepare = false;                                             // Remove mark when this round action
            // Units that died or fled after being queued are skipped by recursing to the next
            // entry.
            if (_currentActionUnit.Status != FightUnitStatus.Dead && _currentActionUnit.Status != FightUnitStatus.Flee)
            {
                // Do action
                FightUnitLogic.PerformCommand(_currentActionUnit);
                // ActionNextUnit returns early until this flag is cleared again.
                _currentActionUnit.Action = true;
                MarkNextUnit();
            }
            else
            {
                ActionNextUnit();
            }
        }

        private static void MarkNextUnit()
        {
            // When the queue is empty, the highest-priority active unit is marked because it will
            // act first next turn; First throws if no unit is active.
            FightUnit nextUnit = (_unitActionQueue == null || _unitActionQueue.Count == 0) ?
                                    GetAllActiveUnits().OrderByDescending(u => u.Priority).First()
                                    : _unitActionQueue.Peek();
            nextUnit.Prepare = true;
        }
        #endregion
    }
}
