/*
 * Tests each city order through the clicks a player makes. MyTurn saves a new game of kingdom 1
 * with Commands commands into slot 1 and loads it into Main from Title. Open, Pick, City and
 * Choose then click through the order menus, the general list, the map and the amount sliders.
 * Confirm, Perform and Result handle the confirm box and the typed-out result. Orders whose
 * outcome is chance run in loops bounded by a count of tries, each pass asserting the text for the
 * outcome it got. Two tests skip the scenes and call Command and City directly.
 */
using System.IO;
using System.Linq;
using Game;
using Game.Data;
using Game.Logic;
using StandIn;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The city orders, each through DominationController's steps as the player clicks them, begun
/// behind the paid-time check: a game saved in the player's turn of kingdom 1, loaded into Main.
/// </summary>
public class OrderTests
{
    /// <summary>
    /// Paths under palDomination. Rows of the Amounts list are numbered from 1 after a "#", as
    /// Choose uses them.
    /// </summary>
    private const string Domination = "Canvas/palDomination/";
    private const string Orders = Domination + "imgOrder/";
    private const string Generals = Domination + "imgGeneralSelect/";
    private const string Amounts = Domination + "imgResourceSelect/objResourceSelect";
    private const string Help = "Canvas/imgHelp/ImageHelp/TextHelp";
    private const string Message = "Canvas/palResult/imgMessage/txtMessage";
    private const string OK = "Canvas/palResult/btnOK";

    /// <summary>
    /// The commands the saved turn has left: enough for the orders whose outcome is a matter of
    /// chance to be tried again.
    /// </summary>
    private const int Commands = 20;

    /// <summary>
    /// The game play loaded by MyTurn, read afterwards for its command count and attorney.
    /// </summary>
    private GamePlay _play;

    [Fact]
    public void DevelopmentRaisesFarmCommerceFolkAndAntiDisaster()
    {
        MyTurn();
        var city = GameData.GetCityById(1);
        var before = new[] { city.Farm, city.Commerce, city.Population, city.AntiDisaster };
        var gold = city.Gold;
        // Orders 2 to 5 under menu 1 in city 1, each done by general 2.
        foreach (var order in new[] { 2, 3, 4, 5 })
        {
            Open(1, 1, order);
            Pick(2);
            Perform();
        }
        // Zip pairs each value after the orders with its value before, and every pair must have
        // risen.
        Assert.All(new[] { city.Farm, city.Commerce, city.Population, city.AntiDisaster }.Zip(before, (a, b) => a > b), Assert.True);
        // Four orders, each charged the fee CoreMethod gives for general 2.
        Assert.Equal(gold - 4 * Game.Core.CoreMethod.City_DevelopmentFee(GameData.GetGeneralById(2)), city.Gold);
        Assert.Equal(Commands - 4, _play.CommandCount);
    }

    [Fact]
    public void SearchFindsAFreeGeneralAndHiresHim()
    {
        MyTurn();
        var free = GameData.GetGeneralById(14);
        // At most Commands searches, stopping once general 14 is employed.
        for (int tries = 0; free.Status != GeneralStatus.Employed && tries < Commands; tries++)
        {
            Open(1, 1, 6);
            Pick(2);
            Confirm();
            // A find of a general asks whether to hire him; anything else is the result.
            if (Offered())
            {
                // The offer's result names the general found. Confirming it must employ him in
                // city 1.
                Assert.Contains(free.Name, Perform());
            }
            else
            {
                Result();
            }
        }
        Assert.Equal(GeneralStatus.Employed, free.Status);
        Assert.Equal(1, free.CityId);
    }

    [Fact]
    public void RecruitingBuysSoldiersForTheReserve()
    {
        MyTurn();
        var city = GameData.GetCityById(1);
        var redif = city.Redif;
        var gold = city.Gold;
        Open(1, 7, 9);
        // A short wait lets the amount panel build. Then two Plus and one Minus are sent to the
        // ResourceSelect at Amounts, and the result must be 100 more reserve for 20 gold.
        GameRun.Wait(0.1f);
        GameRun.Call("ResourceSelect", "Plus", null, Amounts);
        GameRun.Call("ResourceSelect", "Plus", null, Amounts);
        GameRun.Call("ResourceSelect", "Minus", null, Amounts);
        GameRun.Call("ResourceSelectController", "ConfirmSelect");
        Perform();
        Assert.Equal(redif + 100, city.Redif);
        Assert.Equal(gold - 20, city.Gold);
    }

