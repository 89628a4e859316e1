/*
 * Extension methods that manage a FightArmy's timed strategies and its units. UseStrategy spends
 * strategy points and records an effect through AddStrategy, either on this army or on the
 * opposing one, then raises OnUseStragegy with the outcome. RefreshStrategy counts those effects
 * down each turn and drops the expired ones. GenerateUnits builds the leader and troop units from
 * the general's stamina, army size and formation points. The amount and weakness helpers read
 * those units back to judge the army's state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Core;
using Game.Data;

namespace Game.Logic
{
    public static class FightArmyLogic
    {
        internal static event FightStrategyHandler OnUseStragegy;

        public static bool HasStrategy(this FightArmy army, FightStrategy strategy)
        {
            // True when at least one entry of this strategy exists, whatever its unit type.
            return (from s in army.Strategies where s.Strategy == strategy select s).Count() > 0;
        }

        public static void RemoveStrategy(this FightArmy army, FightStrategy strategy)
        {
            // Removes every entry of the strategy across all unit types.
            army.Strategies.RemoveAll(s => s.Strategy == strategy);
        }

        public static void AddStrategy(this FightArmy army, FightUnitType unitType, FightStrategy strategy)
        {
            // Entries are keyed by unit type and strategy together. Adding an existing pair never
            // duplicates it; it resets the remaining turns to the value a new entry would get,
            // which is low for Stop and high otherwise.
            FightStrategyInfo si = (from s in army.Strategies where s.UnitType == unitType && s.Strategy == strategy select s).FirstOrDefault();
            if (si == null)
            {
                army.Strategies.Add(new FightStrategyInfo(unitType, strategy));
            }
            else
            {
                si.Turns = (strategy == FightStrategy.Stop) ? GameParams.FIGHT_STRATEGY_TURNS_LOW : GameParams.FIGHT_STRATEGY_TURNS_HIGH;
            }
        }

        public static void UseStrategy(this FightArmy army, FightStrategy strategy)
        {
            int cost = CoreMethod.Fight_GetStrategyCost(strategy);
            // With too few points nothing is applied, nothing is spent and no event is raised.
            if (army.StrategyPoint < cost) { return; }

            // Apply strategy
            FightArmy targetArmy = (army.Side == FightSide.Attacker) ? army.CurrentFight.Defender : army.CurrentFight.Attacker;
            bool success = true;
            // Stop and Challenge go on the enemy's zhujiang entry, and only when their chance
            // check passes. Bomb, FireArrow, LongBow and Raise are buffs on this army and always
            // succeed. In every case the points are spent after the switch, even when the check
            // fails.
            switch (strategy)
            {
                case FightStrategy.Stop:
                    if (GameMath.Percentage(GameParams.FIGHT_STOP_POSSIBILITY))
                    {
                        targetArmy.AddStrategy(FightUnitType.zhujiang, strategy);
                    }
                    else
                    {
                        success = false;
                    }
                    break;

                case FightStrategy.Bomb:
                    army.AddStrategy(FightUnitType.zhujiang, strategy);
                    break;

                case FightStrategy.FireArrow:
                case FightStrategy.LongBow:
                    army.AddStrategy(FightUnitType.gongbing, strategy);
                    break;

                case FightStrategy.Raise:
                    // Walks the enum values from qibing up to qiangbing inclusive, so each unit
                    // type in that range gets its own Raise entry.
                    for (FightUnitType unitType = FightUnitType.qibing; unitType <= FightUnitType.qiangbing; unitType++)
                    {
                        army.AddStrategy(unitType, strategy);
                    }
                    break;

                case FightStrategy.Challenge:
                    if (CoreMethod.Duel_JudgeSuccess(army, targetArmy))
                    {
                        targetArmy.AddStrategy(FightUnitType.zhujiang, strategy);
                    }
                    else
                    {
                        success = false;
                    }
                    break;
            }

            // Cost strategy point
            army.StrategyPoint -= cost;

            // Raise event
            OnUseStragegy(army, strategy, success);
        }

        public static void GenerateUnits(this FightArmy fightArmy)
        {
            // Running index shared by the leader and all troop units; it also selects the
            // formation point for each unit.
            int index = 0;
            fightArmy.Units.Clear();

            General general = fightArmy.BattleArmy.General;

            // The formation supplies locations in index order; points[0] belongs to the leader.
            Point[] points = CoreMethod.Fight_GetFormatPoints(fightArmy.Format, fightArmy.BattleArmy.Corps.IsAI); 

            // Generate genetal
            FightUnit leader = new FightUnit
            {
                Index = index,
                FightArmy = fightArmy,
                Type = FightUnitType.zhujiang,
                Location = points[0],
                Amount = general.CurrentStamina,
                Direction = fightArmy.GetForwardDirection()
            };
            fightArmy.Leader = leader;
            fightArmy.Units.Add(leader);
            index++;

            // Generate other units
            Queue<FightUnit> queue = new Queue<FightUnit>();

            // Soldiers still to be placed; each unit type in the loop takes its share and passes
            // the rest on.
            int armyAmount = general.Army;
            // Block per 100 soldiers
            const int block = GameParams.GENERAL_UNIT_AMOUNT;
            // Fills unit types downward from qiangbing to qibing, so higher enum values are served
            // first. The loop stops once every soldier is placed and skips any type whose unit cap
            // is zero.
            for (FightUnitType unitType = FightUnitType.qiangbing; unitType >= FightUnitType.qibing; unitType--)
            {
                if (armyAmount == 0) { break; }
                bool isDefenderInCastle = fightArmy.Side == FightSide.Defender && fightArmy.CurrentFight.InCastle;
                int maxUnitCount = CoreMethod.Fight_GetUnitCountByType(general, unitType, isDefenderInCastle);
                if (maxUnitCount == 0) { continue; }

                int remain = armyAmount % block;
                int amount = armyAmount / block;

                // If the type still has room for another unit, the remainder below one block first
                // becomes its own smaller unit. Example, taking a block of 100: an armyAmount of
                // 350 with a cap of 5 gives amount 3 and remain 50. That queues one unit of 50 and
                // three of 100, leaving 0. With a cap of 2, no remainder unit is made, two full
                // units are queued and 150 carries over.
                if (amount < maxUnitCount && remain > 0)
                {
                    queue.Enqueue(new FightUnit
                    {
                        FightArmy = fightArmy,
                        Type = unitType,
                        Amount = remain,
                        Direction = fightArmy.GetForwardDirection()
                    });
                    armyAmount -= remain;
                }

                // Full blocks are limited by the type's cap; soldiers beyond it are left for the
                // next type.
                int count = Math.Min(amount, maxUnitCount);
                for (int i = 0; i < count; i++)
                {
                    queue.Enqueue(new FightUnit
                    {
                        FightArmy = fightArmy,
                        Type = unitType,
                        Amount = block,
                        Direction = fightArmy.GetForwardDirection()
                    });
                }
                armyAmount -= count * block;
            }
            // Queued units take the indices and formation points after the leader, in the order
            // they were generated.
            while (queue.Count > 0)
            {
                FightUnit unit = queue.Dequeue();
                unit.Index = index;
                unit.Location = points[index];
                fightArmy.Units.Add(unit);
                index++;
            }
        }

        public static int GetUnitAmountByType(this FightArmy army, FightUnitType type, bool includeFlee = false)
        {
            // Sums soldier amounts for one type; fled units are left out unless includeFlee is
            // set.
            return includeFlee ? (from u in army.Units where u.Type == type select u.Amount).Sum()
                               : (from u in army.Units where u.Type == type && u.Status != FightUnitStatus.Flee select u.Amount).Sum();
        }

        public static int GetArmyAmount(this FightArmy army, bool includeFlee = false)
        {
            // A captured or dead leader makes the whole army count as zero. Otherwise the leader's
            // amount is excluded, dead units are always left out and fled units are left out
            // unless includeFlee is set.
            if (army.Leader.Status == FightUnitStatus.Capture || army.Leader.Status == FightUnitStatus.Dead) { return 0; }
            return includeFlee ? (from u in army.Units where u.Type != FightUnitType.zhujiang && u.Status != FightUnitStatus.Dead select u.Amount).Sum()
                               : (from u in army.Units where u.Type != FightUnitType.zhujiang && u.Status != FightUnitStatus.Flee && u.Status != FightUnitStatus.Dead select u.Amount).Sum();
        }

        public static FightUnitDirection GetForwardDirection(this FightArmy fightArmy)
        {
            // Facing depends only on whether the corps is AI (Left) or not (Right), not on
            // attacker or defender; GetBackwardDirection returns the reverse.
            return fightArmy.BattleArmy.Corps.IsAI ? FightUnitDirection.Left : FightUnitDirection.Right;
        }

        public static FightUnitDirection GetBackwardDirection(this FightArmy fightArmy)
        {
            return fightArmy.BattleArmy.Corps.IsAI ? FightUnitDirection.Right : FightUnitDirection.Left;
        }

        public static void RefreshStrategy(this FightArmy army)
        {
            // Iterates backward so that RemoveAt does not shift an unvisited entry. Each call
            // takes one turn off every entry and removes it at zero or below.
            for (int i = army.Strategies.Count - 1; i >= 0; i--)
            {
                army.Strategies[i].Turns--;
                if (army.Strategies[i].Turns <= 0)
                {
                    army.Strategies.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Does the army is weak
        /// </summary>
        /// <returns>True - Weak</returns>
        public static bool IsWeak(this FightArmy army)
        {
            General general = army.BattleArmy.General;
            // The threshold depends on force plus a random term. Example: force 80 gives 120 plus
            // Rand(0, 40), so the army is weak below roughly 120 to 160 soldiers; a higher force
            // lowers the bar.
            return army.GetArmyAmount() < 200 - general.Force + GameMath.Rand(0, general.Force / 2);
        }

        /// <summary>
        /// Does the general dying
        /// </summary>
        /// <returns>True - Dying</returns>
        public static bool IsLeaderDying(this FightArmy army)
        {
            General general = army.BattleArmy.General;
            // The leader is dying when its amount is at or below the smaller of a force-based
            // value and two thirds of the general's full Stamina. Example: force 70 and Stamina 90
            // give 20 + 3 + Rand(-5, 5) against 60, so a threshold of about 18 to 28.
            return army.Leader.Amount <= GameMath.Min(20 + (100 - general.Force) / 10 + GameMath.Rand(-5, 5), general.Stamina * 2 / 3);
        }

        /// <summary>
        /// Signature of OnUseStragegy: the acting army, the strategy used and whether it took
        /// effect.
        /// </summary>
        internal delegate void FightStrategyHandler(FightArmy army, FightStrategy strategy, bool success);
    }
}
