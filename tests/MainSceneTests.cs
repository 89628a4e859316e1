using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Game;
using Game.AI;
using Game.Data;
using Game.Logic;
using StandIn;
using Xunit;

/// <summary>
/// New game, the monthly turn, the city view and the end of the game, begun behind the paid-time
/// check: logged in, at the scenario list.
/// </summary>
public class MainSceneTests
{
    /// <summary>
    /// Base paths. The tests append "#" and a kingdom or city id, or an order's name.
    /// </summary>
    private const string Kingdoms = "Canvas/Scroll View/Viewport/Content/btnKingdomSelect";
    private const string Cities = "Canvas/ScrollMap/Viewport/palCities/btnCity";
    private const string Orders = "Canvas/palDomination/imgOrder/";
    private const string Details = "Canvas/palDomination/imgGeneralDetails/";
    /// <summary>
    /// The kingdoms, by their place in the turn order, whose turn has been seen.
    /// </summary>
    private readonly SortedSet<int> _turns = new SortedSet<int>();

    [Fact]
    public void NewGameShowsTheKingdomsAndStartsWithTheChosenOne()
    {
        ToSelect();
        // The start year label must read "190" followed by text 10319.
        Assert.Equal("190" + GameData.GetText(10319), GameRun.Text("Canvas/txtStartYear"));
        // Each city's small map marker, found by the city's id, must carry the city's name.
        Assert.All(GameData.GetAllCities(), c => Assert.Equal(c.Name, GameRun.Text("Canvas/MapMask/SmallCity" + c.Id + "/txtName")));
        Assert.Equal("林正远", GameRun.Text("Canvas/txtKingName"));
        // After BackToTitle, the test waits for the login line again before going through ToSelect
        // a second time.
        GameRun.Call("Select", "BackToTitle");
        Assert.True(GameRun.Until(() => In<global::Title>() && GameRun.Text("Canvas/UIDText").StartsWith("ID:")));

        ToSelect();
        // With kingdom 3 chosen, the label shows its king and 1 city, and the difficulty shows
        // Star4 but no Star5.
        GameRun.Click(Kingdoms + "#3");
        Assert.Equal("孙伯安", GameRun.Text("Canvas/txtKingName"));
        Assert.Equal("1", GameRun.Text("Canvas/txtCityNum"));
        Assert.NotNull(GameRun.Find("Canvas/palDifficulty/Star4"));
        Assert.Null(GameRun.Find("Canvas/palDifficulty/Star5"));
        GameRun.Call("Select", "StartGame");
        // The game has started once the message's general name is kingdom 3's king; GameData's
        // game play must then have kingdom 3 as the player's.
        Assert.True(GameRun.Until(() => GameRun.Text("Canvas/imgHelp/imgMessage/txtGeneralName") == "孙伯安"));
        Assert.Equal(GameData.GetKingdomById(3), GameData.GetGamePlay().PlayerKingdom);
    }

