/*
 * Makes the computer side's decisions at four scales: moves on the battle map, unit orders in a
 * fight, the pick in a duel, and a kingdom's monthly administration and campaigns. On the battle
 * map, Battle_PrepareAICommand gives each AI army a standing AICommand and TargetArmy and builds
 * the first action queue. Each later call to Battle_PerformAICommand then settles one step for the
 * army at the head of that queue, setting its AIStatus, Destination or target, and starts a new
 * pass once the queue is empty. A fight starts with FIght_AIPrepare clearing the latched danger
 * flags, and then calls FIght_AICommand each turn. Kingdom_Domination runs the kingdom pipeline in
 * order: sow discord, rebalance, administer, rebalance again, then launch at most one attack.
 * play.CommandCount is the budget shared and spent across that pipeline.
 */
using Game.Core;
using Game.Data;
using Game.Logic;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game.AI
{
    /// <summary>
    /// All battle and fight state lives in the static fields below, so one battle and one fight at
    /// a time are tracked, whoever the caller is.
    /// </summary>
    public static class AIMethod
    {

        #region Battle AI

        /// <summary>
        /// Holds the AI armies still to act in the current pass, in the order set by
        /// _Battle_StartAITurn. Battle_PerformAICommand peeks at the head and removes it only when
        /// that army is done, so an army left at the head is handled again on the next call.
        /// </summary>
        static Queue<BattleArmy> _AI_BattleArmyQueue;
        /// <summary>
        /// Stores the corps' action points at the moment the current queue was built. If a whole
        /// pass ends with the same total, no army spent anything, and _Battle_StartAITurn ends the
        /// AI stage instead of starting another identical pass.
        /// </summary>
        static int _Last_AI_ActionPoint = 0;
        
        /// <summary>
        /// Latched by FIght_AICommand the first turn the condition holds. Once set, these flags
        /// stay set until FIght_AIPrepare clears them for the next fight.
        /// </summary>
        static bool _AI_Fight_InDanger = false;
        static bool _AI_Fight_Leader_Dying = false;
        /// <summary>
        /// 999 marks "not yet entered". FIght_AICommand replaces it with fight.Turn at the moment
        /// the matching flag is first latched.
        /// </summary>
        static int _AI_Fight_EnterDangerTurn = 999;
        static int _AI_Fight_EnterDyingTurn = 999;
        
        /// <summary>
        /// Prepare Attack Strategy
        /// </summary>
        static int _findStrategySuccessRate(BattleArmy army, bool force = false)
        {
            // Tries every strategy the general knows except Ambush against every enemy within the
            // general's cast range, and keeps the best pair. Whenever a pair beats both the random
            // threshold and the best rate so far, it is written into army.AIStrategy and
            // army.TargetArmy. The best rate is returned, and 0 means nothing qualified; in that
            // case the army's AIStrategy and TargetArmy are left as they were.
            int rate = 0;

            // The threshold a success rate must beat is drawn fresh on every call. With force the
            // threshold drops to 0, so any positive success rate can be chosen.
            float possibleRate = CalculatePossibleStrategyRate(army);
            if (force) possibleRate = 0;

            // Strategies are tried from the highest enum value down, and a candidate must beat the
            // best rate strictly. So when two strategies tie on rate, the one with the higher enum
            // value is kept.
            var strategies = CoreMethod.Battle_GetStrategiesByGeneral(army.General).Where(s => s != BattleStrategy.Ambush).OrderByDescending(s => s);
            // Targets are tried weakest ForceScore first. Because of the strict comparison below,
            // a tie on rate keeps the weaker target.
            var nearArmies = BattleFieldLogic.GetDistanceEnemyAmies(army, CoreMethod.Battle_GetStrategyCastRange(army.General)).OrderBy(a => a.General.ForceScore);
            
            foreach (var strategy in strategies)
            {
                // Action points belong to the corps, not to the army, so an unaffordable strategy
                // is skipped for every target.
                if (army.Corps.ActionPoint < CoreMethod.Battle_GetStrategyCost(strategy)) continue;

                // A general with Force below 70 never considers Hit. At 70 or above it is weighed
                // like any other strategy.
                if (army.General.Force < 70 && strategy == BattleStrategy.Hit)
                    continue;

                foreach (var otherArmy in nearArmies)
                {
                    if (!BattleStrategyLogic.CheckStrategyUsable(army, otherArmy, strategy)) continue;

                    // Enemies whose general is already weak are not spent on with strategies.
                    if (CoreMethod.General_IsWeak(otherArmy.General)) continue;

                    // FireArrow only counts against a corps that is short of food. A second check
                    // below also requires its food to be at most AI_BATTLE_FIREARROW_MIN_FOOD.
                    if(strategy == BattleStrategy.FireArrow && !CoreMethod.Battle_ShortOfFood(otherArmy.Corps))
                    {
                        continue;
                    }

                    // If the target already has a delayed strategy of this same kind pending, this
                    // pairing is skipped.
                    var defence = BattleStrategyLogic.GetDelayStrategy(otherArmy);
                    if (defence != null && defence.Strategy == strategy) continue;

                    var reduces = BattleStrategyLogic.CalculateStrategyDamage(army, otherArmy, strategy);
                    // The summed army, food and stamina reductions must exceed 10 in total. For
                    // example, damage of 6 troops, 3 food and 0 stamina sums to 9, and the pair is
                    // dropped.
                    if (reduces.Sum(s => s.ArmyReduce + s.FoodReduce + s.StaminaReduce) <= 10) continue;

                    if(strategy == BattleStrategy.FireArrow && otherArmy.Corps.Food > GameParams.AI_BATTLE_FIREARROW_MIN_FOOD) continue;

                    int successRate = CoreMethod.Battle_StrategySuccessRate(army, otherArmy, strategy);
                    if (successRate > possibleRate && successRate > rate)
                    {
                        army.AIStrategy = strategy;
                        army.TargetArmy = otherArmy;
                        rate = successRate;
                    }
                }
            }

            return rate;
        }

        /// <summary>
        /// Only weak or dying generals are looked at here. A non-leader, or a leader with under
        /// 1000 troops, flees at once. A larger leader flees only when the summed ForceScore of
        /// enemies within distance 6 beats its own; for example, 180 + 150 = 330 against 300 means
        /// flee. Otherwise AICommand is left unchanged.
        /// </summary>
        static void CheckArmyFlee(BattleArmy army)
        {
            if (CoreMethod.General_IsWeak(army.General) || CoreMethod.General_IsDying(army.General))
            {
                if (!army.IsLeader || army.Corps.TotalArmy < 1000)
                {
                    army.AICommand = BattleAICommand.Flee;
                    return;
                }
                else
                {
                    var enemies = BattleFieldLogic.GetDistanceEnemyAmies(army, 6);
                    if (enemies.Sum(e => e.General.ForceScore) > army.General.ForceScore)
                    {
                        army.AICommand = BattleAICommand.Flee;
                        return;
                    }
                }
            }
        }


        /// <summary>
        /// Chooses how an army fights an enemy that stands on castle terrain. A true result means
        /// the chosen action is expected to go ahead, and the caller then keeps the army at the
        /// queue head. A false result makes the caller dequeue it.
        /// </summary>
        static bool ThinkCastleFight(BattleArmy attaker, BattleArmy defender)
        {
            bool succcess = false;

            int cost = CoreMethod.Battle_GetStrategyCost(BattleStrategy.TurnKill);
            bool couldUse = CoreMethod.Battle_GetStrategiesByGeneral(attaker.General).Contains(BattleStrategy.TurnKill);
            int rate = CoreMethod.Battle_StrategySuccessRate(attaker, defender, BattleStrategy.TurnKill);
            int difForce = attaker.General.Force - defender.General.Force;
            int actionPoint = attaker.Corps.ActionPoint;

            // Because && binds tighter than ||, the bracket holds three alternatives: Force is
            // more than the big gap below the defender; Force is at most level and within the gap,
            // and the rate reaches the low threshold; or the rate reaches a fresh random
            // threshold. For example, at a deficit of 30 with a gap smaller than 30, the first
            // alternative holds whatever the rate is.
            if (couldUse && !CoreMethod.General_IsWeak(defender.General) &&
                (difForce < -GameParams.AI_GENERAL_PROPERTY_BIG_GAP || (difForce <= 0 && difForce >= -GameParams.AI_GENERAL_PROPERTY_BIG_GAP && rate >= GameParams.AI_BATTLE_STRATEGY_SUCCESS_RATE_LOW || rate >= CalculatePossibleStrategyRate(attaker))))
            {
                // When TurnKill is chosen but the corps cannot afford it, nothing is set and false
                // is returned. The plain attack branch is not tried instead.
                if (actionPoint >= cost)
                {
                    attaker.AIStatus = BattleAIStatus.Strategy;
                    attaker.AIStrategy = BattleStrategy.TurnKill;
                    attaker.TargetArmy = defender;
                    // The strategy is set up even when the rate is at or below the low threshold.
                    // In that case false is returned so the caller dequeues the army after this
                    // one try.
                    succcess = rate > GameParams.AI_BATTLE_STRATEGY_SUCCESS_RATE_LOW;
                }
            }
            else if (actionPoint >= GameParams.BATTLE_ATTACK_COST)
            {
                attaker.AIStatus = BattleAIStatus.Attack;
                attaker.TargetArmy = defender;
                succcess = true;
            }

            return succcess;
        }

        /// <summary>
        /// Sets each active AI army's standing AICommand and TargetArmy for the turn, in layers
        /// where a later loop overrides an earlier one. The order is side-based orders, then Stop
        /// from delayed strategies, then at most one strategist, then fleeing. It then resets the
        /// pass marker and builds the first queue.
        /// </summary>
        public static void Battle_PrepareAICommand()
        {
            var battle = BattleLogic.CurrentBattle;
            BattleCorps ai = battle.AICorps;
            BattleCorps player = battle.PlayerCorps;

            if (ai.Side == BattleSide.Defence)
            {
                foreach (var army in ai.ActiveArmies)
                {
                    // On defence the leader holds with Defence. The next loop moves every
                    // non-leader to Forward, so the leader is the only army that keeps its command
                    // from this loop.
                    army.AICommand = army.IsLeader ? BattleAICommand.Defence : BattleAICommand.Strategy;
                    army.TargetArmy = player.Leader;
                }

                foreach (var army in ai.ActiveArmies)
                {
                    if (!army.IsLeader)
                    {
                        army.AICommand = BattleAICommand.Forward;
                        var others = BattleFieldLogic.GetDistanceEnemyAmies(army, GameParams.AI_BATTLE_DEFENCE_CHECK_RANGE);
                        if (others.Length > 0)
                        {
                            // The 9999 bonus puts the player's leader first whenever it is within
                            // range. For example, a leader with ForceScore 200 scores 10199 and
                            // beats a non-leader with 900.
                            army.TargetArmy = others.OrderByDescending(e => (e.IsLeader ? 9999 : 0) + e.General.ForceScore).First();
                        }
                    }
                }

                // Once any enemy comes within range of the AI leader, every non-leader switches to
                // Back, targeting the enemy closest to the leader. This replaces the targets
                // chosen above.
                var leaderEnemies = BattleFieldLogic.GetDistanceEnemyAmies(ai.Leader, GameParams.AI_BATTLE_DEFENCE_CHECK_RANGE);
                if (leaderEnemies.Length > 0)
                {
                    foreach (var army in ai.ActiveArmies)
                    {
                        if (!army.IsLeader)
                        {
                            army.AICommand = BattleAICommand.Back;
                            army.TargetArmy = leaderEnemies.OrderBy(e => Point.Distance(ai.Leader.Location, e.Location)).First();
                        }
                    }
                }
            }
            else
            {
                // On attack every army starts with Forward toward the player's leader, the AI
                // leader included.
                foreach (var army in ai.ActiveArmies)
                {
                    army.AICommand = BattleAICommand.Forward;
                    army.TargetArmy = player.Leader;
                }

                foreach (var army in ai.ActiveArmies)
                {
                    // Unlike the defence branch, this retargeting also covers the AI leader.
                    var others = BattleFieldLogic.GetDistanceEnemyAmies(army, GameParams.AI_BATTLE_ATTACK_CHECK_RANGE);
                    if (others.Length > 0)
                    {
                        army.TargetArmy = others.OrderByDescending(e => (e.IsLeader ? 9999 : 0) + e.General.ForceScore).First();
                    }
                }

                var leaderEnemies = BattleFieldLogic.GetDistanceEnemyAmies(ai.Leader, GameParams.AI_BATTLE_ATTACK_CHECK_RANGE);
                if (leaderEnemies.Length > 0)
                {
                    foreach (var army in ai.ActiveArmies)
                    {
                        if (!army.IsLeader)
                        {
                            army.AICommand = BattleAICommand.Back;
                            army.TargetArmy = leaderEnemies.OrderBy(e => Point.Distance(ai.Leader.Location, e.Location)).First();
                        }
                    }
                }
            }

            // Defence :defence type Attack :flee stop
            foreach (var army in ai.ActiveArmies)
            {
                // A delayed strategy flagged Stop overrides whatever command the side-based logic
                // chose. The stored DelayStrategy is recomputed each turn.
                army.DelayStrategy = BattleStrategyLogic.GetDelayStrategy(army);
                if (army.DelayStrategy != null && army.DelayStrategy.Stop)
                {
                    army.AICommand = BattleAICommand.Stop;
                }
            }

            // Strategy
            BattleArmy strategyArmy = null;
            int maxStrategyRate = 0;
            // force is true when no army is moving with Forward or Back. For example, on defence
            // it holds when every non-leader is stopped. The random threshold is then dropped, so
            // any usable strategy counts.
            bool force = ai.ActiveArmies.Count(a => a.AICommand == BattleAICommand.Forward || a.AICommand == BattleAICommand.Back) == 0;
            // Each call also writes AIStrategy and TargetArmy onto the army it checks whenever it
            // finds a candidate, even when that army is not the one chosen below.
            foreach (var army in ai.ActiveArmies.Where(a => a.AICommand != BattleAICommand.Stop))
            {
                int rate = _findStrategySuccessRate(army, force);
                // The comparison is strict, so ties go to the earlier army in ActiveArmies, and at
                // most one army receives the Strategy command.
                if (rate > maxStrategyRate)
                {
                    strategyArmy = army;
                    maxStrategyRate = rate;
                }
            }

            if (strategyArmy != null)
            {
                strategyArmy.AICommand = BattleAICommand.Strategy;
                UnityEngine.Debug.Log(strategyArmy.General.Name + GameData.GetText(10000) + " " + strategyArmy.AIStrategy.GetDescription());
            }

            foreach (var army in ai.ActiveArmies)
            {
                // The flee check runs last, so Flee overrides every command set above, Stop and
                // Strategy included.
                CheckArmyFlee(army);
            }
            // Zeroing the marker ensures the first queue is built whenever the corps has any
            // action points.
            _Last_AI_ActionPoint = 0;

            _Battle_StartAITurn();
        }

        /// <summary>
        /// Settles one step for the army at the head of the queue and returns. Paths that set an
        /// Attack, a Strategy or a castle action without dequeuing leave the same army at the head,
        /// so the next call re-decides for it while action points last. When the queue is empty, a
        /// new pass is started and its first army handled in the same call. If no pass can start,
        /// NextStage has already been called.
        /// </summary>
        public static void Battle_PerformAICommand()
        {
            var player = BattleLogic.CurrentBattle.PlayerCorps;
            var ai = BattleLogic.CurrentBattle.AICorps;
            if (_AI_BattleArmyQueue.Count > 0)
            {
                var army = _AI_BattleArmyQueue.Peek();
                // Resetting the status to Stay first means any path that decides nothing leaves
                // the army idle for this step.
                army.AIStatus = BattleAIStatus.Stay;
                BattleLogic.SelectBattleArmy(army);
                // Armies whose Status is no longer Active are dropped from the queue without
                // acting.
                if (army.Status != ArmyStatus.Active)
                {
                    _AI_BattleArmyQueue.Dequeue();
                    return;
                }

                // Flee is re-checked on every step, because the general may have become weak or
                // dying earlier in the same turn.
                CheckArmyFlee(army);
                if (army.AICommand == BattleAICommand.Flee)
                {
                    army.AIStatus = BattleAIStatus.Flee;
                    _AI_BattleArmyQueue.Dequeue();
                    return;
                }

                if (army.AICommand == BattleAICommand.Stop)
                {
                    _AI_BattleArmyQueue.Dequeue();
                    return;
                }

                // An army set to Defence or Strategy leaves its post only to strike an adjacent
                // enemy. There are two cases. In the first, the enemy can cast TurnKill on it with
                // at least the low rate and this army leads in Force by the big gap or more. In
                // the second, its lead is below the gap, it is not weak itself, and the enemy is
                // weak.
                if (army.AICommand == BattleAICommand.Defence || army.AICommand == BattleAICommand.Strategy)
                {
                    var enemies = BattleFieldLogic.GetAroundEnemyAmies(army);
                    foreach (var enemy in enemies)
                    {
                        if ((CoreMethod.Battle_GetStrategiesByGeneral(enemy.General).Contains(BattleStrategy.TurnKill) && CoreMethod.Battle_StrategySuccessRate(enemy, army, BattleStrategy.TurnKill) >= GameParams.AI_BATTLE_STRATEGY_SUCCESS_RATE_LOW && army.General.Force - enemy.General.Force >= GameParams.AI_GENERAL_PROPERTY_BIG_GAP)
                            || (army.General.Force - enemy.General.Force < GameParams.AI_GENERAL_PROPERTY_BIG_GAP && !CoreMethod.General_IsWeak(army.General) && CoreMethod.General_IsWeak(enemy.General)))
                        {
                            army.AIStatus = BattleAIStatus.Attack;
                            army.TargetArmy = enemy;
                            return;
                        }
                    }
                }

                if (army.AICommand == BattleAICommand.Strategy)
                {
                    // Here force is true, so any positive rate is acted on. Because the threshold
                    // is random and redrawn, the army is dequeued after this cast only when the
                    // rate fails to beat a new draw. Otherwise it stays at the head and may cast
                    // again on the next call.
                    int rate = _findStrategySuccessRate(army, true);
                    if (rate > 0)
                    {
                        army.AIStatus = BattleAIStatus.Strategy;
                        if (rate <= CalculatePossibleStrategyRate(army))
                        {
                            _AI_BattleArmyQueue.Dequeue();
                        }
                        return;
                    }
                }

                // Move or Attack
                if (army.AICommand == BattleAICommand.Forward || army.AICommand == BattleAICommand.Wait || army.AICommand == BattleAICommand.Back)
                {
                    var enemies = BattleFieldLogic.GetAroundEnemyAmies(army);
                    // An enemy standing on castle terrain takes priority over every other adjacent
                    // enemy, and ThinkCastleFight decides the response.
                    var castleFightEnemy = enemies.Where(a => BattleFieldLogic.GetTerrainByPoint(BattleLogic.CurrentBattle.BattleField, a.Location) == TerrainType.Castle).FirstOrDefault();
                    if (castleFightEnemy != null)
                    {
                        if (!ThinkCastleFight(army, castleFightEnemy))
                        {
                            _AI_BattleArmyQueue.Dequeue();
                        }
                        return;
                    }
                    else if (enemies.Length > 0 && ai.ActionPoint >= GameParams.BATTLE_ATTACK_COST)
                    {
                        army.AIStatus = BattleAIStatus.Attack;
                        // The -9999 pulls the player's leader to the front of this ascending sort.
                        // Otherwise the weakest adjacent enemy by ForceScore is attacked.
                        army.TargetArmy = enemies.OrderBy(a => (a.IsLeader ? -9999 : 0) + a.General.ForceScore).First();
                        return;
                    }
                    else
                    {
                        // Searches reachable spots, never passing through armies, for the one
                        // whose adjacent player armies weigh most. The weight is 10000 for a
                        // leader, plus twice the scored Intelligence, plus the scored Force. Only
                        // spots closer than CalculateMinAttackRange are eligible.
                        var allPaths = BattleFieldLogic.FindPathForRange(army, true, BattleFieldLogic.FindPathOption.NeverIgnoreArmy);
                        var playerArmies = player.ActiveArmies;
                        var maxEnemyArmies = new BattleArmy[] { };
                        int minAttackRange = CalculateMinAttackRange(army);
                        foreach (var path in allPaths)
                        {
                            // A spot counts only if the points left after moving are strictly
                            // above the attack cost. For example, with 20 points, a path costing
                            // 14 and an attack cost of 6, 6 left is not enough and the spot is
                            // skipped.
                            if (ai.ActionPoint - path.Cost <= GameParams.BATTLE_ATTACK_COST) continue;

                            var aroundPoints = BattleFieldLogic.GetAroundPoints(path.SpotPoint);
                            var aroundEnemies = playerArmies.Where(e => aroundPoints.Contains(e.Location)).ToArray();
                            float force = aroundEnemies.Sum(a => (a.IsLeader ? 10000 : 0) + GameMath.ScoreProperty(a.General.Intelligence) * 2 + GameMath.ScoreProperty(a.General.Force));
                            // The current best group is re-weighed each time. The weight starts at
                            // 0, so the first spot with any adjacent enemy becomes the best.
                            float maxForce = maxEnemyArmies.Sum(a => (a.IsLeader ? 10000 : 0) + GameMath.ScoreProperty(a.General.Intelligence) * 2 + GameMath.ScoreProperty(a.General.Force));
                            if (aroundEnemies.Length > 0 && force > maxForce && Point.Distance(path.SpotPoint, army.Location) < minAttackRange)
                            {
                                maxEnemyArmies = aroundEnemies;
                                army.Destination = path;
                            }
                        }

                        // army.Destination already holds the best path, because it was overwritten
                        // whenever a heavier spot was found.
                        if (maxEnemyArmies.Length > 0)
                        {
                            army.AIStatus = BattleAIStatus.March;
                            return;
                        }
                    }
                }

                if (army.AICommand == BattleAICommand.Forward || army.AICommand == BattleAICommand.Back)
                {
                    // With no attack spot in reach, Forward and Back armies march toward a goal.
                    // On defence the goal is their TargetArmy's location; on attack it is the
                    // castle. Prepare sets a TargetArmy for every active army, which this lookup
                    // depends on.
                    Point foundPoint = army.Corps.Side == BattleSide.Defence ? army.TargetArmy.Location : BattleLogic.CurrentBattle.BattleField.CastleLocation;
                    PathSpot foundPath = BattleFieldLogic.FindPathForTarget(army, foundPoint);
                    if (foundPath != null)
                    {
                        army.Destination = foundPath;
                        army.AIStatus = BattleAIStatus.March;
                    }
                }

                // Every path that reaches here is finished with this army for the pass, whether it
                // marches or stays.
                _AI_BattleArmyQueue.Dequeue();
            }
            else if (_Battle_StartAITurn())
            {
                // The recursion happens only when a new queue was built, and the queue holds at
                // least one army at that moment. Each such pass follows a change in action points.
                Battle_PerformAICommand();
            }
        }

        /// <summary>
        /// Ends the AI stage when the corps has no points left, or when a whole pass spent none.
        /// Otherwise it builds a new queue sorted descending by (int)AICommand × 10000 +
        /// MilitaryScore. For example, an army with the larger command value and MilitaryScore 150
        /// scores 30150 and goes ahead of a smaller value with 900, which scores 20900. The
        /// attacking side's leader gets key 0 and so follows every army with a positive key.
        /// </summary>
        static bool _Battle_StartAITurn()
        {
            var ai = BattleLogic.CurrentBattle.AICorps;
            if (ai.ActionPoint <= 0 || ai.ActionPoint == _Last_AI_ActionPoint)
            {
                BattleLogic.NextStage();
                return false;
            }
            else
            {
                var armies = ai.ActiveArmies.OrderByDescending(a => (a.IsLeader && ai.Side == BattleSide.Attack) ? 0 : (int)a.AICommand * 10000 + a.General.MilitaryScore).ToArray();
                _AI_BattleArmyQueue = new Queue<BattleArmy>(armies);
                _Last_AI_ActionPoint = ai.ActionPoint;
                return true;
            }
        }

        /// <summary>
        /// 计算可能发动效果的几率
        /// </summary>
        static float CalculatePossibleStrategyRate(BattleArmy army)
        {
            // Returns a random bar that a strategy's success rate must beat. The base is the HIGH
            // rate for military generals and the LOW rate otherwise. A random amount from 0 to
            // Intelligence / 10 is then subtracted; with integer division, Intelligence 95 allows
            // up to 9. Higher intelligence therefore lowers the bar on average.
            return ((army.General.IsMilitary ? GameParams.AI_BATTLE_STRATEGY_SUCCESS_RATE_HIGH : GameParams.AI_BATTLE_STRATEGY_SUCCESS_RATE_LOW) - GameMath.Rand(0, army.General.Intelligence / 10));
        }

        static int CalculateMinAttackRange(BattleArmy army)
        {
            // Returns Force / 10, raised to a floor that grows by 3 with each difficulty level
            // above 1. For example, Force 85 gives 8. At difficulty 3 the floor is
            // AI_BATTLE_MIN_ATTACK_RANGE + 6, and whichever of the two is larger is used. The
            // upper bound of 99999 is effectively no cap.
            return GameMath.Clamp(army.General.Force / 10, GameParams.AI_BATTLE_MIN_ATTACK_RANGE + (GameData.GetGamePlay().GetDifficulty - 1) * 3, 99999);
        }
        #endregion


        #region City AI

        /// <summary>
        /// Pairs generals with cities. War cities are taken in falling order of threat and reserve
        /// as many of the top MilitaryScore generals as there are war cities. Stable cities get the
        /// remaining generals, best AdminScore first, with the most developed city served first.
        /// </summary>
        internal static void Kingdom_AssignCityLeader(Kingdom kingdom)
        {
            var warCities = kingdom.GetCities().Where(c => c.EnemyForceScore > 0).OrderByDescending(c => c.EnemyForceScore).ToArray();
            var topGens = kingdom.GetGenerals().OrderByDescending(g => g.MilitaryScore).Take(warCities.Length).ToList();

            var stableCities = kingdom.GetCities().Where(c => c.EnemyForceScore == 0).OrderByDescending(c => c.DevelopmentScore).ToArray();
            var othersGenerals = kingdom.GetGenerals().Except(topGens).OrderByDescending(g => g.AdminScore).ToList();

            for(int i = 0; i < stableCities.Length; i++)
            {
                CityLogic.AssignLeader(stableCities[i], othersGenerals[0], true);
                othersGenerals.RemoveAt(0);
            }

            // A war city led by the king keeps the king as leader. If the king is not among the
            // reserved generals, the next one of them is moved into that city as support;
            // otherwise the king takes his own reserved slot out of the pool.
            foreach(var city in warCities)
            {
                var leader = city.GetLeader();
                if(leader != null && leader.IsKing)
                {
                    if (!topGens.Contains(leader))
                    {
                        GeneralLogic.MoveToCity(topGens[0], city);
                        topGens.RemoveAt(0);
                    }
                    else
                    {
                        topGens.Remove(leader);
                    }
                    continue;
                }

                CityLogic.AssignLeader(city, topGens[0], false);
                topGens.RemoveAt(0);
            }
        }

        internal static void Kingdom_AdjustArmy(Kingdom kingdom)
        {
            var stableCities = kingdom.GetCities().Where(c => c.EnemyForceScore == 0).ToArray();
            // With no war city there is nowhere to hand pooled troops, so they stay where they are.
            if (stableCities.Length == kingdom.GetCities().Length) return;
            // Pools all reserve troops in every city together with the troops of every stable-city
            // leader. When called from Kingdome_AI_Adjustment, Kingdom_BalanceCityGenerals has
            // already sent stable cities' other generals to war cities.
            int generalArmy = 0;
            foreach(var city in kingdom.GetCities())
            {
                generalArmy += city.Redif;
                city.Redif = 0;
            }
            foreach(var city in stableCities)
            {
                generalArmy += city.GetLeader().Army;
                city.GetLeader().Army = 0;
            }

            var warCities = kingdom.GetCities().Where(c => c.EnemyForceScore > 0).OrderByDescending(c => c.EnemyForceScore).ToArray();
            foreach(var city in warCities)
            {
                var generals = city.GetGenerals();
                // The city's own troops join the pool before they are dealt out. For example,
                // generals holding 800 and 300 plus a pool of 1500 make 2600. Both generals are
                // filled to 1000, and 600 carries on to the next war city.
                int gArmy = generals.Sum(g => g.Army) + generalArmy;
                foreach(var general in generals)
                {
                    // Each general is filled to at most 1000 troops, and those after the pool
                    // runs out are left with none. Whatever is left over moves on to the next war
                    // city.
                    int rArmy = GameMath.Min(GameParams.GENERAL_MAX_ARMY, gArmy);
                    general.Army = rArmy;
                    gArmy -= rArmy;
                }
                generalArmy = gArmy;
            }

            if (warCities.Length > 0)
            {
                // The leftover pool is parked as reserve in the most threatened war city.
                warCities.First().Redif = generalArmy;
            }
        }

        /// <summary>
        /// Sets a target force for each war city from its share of the threat, frees the surplus
        /// generals, and redistributes them. mobileScore is the kingdom's force excluding
        /// stable-city leaders, because those leaders stay in place. Non-leaders of stable cities
        /// are all freed.
        /// </summary>
        internal static void Kingdom_BalanceCityGenerals(Kingdom kingdom)
        {
            int enemyScore = kingdom.EnemyForceScore;
            List<General> free = new List<General>();
            var stableCities = kingdom.GetCities().Where(c => c.EnemyForceScore == 0).ToArray();
            int mobileScore = kingdom.ForceScore - stableCities.Sum(c => c.GetLeader().ForceScore);

            var warCities = kingdom.GetCities().Where(c => c.EnemyForceScore > 0).OrderBy(c => c.EnemyForceScore).ToArray();

            foreach (var city in stableCities)
            {
                free.AddRange(city.GetGenerals().Where(g => g.Id != city.LeaderId));
            }

            foreach (var city in warCities)
            {
                // A war city's target force is the mobile force, split in proportion to the city's
                // share of the kingdom's enemy score. enemyScore of 0 cannot occur here, because
                // every war city adds to it.
                double score = mobileScore * (double)city.EnemyForceScore / enemyScore;
                int count = city.ForceScore;
                var generals = city.GetGenerals().Where(g => g.Id != city.LeaderId).OrderBy(g => g.ForceScore).ToList();
                // The weakest non-leaders are released until the city's running score no longer
                // exceeds its target. A city with 10 or more non-leaders keeps releasing
                // regardless of score. For example, with a target of 300 and a score of 420,
                // releasing generals worth 50 and then 90 leaves 280, and the loop stops.
                while ((generals.Count > 0 && count > score) || generals.Count >= 10)
                {
                    count -= generals[0].ForceScore;
                    free.Add(generals[0]);
                    generals.RemoveAt(0);
                }
            }

            //重新排序由大到小
            free = free.OrderByDescending(g => g.ForceScore).ToList();
            foreach (var city in warCities)
            {
                // Cities that already hold 10 or more generals receive nobody in this pass.
                if (city.GetGenerals().Length >= 10) continue;
                double score = mobileScore * (double)city.EnemyForceScore / enemyScore;
                while (city.ForceScore < score && free.Count > 0)
                {
                    // Filling stops when even a quarter of the next, strongest free general would
                    // overshoot the target. For example, at 250 toward 300, a general worth 240
                    // adds 60 to reach 310, so filling stops. Integer division applies to the
                    // quarter.
                    if (city.ForceScore + free[0].ForceScore / 4 > score) break;
                    GeneralLogic.MoveToCity(free[0], city);
                    free.RemoveAt(0);
                }
            }

            // Each leftover general goes to the war city that is weakest at that moment, and the
            // order is recomputed for every general. With no war city, leftovers stay where they
            // are.
            foreach (var general in free)
            {
                var city = warCities.OrderBy(c => c.ForceScore).FirstOrDefault();
                if (city != null)
                {
                    GeneralLogic.MoveToCity(general, city);
                }
            }
        }

        /// <summary>
        /// Sells every city's treasure first. It then strips stable cities and war-city surpluses
        /// into one pool, shares the pool among war cities by their number of generals, and finally
        /// patches shortfalls through transfers, food trades and a minimum top-up.
        /// </summary>
        internal static void Kingdom_BalanceCityResource(Kingdom kingdom)
        {
            var cities = kingdom.GetCities();
            var stableCities = cities.Where(c => c.EnemyForceScore == 0).ToArray();
            var warCities = cities.Where(c => c.EnemyForceScore > 0).ToArray();

            CityResource total = new CityResource();
            foreach (var city in cities)
            {
                if(city.Treasure > 0)
                {
                    CityLogic.SellTreasure(city, city.Treasure);
                }
            }
            
            foreach (var city in stableCities)
            {
                // With no war city to hand them to, stable cities keep their gold and food.
                if (warCities.Length == 0) break;
                // A stable city gives up all of its food. Of its gold it gives whatever is above
                // 200, capped at half: 1000 gives min(800, 500) = 500, 300 gives min(100, 150) =
                // 100, and 200 or less gives nothing.
                CityResource remove = new CityResource()
                {
                    Gold = city.Gold > 200 ? GameMath.Min(city.Gold - 200, city.Gold / 2) : 0,
                    Food = city.Food
                };

                CityLogic.RemoveResource(city, remove);
                total += remove;
            }

            foreach(var city in warCities)
            {
                // A war city keeps at most 2000 gold and 2000 food and hands over any surplus
                // above that, together with all of its treasure.
                CityResource remove = new CityResource()
                {
                    Gold = city.Gold > 2000 ? city.Gold - 2000 : 0,
                    Food = city.Food > 2000 ? city.Food - 2000 : 0,
                    Treasure = city.Treasure
                };

                CityLogic.RemoveResource(city, remove);
                total += remove;
            }

            int generalCount = warCities.Sum(c => c.GetGenerals().Length);
            foreach (var city in warCities)
            {
                int count = city.GetGenerals().Length;
                // The pool is split by generals. For example, 3000 gold over 6 generals gives a
                // city with 2 of them 1000. Only the treasure share is subtracted from total, so
                // the treasure remainder left after integer division goes to the main city below.
                city.Gold += total.Gold * count / generalCount;
                city.Food += total.Food * count / generalCount;

                int stonecount = total.Treasure * count / generalCount;
                city.Treasure += stonecount;
                total.Treasure -= stonecount;
            }

            kingdom.GetMainCity().Treasure += total.Treasure;

            //Save LowGold
            foreach(var city in warCities)
            {
                if(city.Gold < 200)
                {
                    // The donor is the richest war city. It keeps at least 200 and gives at most a
                    // third: 900 gold gives min(700, 300) = 300. A city that is itself the richest
                    // and still under 200 finds no donor.
                    var maxCity = warCities.OrderByDescending(c => c.Gold).FirstOrDefault();
                    if(maxCity != null && maxCity.Gold > 200)
                    {
                        int gold = GameMath.Min(maxCity.Gold - 200, maxCity.Gold / 3);
                        maxCity.Gold -= gold;
                        city.Gold += gold;
                    }
                }

                if (city.Food < 200)
                {
                    var maxCity = warCities.OrderByDescending(c => c.Food).FirstOrDefault();
                    if (maxCity != null && maxCity.Food > 200)
                    {
                        int food = GameMath.Min(maxCity.Food - 200, maxCity.Food / 3);
                        maxCity.Food -= food;
                        city.Food += food;
                    }
                }

                // Food is sold when gold is short and food is above 600. The amount passed is
                // min(200, Food - 600), so 700 food passes 100.
                if(city.Gold < 200 && city.Food > 600)
                {
                    int gold = GameMath.Min(200, city.Food - 600);
                    CityLogic.SellFood(city, gold);
                }

                if(city.Food > 1000)
                {
                    int gold = GameMath.Min(200, city.Food - 1000);
                    CityLogic.SellFood(city, gold);
                }

                // Food is bought with gold when food is under 400, keeping 100 gold in hand. For
                // example, 250 gold passes min(200, 150) = 150.
                if(city.Food < 400 && city.Gold > 100)
                {
                    int gold = GameMath.Min(200, city.Gold - 100);
                    CityLogic.BuyFood(city, gold);
                }

                // Another purchase is made when the city cannot cover one month's food for its top
                // generals' troops, spending up to half its gold and at most 200.
                if(city.Gold >= 200 && city.Food < CoreMethod.Battle_MonthlyArmyFood(city.TopGenerals.Sum(g => g.Army)))
                {
                    int gold = GameMath.Min(200, city.Gold / 2);
                    CityLogic.BuyFood(city, gold);
                }
            }


            // The filter is lazy, so each city's gold is checked at the moment it is reached,
            // after earlier deliveries. The donor is re-chosen every time and keeps 400, sending
            // at most 200: 1000 gold sends 200, and 500 sends 100.
            var gCities = cities.Where(c => c.Gold < 400);
            foreach(var city in gCities)
            {
                var mCity = cities.Where(c => c.Gold > 400).OrderByDescending(c => c.Gold).FirstOrDefault();
                if(mCity != null)
                {
                    int gold = GameMath.Min(mCity.Gold - 400, 200);
                    CityLogic.DeliveryResource(mCity, city, new CityResource() { Gold = gold });
                }
                else
                {
                    break;
                }
            }

            // Food is delivered only to war cities, but any city holding more than 400 food can be
            // the donor.
            var fCities = warCities.Where(c => c.Food < 400);
            foreach(var city in fCities)
            {
                var mCity = cities.Where(c => c.Food > 400).OrderByDescending(c => c.Food).FirstOrDefault();
                if (mCity != null)
                {
                    int food = GameMath.Min(mCity.Food - 400, 200);
                    CityLogic.DeliveryResource(mCity, city, new CityResource() { Food = food });
                }
                else
                {
                    break;
                }
            }


            //InSafeResource
            foreach(var city in cities.Where(c => c.Gold < 100))
            {
                // The safety net adds 100 times the difficulty, so difficulty 2 gives 200 gold.
                // Food gets the same top-up below, but only in war cities.
                city.Gold += GameMath.Int(100 * GameData.GetGamePlay().GetDifficulty);
            }

            foreach (var city in warCities.Where(c => c.Food < 100))
            {
                city.Food += GameMath.Int(100 * GameData.GetGamePlay().GetDifficulty);
            }
        }

        /// <summary>
        /// Tops up war-city troops toward GENERAL_MAX_ARMY per general. The shortfall counts
        /// reserve troops as already present. For example, 3 generals holding 2000 troops with a
        /// 200 reserve need 800 more if the cap is 1000.
        /// </summary>
        internal static void City_RecruitArmy(Kingdom kingdom, GamePlay play)
        {
            int fee = 0;
            var warCities = kingdom.GetCities().Where(c => c.EnemyForceScore > 0).ToArray();

            //优先征募
            foreach (var city in warCities)
            {
                var generals = city.GetGenerals();
                int need = generals.Length * GameParams.GENERAL_MAX_ARMY - generals.Sum(g => g.Army) - city.Redif;
                if (need > 0)
                {
                    // A city facing a stronger enemy may spend all its gold; otherwise it keeps
                    // 100. The amount asked for is what that gold buys plus 100, capped at the
                    // shortfall.
                    int gold = (city.ForceScore < city.EnemyForceScore ? city.Gold : city.Gold - 100);
                    int total = GameMath.Min(CoreMethod.City_RecruitArmy(gold) + 100, need);
                    if (CityLogic.RecruitArmy(city, total) > 0)
                    {
                        fee++;
                    }
                }
            }

            // At most one command is charged, however many cities recruited successfully.
            if (fee > 0)
            {
                play.CommandCount--;
            }
        }

        /// <summary>
        /// AI Search City
        /// </summary>
        internal static void AI_SearchCity(Kingdom kingdom)
        {
            // Each city is searched as many times as the difficulty level, always by its general
            // with the highest Morality + Intelligence. A general reward is recruited into the
            // city and a resource reward is added to it; other reward types are dropped. No
            // command is charged.
            foreach (var city in kingdom.GetCities())
            {
                var leader = city.GetGenerals().OrderByDescending(g => g.Morality + g.Intelligence).FirstOrDefault();
                for (int i = 0; i < GameData.GetGamePlay().GetDifficulty; i++)
                {
                    var reward = CoreMethod.City_Search(city, leader);
                    if (reward is GeneralResource)
                    {
                        CityLogic.RecruitGeneral(city, reward as GeneralResource);
                    }
                    else if (reward is CityResource)
                    {
                        CityLogic.AddResource(city, reward as CityResource);
                    }
                }
            }
        }

        /// <summary>
        /// AI City Preventions
        /// </summary>
        internal static void City_Prevention(Kingdom kingdom, GamePlay play)
        {
            // The ordering is a deferred query, so each loop below re-sorts the cities by current
            // threat, safest first.
            var citys = kingdom.GetCities().OrderBy(c => c.EnemyForceScore);

            //民忠行赈
            int goodReward = 0;
            foreach (var city in citys)
            {
                var leader = city.GetLeader();
                // Relief is given only where Rule is under 50 and the leader's Morality is under
                // 80. It costs 100 gold if the city has at least 300 gold, or else 100 food if it
                // has at least 500 food.
                if (city.Rule < 50 && leader.Morality < 80)
                {
                    CityResource res = new CityResource();
                    if (city.Gold >= 300)
                    {
                        res.Gold = 100;
                    }
                    else if (city.Food >= 500)
                    {
                        res.Food = 100;
                    }

                    if (!res.IsNothing())
                    {
                        CityLogic.GivePeople(city, res);
                        goodReward++;
                    }
                }
            }

            int antiDisasterResult = 0;
            foreach (var city in citys)
            {
                var leader = city.GetGenerals().OrderByDescending(g => g.Morality).FirstOrDefault();
                int fee = CoreMethod.City_DevelopmentFee(leader);
                // Anti-disaster work happens under two conditions. In the first, the level is
                // under 50 and gold covers the fee plus 100. In the second, the level is under 90,
                // the AI_Kingdom_Posible(0.25f) roll passes, and gold covers the fee plus 200. For
                // example, a fee of 150 needs 250 or 350 gold.
                if ((city.AntiDisaster < 50 && city.Gold >= fee + 100) ||
                    (city.AntiDisaster < 90 && kingdom.AI_Kingdom_Posible(0.25f) && city.Gold >= fee + 200))
                {
                    if (CityLogic.DevelopAntiDisaster(city, leader, fee) > 0)
                    {
                        antiDisasterResult++;
                    }
                }
            }

            int improveResult = 0;
            foreach (var city in citys)
            {
                // Generals below the danger loyalty are rewarded, highest Score first. City gold
                // is re-read for each one, so earlier rewards shrink later ones.
                foreach (var general in city.GetGenerals().Where(g => g.Loyal < GameParams.GENERAL_DANGER_LOYAL).OrderByDescending(g => g.Score))
                {
                    CityResource res = new CityResource();

                    // A super general needs only 200 gold in the city, others need 500. The reward
                    // in both cases is Gold - 500 clamped to the LOW and HIGH bounds.
                    if (general.IsSuper && city.Gold >= 200)
                        res.Gold = GameMath.Clamp(city.Gold - 500, GameParams.AI_CITY_GENERAL_REWARD_LOW, GameParams.AI_CITY_GENERAL_REWARD_HIGH);
                    else if (city.Gold >= 500)
                        res.Gold = GameMath.Clamp(city.Gold - 500, GameParams.AI_CITY_GENERAL_REWARD_LOW, GameParams.AI_CITY_GENERAL_REWARD_HIGH);

                    if (!res.IsNothing() && kingdom.AI_Kingdom_Posible(1))
                    {
                        int result = CityLogic.RewardGeneral(city, general, res);
                        // If the reward left the general still below the danger mark, loyalty is
                        // raised by the reward's result, clamped to between 1 and 10.
                        if (general.Loyal < GameParams.GENERAL_DANGER_LOYAL)
                        {
                            general.Loyal += GameMath.Clamp(result, 1, 10);
                        }
                        improveResult++;
                    }
                }
            }
        }

        /// <summary>
        /// Spends the remaining commands on development. Farms come first in months 4 to 10 and
        /// commerce first otherwise, and each switches to the other once its own side is complete.
        /// Cities are raised band by band, lowest band first, and within a band the least
        /// threatened city goes first. The outer loop ends when a full pass spends no command.
        /// </summary>
        internal static void City_DevelopCity(Kingdom kingdom, GamePlay play)
        {
            var citys = kingdom.GetCities().OrderBy(c => c.EnemyForceScore);
            int nFarm = GameParams.CITY_MAX_DEVELOPMENT;
            int nCommerce = GameParams.CITY_MAX_DEVELOPMENT;

            bool farmDevelop = play.Month >= 4 && play.Month <= 10;
            bool comDevelop = !farmDevelop;

            // These flags are computed once per call, so completing a side mid-call does not
            // switch priority until the next call.
            bool farmComplete = citys.Where(c => c.Farm < nFarm).Count() == 0;
            bool commerceComplete = citys.Where(c => c.Commerce < nCommerce).Count() == 0;
            while (play.CommandCount > 0)
            {
                int tCount = play.CommandCount;

                if (farmDevelop || commerceComplete)
                {
                    if (!farmComplete)
                    {
                        int level = GameParams.AI_CITY_DEVELOPMENT_LEVEL;
                        while (level < nFarm)
                        {
                            int cCount = play.CommandCount;

                            // The band for level L holds values above L -
                            // AI_CITY_DEVELOPMENT_LEVEL and up to L. The level advances only when
                            // the current band is empty, so after a success the same band is
                            // searched again.
                            var city = citys.Where(c => c.Farm <= level && c.Farm > level - GameParams.AI_CITY_DEVELOPMENT_LEVEL).OrderBy(c => c.EnemyForceScore).FirstOrDefault();
                            if (city == null)
                            {
                                level += GameParams.AI_CITY_DEVELOPMENT_LEVEL;
                            }
                            else
                            {
                                var leader = city.GetGenerals().OrderByDescending(g => g.Morality).FirstOrDefault();
                                // kingdom.AiIndex persists across calls and runs a three-step
                                // cycle: two development attempts at indexes 0 and 1, then a
                                // population attempt at 2. The index advances even when an attempt
                                // fails. Only a successful population step resets it to 0; after a
                                // failed one, later visits retry population only.
                                while (play.CommandCount > 0 && kingdom.AiIndex % 3 < 2)
                                {
                                    int fee = CoreMethod.City_DevelopmentFee(leader);
                                    if (CityLogic.DevelopFarm(city, leader, fee) > 0)
                                    {
                                        play.CommandCount--;
                                    }
                                    kingdom.AiIndex++;
                                }

                                if (play.CommandCount > 0)
                                {
                                    int fee = CoreMethod.City_DevelopmentFee(leader);
                                    if (kingdom.AiIndex % 3 == 2 && CityLogic.AddPopulation(city, leader, fee) > 0)
                                    {
                                        play.CommandCount--;
                                        kingdom.AiIndex = 0;
                                    }
                                }

                                // The band loop stops after any visit that spent no command, so a
                                // city that cannot pay ends that side for this pass.
                                if (play.CommandCount == cCount || play.CommandCount <= 0)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }



                if (comDevelop || farmComplete)
                {
                    if (!commerceComplete)
                    {
                        int level = GameParams.AI_CITY_DEVELOPMENT_LEVEL;
                        while (level < nCommerce)
                        {
                            int cCount = play.CommandCount;

                            var city = citys.Where(c => c.Commerce <= level && c.Commerce > level - GameParams.AI_CITY_DEVELOPMENT_LEVEL).OrderBy(c => c.EnemyForceScore).FirstOrDefault();
                            if (city == null)
                            {
                                level += GameParams.AI_CITY_DEVELOPMENT_LEVEL;
                            }
                            else
                            {
                                var leader = city.GetGenerals().OrderByDescending(g => g.Morality).FirstOrDefault();
                                while (play.CommandCount > 0 && kingdom.AiIndex % 3 < 2)
                                {
                                    int fee = CoreMethod.City_DevelopmentFee(leader);
                                    if (CityLogic.DevelopCommerce(city, leader, fee) > 0)
                                    {
                                        play.CommandCount--;
                                    }
                                    kingdom.AiIndex++;
                                }

                                if (play.CommandCount > 0)
                                {
                                    int fee = CoreMethod.City_DevelopmentFee(leader);
                                    if (kingdom.AiIndex % 3 == 2 && CityLogic.AddPopulation(city, leader, fee) > 0)
                                    {
                                        play.CommandCount--;
                                        kingdom.AiIndex = 0;
                                    }
                                }

                                if (play.CommandCount == cCount || play.CommandCount <= 0)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }


                // With both sides complete, commands go to population in the least threatened
                // city, one per outer pass.
                if (commerceComplete && farmComplete && play.CommandCount > 0)
                {
                    var city = citys.OrderBy(c => c.EnemyForceScore).FirstOrDefault();
                    var leader = city.GetGenerals().OrderByDescending(g => g.Morality).FirstOrDefault();
                    if (city != null)
                    {
                        int fee = CoreMethod.City_DevelopmentFee(leader);
                        if (CityLogic.AddPopulation(city, leader, fee) > 0)
                        {
                            play.CommandCount--;
                        }
                    }
                }

                // The outer loop ends when a whole pass spent no command.
                if (tCount == play.CommandCount) break;
            }
        }

        /// <summary>
        /// IA Cure Generals
        /// </summary>
        internal static void City_CureGenerals(Kingdom kingdom)
        {
            foreach (var city in kingdom.GetCities())
            {
                // Heals at most one general per city: the one with the highest ForceScore among
                // those below full stamina.
                var general = city.GetGenerals().Where(g => g.CurrentStamina < g.Stamina).OrderByDescending(g => g.ForceScore).FirstOrDefault();
                if (general != null)
                {
                    GeneralLogic.Cure(general, true);
                }
            }
        }

        /// <summary>
        /// Study
        /// </summary>
        internal static void City_StudyGenerals(Kingdom kingdom)
        {
            // Decides by a roll of 0.25 × difficulty whether one general studies. The general
            // chosen is the one with the highest Force among those whose Intelligence is under the
            // study threshold.
            if (kingdom.AI_Kingdom_Posible(0.25f * GameData.GetGamePlay().GetDifficulty))
            {
                var general = kingdom.GetGenerals().Where(g => g.Intelligence < GameParams.GENERAL_CANSTUDY_INTELLIGENCE).OrderByDescending(g => g.Force).FirstOrDefault();
                if (general != null)
                {
                    GeneralLogic.Study(general);
                }
            }
        }

        internal static void City_BuyEquipments(Kingdom kingdom)
        {
            // Generals are visited best Score first, with a separate roll for each. One whose city
            // has under 2000 gold is skipped. The break after a purchase limits each call to one
            // item.
            var gens = kingdom.GetGenerals().OrderByDescending(g => g.Score);
            foreach (var general in gens)
            {
                if (!kingdom.AI_Kingdom_Posible(0.25f * GameData.GetGamePlay().GetDifficulty) || general.GetCity().Gold < 2000) continue;

                var weapon = general.GetWeapon();
                // The best item is taken as the non-special city equipment of the same type with
                // the highest Id, and it is compared by Property. A general holding a special item
                // of that slot is never upgraded in it.
                var maxWeap = GameData.GetEquipmentsByType(EquipmentGainMethod.City, weapon.Type).Where(e => !e.IsSpecial()).OrderBy(e => e.Id).Last();
                if (!weapon.IsSpecial() && weapon.Property < maxWeap.Property)
                {
                    GeneralLogic.PurchaseEquipment(general, maxWeap);
                    break;
                }

                var armor = general.GetArmor();
                var maxArmo = GameData.GetEquipmentsByType(EquipmentGainMethod.City, armor.Type).Where(e => !e.IsSpecial()).OrderBy(e => e.Id).Last();
                if (!armor.IsSpecial() && armor.Property < maxArmo.Property)
                {
                    GeneralLogic.PurchaseEquipment(general, maxArmo);
                    break;
                }
            }
        }
        #endregion

        #region Duel AI
        /// <param name="ai">敌将</param>
        /// <param name="player">玩家</param>
        public static DuelCommand Duel_Command(FightArmy ai, FightArmy player)
        {
            // Weighs six duel options and picks one with GameMath.Possibility. The index it
            // returns, plus one, is cast to DuelCommand, so the weights are passed in the enum's
            // order starting from 1: fight, trick, charge, induct, steal, contract.
            General ai_General = ai.BattleArmy.General;
            General player_General = player.BattleArmy.General;

            int forceDif = ai_General.Force - player_General.Force;
            int amountDif = ai.Leader.Amount - player.Leader.Amount;

            int baseFight = 50;
            // Fight starts at 50 and moves with the Force and troop gaps plus noise, clamped to
            // between 0 and 100. Trick takes the rest. For example, forceDif 20 and amountDif -30
            // give 50 + 14 - 9 = 55, then ±10.
            int fight = (int)GameMath.Clamp(baseFight + forceDif * 0.7f + amountDif * 0.3f + GameMath.Rand(-10, 10), 0, 100);
            int trick = 100 - fight;

            int charge = 0;
            int induct = 0;

            int steal = 0;
            int contract = 0;

            // When the leader's troops are below half of its stamina, the weight moves to
            // charging, more so below a third.
            if (ai.Leader.Amount < ai_General.Stamina / 3)
            {
                fight -= 20;
                trick -= 10;
                charge = 30;
            }
            else if (ai.Leader.Amount < ai_General.Stamina / 2)
            {
                fight -= 10;
                trick -= 10;
                charge = 20;
            }

            // Part of the charge weight is handed back when the AI leads on Force and troops. The
            // amount is clamped to between 0 and charge, so nothing moves when charge is 0. For
            // example, charge 30 with gaps of 20 and 10 gives 12 + 4 = 16, leaving charge at 14.
            // Since amountDif is at least 0, trick gains 16 / 3 = 5 and fight gains 32 / 3 = 10.
            int adjustTotal = (int)GameMath.Clamp(forceDif * 0.6f + amountDif * 0.4f, 0, charge);
            if (adjustTotal > 0)
            {
                charge -= adjustTotal;
                if (amountDif >= 0)
                {
                    trick += adjustTotal / 3;
                    fight += adjustTotal * 2 / 3;
                }
                else
                {
                    trick += adjustTotal * 2 / 3;
                    fight += adjustTotal / 3;
                }
            }

            float maxStrategyValue = 0;
            // Only the out value is used here. When it reaches 0.25, induce takes 20 plus whatever
            // charge weight was set, and charge drops to 0.
            CoreMethod.Duel_Induce(ai, player, out maxStrategyValue);
            if (maxStrategyValue >= 0.25f)
            {
                induct = 20 + charge;
                fight -= 10;
                trick -= 10;
                charge = 0;
            }

            // Steal is weighed when the AI leader is down to a third of its stamina while the
            // player's leader holds at least half.
            if (ai.Leader.Amount <= ai_General.Stamina / 3 && player.Leader.Amount >= player_General.Stamina / 2)
            {
                steal = 20;
                fight -= 10;
                trick -= 10;
            }

            // Below 10 troops, the steal weight moves to contract. It is 0 if steal was not
            // triggered.
            if (ai.Leader.Amount < 10)
            {
                contract = steal;
                steal = 0;
            }

            int cmd = GameMath.Possibility(fight, trick, charge, induct, steal, contract);
            return (DuelCommand)(cmd + 1);
        }
        #endregion

        #region Fight AI
        /// <summary>
        /// Fight AI Prepare
        /// </summary>
        static internal void FIght_AIPrepare()
        {
            // This must run before each fight's first FIght_AICommand, because the flags latch and
            // would otherwise carry over from the previous fight.
            _AI_Fight_InDanger = false;
            _AI_Fight_EnterDangerTurn = 999;
            _AI_Fight_Leader_Dying = false;
            _AI_Fight_EnterDyingTurn = 999;
        }

        /// <summary>
        /// Fight AI Command
        /// </summary>
        static internal FightCommand FIght_AICommand()
        {
            // Runs once per fight turn. First it fires strategies, each check reading the current
            // StrategyPoint. Then it layers commands on every unit, where later blocks override
            // earlier ones, latches the danger flags, and may mark the leader captured. It returns
            // Flee if the leader flees, otherwise the first non-leader's command, or the leader's
            // own when there are no others.
            Fight fight = FightLogic.CurrentFight;
            FightArmy player = fight.PlayerArmy;
            FightUnit playerLeader = player.Leader;
            General player_General = player.BattleArmy.General;

            FightArmy ai = fight.AIArmy;
            FightUnit aiLeader = ai.Leader;
            General ai_General = ai.BattleArmy.General;

            int aiAmount = ai.GetArmyAmount(false);
            int playerAmount = player.GetArmyAmount(false);
            // diff scales the AI's numbers by the Force ratio; 72 against 60 gives 1.2. The
            // superiority test below then needs AI troops × diff to exceed twice the player's. For
            // example, 700 × 1.2 = 840 beats 380 × 2 = 760.
            float diff = (float)ai_General.Force / player_General.Force;

            //优势部队
            bool goodForce = (aiAmount + aiLeader.Amount) * diff > (playerAmount + playerLeader.Amount) * 2;
            // The AI is inclined to fight when its Force lead, minus its Intelligence lead, plus
            // noise from -10 to 10, is positive.
            bool fightForce = ai_General.Force - player_General.Force - (ai_General.Intelligence - player_General.Intelligence) + GameMath.Rand(-10, 10) > 0;

            // The leader itself joins the advance only to finish a nearly spent player: the AI has
            // more troops, the player has 200 or fewer, and the AI's Force is higher.
            bool inFight = aiAmount > playerAmount && playerAmount <= 200 && ai_General.Force > player_General.Force;

            int aiAttackingEnemies = FightFieldLogic.FindAttackingEnemies(aiLeader).Length;
            int leaderAttackingEnemies = FightFieldLogic.FindAttackingEnemies(playerLeader).Length;
            int others = ai.Units.Where(u => u.Type != FightUnitType.zhujiang).Sum(u => FightFieldLogic.FindAttackingEnemies(u).Length);


            int despairStrategyCost = CoreMethod.Fight_GetStrategyCost(FightStrategy.Stop);
            int longBowStrategyCost = CoreMethod.Fight_GetStrategyCost(FightStrategy.LongBow);
            int fireArrowStrategyCost = CoreMethod.Fight_GetStrategyCost(FightStrategy.FireArrow);
            int raiseStrategyCost = CoreMethod.Fight_GetStrategyCost(FightStrategy.Raise);
            int bombStrategyCost = CoreMethod.Fight_GetStrategyCost(FightStrategy.Bomb);


            //禁锢
            if (leaderAttackingEnemies > 0 || (CoreMethod.General_IsWeak(player_General) && playerLeader.Command == FightCommand.Flee))
            {
                // Stop is cast when the player's leader is engaged, or when a weak player general
                // is fleeing, provided player.HasStrategy does not already report it.
                if (ai.StrategyPoint >= despairStrategyCost && !player.HasStrategy(FightStrategy.Stop))
                {
                    ai.UseStrategy(FightStrategy.Stop);
                }
            }

            int gongbingCount = ai.GetUnitAmountByType(FightUnitType.gongbing, false);
            // LongBow needs an archer with a target within distance 3, while FireArrow below needs
            // one within distance 1.
            var canUse = ai.Units.Where(u => u.Type == FightUnitType.gongbing).Any(u => FightFieldLogic.FindBestTarget(u, true, 3) != null);
            // LongBow is used only outside a castle with at least 200 archers. It is fired when
            // the player also has LongBow active, or when the AI cannot afford FireArrow and is
            // not superior.
            if (!fight.InCastle && gongbingCount >= 200 && ai.StrategyPoint >= longBowStrategyCost && canUse)
            {
                if (player.HasStrategy(FightStrategy.LongBow) || (ai.StrategyPoint < fireArrowStrategyCost && !goodForce))
                {
                    ai.UseStrategy(FightStrategy.LongBow);
                }
            }

            //火箭
            var canUseFire = ai.Units.Where(u => u.Type == FightUnitType.gongbing).Any(u => FightFieldLogic.FindBestTarget(u, true, 1) != null);
            // FireArrow is used only when points fall in the window from its own cost up to, but
            // not including, Raise's cost.
            if (gongbingCount >= 200 && ai.StrategyPoint >= fireArrowStrategyCost && ai.StrategyPoint < raiseStrategyCost && canUseFire && !goodForce)
            {
                ai.UseStrategy(FightStrategy.FireArrow);
            }

            //加油
            if (ai.StrategyPoint >= raiseStrategyCost)
            {
                // Raise is used when the AI cannot afford Bomb or has at least 300 troops, and
                // only while its non-leader units are engaged and it is not superior.
                if (ai.StrategyPoint < bombStrategyCost || aiAmount >= 300)
                {
                    if (others > 0 && !goodForce)
                    {
                        ai.UseStrategy(FightStrategy.Raise);
                    }
                }
            }

            if (ai.StrategyPoint >= bombStrategyCost)
            {
                // The bomb zone is the square around the point two cells ahead of the leader. It
                // is fired only when that square holds more than 1 player troop and no AI troops.
                var dir = ai.GetForwardDirection();
                var location = aiLeader.Location + (dir == FightUnitDirection.Left ? Point.Left : Point.Right) * 2;
                var points = FightFieldLogic.GetSquarePoints(location);

                var playerAmount2 = player.Units.Where(u => points.Contains(u.Location)).Sum(u => u.Amount);
                var aiAmount2 = ai.Units.Where(u => points.Contains(u.Location)).Sum(u => u.Amount);
                if (playerAmount2 > 1 && aiAmount2 == 0)
                {
                    ai.UseStrategy(FightStrategy.Bomb);
                }
            }

            foreach (var unit in ai.Units)
            {
                if (fight.PlayerSide == FightSide.Defender)
                {
                    if (unit.Type != FightUnitType.zhujiang)
                        unit.Command = FightCommand.Forward;
                }

                // Outside a castle, non-leaders advance when the AI is superior, inclined to
                // fight, or already engaged. The leader advances only in the finishing case.
                if (goodForce || fightForce || others > 0)
                {
                    if (!fight.InCastle)
                    {
                        if (unit.Type != FightUnitType.zhujiang)
                            unit.Command = FightCommand.Forward;

                        else if (inFight)
                            unit.Command = FightCommand.Forward;
                    }
                }

                if (unit.Type == FightUnitType.zhujiang)
                {
                    var attackings = FightFieldLogic.FindAttackingEnemies(unit).Sum(u => u.Amount);

                    // The leader's reaction depends on the troops attacking it, measured against
                    // 100 × diff, which is 120 at diff 1.2. At or above that it holds with Wait. A
                    // dying leader facing more than that flees.
                    if (ai.IsLeaderDying() && attackings > 100 * diff)
                    {
                        unit.Command = FightCommand.Flee;
                    }
                    else if (attackings >= 100 * diff)
                    {
                        unit.Command = FightCommand.Wait;
                    }
                }

                // With && binding tighter, this reads as the player attacking a castle, or the AI
                // leader dying. In that case non-leaders switch to Defence while the leader is
                // engaged.
                if (fight.PlayerSide == FightSide.Attacker && fight.InCastle || ai.IsLeaderDying())
                {
                    if (unit.Type != FightUnitType.zhujiang)
                    {
                        if (aiAttackingEnemies > 0)
                        {
                            unit.Command = FightCommand.Defence;
                        }
                    }
                }
            }

            if (!_AI_Fight_Leader_Dying && ai.IsLeaderDying())
            {
                //认为初次进入死亡线
                _AI_Fight_Leader_Dying = true;
                _AI_Fight_EnterDyingTurn = fight.Turn;
            }

            if (!_AI_Fight_InDanger && !goodForce && ai.IsWeak())
            {
                _AI_Fight_InDanger = true;
                _AI_Fight_EnterDangerTurn = fight.Turn;
            }

            if (_AI_Fight_Leader_Dying || _AI_Fight_InDanger)
            {
                // Flight is allowed only after FIGHT_FLEE_TURNS, and only while the leader is
                // neither captured nor dead and has more troops than FIGHT_FLEE_STAMINA. It then
                // needs either a dying leader under attack, or danger without superiority.
                if (fight.Turn > GameParams.FIGHT_FLEE_TURNS && aiLeader.Status != FightUnitStatus.Capture && aiLeader.Status != FightUnitStatus.Dead && aiLeader.Amount > GameParams.FIGHT_FLEE_STAMINA)
                {
                    //逃跑
                    if ((aiAttackingEnemies > 0 && _AI_Fight_Leader_Dying) || (!goodForce && _AI_Fight_InDanger))
                    {
                        aiLeader.Command = FightCommand.Flee;
                    }
                }
            }

            // An active Stop on the AI side turns the leader's command, Flee included, into Wait.
            if (ai.HasStrategy(FightStrategy.Stop))
            {
                aiLeader.Command = FightCommand.Wait;
            }

            if (_AI_Fight_Leader_Dying)
            {
                // Sets how long a dying leader holds out. For example, Force 90 gives 90 / 6 = 15
                // or 90 / 7 = 12, plus 5 to 10. Once the turns since dying first latched exceed
                // that, and the fight is past turn 6, turnOver is true.
                int minTurn = GameMath.Max(ai_General.Force, ai_General.Intelligence);
                bool turnOver = minTurn / GameMath.Rand(6, 7) + GameMath.Rand(5, 10) < fight.Turn - _AI_Fight_EnterDyingTurn && fight.Turn > 6;

                var backDir = ai.GetBackwardDirection();
                var fleeLocation = aiLeader.GetFleeLocation();
                var leaderBackPoint = FightFieldLogic.FindTowardLocation(aiLeader, fleeLocation, backDir);
                if (aiLeader.Amount > 0)
                {
                    // Capture becomes possible below 20–25 troops once turnOver is set. It is also
                    // possible below 25–30 troops when there is no retreat point and X lies
                    // strictly between 0 and 15. Even then the leader must be under attack and
                    // must pass GameMath.Rate with 105 - Loyal out of 100, so lower loyalty raises
                    // the value.
                    if ((aiLeader.Amount < 10f * GameMath.Rand(2f, 2.5f) && turnOver)
                        || (aiLeader.Amount < 10f * GameMath.Rand(2.5f, 3f) && leaderBackPoint == null && aiLeader.Location.X > 0 && aiLeader.Location.X < 15))
                    {
                        if (aiAttackingEnemies > 0 && GameMath.Rate(105 - ai_General.Loyal, 100))
                        {
                            aiLeader.Status = FightUnitStatus.Capture;
                        }
                    }
                }
            }

            var major = ai.Units.FirstOrDefault(u => u.Type != FightUnitType.zhujiang);
            return aiLeader.Command == FightCommand.Flee ? FightCommand.Flee : (major == null ? aiLeader.Command : major.Command);
        }

        /// <summary>
        /// Cpu Select Format
        /// </summary>
        static internal FightFormat Fight_AI_SelectFormat()
        {
            // When the AI defends a castle it takes the Castle format. When it attacks one, it
            // answers with SwordMan if the player has fewer than 4 cavalry units, and Gongbing
            // otherwise. In the field the format is drawn at random between the Snake and Fish
            // enum values.
            if (FightLogic.CurrentFight.InCastle)
            {
                if (FightLogic.CurrentFight.PlayerSide == FightSide.Attacker)
                {
                    return FightFormat.Castle;
                }
                else
                {
                    int playerQibing = CoreMethod.Fight_GetUnitCountByType(FightLogic.CurrentFight.PlayerArmy.BattleArmy.General, FightUnitType.qibing, false);
                    return playerQibing < 4 ? FightFormat.SwordMan : FightFormat.Gongbing;
                }
            }
            else
            {
                return (FightFormat)GameMath.Rand((int)FightFormat.Snake, (int)FightFormat.Fish);
            }
        }
        #endregion

        #region Kingdom AI

        /// <summary>
        /// AI 政略
        /// </summary>
        public static GameEvent[] Kingdom_Domination(Kingdom kingdom, GamePlay play)
        {
            // Runs the kingdom's month in a fixed order: sow discord, rebalance, administer,
            // rebalance again, then attack. The second rebalance spreads the generals, troops and
            // resources gained in administration. An empty city is attacked only when no attack on
            // another kingdom was launched. The events come back with the strategy events first.
            GamePlayLogic.CheckAndAdapt(play);

            var eStrategy = _kingdom_Strategy(kingdom, play);

            Kingdome_AI_Adjustment(kingdom);
            _kingdom_AI_Admin(kingdom, play);
            Kingdome_AI_Adjustment(kingdom);
            GamePlayLogic.CheckAndAdapt(play);

            var eOCity = _kingdom_Battle_OtherCity(kingdom, play);
            if(eOCity.Length == 0)
            {
                eOCity = _kingdom_Battle_EmptyCity(kingdom, play);
            }

            List<GameEvent> result = new List<GameEvent>();
            result.AddRange(eStrategy);
            result.AddRange(eOCity);

            return result.ToArray();
        }



        /// <summary>
        /// AI 攻打空城
        /// </summary>
        static GameEvent[] _kingdom_Battle_EmptyCity(Kingdom kingdom, GamePlay play)
        {
            // An empty city has no defenders and its WinSide is preset to Attack, so the battle is
            // finalized here at once and reported as two events. One command is spent.
            List<GameEvent> events = new List<GameEvent>();
            var battle = Kingdom_AttackEmptyCity(kingdom);
            if(battle != null)
            {
                play.CommandCount--;
                GameEvent evt = new GameEvent(GameEventType.AttackOtherCity, GameData.GetText(10001));
                evt.Result = battle;
                evt.Description = string.Format(GameData.GetText(10003), kingdom.Name.FormatSuccess(), battle.TargetCity.Name.FormatWarning());
                events.Add(evt);

                BattleLogic.FinalizeBattle(battle);
                GameEvent evt2 = new GameEvent(GameEventType.AttackSuccess, GameData.GetText(10002));
                evt2.Result = battle;
                evt2.Description = string.Format(GameData.GetText(10004), kingdom.Name.FormatSuccess(), battle.TargetCity.Name.FormatWarning());
                events.Add(evt2);
            }

            return events.ToArray();
        }

        /// <summary>
        /// AI 攻打其它势力城市
        /// </summary>
        static GameEvent[] _kingdom_Battle_OtherCity(Kingdom kingdom, GamePlay play)
        {
            List<GameEvent> events = new List<GameEvent>();
            var battle = Kingdom_AttackOtherKingdomCity(kingdom);
            if (battle != null)
            {
                // When the player's city is the target, only the announcement is returned and the
                // battle is left unresolved. Battles between AI kingdoms are emulated and
                // finalized here, with a result event, plus an extinction event if the target
                // kingdom fell. This path spends no command.
                GameEvent evt = battle.PlayerSide == BattleSide.Defence ? new GameEvent(GameEventType.AttackPlayerCity, GameData.GetText(10005)) : new GameEvent(GameEventType.AttackOtherCity, GameData.GetText(10006));
                evt.Result = battle;
                evt.Description = string.Format(GameData.GetText(10007), kingdom.Name.FormatSuccess(), battle.TargetKingdom.Name.FormatWarning(), battle.TargetCity.Name.FormatWarning());
                events.Add(evt);

                if (evt.Type == GameEventType.AttackOtherCity)
                {
                    Kingdom_EmulateBattle(battle);
                    events.Add(Game.Logic.GameEventLogic.GetBattleResultEvent(battle));

                    BattleLogic.FinalizeBattle(battle);
                    if(battle.TargetKingdom.Status == KingdomStatus.Extinct)
                    {
                        events.Add(new GameEvent(GameEventType.Extinct, GameData.GetText(10008)) { Description = string.Format(GameData.GetText(10009), battle.TargetKingdom.Name.FormatDanger()) });
                    }
                }
            }

            return events.ToArray();
        }


        /// <summary>
        /// AI政略
        /// </summary>
        static GameEvent[] _kingdom_Strategy(Kingdom kingdom, GamePlay play)
        {
            // Currently sow discord is the only strategy tried, and it adds at most one event.
            List<GameEvent> events = new List<GameEvent>();
            GameEvent evt0 = Kingdom_SowDiscort(kingdom, play);
            if (evt0 != null) events.Add(evt0);

            return events.ToArray();
        }

        /// <summary>
        /// AI政略 -> 城市建设、招募武将、治安
        /// </summary>
        static void _kingdom_AI_Admin(Kingdom kingdom, GamePlay play)
        {
            //从中立势力劝降武将
            AI_SearchCity(kingdom);

            //征兵
            City_RecruitArmy(kingdom, play);
            // Searching and recruiting come before development, so the development loop spends
            // whatever commands are left.
            City_Prevention(kingdom, play);
            City_DevelopCity(kingdom, play);
            
            City_CureGenerals(kingdom);
            City_StudyGenerals(kingdom);
            City_BuyEquipments(kingdom);

        }

        /// <summary>
        /// 县令调动
        /// </summary>
        internal static void Kingdome_AI_Adjustment(Kingdom kingdom)
        {
            // The order matters. Leaders are fixed before generals are balanced, because balancing
            // excludes each city's LeaderId. Generals move before troops are pooled and dealt out,
            // and troops settle before resources, since food purchases depend on the top generals'
            // troops.
            Kingdom_AssignCityLeader(kingdom);
            Kingdom_BalanceCityGenerals(kingdom);
            Kingdom_AdjustArmy(kingdom);
            Kingdom_BalanceCityResource(kingdom);
        }


        internal static GameEvent Kingdom_SowDiscort(Kingdom kingdom, GamePlay play)
        {
            // Needs one command; a success spends it.
            if (play.CommandCount <= 0) return null;

            List<short> cityIds = new List<short>();
            foreach (var city in kingdom.GetCities())
            {
                cityIds.AddRange(city.ConnectedCityIds);
            }
            // The neighbour ids may include the kingdom's own cities, but the KingdomId filter
            // below drops those.
            var kingdomConnectedCityIds = cityIds.Distinct().ToArray();

            GameEvent evt0 = null;
            float Ambitious = kingdom.Ambitious / 100f;
            //唆使武将投降 or 离间君臣

            //智力最高
            General aiSender = kingdom.GetGenerals().OrderByDescending(g => g.Intelligence).First();

            // The loyalty ceiling grows with ambition: an Ambitious value of 60 gives
            // GENERAL_BETRAY_LOYAL - 4 + 1. The least loyal enemy general below it in a
            // neighbouring city is the target.
            int maxAloneEnemyLoyal = GameMath.Int(GameParams.GENERAL_BETRAY_LOYAL - 10 * (1 - Ambitious) + 1);
            //选取势力内部相邻的势力忠诚度小于maxAloneEnemyLoyal的敌将作为唆使对象
            General damager = GameData.GetAllGenerals()
                .Where(g => kingdomConnectedCityIds.Contains(g.CityId) && g.Status == GeneralStatus.Employed && g.GetCity().KingdomId != kingdom.Id && g.Loyal < maxAloneEnemyLoyal)
                .OrderBy(g => g.Loyal).FirstOrDefault();
            // If the roll fails or no target exists, sow discord is tried instead with its own
            // roll. That branch uses the same formula on GENERAL_DANGER_LOYAL.
            if (kingdom.AI_Kingdom_Posible(0.5f * GameData.GetGamePlay().GetDifficulty) && damager != null)
            {
                var damagerKingdom = damager.GetKingdom();
                if (GeneralLogic.InstigateDefection(aiSender, damager))
                {
                    evt0 = new GameEvent(GameEventType.Instigate, GameData.GetText(10010)) { Description = string.Format(GameData.GetText(10011), kingdom.Name.FormatWarning(), damagerKingdom.Name.FormatWarning(), damager.Name.FormatDanger()) };
                    play.CommandCount--;
                }
            }
            else//偏爱离间
            {
                int maxDangerLoyal = GameMath.Int(GameParams.GENERAL_DANGER_LOYAL - 10 * (1 - Ambitious) + 1);
                General embroiler = GameData.GetAllGenerals()
                    .Where(g => kingdomConnectedCityIds.Contains(g.CityId) && g.Status == GeneralStatus.Employed && g.GetCity().KingdomId != kingdom.Id && g.Loyal < maxDangerLoyal)
                    .OrderBy(g => g.Loyal).FirstOrDefault();
                if (kingdom.AI_Kingdom_Posible(0.5f * GameData.GetGamePlay().GetDifficulty) && embroiler != null && GeneralLogic.SowDiscord(aiSender, embroiler) > 0)
                {
                    if (embroiler.GetKingdom() == play.PlayerKingdom)
                    {
                        evt0 = new GameEvent(GameEventType.Sow, GameData.GetText(10012)) { Description = string.Format(GameData.GetText(10013), kingdom.Name.FormatWarning(), embroiler.GetCity().GetKingdom().Name.FormatWarning(), GameData.GetText(10014).FormatDanger()) };
                    }
                    // A successful sow spends a command even when no event is produced, because
                    // only sows against the player's kingdom are reported.
                    play.CommandCount--;
                }
            }


            return evt0;
        }

        internal static Battle Kingdom_AttackEmptyCity(Kingdom kingdom)
        {
            List<short> cityIds = new List<short>();
            foreach (var city in kingdom.GetCities())
            {
                cityIds.AddRange(city.ConnectedCityIds);
            }

            // Neutral neighbour cities (KingdomId 0) are ranked by development. The one facing the
            // weakest adjusted enemy city is picked, and an unthreatened city counts as 0. The
            // comparison is strict, so ties keep the more developed city.
            var emptyCities = cityIds.Distinct().Select(GameData.GetCityById).Where(c => c.KingdomId == 0).OrderByDescending(c => c.DevelopmentScore).ToArray();
            City emptyCity = null;
            float minOtherForce = 9999;
            foreach (var city in emptyCities)
            {
                var otherCity = city.TopEnemyCity;
                float otherForce = otherCity == null ? 0 : otherCity.ForceScore * otherCity.GetKingdom().AI_Kingdom_AdjustRate(1);
                if (otherForce < minOtherForce)
                {
                    emptyCity = city;
                    minOtherForce = otherForce;
                }
            }

            Battle battle =null;

            float adjustRate = kingdom.AI_Kingdom_AdjustRate(1);
            float adjust = kingdom.AI_Kingdom_ReduceRate(1);
            float battleReduce = 0.8f * adjust;

            if (emptyCity != null)
            {
                List<General> attackGenerals = new List<General>();
                // Generals are gathered from the strongest cities first, taking each city's
                // weakest non-leaders. A general is taken only while the city, after losing it,
                // still outweighs its own top enemy by the battleReduce margin. Gathering stops
                // once the group outweighs the target's threat. For an unthreatened target, one
                // general with a positive ForceScore is enough.
                foreach (var city in kingdom.GetCities().OrderByDescending(c => c.ForceScore))
                {
                    int gScore = city.ForceScore;
                    var otherCity = city.TopEnemyCity;
                    float otherForce = otherCity == null ? 0 : otherCity.ForceScore * otherCity.GetKingdom().AI_Kingdom_AdjustRate(1);
                    var able = city.GetGenerals().Where(g => g.Id != city.LeaderId).OrderBy(g => g.ForceScore);
                    foreach (var general in able)
                    {
                        if ((gScore - general.ForceScore) * adjustRate > otherForce * battleReduce)
                        {
                            attackGenerals.Add(general);
                            gScore -= general.ForceScore;

                            if (attackGenerals.Sum(g => g.ForceScore) * adjustRate > minOtherForce * battleReduce)
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }

                    }

                    if (attackGenerals.Sum(g => g.ForceScore) * adjustRate > minOtherForce * battleReduce)
                    {
                        break;
                    }
                }

                //执行攻打
                int amount = attackGenerals.Sum(g => g.ForceScore);
                if (attackGenerals.Count > 0 && amount * adjustRate > minOtherForce * battleReduce)
                {
                    UnityEngine.Debug.Log(string.Format(GameData.GetText(10015), kingdom.Name, emptyCity.Name));
                    // The desire to attack grows by 0.1 per difficulty level and by 0.01 per year
                    // passed.
                    float chance = GameParams.AI_KINGDOM_ATTACKEMPTYCITY_DESIRE + GameData.GetGamePlay().GetDifficulty * 0.1f + GameData.GetGamePlay().PassYear * 0.01f;
                    if (kingdom.AI_Kingdom_Posible(chance))
                    {
                        City fromCity = emptyCity.GetConnectedCities().Where(c => c.KingdomId == kingdom.Id).OrderByDescending(c => c.ForceScore).First();
                        General chief = attackGenerals.OrderByDescending(g => g.MilitaryScore).First();

                        BattleCorps attackCorps = new BattleCorps(BattleSide.Attack, 0, 0, chief, attackGenerals.ToArray());
                        // No defending corps is created, and the winner is preset, because the
                        // city is empty.
                        battle = new Battle(fromCity, emptyCity, attackCorps, null, BattleSide.None);
                        battle.WinSide = BattleSide.Attack;
                    }
                }
            }

            return battle;
        }

        internal static Battle Kingdom_AttackOtherKingdomCity(Kingdom kingdom)
        {
            Battle battle = null;

            float adjustRate = kingdom.AI_Kingdom_AdjustRate(1);
            float adjust = kingdom.AI_Kingdom_ReduceRate(1);
            float battleReduce = 0.8f * adjust;
            // defenceReduce is drawn between adjustRate and 1. It discounts both the forces that
            // are allowed to leave a city and the attacking force that is scored.
            float defenceReduce = GameMath.Rand(adjustRate, 1);

            List<short> cityIds = new List<short>();
            foreach (var city in kingdom.GetCities())
            {
                cityIds.AddRange(city.ConnectedCityIds);
            }

            float maxWeakness = 0;
            City targetCity = null;
            City fromCity = null;
            List<General> attackGenerals = new List<General>();
            var otherCities = cityIds.Distinct().Select(GameData.GetCityById)
                .Where(c => c.KingdomId != 0 && c.KingdomId != kingdom.Id && !kingdom.IsAlliance(c.GetKingdom()));
            foreach (var otherCity in otherCities)
            {
                List<General> transGenerals = new List<General>();
                foreach (var city in kingdom.GetCities().OrderByDescending(c => c.ForceScore))
                {
                    int gScore = city.ForceScore;
                    // The source city must still outweigh its strongest other hostile neighbour,
                    // leaving the target out, after sending generals.
                    var otherConnected = city.GetConnectedCities().Where(c => c.KingdomId != kingdom.Id && c.KingdomId != 0 && c.Id != otherCity.Id);
                    float othForce = otherConnected.Count() == 0 ? 0 : otherConnected.Max(c => (c.ForceScore * c.GetKingdom().AI_Kingdom_AdjustRate(1)));
                    var generals = city.GetGenerals().Where(g => g.Id != city.LeaderId).OrderByDescending(g => g.ForceScore);
                    foreach (var general in generals)
                    {
                        // Candidates are taken strongest first. Each must leave the city's score
                        // positive and above that threat, and must hold more than
                        // AI_CITY_ARRACK_MIN_ARMY troops. The list for one target draws from every
                        // own city.
                        if ((gScore - general.ForceScore) * defenceReduce > othForce * battleReduce && gScore - general.ForceScore > 0 && general.Army > GameParams.AI_CITY_ARRACK_MIN_ARMY)
                        {
                            // The cap depends on whether the target kingdom is AI. The Take that
                            // builds the corps later trims the list to that cap.
                            if (transGenerals.Count <= (otherCity.GetKingdom().IsAI() ? GameParams.BATTLE_MAX_GENERAL : GameParams.AI_BATTLE_MAX_GENERAL))
                            {
                                transGenerals.Add(general);
                                gScore -= general.ForceScore;
                            }
                            else
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                //攻击城市兵力量
                int battleAmount = GameMath.Min(otherCity.GetGenerals().Sum(g => g.Army), 10000);
                float armyConsum = Game.Core.CoreMethod.Battle_MonthlyArmyFood(battleAmount) * GameParams.AI_BATTLE_FOOD_ENDURE;
                // A defender low on food is scored weaker. Consumption counts at most 10000
                // troops, times AI_BATTLE_FOOD_ENDURE. For example, 250 food against a need of 500
                // halves its force.
                float foodRate = armyConsum > 0 && otherCity.Food < armyConsum ? otherCity.Food / armyConsum : 1;
                float otherRate = otherCity.GetKingdom().AI_Kingdom_AdjustRate(1);
                float otherForceScore = otherCity.ForceScore * foodRate * otherRate;
                float toAdd = GameData.GetGamePlay().GetDifficulty * 0.1f;
                // The discount on the defender shrinks over time and with difficulty. For example,
                // at year 10 and difficulty 2, an AI target gives 0.8 - 0.05 - 0.1 = 0.65 and a
                // player target 0.8 - 0.1 - 0.2 = 0.5, each times adjust.
                float chance = (otherCity.GetKingdom().IsAI() ? (0.8f - GameData.GetGamePlay().PassYear * 0.005f - toAdd / 2) : (0.8f - GameData.GetGamePlay().PassYear * 0.01f - toAdd)) * adjust;
                float weakness = transGenerals.Sum(g => g.ForceScore) * defenceReduce - otherForceScore * chance;

                // The target with the largest positive weakness wins. Its attackers and its
                // strongest adjacent own city are kept.
                if (weakness > maxWeakness)
                {
                    maxWeakness = weakness;
                    targetCity = otherCity;
                    var fromCities = otherCity.GetConnectedCities();
                    if (fromCities.Length > 0)
                    {
                        var otherNear = fromCities.Where(c => c.KingdomId == kingdom.Id);
                        if (otherNear.Count() > 0)
                        {
                            fromCity = otherNear.OrderByDescending(c => c.ForceScore).First();
                        }
                    }
                    attackGenerals = transGenerals;
                }
            }

            if (targetCity != null && fromCity != null && attackGenerals.Count > 0)
            {
                //计算食物是否能支撑发起战斗
                int ArmyAmount = attackGenerals.Sum(g => g.Army);
                int ArmyConsum = CoreMethod.Battle_MonthlyArmyFood(ArmyAmount);
                // The source city must hold one month's food for the attackers ×
                // AI_BATTLE_FOOD_ENDURE × adjust before the attack is rolled.
                int needFood = GameMath.Int(ArmyConsum * GameParams.AI_BATTLE_FOOD_ENDURE * adjust);
                UnityEngine.Debug.LogWarning(string.Format(GameData.GetText(10016), kingdom.Name, targetCity.Name, fromCity.Food, needFood));


                if (fromCity.Food >= needFood)
                {
                    UnityEngine.Debug.LogWarning(string.Format(GameData.GetText(10017), kingdom.Name, targetCity.Name));
                    float probabilityFactor = targetCity.GetKingdom().IsAI() ? GameParams.AI_KINGDOM_ATTACKOTHERCITY_DESIRE + GameData.GetGamePlay().PassYear * 0.01f : GameParams.AI_KINGDOM_ATTACKPLAYERCITY_DESIRE + GameData.GetGamePlay().PassYear * 0.02f;
                    if (kingdom.AI_Kingdom_Posible(probabilityFactor))
                    {
                        General chief = attackGenerals.OrderByDescending(g => g.MilitaryScore).First();
                        General[] corpsGenerals = attackGenerals.OrderByDescending(g => g.ForceScore).Take(targetCity.GetKingdom().IsAI() ? GameParams.BATTLE_MAX_GENERAL : GameParams.AI_BATTLE_MAX_GENERAL).ToArray();

                        // The corps carries one month's food if the city can spare it. Otherwise
                        // it carries the larger of the required food and everything above 200.
                        // Gold is half the city's, capped at 200.
                        int fromFood = fromCity.Food - ArmyConsum >= 0 ? ArmyConsum : GameMath.Max(needFood, fromCity.Food - 200);
                        int fromGold = GameMath.Min(fromCity.Gold / 2, 200);

                        BattleCorps attackCorps = new BattleCorps(BattleSide.Attack, fromFood, fromGold, chief, corpsGenerals);
                        General targetChief = targetCity.GetLeader();
                        General[] targetGenerals = targetCity.TopGenerals;
                        int targetFood = targetCity.Food;
                        int targetGold = targetCity.Gold;
                        BattleCorps defendCorps = new BattleCorps(BattleSide.Defence, targetFood, targetGold, targetChief, targetGenerals);
                        Kingdom playerKingdom = GameData.GetGamePlay().PlayerKingdom;
                        // The player's side is marked Defence only when the player owns the target
                        // city.
                        battle = new Battle(fromCity, targetCity, attackCorps, defendCorps, playerKingdom.HasCity(targetCity) ? BattleSide.Defence : BattleSide.None);
                    }
                }

            }

            return battle;
        }

        internal static void Kingdom_EmulateBattle(Battle battle)
        {
            // Resolves a battle between AI kingdoms without playing it. It picks a winner, shrinks
            // both armies, awards experience, spends supplies, transfers loot, and may capture
            // generals. Finally the loser retreats or is dismissed.
            float attackRate = Game.Core.CoreMethod.AI_Kingdom_AdjustRate(battle.SourceKingdom, 1);
            float defenceRate = Game.Core.CoreMethod.AI_Kingdom_AdjustRate(battle.TargetKingdom, 1);

            float atAdjust = Game.Core.CoreMethod.AI_Kingdom_ReduceRate(battle.SourceKingdom, 1);
            float deAdjust = Game.Core.CoreMethod.AI_Kingdom_ReduceRate(battle.TargetKingdom, 1);

            float totalAttack = battle.AttackCorps.AllArmies.Sum(g => g.General.ForceScore) * attackRate;
            float totalDefend = battle.DefendCorps.AllArmies.Sum(g => g.General.ForceScore) * defenceRate;


            float attackArmyConsum = Game.Core.CoreMethod.Battle_MonthlyArmyFood(battle.AttackCorps.TotalArmy) * GameParams.AI_BATTLE_FOOD_ENDURE * atAdjust;
            float attackFoodRate = attackArmyConsum > 0 && battle.AttackCorps.Food < attackArmyConsum ? battle.AttackCorps.Food / attackArmyConsum : 1;

            float defenceArmyConsum = Game.Core.CoreMethod.Battle_MonthlyArmyFood(battle.DefendCorps.TotalArmy) * GameParams.AI_BATTLE_FOOD_ENDURE * deAdjust;
            float defenceFoodRate = defenceArmyConsum > 0 && battle.DefendCorps.Food < defenceArmyConsum ? battle.DefendCorps.Food / defenceArmyConsum : 1;


            // The defender's force is multiplied by a random 1.1–1.3. For example, an attack of
            // 1200 against a defence of 1000, with full food on both sides, wins only when the
            // roll falls below 1.2.
            battle.WinSide = totalAttack * attackFoodRate > totalDefend * defenceFoodRate * GameMath.Rand(1.1f, 1.3f) ? BattleSide.Attack : BattleSide.Defence;
            UnityEngine.Debug.Log(string.Format("Attack Force:{0} Attack Food Rate:{1} Attack Adjust Rate: {4} <=> Defence Force: {2} Defence Food Rate:{3} Defence Adjust Rate: {5}", totalAttack, attackFoodRate, totalDefend, defenceFoodRate, attackRate, defenceRate));

            int attackOldArmy = battle.AttackCorps.TotalArmy;
            int defendOldArmy = battle.DefendCorps.TotalArmy;

            foreach (var g in battle.AttackCorps.Generals)
            {
                // Each winning general keeps 11–50% of its troops and each losing general 0–10%.
                g.Army = g.Army * (battle.WinSide == BattleSide.Attack ? GameMath.Rand(11, 50) : GameMath.Rand(0, 10)) / 100;
            }

            foreach (var g in battle.DefendCorps.Generals)
            {
                g.Army = g.Army * (battle.WinSide == BattleSide.Defence ? GameMath.Rand(11, 50) : GameMath.Rand(0, 10)) / 100;
            }

            // Experience grows with years passed and shrinks with difficulty. For example, 5 years
            // at difficulty 2 give 1 + 5 / 20 = 1.25.
            float factor = 1 + GameData.GetGamePlay().PassYear / (10f * GameData.GetGamePlay().GetDifficulty);

            int dArmyLoss = defendOldArmy - battle.DefendCorps.TotalArmy;
            foreach (var g in battle.AttackCorps.Generals)
            {
                // The enemy's losses are split evenly over the generals and weighted by (Force +
                // Intelligence) / 100. For example, 3000 lost over 3 generals with a sum of 150
                // and a factor of 1.25 gives 1000 × 1.5 × 1.25 = 1875.
                int exp = GameMath.Int((float)dArmyLoss / battle.AttackCorps.Generals.Length * (g.Force + g.Intelligence) / 100 * factor);
                Game.Core.CoreMethod.General_GetExperience(g, exp);
            }

            int aArmyLoss = attackOldArmy - battle.AttackCorps.TotalArmy;
            foreach (var g in battle.DefendCorps.Generals)
            {
                int exp = GameMath.Int((float)aArmyLoss / battle.DefendCorps.Generals.Length * (g.Force + g.Intelligence) / 100 * factor);
                Game.Core.CoreMethod.General_GetExperience(g, exp);
            }

            battle.Turn = GameMath.Rand(10, 30) * 2;
            // Food is spent on the average of the armies before and after, for battle.Date days,
            // and clamped to between 0 and 99999. Gold spending is the share Date /
            // BATTLE_MAX_DAY, capped at 2000.
            battle.DefendCorps.Food = GameMath.Clamp(battle.DefendCorps.Food - Game.Core.CoreMethod.Battle_DailyArmyFood((defendOldArmy + battle.DefendCorps.TotalArmy) / 2) * battle.Date, 0, 99999);
            battle.DefendCorps.Gold = battle.DefendCorps.Gold - GameMath.Clamp((battle.DefendCorps.Gold * battle.Date / GameParams.BATTLE_MAX_DAY), 0, 2000);
            battle.AttackCorps.Food = GameMath.Clamp(battle.AttackCorps.Food - Game.Core.CoreMethod.Battle_DailyArmyFood((attackOldArmy + battle.AttackCorps.TotalArmy) / 2) * battle.Date, 0, 99999);
            battle.AttackCorps.Gold = battle.AttackCorps.Gold - GameMath.Clamp((battle.AttackCorps.Gold * battle.Date / GameParams.BATTLE_MAX_DAY), 0, 2000);

            // Loot runs toward the winner. An attacking victory seizes 30–50% of the defenders'
            // gold and food, while a defending victory recovers only 10–30% of the attackers'.
            if (battle.WinSide == BattleSide.Attack)
            {
                //抢劫
                int getGold = battle.DefendCorps.Gold * GameMath.Rand(30, 50) / 100;
                battle.DefendCorps.Gold -= getGold;
                battle.AttackCorps.Gold += getGold;

                int getFood = battle.DefendCorps.Food * GameMath.Rand(30, 50) / 100;
                battle.DefendCorps.Food -= getFood;
                battle.AttackCorps.Food += getFood;
            }
            else
            {
                //抢劫
                int getGold = battle.AttackCorps.Gold * GameMath.Rand(10, 30) / 100;
                battle.AttackCorps.Gold -= getGold;
                battle.DefendCorps.Gold += getGold;


                int getFood = battle.AttackCorps.Food * GameMath.Rand(10, 30) / 100;
                battle.AttackCorps.Food -= getFood;
                battle.DefendCorps.Food += getFood;
            }

            // Every losing general except the king may be captured. The chance is GameMath.Rate
            // with 100 - max(Force, Intelligence) out of 1000, so a general whose better stat is
            // 90 gets 10 in 1000.
            foreach (var general in (battle.WinSide == BattleSide.Attack ? battle.DefendCorps.AllArmies : battle.AttackCorps.AllArmies))
            {
                if (general.General.Equals(general.General.GetKingdom().GetKing())) continue;

                if (GameMath.Rate(100 - GameMath.Max(general.General.Force, general.General.Intelligence), 1000))
                {
                    general.Capture();
                }
            }

            // Beaten attackers fall back to their source city. Beaten defenders retreat to the
            // best retreat city, and are dismissed when there is none.
            if (battle.WinSide == BattleSide.Defence)
            {
                battle.AttackCorps.Flee(battle.SourceCity);
            }
            else
            {
                City bestCity = Game.Core.CoreMethod.Battle_GetBestRetreatCity(battle.TargetCity);
                if (bestCity != null)
                {
                    battle.DefendCorps.Flee(bestCity);
                }
                else
                {
                    battle.DefendCorps.Dismiss();
                }
            }
        }

        #endregion
    }
}