    [Fact]
    public void ScoutingShowsAForeignCityAndCostsNoCommand()
    {
        MyTurn();
        Open(1, 7, 10);
        // City 3 is the target. The 0.6-second wait lets its data panel show before the name is
        // read.
        City(3);
        GameRun.Wait(0.6f);
        Assert.Equal("北城", GameRun.Text(Domination + "imgCityData/txtCityName"));
        // Two cancels close the scouting view. order7 must return and the command count must stay
        // at Commands.
        GameRun.Click("Canvas/imgHelp/btnCancel");
        GameRun.Click("Canvas/imgHelp/btnCancel");
        Assert.True(GameRun.Until(() => GameRun.Find(Orders + "order7") != null, 3));
        Assert.Equal(Commands, _play.CommandCount);
    }

    [Fact]
    public void AppointingALeaderAndMovingGenerals()
    {
        MyTurn();
        // Order 11 in city 2 with general 5 must make him its leader.
        Open(2, 7, 11);
        Pick(5);
        Perform();
        Assert.Equal(5, GameData.GetCityById(2).LeaderId);

        Open(1, 7, 12);
        // Generals 3 and 2 move from city 1 to city 2, which then holds generals 2, 3, 4 and 5.
        Pick(3, 2);
        City(2);
        Perform();
        Assert.Equal(new[] { 2, 3, 4, 5 }, GameData.GetCityById(2).GetGenerals().Select(g => (int)g.Id).OrderBy(i => i));
    }

    [Fact]
    public void TransportAndRelief()
    {
        MyTurn();
        var from = GameData.GetCityById(1);
        var to = GameData.GetCityById(2);
        var gold = to.Gold;
        Open(1, 13, 14);
        City(2);
        // Slider steps 30, 20 and 2 must move 300 gold, 200 food and 2 treasures to city 2. Its
        // food ends at 2000 + 200, and the treasures end at 4 there and 3 in city 1.
        Choose(30, 20, 2);
        Perform();
        Assert.Equal(gold + 300, to.Gold);
        Assert.Equal(2000 + 200, to.Food);
        Assert.Equal(4, to.Treasure);
        Assert.Equal(3, from.Treasure);

        var rule = from.Rule;
        // Order 16 in city 1, with two sliders at 30 steps each, must raise city 1's Rule.
        Open(1, 13, 16);
        Choose(30, 30);
        Perform();
        Assert.True(from.Rule > rule);
    }

    [Fact]
    public void SchoolAndHospitalAndAHospitalWithoutPatients()
    {
        MyTurn();
        var city = GameData.GetCityById(1);
        // The hospital opened with no general hurt shows text 10032 as help and uses no command.
        Open(1, 13, 17, 19);
        Assert.Equal("<color=black>" + GameData.GetText(10032) + "</color>", GameRun.Text(Help));
        Assert.Equal(Commands, _play.CommandCount);

        var student = GameData.GetGeneralById(3);
        var intelligence = student.Intelligence;
        Open(1, 13, 17, 18);
        Pick(3);
        Perform();
        Assert.True(student.Intelligence > intelligence);

        var patient = GameData.GetGeneralById(2);
        // General 2 loses 30 stamina so there is a patient. The cure must restore full stamina for
        // 50 gold.
        patient.CurrentStamina -= 30;
        var gold = city.Gold;
        Open(1, 13, 17, 19);
        Pick(2);
        Perform();
        Assert.Equal(patient.Stamina, patient.CurrentStamina);
        Assert.Equal(gold - 50, city.Gold);
    }

    [Fact]
    public void BuyingABlade()
    {
        MyTurn();
        var city = GameData.GetCityById(1);
        var gold = city.Gold;
        // Order 32 opens the equipment list for general 3. Tab 1 shows equipment1 but not
        // equipment4, and after tab 4 equipment1 is gone.
        Open(1, 13, 17, 21, 32);
        Pick(3);
        const string list = Domination + "imgEquipmentSelect/Scroll View/Viewport/Content/";
        Assert.NotNull(GameRun.Find(list + "equipment1"));
        Assert.Null(GameRun.Find(list + "equipment4"));
        GameRun.Click(Domination + "imgEquipmentSelect/btnTab4");
        // The wait lets the list rebuild after the tab click before it is checked.
        GameRun.Wait(0.05f);
        Assert.Null(GameRun.Find(list + "equipment1"));
        GameRun.Click(Domination + "imgEquipmentSelect/btnTab1");
        GameRun.Click(list + "equipment1");
        GameRun.Click(Domination + "imgEquipmentSelect/btnYes");
        Perform();
        Assert.Equal(1, GameData.GetGeneralById(3).GetWeapon().Id);
        Assert.Equal(gold - 100, city.Gold);
    }