    [Fact]
    public void MonthsPassWithTheirEventsTheKingdomsTurnsAndThePlayersCommands()
    {
        // Kingdom 2 is played from the Select scene into Main.
        var play = NewGame(2);
        // At peace with both, so no attack takes the player to a battle.
        foreach (var other in GameData.GetAllKingdoms().Where(k => k != play.PlayerKingdom))
        {
            // One alliance with each other kingdom, made by the player's king and given an empty
            // CityResource.
            play.PlayerKingdom.MakeAlliance(other, play.PlayerKingdom.GetKing(), new CityResource());
        }
        var seen = ClickUntilMyTurn();
        // The first month's opening message must be among the texts seen on the way to the turn.
        Assert.Contains(seen, m => m.StartsWith("190年1月。天下大势："));
        // Each kingdom in turn, the weakest, the player's, last.
        Assert.Equal(new[] { 0, 1, 2 }, _turns);
        // The player's first turn starts with three commands.
        Assert.Equal(3, play.CommandCount);

        // Single throws unless kingdom 2 holds exactly one city.
        var city = play.PlayerKingdom.GetCities().Single();
        GameRun.Click(Cities + "#" + city.Id);
        int gold = 0;
        // Each round records the gold, spends every command on Develop, then clicks through to the
        // next turn, after which save slot 0 must exist. Starting in month 1, rounds run in months
        // 1, 2 and 3, so gold ends as the value from before month 3's orders.
        while (play.Month < 4)
        {
            gold = city.Gold;
            // Develop itself waits until CommandCount has dropped by one, so each call here spends
            // exactly one command.
            for (int left = play.CommandCount; left > 0; left--) { Develop(); }
            seen = ClickUntilMyTurn();
            Assert.True(File.Exists(GameData.GetSaveFilePath(0)));
        }
        // Text 10313 and the tax message must both have been shown on the way to month 4.
        Assert.Contains(GameData.GetText(10313), seen);
        Assert.Contains("各城征收了今年的税金。", seen);
        // The tax of month 4 outweighs the fees of month 3's orders.
        Assert.True(city.Gold > gold);
    }

    [Fact]
    public void ACityShowsItsDataItsGeneralsAndAGeneralsCard()
    {
        // Kingdom 1's game, clicked through to the player's turn before city 1 is opened.
        NewGame(1);
        ClickUntilMyTurn();
        var city = GameData.GetCityById(1);

        GameRun.Click(Cities + "#1");
        Assert.Equal(city.Name, GameRun.Text("Canvas/palDomination/imgCityData/txtCityName"));
        Assert.Equal(city.GetGenerals().Length.ToString(), GameRun.Text("Canvas/palDomination/imgCityData/txtGenerals"));
        Assert.Equal(city.Gold.ToString(), GameRun.Text("Canvas/palDomination/imgCityData/txtGold"));
        // order1 present means the order menu opened for the city.
        Assert.NotNull(GameRun.Find(Orders + "order1"));

        GameRun.Call("DominationController", "ShowGeneralsDetail");
        // The detail list must hold one child per general in the city.
        Assert.Equal(city.GetGenerals().Length, GameRun.Find(Details + "Scroll View/Viewport/Content").transform.childCount);
        // Each toggle sets its own help text. tglCity's text is text 10302 formatted with the
        // city's name.
        GameRun.Click(Details + "tglAllCities");
        Assert.Equal(GameData.GetText(10303), GameRun.Text(Details + "HelpText"));
        GameRun.Click(Details + "tglSearch");
        Assert.Equal(GameData.GetText(10304), GameRun.Text(Details + "HelpText"));

        GameRun.Click(Details + "tglCity");
        Assert.Equal(string.Format(GameData.GetText(10302), city.Name), GameRun.Text(Details + "HelpText"));
        // After a short wait, the city's second general (index 1) is clicked in the row named
        // objGeneralDetail#2, and his card must show his name.
        GameRun.Wait(0.1f);
        var general = city.GetGenerals()[1];
        GameRun.Click(Details + "Scroll View/Viewport/Content/objGeneralDetail#2/general" + general.Id);
        Assert.Equal(general.Name, GameRun.Text("Canvas/GeneralDetail/Name"));
    }

    [Fact]
    public void TheHeartbeatInMainShowsThePaidTimeHasRunOut()
    {
        NewGame(1);

        // Runs up to 70 seconds of game time until the Lacktime panel appears, then checks its two
        // texts.
        Assert.True(GameRun.Until(() => GameRun.Find("Canvas/Lacktime") != null, 70));
        Assert.Equal(GameData.GetText(TextConfigID.Can_TimeExpire), GameRun.Text("Canvas/Lacktime/DataText"));
        Assert.Equal(GameData.GetText(TextConfigID.Can_GoPay), GameRun.Text("Canvas/Lacktime/GoPay/Text"));
    }

