/*
 * Runs the battle flow through shared static state. StartMyAttackBattle or StartMyDefenceBattle
 * must set CurrentBattle before the selection, stage, action-point and turn methods are called,
 * because those methods read it. StartTurn refreshes a side's action points and food and advances
 * the turn. SpendActionPoint charges the side whose stage it is, and NextStage switches between
 * attack and defence turns. FinalizeBattle takes a finished battle as a parameter and applies its
 * result: deaths, flights, dismissals, captures, city capture, returned supplies and kingdom
 * updates.
 */
using Game.AI;
using Game.Core;
using Game.Data;
using System;
using System.Linq;
namespace Game.Logic
{
    static class BattleLogic
    {
        /// <summary>
        /// Null until one of the Start methods sets it; the selection, stage and turn methods
        /// dereference it directly.
        /// </summary>
        public static Battle CurrentBattle = null;
        public static BattleCommand CurrentCommand;

        public static BattleArmy GetCurrentBattleArmy()
        {
            // Returns the first army flagged Selected, or null when none is. SelectBattleArmy
            // leaves exactly one army flagged.
            return CurrentBattle.AllArmies.Where(a => a.Selected).FirstOrDefault();
        }

        public static void SelectBattleArmy(BattleArmy selectedArmy)
        {
            // Marks left from the previous selection are cleared first. Then every army is
            // deselected, so only selectedArmy ends up selected.
            ClearArmyMarks();

            foreach (var a in CurrentBattle.AllArmies)
                a.Selected = false;

            selectedArmy.Selected = true;
        }

        public static void ClearArmyMarks()
        {
            foreach (var a in CurrentBattle.AllArmies)
                a.Marked = false;
        }

        public static BattleSide GetCurrentSide()
        {
            // During deployment the side is the player's, not the stage's. Outside deployment, any
            // stage other than AttackTurn, including PrepareDefenceTurn, maps to Defence.
            if (CurrentBattle.CurrentStage == BattleStage.Deployment)
                return CurrentBattle.PlayerSide;

            return CurrentBattle.CurrentStage == BattleStage.AttackTurn ? 
                BattleSide.Attack : BattleSide.Defence;
        }

        public static void NextStage()
        {
            // Switches only between the two turn stages. AttackTurn becomes DefenceTurn, and any
            // other stage, Deployment included, becomes AttackTurn.
            CurrentBattle.CurrentStage = CurrentBattle.CurrentStage == BattleStage.AttackTurn ?
                BattleStage.DefenceTurn : BattleStage.AttackTurn;
        }

        public static void SpendActionPoint(int point)
        {
            // Charges the corps whose stage it currently is; during deployment that is the
            // player's corps. A negative point adds points.
            var corps = CurrentBattle.GetCorpsBySide(BattleLogic.GetCurrentSide());

            corps.ActionPoint -= point;

            // Only AI corps end their stage automatically when points reach zero or below. A
            // player corps keeps its stage, even with negative points.
            if (corps.ActionPoint <= 0 && corps.IsAI)
            {
                BattleLogic.NextStage();
            }
        }

        public static void StartMyAttackBattle(BattleCorps myCorps, City targetCity)
        {
            // The defending corps takes at most AI_BATTLE_MAX_GENERAL of the target city's
            // generals, in the order GetGenerals returns them. It is supplied with all of the
            // city's food and gold.
            General[] generals = (from g in targetCity.GetGenerals()
                                  select g).Take(GameParams.AI_BATTLE_MAX_GENERAL).ToArray();
            BattleCorps defendCorps = new BattleCorps(BattleSide.Defence, targetCity.Food, targetCity.Gold, 
                targetCity.GetLeader(), generals);

            // The source city is the city of the attacking leader's general, and the player
            // attacks. BattleStrategyLogic.Initialize runs only after CurrentBattle is set.
            CurrentBattle = new Battle(myCorps.Leader.General.GetCity(), targetCity, myCorps, defendCorps, BattleSide.Attack);
            BattleStrategyLogic.Initialize();

            // Records the target in this month's list of attacked city ids.
            GameData.GetGamePlay().CurrentMonthAttackCityIDs.Add(targetCity.Id);
        }

        public static void StartMyDefenceBattle(Battle battle)
        {
            CurrentBattle = battle;
            BattleStrategyLogic.Initialize();
        }