    [Fact]
    public void AnAllianceAskedAndPaidFor()
    {
        MyTurn();
        var city = GameData.GetCityById(1);
        var other = GameData.GetKingdomById(3);
        // Up to 9 asks of kingdom 3. Each ask must cost exactly one command, whether it is
        // accepted or refused.
        for (int tries = 0; !_play.PlayerKingdom.IsAlliance(other) && tries < 9; tries++)
        {
            var commands = _play.CommandCount;
            Open(1, 22, 23);
            Pick(1);
            // OK before a kingdom is picked does nothing.
            Assert.DoesNotContain("Exception", GameRun.Printed(() => GameRun.Call("KingdomSelectController", "onSelectKingdomOk")));
            GameRun.Click(Domination + "imgKingdomSelect/Scroll View/Viewport/Content/kingdom3");
            GameRun.Call("KingdomSelectController", "onSelectKingdomOk");
            Confirm();
            // On acceptance there is an offer to confirm and gold falls. On refusal the result is
            // text 10091.
            if (Offered())
            {
                var gold = city.Gold;
                Perform();
                Assert.True(city.Gold < gold);
            }
            else
            {
                Assert.Equal(GameData.GetText(10091), Result());
            }
            Assert.Equal(commands - 1, _play.CommandCount);
        }
        Assert.True(_play.PlayerKingdom.IsAlliance(other));
    }

    [Fact]
    public void SowingDiscordAndInstigatingDefection()
    {
        MyTurn();
        var target = GameData.GetGeneralById(8);
        var loyal = target.Loyal;
        // Order 24 is tried up to 5 times until general 8's loyalty drops.
        for (int tries = 0; target.Loyal == loyal && tries < 5; tries++)
        {
            var result = Plot(24, target);
            // If loyalty fell from 80 to 72, the expected text is 10094 formatted with his name
            // and 8, both passed through FormatSuccess. An unchanged loyalty expects text 10095.
            Assert.Equal(target.Loyal < loyal ? string.Format(GameData.GetText(10094), target.Name.FormatSuccess(), (loyal - target.Loyal).FormatSuccess()) : GameData.GetText(10095), result);
        }
        Assert.True(target.Loyal < loyal);

        // Order 25 is tried up to 12 times while general 8 stays in city 3. Success must bring him
        // to city 1 with an army of 0.
        for (int tries = 0; target.CityId == 3 && tries < 12; tries++)
        {
            var result = Plot(25, target);
            Assert.Equal(target.CityId == 1 ? string.Format(GameData.GetText(10096), target.Name.FormatSuccess()) : GameData.GetText(10097), result);
        }
        Assert.Equal(1, target.CityId);
        Assert.Equal(0, target.Army);
    }

    [Fact]
    public void RewardsOfGoldAndTreasureRaiseLoyalty()
    {
        MyTurn();
        var city = GameData.GetCityById(1);
        var general = GameData.GetGeneralById(3);
        var gold = city.Gold;
        Open(1, 13, 15, 27);
        Pick(3);
        Choose(10);
        Perform();
        // With integer division, 100 × (88 + 50) / 1500 is 13800 / 1500 = 9, so loyalty must be 85
        // + 9 = 94. Ten steps must cost 100 gold.
        Assert.Equal(85 + 100 * (88 + 50) / 1500, general.Loyal);
        Assert.Equal(gold - 100, city.Gold);

        // One treasure then takes his loyalty to 99 and leaves city 1 with 4 treasures.
        Open(1, 13, 15, 28);
        Pick(3);
        Choose(1);
        Perform();
        Assert.Equal(99, general.Loyal);
        Assert.Equal(4, city.Treasure);
    }

    [Fact]
    public void TheMarketSellsFoodBuysFoodAndSellsTreasure()
    {
        MyTurn();
        var city = GameData.GetCityById(1);
        foreach (var order in new[] { 29, 30, 31 })
        {
            // Orders 29, 30 and 31 under menu 20 are chosen at 50, 50 and 2 steps.
            Open(1, 13, 17, 20, order);
            Choose(order == 31 ? 2 : 50);
            Perform();
        }
        // Gold: 1200 + 400 − 500 + 200 = 1300. Food: 3000 − 500 + 600 = 3100. Treasures must end
        // at 3.
        Assert.Equal(1200 + 500 * 80 / 100 - 500 + 200, city.Gold);
        Assert.Equal(3000 - 500 + 500 * 120 / 100, city.Food);
        Assert.Equal(3, city.Treasure);
    }

