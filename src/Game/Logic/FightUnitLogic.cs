/*
 * Drives one fight unit per step. PerformCommand reads the unit's command and sets its status
 * along with an attack target or a move location; AttackTarget and BombTarget later apply damage
 * through Hurt. The rival and own armies are taken from FightLogic.CurrentFight by the unit's
 * side, so that fight must be set before any call. Fleeing units head for a fixed column for their
 * side, and SpendArrowGold charges the owning corps for each arrow.
 */
using System;
using Game.Data;

namespace Game.Logic
{
    public static class FightUnitLogic
    {
        public static void PerformCommand(this FightUnit unit)
        {
            // Dead or fled units keep their status and do nothing. A unit reaches Flee only
            // through the Flee branch below, so once there it stops acting.
            if (unit.Status == FightUnitStatus.Dead || unit.Status == FightUnitStatus.Flee)
            {
                return;
            }
            bool attackerTurn = unit.FightArmy.Side == FightSide.Attacker;
            FightArmy rivalArmy = attackerTurn ? FightLogic.CurrentFight.Defender : FightLogic.CurrentFight.Attacker;
            FightUnit rivalLeader = rivalArmy.Leader;
            FightArmy currentArmy = attackerTurn ? FightLogic.CurrentFight.Attacker : FightLogic.CurrentFight.Defender;
            FightUnit currentLeader = currentArmy.Leader;
            FightUnitDirection forwardDirection = FightArmyLogic.GetForwardDirection(unit.FightArmy);
            FightUnitDirection backwardDirection = FightArmyLogic.GetBackwardDirection(unit.FightArmy);
            // Status is reset to Idle before any choice, so a unit that finds neither a target nor
            // a path this step ends idle instead of keeping last step's action.
            unit.Status = FightUnitStatus.Idle;
            if (unit.Command == FightCommand.Forward || unit.Command == FightCommand.Wait || unit.Command == FightCommand.Surround || unit.Command == FightCommand.Defence)
            {
                // Every command except Flee first tries to fight. The Surround flag is passed on
                // to the target search, and a found target wins over moving.
                FightUnit target = FightFieldLogic.FindBestTarget(unit, unit.Command == FightCommand.Surround, 0);
                if (target != null)
                {
                    unit.Direction = FightFieldLogic.GetDirection(unit.Location, target.Location);
                    unit.Status = FightUnitStatus.Attack;
                    unit.TargetUnit = target;
                }
            }
            if (unit.Status == FightUnitStatus.Attack || unit.Status == FightUnitStatus.Cast)
            {
                return;
            }
            // A zhujiang unit whose army holds the Stop strategy may still attack a target found
            // above, but it skips the movement step.
            if (unit.Type == FightUnitType.zhujiang && FightArmyLogic.HasStrategy(unit.FightArmy, FightStrategy.Stop))
            {
                return;
            }
            // Wait has no case here, so a waiting unit with no target stays idle in place.
            switch (unit.Command)
            {
                case FightCommand.Forward:
                case FightCommand.Surround:
                case FightCommand.Defence:
                    {
                        // Defence pulls the unit back toward its own leader, while Forward and
                        // Surround push it toward the rival leader. Both leaders are read at the
                        // top even when they are unused.
                        Point target = unit.Command == FightCommand.Defence ? FightFieldLogic.FindTowardLocation(unit, currentLeader.Location, backwardDirection) : FightFieldLogic.FindTowardLocation(unit, rivalLeader.Location, forwardDirection);
                        if (target != null)
                        {
                            unit.Direction = FightFieldLogic.GetDirection(unit.Location, target);
                            unit.Status = FightUnitStatus.Move;
                            unit.TargetLocation = target;
                        }
                        break;
                    }
                case FightCommand.Flee:
                    {
                        Point fleeLocation = unit.GetFleeLocation();
                        // Standing on the flee spot turns the status into Flee, which the first
                        // check then treats as gone from the fight.
                        if (unit.Location == fleeLocation)
                        {
                            unit.Status = FightUnitStatus.Flee;
                        }
                        else
                        {
                            Point target = FightFieldLogic.FindTowardLocation(unit, fleeLocation, backwardDirection);
                            if (target != null)
                            {
                                unit.Direction = FightFieldLogic.GetDirection(unit.Location, target);
                                unit.Status = FightUnitStatus.Move;
                                unit.TargetLocation = target;
                            }
                        }
                        break;
                    }
            }
        }

        public static void Hurt(this FightUnit defender, int damage)
        {
            defender.Amount -= damage;
            // Hurting is set only for positive damage, so zero damage clears it.
            defender.Hurting = damage > 0;
        }

        public static void AttackTarget(this FightUnit attacker)
        {
            FightUnit target = attacker.TargetUnit;
            // When two zhujiang units meet, no damage is dealt and the target's army gains the
            // Challenge strategy instead. TargetUnit must already have been set by PerformCommand.
            if (attacker.Type == FightUnitType.zhujiang && target.Type == FightUnitType.zhujiang)
            {
                FightArmyLogic.AddStrategy(target.FightArmy, FightUnitType.zhujiang, FightStrategy.Challenge);
            }
            else
            {
                int damage = Core.CoreMethod.Fight_GetDamage(attacker, target);
                target.Hurt(damage);
            }
        }

        public static void BombTarget(this FightUnit attacker)
        {
            FightUnitDirection direction = FightArmyLogic.GetForwardDirection(attacker.FightArmy);
            // The blast centres two steps ahead in the army's forward direction. Every unit on the
            // square around it is hurt, with no check of which side it is on.
            Point blastCenter = attacker.Location + (direction == FightUnitDirection.Left ? Point.Left : Point.Right) * 2;
            Point[] points = FightFieldLogic.GetSquarePoints(blastCenter);
            foreach (Point p in points)
            {
                FightUnit defender = FightFieldLogic.GetUnitByLocation(p);
                if (defender != null)
                {
                    defender.Hurt(Core.CoreMethod.Fight_GetBombDamage(attacker, defender));
                }
            }
            attacker.Status = FightUnitStatus.Idle;
        }

        public static Point GetFleeLocation(this FightUnit unit)
        {
            // AI corps flee to column 15 and the player's corps to column 0, keeping the current
            // row.
            return new Point(unit.FightArmy.BattleArmy.Corps.IsAI ? 15 : 0, unit.Location.Y);
        }

        /// <summary>
        /// Each arrow costs the player one gold unless the settings make arrows free. AI corps shoot
        /// for free, and a player with no gold cannot shoot.
        /// </summary>
        public static bool SpendArrowGold(this FightUnit unit)
        {
            if (unit.FightArmy.BattleArmy.Corps.IsAI || !GameInstance.ArrowNeedGold)
            {
                return true;
            }
            // Gold exactly equal to the cost still pays and leaves zero. On failure the gold is
            // left unchanged.
            if (unit.FightArmy.BattleArmy.Corps.Gold >= GameParams.FIGHT_ARROW_GOLD)
            {
                unit.FightArmy.BattleArmy.Corps.Gold -= GameParams.FIGHT_ARROW_GOLD;
                return true;
            }
            return false;
        }
    }
}
