/*
 * Loads the game's data through GameData and checks it in two tests. The first starts the single
 * available scenario with kingdom 1 and checks counts and cross-links between kingdoms, cities,
 * generals, orders and battlefields. The second reads text_ids.tsv from beside this source file
 * and checks that each listed text resolves and takes its format arguments. Each test calls
 * GameData.InitGame before reading any data.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Game;
using Game.Data;
using Game.Logic;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Checks the data files under src/Resources/Data through the game's own loaders.
    /// Both tests share GameData's static state, so they live in one class (run one after the other).
    /// </summary>
    public class GameDataTests
    {
        [Fact]
        public void NewGameFromTheDataHasKingdomsCitiesGeneralsAndOrders()
        {
            // InitGame runs first; scenarios, kingdoms and the rest are only read back from
            // GameData after it.
            GameData.InitGame();
            // Single throws unless exactly one scenario is marked available, so a second available
            // scenario fails the test here.
            GameScenario scenario = GameData.GetAllScenarios().Single(s => s.Available);
            // The difficulty is put in Title's static GameDifficultyCaChe before the game play is
            // started from the scenario.
            global::Title.GameDifficultyCaChe = GameDifficulty.NORMAL;
            GameData.StartGamePlay(scenario);
            // The game play is fetched back from GameData after StartGamePlay, then started with
            // kingdom 1 as the player's.
            GamePlay play = GameData.GetGamePlay();
            Kingdom player = GameData.GetKingdomById(1);
            play.StartGame(player);

            Assert.Same(player, play.PlayerKingdom);
            Assert.Equal(scenario.StartYear, play.Year);
            Assert.Equal(3, GameData.GetAllKingdoms().Length);
            Assert.Equal(6, GameData.GetAllCities().Length);
            Assert.True(GameData.GetAllGenerals().Length >= 20);
            // The sorted order ids must be exactly 1 to 36, with no gap, no duplicate and none
            // outside that range.
            Assert.Equal(Enumerable.Range(1, 36), GameData.GetAllOrders().Select(o => (int)o.Id).OrderBy(i => i));
            foreach (Kingdom kingdom in GameData.GetAllKingdoms())
            {
                // Each king must sit in a city of his own kingdom, and each city's leader must be
                // stationed in that city.
                Assert.Equal(kingdom.Id, kingdom.GetKing().GetCity().KingdomId);
                Assert.All(kingdom.GetCities(), c => Assert.Equal(c.Id, c.GetLeader().CityId));
            }
            Assert.All(GameData.GetAllGenerals(), g =>
            {
                Assert.NotNull(g.GetWeapon());
                Assert.Equal(EquipmentType.Armor, g.GetArmor().Type);
            });
            Assert.All(GameData.GetAllCities(), c =>
            {
                // Connections must be two-way: if c lists n, then n lists c. Also, c's battlefield
                // needs an attack location keyed by each neighbour's id.
                Assert.All(c.GetConnectedCities(), n =>
                {
                    Assert.Contains(c.Id, n.ConnectedCityIds);
                    Assert.True(GameData.GetBattleFieldByCity(c).AttackLocations.ContainsKey(n.Id));
                });
            });
        }

        [Fact]
        public void EveryTextTheCodeUsesResolvesAndTakesItsFormatArguments()
        {
            GameData.InitGame();
            // Blank lines and lines starting with # are skipped. Each remaining row holds
            // tab-separated integers: the text id, then its count of format arguments.
            var rows = File.ReadAllLines(Path.Combine(Here(), "text_ids.tsv"))
                .Where(l => l.Length > 0 && !l.StartsWith("#"))
                .Select(l => l.Split('\t').Select(int.Parse).ToArray());
            foreach (var row in rows)
            {
                string text = GameData.GetText(row[0]);
                // GetText's answer for an unknown id starts with "not found", and the failure
                // message names the id.
                Assert.False(text.StartsWith("not found"), "missing text " + row[0]);
                if (row[1] == 0)
                {
                    continue;
                }
                // For a count of 2, args is "<0>" and "<1>". Each must appear in the formatted
                // text, so a text that drops a placeholder fails. A placeholder beyond the count
                // makes string.Format throw.
                object[] args = Enumerable.Range(0, row[1]).Select(i => (object)("<" + i + ">")).ToArray();
                string formatted = string.Format(text, args);
                Assert.All(args, a => Assert.Contains((string)a, formatted));
            }
        }

        /// <summary>
        /// CallerFilePath fills in this source file's path at compile time, so the tsv is found
        /// beside it whatever the working directory.
        /// </summary>
        private static string Here([CallerFilePath] string path = "")
        {
            return Path.GetDirectoryName(path);
        }
    }
}