    [Fact]
    public void TheAttorneyGovernsWithTheCommandsLeft()
    {
        MyTurn();
        var city = GameData.GetCityById(1);
        var farm = city.Farm;
        var antiDisaster = city.AntiDisaster;
        // Order 36 opens the attorney panel. One Add on AntiDisaster must give it one command
        // before Confirm.
        Open(1, 22, 36);
        GameRun.Click(Domination + "imgAttorney/AntiDisaster/Counter/Add");
        GameRun.Wait(0.1f);
        Assert.Equal(1, _play.Attornery.AntiDisasterCommand);
        GameRun.Click(Domination + "imgAttorney/Confirm");
        Perform();
        Assert.True(city.Farm > farm && city.AntiDisaster > antiDisaster);
        // The commands are all used, so the turn ends with the autosave.
        Assert.True(File.Exists(GameData.GetSaveFilePath(0)));
    }

    [Fact]
    public void SavingPicksASlot()
    {
        MyTurn();
        // Order 26 opens the save panel after the confirm. Clicking slot 2 must write save file 2,
        // close the panel and use no command.
        Open(1, 26);
        Confirm();
        Assert.True(GameRun.Until(() => GameRun.Find(Domination + "palSave") != null, 3));
        GameRun.Click(Domination + "palSave/Scroll View/Viewport/Content/save2");
        Assert.True(File.Exists(GameData.GetSaveFilePath(2)));
        Assert.True(GameRun.Until(() => GameRun.Find(Orders + "order26") != null && GameRun.Find(Domination + "palSave") == null, 3));
        Assert.Equal(Commands, _play.CommandCount);
    }

    [Fact]
    public void AttackingTakesANeutralCityAtOnceAndAnEnemyCityInBattle()
    {
        MyTurn();
        var neutral = GameData.GetCityById(5);
        Open(1, 7, 8);
        // Generals 3 and 2 are picked for the attack on neutral city 5.
        Pick(3, 2);
        // Neither is the king nor the city's leader, so the leader is asked for.
        Pick(3);
        City(5);
        // The two amount sliders are set to 20 and 50 steps.
        Choose(20, 50);
        Perform();
        Assert.True(GameRun.Until(() => GameRun.Find(Orders + "order7") != null, 3));
        // The neutral city must fall at once: kingdom 1 owns it, general 3 leads it and general 2
        // is stationed there.
        Assert.Equal(1, neutral.KingdomId);
        Assert.Equal(3, neutral.LeaderId);
        Assert.Equal(5, GameData.GetGeneralById(2).CityId);

        // General 1 alone attacks city 3. This must open the Battle scene with city 3 as target
        // and general 1 leading the attacking corps.
        Open(1, 7, 8);
        Pick(1);
        City(3);
        Choose(20, 50);
        Perform();
        Assert.True(GameRun.Until(() => SceneManager.GetActiveScene().name == "Battle", 5));
        Assert.Equal(GameData.GetCityById(3), BattleLogic.CurrentBattle.TargetCity);
        Assert.Equal(GameData.GetGeneralById(1), BattleLogic.CurrentBattle.AttackCorps.Leader.General);
    }

    /// <summary>
    /// A refused alliance ends the order: it costs one command and is not asked again.
    /// </summary>
    [Fact]
    public void ARefusedAllianceIsAskedOnceAndCostsOneCommand()
    {
        // No scene: a Command is built directly for order 23 from city 1 to kingdom 3.
        var play = GameRun.NewGamePlay();
        Command command;
        // While the first Perform leaves a Result, the loop starts over with 3 commands and a new
        // Command. Once it leaves none, the second Perform must also leave none and the count must
        // be 2.
        do
        {
            play.CommandCount = 3;
            command = new Command(GameData.GetCityById(1), GameData.GetOrderById(23)) { TargetKingdom = GameData.GetKingdomById(3) };
            // The steps that perform it: the answer, then the result.
            command.Perform();
        } while (command.Result != null);
        command.Perform();
        Assert.Null(command.Result);
        Assert.Equal(2, play.CommandCount);
    }

    /// <summary>
    /// Work on the anti-disaster works raises the worker's morality, as the other development
    /// does.
    /// </summary>
    [Fact]
    public void AntiDisasterWorkRaisesMorality()
    {
        // StartGamePlay runs but StartGame does not. City 1 is developed 30 times by general 2 at
        // 33 each, and his morality must pass 70.
        GameData.InitGame();
        GameData.StartGamePlay(GameData.GetAllScenarios()[0]);
        var city = GameData.GetCityById(1);
        var worker = GameData.GetGeneralById(2);
        for (int i = 0; i < 30; i++) { city.DevelopAntiDisaster(worker, 33); }
        Assert.True(worker.Morality > 70);
    }