        public static void FinalizeBattle(Battle battle)
        {
            battle.CurrentStage = BattleStage.PrepareDefenceTurn;

            //敌对城
            if (battle.TargetKingdom != null)
            {
                // Armies marked Dead on either side lose their general whatever the outcome. This
                // also happens when WinSide is None.
                var deadArmies = from a in battle.AllArmies where a.Status == ArmyStatus.Dead select a;

                foreach (var army in deadArmies)
                {
                    GeneralLogic.Die(army.General);
                }

                if (battle.WinSide == BattleSide.Attack)
                {
                    // Defending armies marked Dismiss give up their generals.
                    var dismissArmies = from a in battle.DefendCorps.AllArmies where a.Status == ArmyStatus.Dismiss select a;
                    foreach (var army in dismissArmies)
                    {
                        GeneralLogic.Dismiss(army.General);
                    }

                    var fleeArmies = from a in battle.DefendCorps.AllArmies where a.Status == ArmyStatus.Flee select a;

                    // One retreat city is chosen for the whole defeated side. The city's gold and
                    // food are read before the capture, so a fleeing leader can carry that amount
                    // away.
                    var fleeCity = CoreMethod.Battle_GetBestRetreatCity(battle.TargetCity);
                    var resource = new CityResource() { Gold = battle.TargetCity.Gold, Food = battle.TargetCity.Food };

                    foreach (var army in fleeArmies)
                    {
                        // An army that picked its own FleeCity during the battle keeps it;
                        // otherwise it gets the shared retreat city.
                        if (army.FleeCity == null)
                        {
                            army.Flee(fleeCity);
                        }

                        // When there is nowhere to flee, the general is dismissed and the city's
                        // gold and food stay in the city.
                        if (army.FleeCity == null)
                        {
                            GeneralLogic.Dismiss(army.General);
                        }
                        else
                        {
                            CityLogic.MoveGeneral(battle.TargetCity, army.FleeCity, army.General);

                            // Only a leader's army delivers the resource snapshot; other fleeing
                            // generals move without it.
                            if (army.IsLeader)
                                CityLogic.DeliveryResource(battle.TargetCity, army.FleeCity, resource);
                        }
                    }

                    // Generals in the target city who did not join the defending corps go to the
                    // retreat city, or are dismissed when there is none.
                    var stayGenerals = (from g in battle.TargetCity.GetGenerals()
                                        where !battle.DefendCorps.Generals.Contains(g)
                                        select g).ToArray();

                    if (fleeCity != null)
                        CityLogic.MoveGenerals(battle.TargetCity, fleeCity, stayGenerals);
                    else
                    {
                        foreach (var general in stayGenerals)
                            GeneralLogic.Dismiss(general);
                    }

                    var targetKingdom = battle.TargetKingdom;

                    // The capture runs only after fleeing defenders and the other generals have
                    // been moved out of the target city.
                    CityLogic.CaptureCity(battle.SourceCity, battle.TargetCity, battle.AttackCorps);

                    var attackFleeArmies = from a in battle.AttackCorps.AllArmies where a.Status == ArmyStatus.Flee
                                            select a;
                    foreach (var army in attackFleeArmies)
                    {
                        if (army.FleeCity != null)
                        {
                            // Fleeing attackers move from the source city only to a neutral city
                            // (KingdomId 0) or to a city of the source city's kingdom. Any other
                            // flee city leaves them where they are.
                            if (army.FleeCity.KingdomId == 0 || army.FleeCity.KingdomId == battle.SourceCity.KingdomId)
                                CityLogic.MoveGeneral(battle.SourceCity, army.FleeCity, army.General);
                        }
                    }


                    // Captured defenders are held in the target city, which was captured just
                    // above.
                    var capturedGenerals = from a in battle.DefendCorps.AllArmies
                                           where a.Status == ArmyStatus.Captured
                                           select a.General;

                    foreach (var g in capturedGenerals)
                    {
                        CityLogic.CaptureGeneral(battle.TargetCity, g);
                    }

                    // A kingdom left with no cities is made extinct. Otherwise its king is
                    // reassigned automatically, and when the player attacked, the AI kingdom also
                    // cures its generals and readjusts.
                    if (targetKingdom.GetCities().Length == 0)
                    {
                        KingdomLogic.Extinct(targetKingdom);
                    }
                    else
                    {
                        KingdomLogic.AlterKingAuto(targetKingdom);

                        if (battle.PlayerSide == BattleSide.Attack)
                        {
                            var kingdom = targetKingdom;
                            AIMethod.City_CureGenerals(kingdom);
                            AIMethod.Kingdome_AI_Adjustment(kingdom);
                        }
                    }
               }
               else if (battle.WinSide == BattleSide.Defence)
               {
                    //撤退进入相邻城
                    var fleeArmies = from a in battle.DefendCorps.AllArmies where a.Status == ArmyStatus.Flee select a;
                    foreach (var army in fleeArmies)
                    {
                        if (army.FleeCity != null)
                            CityLogic.MoveGeneral(battle.TargetCity, army.FleeCity, army.General);
                    }

                    var attackFleeArmies = from a in battle.AttackCorps.AllArmies
                                            where a.Status == ArmyStatus.Flee
                                            select a;

                    foreach (var army in attackFleeArmies)
                    {
                        // A flee city equal to the source city needs no move. Other flee cities
                        // follow the same rule as on an attack win: neutral, or in the source
                        // kingdom.
                        if (army.FleeCity != null && army.FleeCity != battle.SourceCity)
                        {
                            if (army.FleeCity.KingdomId == 0 || army.FleeCity.KingdomId == battle.SourceCity.KingdomId)
                                CityLogic.MoveGeneral(battle.SourceCity, army.FleeCity, army.General);
                        }
                    }

                    // The corps' remaining supplies go to the attacking leader's flee city, or to
                    // the source city if there is none. Example: a corps that set out with 1000
                    // gold and still has 1000 returns 1000 there. Its food is what is left after
                    // the daily charges in StartTurn.
                    var retreatCity = battle.AttackCorps.Leader.FleeCity;

                    if (retreatCity == null)
                        retreatCity = battle.SourceCity;

                    var cost = new CityResource() { Gold = battle.AttackCorps.Gold, Food = battle.AttackCorps.Food };
                    CityLogic.AddResource(retreatCity, cost);

                    var capturedGenerals = from a in battle.AttackCorps.AllArmies
                                           where a.Status == ArmyStatus.Captured
                                           select a.General;

                    // Captured attackers are held by the defended city; captured defenders go to
                    // the attacker's retreat city below.
                    foreach (var g in capturedGenerals)
                    {
                        CityLogic.CaptureGeneral(battle.TargetCity, g);
                    }

                    var capturedDefenders = from a in battle.DefendCorps.AllArmies
                                           where a.Status == ArmyStatus.Captured
                                           select a.General;

                    foreach (var g in capturedDefenders)
                    {
                        CityLogic.CaptureGeneral(retreatCity, g);
                    }

                    // After the defeat, the source kingdom's king and the source city's leader are
                    // reassigned automatically.
                    KingdomLogic.AlterKingAuto(battle.SourceKingdom);
                    CityLogic.AutoAssignLeader(battle.SourceCity);
                }

                // City ruin is applied for any result against a city with a kingdom, including
                // WinSide None.
                CoreMethod.Battle_CityRuin(battle);
            }
            else
            {
                //氏族村
                if (battle.WinSide == BattleSide.Attack)
                {
                    // Against a city with no kingdom, only an attack win is handled, and dead
                    // armies are not processed.
                    CityLogic.CaptureCity(battle.SourceCity, battle.TargetCity, battle.AttackCorps);

                    if (!KingdomLogic.IsAI(battle.SourceKingdom))
                    {
                        // When a non-AI kingdom takes the city, each AI kingdom that owns a
                        // connected city cures its generals and readjusts. Distinct makes this
                        // happen once per kingdom, even if it borders the city with several
                        // cities.
                        var kingdoms = from c in battle.TargetCity.GetConnectedCities()
                                       select c.GetKingdom()
                                           into k
                                           where k != null && KingdomLogic.IsAI(k)
                                           select k;

                        foreach (var kingdom in kingdoms.Distinct())
                        {
                            AIMethod.City_CureGenerals(kingdom);
                            AIMethod.Kingdome_AI_Adjustment(kingdom);
                        }
                    }
                }
            }

            // Runs for every outcome: a source city left with no generals is passed to TryEmpty.
            if (battle.SourceCity.GetGenerals().Length == 0)
            {
                CityLogic.TryEmpty(battle.SourceCity);
            }
        }

        public static void StartTurn(BattleSide side)
        {
            //更新行动点
            var b = CurrentBattle;
            var corps = b.GetCorpsBySide(side);
            // AI corps get the flat AI_BATTLE_ADD_ACTIONPOINT bonus first. Battle_ActionPoint then
            // turns that total and the corps' army size into the new action points.
            var ap = corps.IsAI ? corps.ActionPoint + GameParams.AI_BATTLE_ADD_ACTIONPOINT : corps.ActionPoint;
            corps.ActionPoint = CoreMethod.Battle_ActionPoint(ap, corps.TotalArmy);

            // Food is charged by the Date before the turn advances. The first call sees Turn 0,
            // which is Date 0, and charges nothing. The second sees Turn 1, which is Date 1, and
            // charges one day's ration. Food never goes below zero.
            if (b.Date > 0)
                corps.Food = Math.Max(0, corps.Food - CoreMethod.Battle_DailyArmyFood(corps.TotalArmy));

            // The turn advances only after the charge, and delayed strategies are cleared at the
            // start of every turn.
            b.Turn++;
            BattleStrategyLogic.ClearDelayStrategy();
        }
    }
}