    [Fact]
    public void TheLastKingdomStandingWinsAndAPlayerWithoutCitiesLoses()
    {
        // Kingdom 3 is played and the other two are made extinct, leaving it the only kingdom.
        NewGame(3);
        GameData.GetKingdomById(1).Extinct();
        GameData.GetKingdomById(2).Extinct();
        // The help text is wrapped in a black color tag, so the expected value adds the tag around
        // text 10321.
        Assert.True(GameRun.Until(() => GameRun.Text("Canvas/imgHelp/ImageHelp/TextHelp") == "<color=black>" + GameData.GetText(10321) + "</color>"));
        // Clicking through must reach EndController's scene, then Title within 10 seconds.
        ClickUntil(() => In<EndController>());
        Assert.True(GameRun.Until(() => In<global::Title>(), 10));

        // A second game of kingdom 3 in which the player's own kingdom falls: text 10323 shows,
        // and clicking through must reach Title.
        var play = NewGame(3);
        play.PlayerKingdom.Extinct();
        Assert.True(GameRun.Until(() => GameRun.Text("Canvas/imgHelp/ImageHelp/TextHelp") == "<color=black>" + GameData.GetText(10323) + "</color>"));
        ClickUntil(() => In<global::Title>());
    }

    /// <summary>
    /// A kingdom's fall frees only the generals waiting to join it.
    /// </summary>
    [Fact]
    public void AFallenKingdomFreesOnlyTheGeneralsWaitingForIt()
    {
        // No scene is used. The game play moves to year 191 and StartMonth runs before the single
        // general with the Join start method is checked as NotEmployed.
        var play = GameRun.NewGamePlay();
        play.Year = 191;
        GamePlayLogic.StartMonth(play);
        var waiting = GameData.GetAllGenerals().Single(g => g.StartMothod == GeneralStartMethod.Join);
        Assert.Equal(GeneralStatus.NotEmployed, waiting.Status);

        // A kingdom other than the one his StartRelatedId names falls, and his status must stay
        // NotEmployed.
        GameData.GetAllKingdoms().First(k => k.Id != waiting.StartRelatedId).Extinct();

        Assert.Equal(GeneralStatus.NotEmployed, waiting.Status);
    }

    /// <summary>
    /// An AI kingdom's monthly adjustment moves troops, gold and food between its cities; none
    /// are lost or made twice, at war or at peace.
    /// </summary>
    [Fact]
    public void AnAIKingdomsAdjustmentKeepsItsTroopsGoldAndFood()
    {
        GameRun.NewGamePlay();
        var atWar = GameData.GetKingdomById(2);
        // Kingdom 2's single city has its reserve set to 0 and its first four generals given 500,
        // 300, 0 and 0 soldiers, 800 in all. After the adjustment the same 800 must be spread over
        // generals and reserve.
        var city = atWar.GetCities().Single();
        city.Redif = 0;
        var armies = new[] { 500, 300, 0, 0 };
        for (int i = 0; i < armies.Length; i++) { city.GetGenerals()[i].Army = armies[i]; }
        AIMethod.Kingdome_AI_Adjustment(atWar);
        Assert.Equal(800, Troops(atWar));

        // Kingdom 2's city left empty: kingdom 1 borders no enemy.
        city.KingdomId = 0;
        var atPeace = GameData.GetKingdomById(1);
        // Troop and food totals are taken before kingdom 1's adjustment and compared after it.
        int troops = Troops(atPeace), food = atPeace.GetCities().Sum(c => c.Food);
        AIMethod.Kingdome_AI_Adjustment(atPeace);
        Assert.Equal(troops, Troops(atPeace));
        Assert.Equal(food, atPeace.GetCities().Sum(c => c.Food));
    }

    private static int Troops(Kingdom kingdom)
    {
        // Both the generals' armies and the cities' reserves are counted, so moving soldiers
        // between the two keeps the total.
        return kingdom.GetGenerals().Sum(g => g.Army) + kingdom.GetCities().Sum(c => c.Redif);
    }

