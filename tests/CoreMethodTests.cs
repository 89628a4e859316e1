/*
 * Tests CoreMethod and the logic around it directly, without scenes. Each test starts a game
 * through NewGame, which sets the command count to 99. Orders are built with Order, which calls
 * Init so the order's defaults are filled before a test changes them. Tests then call Prepare and
 * Perform, or CoreMethod functions, and check results against bounds. Random rules run many times
 * so that any run out of bounds fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using Game.Core;
using Game.Data;
using Game.Logic;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The core rules (CoreMethod) as the city orders, month events, battles and fights use them,
    /// on a new game built from the data files. Each test starts a game in GameData's static
    /// state, so they rely on xunit.runner.json running the classes one after another.
    /// </summary>
    public class CoreMethodTests
    {
        static GamePlay NewGame()
        {
            GamePlay play = GameRun.NewGamePlay();
            play.CommandCount = 99;
            return play;
        }

        /// <summary>
        /// Builds a command for the city and order id; Init fills its defaults, such as NeedArmy
        /// for recruiting.
        /// </summary>
        static Command Order(City city, short orderId)
        {
            Command command = new Command(city, GameData.GetOrderById(orderId));
            command.Init();
            return command;
        }

        [Fact]
        public void CityOrdersChargeWhatTheTextSays()
        {
            NewGame();
            City city = GameData.GetCityById(1);

            // Recruit: at most five soldiers per gold, in hundreds; one gold per five soldiers.
            Command recruit = Order(city, 9);
            // Example: 250 gold gives 250 * 5 = 1250, which is 12 hundreds, so NeedArmy is 1200.
            Assert.Equal(city.Gold * 5 / 100 * 100, recruit.NeedArmy);
            recruit.NeedArmy = 500;
            recruit.Prepare();
            // Prepare prices the chosen 500 soldiers at one gold per five, which is 100.
            Assert.Equal(100, recruit.NeedGold);
            int gold = city.Gold, redif = city.Redif;
            // Perform takes the gold and adds the soldiers to Redif.
            recruit.Perform();
            Assert.Equal(gold - 100, city.Gold);
            Assert.Equal(redif + 500, city.Redif);

            // Development: the fee is at least the 26 gold the order asks for, and it always
            // develops something.
            Command farm = Order(city, 2);
            farm.Prepare();
            Assert.InRange(farm.NeedGold, 26, 60);
            gold = city.Gold;
            int farmBefore = city.Farm;
            farm.Perform();
            // The exact fee set by Prepare is deducted.
            Assert.Equal(gold - farm.NeedGold, city.Gold);
            Assert.InRange(city.Farm - farmBefore, 1, 60);

            // Reward: a real reward raises loyalty (up to 99), nothing at all insults and dismisses.
            General proud = GameData.GetGeneralById(3);
            // A reward of 100 gold returns a value from 1 to 99.
            Assert.InRange(city.RewardGeneral(proud, new CityResource { Gold = 100 }), 1, 99);
            Assert.True(proud.Loyal <= 99);
            General insulted = GameData.GetGeneralById(2);
            // An empty reward returns a negative value and dismisses the general.
            Assert.True(city.RewardGeneral(insulted, new CityResource()) < 0);
            Assert.Equal(GeneralStatus.Dismissed, insulted.Status);
        }

        [Fact]
        public void SearchFindsOnlyWhatTheCityHoldsAndNeverNull()
        {
            NewGame();
            City capital = GameData.GetCityById(1);
            General free = GameData.GetGeneralById(14);
            // The capital's search can find only general 14.
            Assert.Equal(new[] { free }, CoreMethod.GetCitySearchGeneral(capital));

            // A "+3" general only answers a search by kingdom 3.
            General joiner = GameData.GetGeneralById(21);
            // Only a general who is NotEmployed can be found, so the status is set first.
            joiner.Status = GeneralStatus.NotEmployed;
            Assert.Contains(joiner, CoreMethod.GetCitySearchGeneral(GameData.GetCityById(4)));
            // Moved into city 1, he is still not found by that city's search.
            joiner.CityId = 1;
            Assert.DoesNotContain(joiner, CoreMethod.GetCitySearchGeneral(capital));

            // Across 100 searches the result is never null. When it is a GeneralResource it names
            // general 14; other result types pass.
            for (int i = 0; i < 100; i++)
            {
                Command search = Order(capital, 6);
                search.Perform();
                Assert.NotNull(search.Result);
                GeneralResource found = search.Result as GeneralResource;
                Assert.True(found == null || found.General == free);
            }

            // The weighted pick behind what a search finds gives equal weights equal chances.
            int firsts = Enumerable.Range(0, 4000).Count(i => GameMath.Possibility(1, 1) == 0);
            Assert.InRange(firsts, 1800, 2200);
        }

        [Fact]
        public void MonthEventsFollowCommerceFarmAntiDisasterAndRule()
        {
            GamePlay play = NewGame();
            City city = GameData.GetCityById(1);

            // In month 4 exactly one GainGold event is among the month's events.
            play.Month = 4;
            GameEvent income = play.GetMonthEvents().Single(e => e.Type == GameEventType.GainGold);
            int gold = city.Gold;
            income.Perform();
            Assert.InRange(city.Gold - gold, 1, 9999);

            // A disaster takes up to 60% with no prevention and next to nothing at 99.
            City weak = GameData.GetCityById(5), guarded = GameData.GetCityById(2);
            weak.AntiDisaster = 0;
            guarded.AntiDisaster = 99;
            int weakFarm = weak.Farm, guardedFarm = guarded.Farm;
            // A flood is performed directly on the two cities given as its Result.
            new GameEvent(GameEventType.Flood, "") { Result = new List<City> { weak, guarded } }.Perform();
            // Example: a farm of 500 keeps 200 or 201.
            Assert.InRange(weak.Farm, weakFarm * 2 / 5, weakFarm * 2 / 5 + 1);
            // Example: a farm of 500 keeps 495 to 500.
            Assert.InRange(guarded.Farm, guardedFarm * 99 / 100, guardedFarm);

            // Riots only break out where order is low.
            foreach (City c in GameData.GetAllCities())
            {
                // Rule is set to 50 in every city, then 50 rolls of the month's events must
                // contain no riot.
                c.Rule = 50;
            }
            for (int i = 0; i < 50; i++)
            {
                Assert.DoesNotContain(play.GetMonthEvents(), e => e.Type == GameEventType.Riot);
            }
        }

        [Fact]
        public void ExperienceRaisesTheLevelAndStopsAtTheCaps()
        {
            NewGame();
            General rookie = GameData.GetGeneralById(16);
            rookie.Experience = 0;
            rookie.Level = 1;
            // 1499 experience leaves level 1; one more point, 1500 in all, reaches level 2.
            CoreMethod.General_GetExperience(rookie, 1499);
            Assert.Equal(1, rookie.Level);
            CoreMethod.General_GetExperience(rookie, 1);
            Assert.Equal(2, rookie.Level);

            City city = GameData.GetCityById(1);
            // A second call must not push level or experience past their caps.
            CheatLogic.CityFullLevel(city);
            CheatLogic.CityFullLevel(city);
            Assert.All(city.GetGenerals(), g =>
            {
                Assert.Equal(GameParams.GENERAL_MAX_LEVEL, g.Level);
                Assert.Equal(GameParams.GENERAL_MAX_EXPERIENCE, g.Experience);
            });
        }

        [Fact]
        public void BattleRulesStayWithinTheirBounds()
        {
            NewGame();
            City source = GameData.GetCityById(1), target = GameData.GetCityById(3);
            General caster = GameData.GetGeneralById(1), victim = GameData.GetGeneralById(6);
            // One general on each side, with no food or gold.
            Battle battle = new Battle(source, target,
                new BattleCorps(BattleSide.Attack, 0, 0, caster, new[] { caster }),
                new BattleCorps(BattleSide.Defence, 0, 0, victim, new[] { victim }), BattleSide.Attack);
            BattleArmy a = battle.AttackCorps.Leader, d = battle.DefendCorps.Leader;

            foreach (BattleStrategy s in CoreMethod.Battle_GetStrategiesByGeneral(caster))
            {
                // Every strategy the caster knows has a success rate from 5 to 95 and a cost from
                // 1 to 30.
                Assert.InRange(CoreMethod.Battle_StrategySuccessRate(a, d, s), 5, 95);
                Assert.InRange(s.Battle_GetStrategyCost(), 1, 30);
            }
            // Extreme Intelligence on each side hits the 95 and 5 bounds.
            caster.Intelligence = 150;
            victim.Intelligence = 1;
            Assert.Equal(95, CoreMethod.Battle_StrategySuccessRate(a, d, BattleStrategy.Fire));
            Assert.Equal(5, CoreMethod.Battle_StrategySuccessRate(d, a, BattleStrategy.Fire));
            // At Intelligence 150 the caster knows 16 strategies, and his cast range is 6 to 8.
            Assert.Equal(16, CoreMethod.Battle_GetStrategiesByGeneral(caster).Length);
            Assert.InRange(caster.Battle_GetStrategyCastRange(), 6, 8);
            // Fire arrows burn no more food than the corps has.
            caster.Army = GameParams.GENERAL_MAX_ARMY;
            battle.DefendCorps.Food = 5;
            Assert.Equal(5, BattleStrategyLogic.CalculateStrategyDamage(a, d, BattleStrategy.FireArrow).Single().FoodReduce);

            // 25 and 10000 give 30 action points.
            Assert.Equal(30, CoreMethod.Battle_ActionPoint(25, 10000));
            // Monthly food for the largest possible corps fits within 9999.
            Assert.True(CoreMethod.Battle_MonthlyArmyFood(GameParams.BATTLE_MAX_GENERAL * GameParams.GENERAL_MAX_ARMY) <= 9999);
        }

        [Fact]
        public void EveryFormationFitsTheFieldAndDeploysTheWholeArmy()
        {
            NewGame();
            City source = GameData.GetCityById(1), target = GameData.GetCityById(3);
            General player = GameData.GetGeneralById(1), ai = GameData.GetGeneralById(6);
            // An attack order sets up the battle map the fights are drawn on.
            Command attack = Order(source, 8);
            attack.TargetCity = target;
            attack.TargetGenerals = new[] { player };
            attack.Perform();

            Battle battle = new Battle(source, target,
                new BattleCorps(BattleSide.Attack, 0, 0, player, new[] { player }),
                new BattleCorps(BattleSide.Defence, 0, 0, ai, new[] { ai }), BattleSide.Attack);
            BattleArmy defender = battle.DefendCorps.Leader;
            // The defender is checked inside the castle and at the corner (0, 0) outside it.
            foreach (Point place in new[] { battle.BattleField.CastleLocation, new Point(0, 0) })
            {
                defender.Location = place;
                Fight fight = new Fight(battle.AttackCorps.Leader, defender);
                foreach (FightFormat format in Enum.GetValues(typeof(FightFormat)))
                {
                    foreach (FightArmy army in new[] { fight.PlayerArmy, fight.AIArmy })
                    {
                        // Every formation must place all 950 soldiers.
                        army.BattleArmy.General.Army = 950;
                        army.Format = format;
                        army.GenerateUnits();
                        Point[] cells = army.Units.Select(u => u.Location).ToArray();
                        // The fight field has rows 0 to 9. The player holds columns 0 to 7 and the
                        // AI columns 8 to 15.
                        Assert.All(cells, p => Assert.InRange(p.Y, 0, 9));
                        Assert.All(cells, p => Assert.InRange(p.X, army == fight.AIArmy ? 8 : 0, army == fight.AIArmy ? 15 : 7));
                        // No two units share a cell.
                        Assert.Equal(cells.Length, cells.Distinct().Count());
                        Assert.Equal(950, army.GetArmyAmount());
                        // A defender in the castle gets no qibing units.
                        if (army == fight.Defender && fight.InCastle)
                        {
                            Assert.DoesNotContain(army.Units, u => u.Type == FightUnitType.qibing);
                        }
                    }
                }
            }

            // Duel: a far stronger fighter always lands his blow; a far weaker one's bold strike
            // is blocked or hurts himself.
            Fight duel = new Fight(battle.AttackCorps.Leader, defender);
            duel.PlayerArmy.GenerateUnits();
            duel.AIArmy.GenerateUnits();
            // Force 150 against 10 makes one side far stronger for the duel checks.
            player.Force = 150;
            ai.Force = 10;
            int[] strong = Enumerable.Range(0, 100).Select(i => CoreMethod.Duel_GetDamage(duel.PlayerArmy, duel.AIArmy, DuelCommand.Ctritical)).ToArray();
            int[] weak = Enumerable.Range(0, 100).Select(i => CoreMethod.Duel_GetDamage(duel.AIArmy, duel.PlayerArmy, DuelCommand.Ctritical)).ToArray();
            Assert.All(strong, d => Assert.True(d > 0));
            Assert.All(weak, d => Assert.True(d <= 0));
            // At least one weak strike must hurt the striker himself.
            Assert.Contains(weak, d => d < 0);
        }
    }
}
