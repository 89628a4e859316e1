/*
 * Decides whether a battle strategy can be cast, rolls whether it succeeds, builds one damage
 * record per affected army, applies those records, and keeps delayed effects that trigger later on
 * board locations. Callers check CheckStrategyUsable and CheckStrategySuccess, then pass the array
 * from CalculateStrategyDamage to FinalizeStrategy. FinalizeStrategy applies the immediate losses
 * and, for False, Chain, Voodoo and Ambush, registers entries in the shared static DelayDamages
 * list. Those entries are looked up with GetDelayStrategy, sized by CalculateDelayStrategy and
 * applied by FinalizeDelayStrategy; Initialize resets the static state between battles.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Game.Data;
using Game.DataStructure;
using Game.Core;
using System.Xml.Serialization;

namespace Game.Logic
{
    static class BattleStrategyLogic
    {
        public static BattleStrategy CurrentStrategy = BattleStrategy.None;

        /// <summary>
        /// Pending delayed effects, at most one per board location because
        /// _addDelayStrategyByLocation replaces any earlier entry at the same point; entries
        /// created by one cast share an Id.
        /// </summary>
        public static List<BattleDelayStrategy> DelayDamages = new List<BattleDelayStrategy>();

        public static void Initialize()
        {
            CurrentStrategy = BattleStrategy.None;
            // The list is static, so without this clear the effects of a previous battle would
            // still trigger.
            DelayDamages.Clear();
        }

        #region Strategy

        public static bool CheckStrategyUsable(
            BattleArmy caster,
            BattleArmy target,
            BattleStrategy strategy)
        {
            Boolean usable = true;
            TerrainType targetTerrain = BattleFieldLogic.GetTerrainByPoint(BattleLogic.CurrentBattle.BattleField, target.Location);
            // Counts the armies GetAroundFriendAmies returns for the target, leaving out those
            // standing on castles; Together and Flame need at least one.
            int around = BattleFieldLogic.GetAroundFriendAmies(target).Where(a => BattleFieldLogic.GetTerrainByPoint(BattleLogic.CurrentBattle.BattleField, a.Location) != TerrainType.Castle).Count();
            TerrainType casterTerrain = BattleFieldLogic.GetTerrainByPoint(BattleLogic.CurrentBattle.BattleField, caster.Location);
            // Needs Range 1 and a shared X or Y, so the two positions lie on one row or column;
            // TurnKill, Rock and CrossBow depend on this.
            Boolean attackable = Point.Range(caster.Location, target.Location) == 1 && (caster.Location.X == target.Location.X || caster.Location.Y == target.Location.Y);
            // Ground that burns; Fire and Flame also accept Forest, and Voodoo accepts Forest and
            // Mountain too.
            Boolean flameTerrain = targetTerrain == TerrainType.Plain || targetTerrain == TerrainType.Hopital || targetTerrain == TerrainType.School || targetTerrain == TerrainType.Weapon;

            Boolean targetHasArmy = target.General.Army > 0;
            Boolean targetHasStamina = target.General.CurrentStamina > 0;

            // usable starts true, so any strategy without a case here, such as None, is reported
            // usable.
            switch (strategy)
            {
                case BattleStrategy.Befriend:
                    // Leaders and armies inside a castle cannot be turned.
                    usable = !target.IsLeader && targetTerrain != TerrainType.Castle;
                    break;
                case BattleStrategy.Fire:
                    usable = (flameTerrain || targetTerrain == TerrainType.Forest) && targetHasArmy;
                    break;
                case BattleStrategy.Trap:
                    usable = (targetTerrain == TerrainType.Mounain || targetTerrain == TerrainType.Forest) && targetHasStamina;
                    break;
                case BattleStrategy.Hit:
                case BattleStrategy.False:
                    usable = (targetTerrain == TerrainType.Mounain || targetTerrain == TerrainType.Forest) && targetHasArmy;
                    break;
                case BattleStrategy.Water:
                    usable = targetTerrain == TerrainType.River && targetHasArmy;
                    break;
                case BattleStrategy.FireArrow:
                    // Targets only the enemy leader and needs the corps to still have food,
                    // because the effect reduces Corps.Food.
                    usable = target.IsLeader && targetTerrain != TerrainType.Castle && target.Corps.Food > 0;
                    break;
                case BattleStrategy.TurnKill:
                    usable = targetTerrain == TerrainType.Castle && attackable && targetHasArmy;
                    break;
                case BattleStrategy.Together:
                    usable = (targetTerrain == TerrainType.Mounain || targetTerrain == TerrainType.Forest) && around > 0;
                    break;
                case BattleStrategy.Rock:
                    usable = (casterTerrain == TerrainType.Castle || casterTerrain == TerrainType.Mounain) && attackable && targetHasArmy && targetHasStamina;
                    break;
                case BattleStrategy.Chain:
                    // Chain also needs a neighbouring army that is itself on a river.
                    int aroundRiver = BattleFieldLogic.GetAroundFriendAmies(target).Where(a => BattleFieldLogic.GetTerrainByPoint(BattleLogic.CurrentBattle.BattleField, a.Location) == TerrainType.River).Count();
                    usable = targetTerrain == TerrainType.River && aroundRiver > 0;
                    break;
                case BattleStrategy.Flood:
                    usable = targetTerrain == TerrainType.River;
                    break;
                case BattleStrategy.Ambush:
                    // Only the caster is checked: it must stand in forest and hold at least 100
                    // army, the amount CalculateStrategyDamage charges it.
                    usable = casterTerrain == TerrainType.Forest && caster.General.Army >= 100;
                    break;
                case BattleStrategy.CrossBow:
                    usable = casterTerrain == TerrainType.Castle && attackable && targetHasArmy;
                    break;
                case BattleStrategy.Flame:
                    usable = (flameTerrain || targetTerrain == TerrainType.Forest) && around > 0;
                    break;
                case BattleStrategy.Voodoo:
                    usable = (flameTerrain || targetTerrain == TerrainType.Forest || targetTerrain == TerrainType.Mounain) && targetHasArmy;
                    break;
            }

            return usable;
        }

        public static bool CheckStrategySuccess(
            BattleArmy caster,
            BattleArmy target,
            BattleStrategy strategy)
        {
            // The rate comes from CoreMethod and is rolled by GameMath.Rate with 100 as its second
            // argument.
            int successRate = CoreMethod.Battle_StrategySuccessRate(caster, target, strategy);

            return GameMath.Rate(successRate, 100);
        }

        public static BattleStrategyDamage[] CalculateStrategyDamage(
            BattleArmy caster,
            BattleArmy target,
            BattleStrategy strategy)
        {
            List<BattleStrategyDamage> finalDamages = new List<BattleStrategyDamage>();
            // The primary target is always the first entry, flagged true; chained armies follow,
            // flagged false.
            finalDamages.Add(new BattleStrategyDamage(caster, target, true));

            // Only Together, Chain, Flood and Flame spread to other armies; Chain passes River,
            // Flame passes Castle and Flood passes no terrain to GetConnectFriendAmies.
            List<BattleArmy> chains = new List<BattleArmy>();
            if (strategy == BattleStrategy.Together)
            {
                chains.AddRange(BattleFieldLogic.GetAroundFriendAmies(target));
            }
            else if (strategy == BattleStrategy.Chain)
            {
                chains.AddRange(BattleFieldLogic.GetConnectFriendAmies(target, new TerrainType[] { TerrainType.River }, true));
            }
            else if (strategy == BattleStrategy.Flood)
            {
                chains.AddRange(BattleFieldLogic.GetConnectFriendAmies(target, new TerrainType[] { }, false));
            }
            else if (strategy == BattleStrategy.Flame)
            {
                chains.AddRange(BattleFieldLogic.GetConnectFriendAmies(target, new TerrainType[] { TerrainType.Castle }, false));
            }
            finalDamages.AddRange(chains.Select(a => new BattleStrategyDamage(caster, a, false)));

            // Every entry, primary or chained, uses the caster's stats but takes a fresh random
            // roll, so chained armies receive independent amounts.
            foreach (BattleStrategyDamage damage in finalDamages)
            {
                int armyDamage = 0;
                if (strategy == BattleStrategy.Fire || strategy == BattleStrategy.Together || strategy == BattleStrategy.TurnKill)
                {
                    // Example: Intelligence 80, roll 10 and Level 5 give 80 + 4 + 30 = 114.
                    armyDamage = (caster.General.Intelligence * GameMath.Rand(9, 13) / 10) + (caster.General.Level - 1) + 30;
                }
                if (strategy == BattleStrategy.Water || strategy == BattleStrategy.Flood)
                {
                    // Example: Intelligence 70, roll 20 and Level 1 give 140 + 0 + 7 = 147.
                    armyDamage = (caster.General.Intelligence * GameMath.Rand(20, 26) / 10) + (caster.General.Level - 1) + 7;
                }
                if (strategy == BattleStrategy.Hit || strategy == BattleStrategy.Rock)
                {
                    armyDamage = caster.General.Force * GameMath.Rand(14, 20) / 10;
                }
                if (strategy == BattleStrategy.Flame)
                {
                    armyDamage = caster.General.Intelligence * GameMath.Rand(30, 35) / 10;
                }
                if (strategy == BattleStrategy.CrossBow)
                {
                    // Example: roll 200, Intelligence 60 and Force 80 give 200 + 70 = 270.
                    armyDamage = GameMath.Rand(150, 349) + (caster.General.Intelligence + caster.General.Force) / 2;
                }
                if (strategy == BattleStrategy.Ambush)
                {
                    // Ambush and TurnKill cost the caster army; neither adds chained entries, so
                    // FinalizeStrategy applies this self loss once.
                    damage.SelfArmyReduce = 100;
                }
                if (strategy == BattleStrategy.TurnKill)
                {
                    damage.SelfArmyReduce = GameMath.Rand(50, 100);
                }
                if (strategy == BattleStrategy.Voodoo)
                {
                    // This is only the immediate damage; the delayed tick recomputes Damage in
                    // CalculateDelayStrategy.
                    armyDamage = GameMath.Rand(50, 150);
                }
                if (armyDamage > 0)
                {
                    // A zero leaves ArmyReduce untouched for strategies that only affect stamina,
                    // food, turns or loyalty; Cut bounds the amount against the receiver's current
                    // army.
                    damage.ArmyReduce = GameMath.Cut(damage.Reciever.General.Army, armyDamage, 0);
                }

                if (strategy == BattleStrategy.Trap || strategy == BattleStrategy.Rock)
                {
                    // Example: roll 6, Level 5, Intelligence 60 and Force 40 give 6 * (4 + 10) /
                    // 10 = 8; Cut is given 1 here instead of 0.
                    int staminaDamage = (GameMath.Rand(5, 7) * (caster.General.Level - 1 + (caster.General.Intelligence + caster.General.Force) / 10)) / 10;
                    damage.StaminaReduce = GameMath.Cut(damage.Reciever.General.CurrentStamina, staminaDamage, 1);
                }
                if (strategy == BattleStrategy.FireArrow)
                {
                    // Cut limits the burnt food to what the corps has. Example: Food 1000, roll 12,
                    // Intelligence 50 gives 120 + 10 = 130.
                    damage.FoodReduce = GameMath.Cut(damage.Reciever.Corps.Food, (damage.Reciever.Corps.Food * GameMath.Rand(10, 14) / 100) + (caster.General.Intelligence / 5), 0);
                }
                if (strategy == BattleStrategy.False)
                {
                    // StopTurn becomes the lifetime of the delayed entry created in
                    // FinalizeStrategy; Chain fixes it at 2.
                    damage.StopTurn = GameMath.Rand(1, 2);
                }
                if (strategy == BattleStrategy.Chain)
                {
                    damage.StopTurn = 2;
                }
                if (strategy == BattleStrategy.Voodoo)
                {
                    damage.StopTurn = GameMath.Rand(1, 3);
                }

                // Befriend adds no chained entries, so only the primary target is turned.
                damage.Betray = strategy == BattleStrategy.Befriend;
            }


            return finalDamages.ToArray();
        }

        public static void FinalizeStrategy(BattleArmy caster, BattleStrategyDamage[] damages, BattleStrategy strategy)
        {
            int targetDamage = 0;
            // A single Id for every delayed entry this cast creates, so FinalizeDelayStrategy can
            // remove them all together.
            string delayId = Guid.NewGuid().ToString();
            foreach (var damage in damages)
            {
                if (damage.SelfArmyReduce > 0)
                {
                    caster.General.Army -= damage.SelfArmyReduce;
                }

                if (damage.ArmyReduce > 0)
                {
                    damage.Reciever.General.Army -= damage.ArmyReduce;
                    // Army and stamina losses both count toward the caster's experience; food loss
                    // and the caster's own loss do not.
                    targetDamage += damage.ArmyReduce;
                }

                if (damage.StaminaReduce > 0)
                {
                    damage.Reciever.General.CurrentStamina -= damage.StaminaReduce;
                    targetDamage += damage.StaminaReduce;
                }

                if (damage.FoodReduce > 0)
                {
                    damage.Reciever.Corps.Food -= damage.FoodReduce;
                }
                if (damage.Betray)
                {
                    _befriendBattleArmy(caster, damage.Reciever);
                }

                // Each receiver gets a delayed entry at its location; a stun lasts StopTurn turns,
                // otherwise one turn, and Damage carries the immediate army loss, which is zero
                // for False and Chain.
                if (strategy == BattleStrategy.False || strategy == BattleStrategy.Chain || strategy == BattleStrategy.Voodoo)
                {
                    _addDelayStrategyByLocation(new BattleDelayStrategy
                    {
                        Id = delayId,
                        Caster = caster,
                        Location = damage.Reciever.Location,
                        Stop = damage.StopTurn > 0,
                        Strategy = strategy,
                        Turn = damage.StopTurn > 0 ? damage.StopTurn : 1,
                        Damage = damage.ArmyReduce
                    });
                }
                if (strategy == BattleStrategy.Ambush)
                {
                    // Lays a one-turn, non-stun trap on every point GetConnectTerrainPoints
                    // returns for the target's location; Damage stays 0 until
                    // CalculateDelayStrategy sizes it.
                    var points = BattleFieldLogic.GetConnectTerrainPoints(damage.Reciever.Location);
                    foreach(var p in points)
                    {
                        _addDelayStrategyByLocation(new BattleDelayStrategy
                        {
                            Id = delayId,
                            Caster = caster,
                            Location = p,
                            Stop = false,
                            Strategy = strategy,
                            Turn = 1
                        });
                    }
                }
            }
            // Experience and the action point cost are charged once per cast, after all entries
            // have been applied.
            CoreMethod.General_GetExperience(caster.General, targetDamage);

            BattleLogic.SpendActionPoint(CoreMethod.Battle_GetStrategyCost(strategy));
        }

        private static void _befriendBattleArmy(BattleArmy caster, BattleArmy target)
        {
            target.General.CityId = caster.General.CityId;
            // Loyalty is mirrored around 79: a general at 60 becomes 19.
            target.General.Loyal = 79 - target.General.Loyal;

            target.ChangeCorps(caster.Corps);
        }

        #endregion Strategy

        #region DelayStrategy

        public static BattleDelayStrategy GetDelayStrategy(BattleArmy army)
        {
            // Only an entry cast by the opposing side affects an army; returns null when none lies
            // on its location.
            return DelayDamages.Where(d => d.Location == army.Location && d.Caster.Corps.Side != army.Corps.Side).FirstOrDefault();
        }

        public static BattleDelayStrategy[] GetDelayStrategesBySide(BattleSide side)
        {
            // Returns entries cast by any side other than the given one, that is, those that can
            // hit it.
            return DelayDamages.Where(d => d.Caster.Corps.Side != side).ToArray();
        }

        private static void _addDelayStrategyByLocation(BattleDelayStrategy delayDamage)
        {
            // Removing first keeps one entry per location, so a newer cast overwrites an older one
            // at that point, even one from the other side.
            DelayDamages.RemoveAll(d => d.Location == delayDamage.Location);
            DelayDamages.Add(delayDamage);
        }

        public static void CalculateDelayStrategy(BattleDelayStrategy delayDamage, BattleArmy target)
        {
            // Only Voodoo and Ambush recompute damage when triggered; other strategies keep the
            // Damage stored at cast time.
            if (delayDamage.Strategy == BattleStrategy.Voodoo)
            {
                int armyDamage = GameMath.Rand(80, 150);
                delayDamage.Damage = GameMath.Cut(target.General.Army, armyDamage, 0);
            }
            if (delayDamage.Strategy == BattleStrategy.Ambush)
            {
                // Example: roll 35 and Intelligence 60 give 35 * 60 / 10 = 210 before Cut.
                int armyDamage = (GameMath.Rand(30, 40) * delayDamage.Caster.General.Intelligence) / 10;
                delayDamage.Damage = GameMath.Cut(target.General.Army, armyDamage, 0);
            }
        }

        public static void FinalizeDelayStrategy(BattleDelayStrategy delayDamage, BattleArmy target)
        {
            int nextTurn = BattleLogic.CurrentBattle.Turn;
            // AffectTurn records the battle turn on which this entry last fired, so it ticks at
            // most once per battle turn.
            if (nextTurn > delayDamage.AffectTurn && delayDamage.Turn > 0)
            {
                if (delayDamage.Damage > 0)
                {
                    target.General.Army -= delayDamage.Damage;
                    CoreMethod.General_GetExperience(delayDamage.Caster.General, delayDamage.Damage);
                }
                delayDamage.Turn--;
                delayDamage.AffectTurn = BattleLogic.CurrentBattle.Turn;

                // An expired non-stun entry removes every entry of its cast by Id; an expired stun
                // entry stays with Turn 0 until ClearDelayStrategy removes it.
                if (delayDamage.Turn == 0 && !delayDamage.Stop)
                {
                    DelayDamages.RemoveAll(d => d.Id == delayDamage.Id);
                }
            }
        }

        public static void ClearDelayStrategy()
        {
            // Sweeps every entry whose turns have run out, including stun entries that
            // FinalizeDelayStrategy left at 0.
            DelayDamages.RemoveAll(d => d.Turn <= 0);
        }

        public static void RemoveDelayStrategy(Point location)
        {
            DelayDamages.RemoveAll(d => d.Location == location);
        }
        #endregion DelayStrategy
    }
}