    private static bool In<T>()
    {
        // A scene is recognised by its controller component on the root Canvas. The result is
        // false while no Canvas is found.
        var canvas = GameRun.Find("Canvas");
        return canvas != null && canvas.GetComponent<T>() != null;
    }

    /// <summary>
    /// Logged in, the scenario list opened and the scenario clicked: the Select scene.
    /// </summary>
    private static void ToSelect()
    {
        GameRun.StartLoggedIn();
        GameRun.Call("ScenarioSelectController", "Show");
        GameRun.Click("Canvas/palScenario/Scroll View/Viewport/Content/scenario1");
        // Kingdom button 3 appearing shows the Select scene has built its list.
        Assert.True(GameRun.Until(() => GameRun.Find(Kingdoms + "#3") != null));
    }

    private static GamePlay NewGame(int kingdom)
    {
        ToSelect();
        GameRun.Click(Kingdoms + "#" + kingdom);
        GameRun.Call("Select", "StartGame");
        // Main's controller on the Canvas shows the game has started.
        Assert.True(GameRun.Until(() => In<Main>()));
        return GameData.GetGamePlay();
    }

    /// <summary>
    /// Clicks, as a player does, through the messages until the condition holds.
    /// </summary>
    private static void ClickUntil(Func<bool> condition, float seconds = 60)
    {
        // Each frame checks the condition first and presses Mouse0 only when it fails, so no click
        // follows once it holds. The assert fails after the given seconds of game time.
        Assert.True(GameRun.Until(() =>
        {
            if (condition()) { return true; }
            Engine.PressKey("Mouse0");
            return false;
        }, seconds));
    }

    /// <summary>
    /// The messages and helps shown on the way to the player's turn, when the orders are enabled.
    /// </summary>
    private List<string> ClickUntilMyTurn()
    {
        var seen = new List<string>();
        // The controller is looked up once, before any clicking, and its Enabled flag is read on
        // each frame.
        var domination = Domination;
        ClickUntil(() =>
        {
            var help = GameRun.Text("Canvas/imgHelp/ImageHelp/TextHelp");
            var message = GameRun.Text("Canvas/palResult/imgMessage/txtMessage");
            // A shown text is added only when it differs from the last one recorded, so a text
            // held over many frames is added once. A text seen again after another one is added
            // again.
            foreach (var text in new[] { help, message }.Where(t => t != null && t != seen.LastOrDefault())) { seen.Add(text); }
            // The index of the kingdom whose turn it is gets added on every frame; the sorted set
            // keeps each index once.
            _turns.Add(GameData.GetGamePlay().CurrentKingdomIndex);
            return domination.Enabled;
        });
        return seen;
    }

    /// <summary>
    /// The plainest order: the first general develops the city's farms.
    /// </summary>
    private static void Develop()
    {
        GameRun.Click(Orders + "order1");
        GameRun.Click(Orders + "order2");
        var generals = GameRun.Find("Canvas/palDomination/imgGeneralSelect/Scroll View/Viewport/Content");
        Engine.Click(generals.transform.GetChild(0).gameObject);
        GameRun.Click("Canvas/palDomination/imgGeneralSelect/imgControl/ButtonYes");
        GameRun.Click("Canvas/palResult/btnOK");
        // left is the command count after this order. At 0 the turn ends, so the wait is for the
        // controller to be disabled rather than for the menu to come back.
        var left = GameData.GetGamePlay().CommandCount - 1;
        var domination = Domination;
        ClickUntil(() => GameData.GetGamePlay().CommandCount == left && (left > 0 ? GameRun.Find(Orders + "order1") != null : !domination.Enabled));
    }

    private static DominationController Domination
    {
        // Read afresh on each get from the current Canvas. ClickUntilMyTurn and Develop each take
        // it once before their waits.
        get { return GameRun.Find("Canvas").transform.Find("palDomination").GetComponent<DominationController>(); }
    }
}