    /// <summary>
    /// A plot from city 1 on the general in city 3, and its result.
    /// </summary>
    private static string Plot(int order, General target)
    {
        // The plot order under menu 22 by general 2 from city 1 on city 3, with the target picked
        // by his general id.
        Open(1, 22, order);
        Pick(2);
        City(3);
        Pick(target.Id);
        return Perform();
    }

    /// <summary>
    /// The imgClick object under the result panel appears once the result has been typed out.
    /// </summary>
    private static bool Typed() { return GameRun.Find("Canvas/palResult/imgClick") != null; }

    /// <summary>
    /// After the processing, an offer to confirm (true) or the result (false).
    /// </summary>
    private static bool Offered()
    {
        // Waits for either the OK button or the typed-out result, then reports whether OK is
        // there.
        Assert.True(GameRun.Until(() => GameRun.Find(OK) != null || Typed()));
        return GameRun.Find(OK) != null;
    }

    /// <summary>
    /// Kingdom 1 of the first scenario, saved in its turn and loaded: Main opens on the player's
    /// turn.
    /// </summary>
    private void MyTurn()
    {
        GameRun.StartLoggedIn();
        // A new game of kingdom 1 gets Commands commands and is saved into slot 1, then loaded
        // through Title's settings, so Main starts from that save.
        var play = GameRun.NewGamePlay();
        play.CommandCount = Commands;
        GameData.SaveGamePlay(1);
        GameRun.Call("Title", "ShowSetting");
        GameRun.Call("SettingController", "LoadGame");
        GameRun.Click("Canvas/palSave/Scroll View/Viewport/Content/save1");
        // Main is ready when the help shows text 10315 and a city button exists.
        Assert.True(GameRun.Until(() => GameRun.Text(Help) == GameData.GetText(10315) && GameRun.Find("Canvas/ScrollMap/Viewport/palCities/btnCity") != null));
        _play = GameData.GetGamePlay();
    }

    /// <summary>
    /// A city clicked at a player's pace, once the panels before have moved out.
    /// </summary>
    private static void City(int id)
    {
        // 0.6 seconds of game time pass before the click.
        GameRun.Wait(0.6f);
        GameRun.Click("Canvas/ScrollMap/Viewport/palCities/btnCity#" + id);
    }

    /// <summary>
    /// The city clicked, then the orders down the menu.
    /// </summary>
    private static void Open(int city, params int[] orders)
    {
        City(city);
        // Each id clicks the matching orderN under imgOrder in turn, going down the nested menus.
        foreach (var id in orders) { GameRun.Click(Orders + "order" + id); }
    }

    private static void Pick(params int[] generals)
    {
        // The ids are general ids, which name the list entries, not places in the list.
        foreach (var id in generals) { GameRun.Click(Generals + "Scroll View/Viewport/Content/general" + id); }
        GameRun.Click(Generals + "imgControl/ButtonYes");
    }

    /// <summary>
    /// The amounts' sliders dragged to so many steps each, then confirmed.
    /// </summary>
    private static void Choose(params int[] steps)
    {
        GameRun.Wait(0.05f);
        // Slider i + 1 under Amounts is set directly to steps[i], since rows are numbered from 1.
        for (int i = 0; i < steps.Length; i++) { GameRun.Find(Amounts + "#" + (i + 1) + "/sliderInt").GetComponent<Slider>().value = steps[i]; }
        GameRun.Call("ResourceSelectController", "ConfirmSelect");
    }

    /// <summary>
    /// The confirm box's OK, once it shows.
    /// </summary>
    private static void Confirm()
    {
        // The help text is the assertion's message, so a missing OK shows what the game asked for.
        Assert.True(GameRun.Until(() => GameRun.Find(OK) != null, 5), GameRun.Text(Help));
        GameRun.Click(OK);
    }

    /// <summary>
    /// The confirm box's OK, then the result.
    /// </summary>
    private static string Perform()
    {
        Confirm();
        return Result();
    }

    /// <summary>
    /// The result once it has been typed out; then the click that closes it.
    /// </summary>
    private static string Result()
    {
        // Waits up to 20 seconds for the typing to finish. The message is read before Mouse0
        // closes it, and the 0.1-second wait lets it close.
        Assert.True(GameRun.Until(Typed, 20));
        var text = GameRun.Text(Message);
        Engine.PressKey("Mouse0");
        GameRun.Wait(0.1f);
        return text;
    }
}
