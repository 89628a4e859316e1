/*
 * Drives the Battle scene through its UI. Each test starts a new game, builds a battle through
 * BattleLogic and fades into the scene. It then clicks command buttons, armies and map tiles by
 * object path, and waits with GameRun.Until for the UI to settle. The helpers share the Root and
 * Commands path prefixes, and PlayerTurn takes the Move button being present as the sign that the
 * player may act. Tests set locations, turns and stamina directly to reach a case quickly. They
 * then assert on the battle's stage, the winner, city stocks and the texts shown.
 */
using System.Linq;
using Game;
using Game.Core;
using Game.Data;
using Game.Logic;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The battle map, set up as Main does before it loads the scene: an attack from order 8
/// (BattleLogic.StartMyAttackBattle) or an AI attack on a player city (StartMyDefenceBattle).
/// </summary>
public class BattleSceneTests
{
    /// <summary>
    /// Path prefix of the battle map's UI objects; every other battle path is built on it.
    /// </summary>
    const string Root = "BattleRoot/Battle/";
    /// <summary>
    /// Prefix of the command menu's buttons; Command and PlayerTurn append a button name to it.
    /// </summary>
    const string Commands = Root + "BattleMessage/BattleCommand/";
    /// <summary>
    /// Help text read after BackToMain has returned to the Main scene, so it is not under Root.
    /// </summary>
    const string Help = "Canvas/imgHelp/ImageHelp/TextHelp";

    [Fact]
    public void AttackDeploysMovesWaitsOutTheAITurnThenRetreatsToMain()
    {
        // Kingdom 1 attacks from city 1 on city 3.
        var battle = StartAttack(1, 1, 3);
        // The attack order took one of the month's three commands.
        GameData.GetGamePlay().CommandCount = 2;
        var source = battle.SourceCity;
        // Both totals add the corps' stock to the source city's, because a retreat sends the
        // corps' gold and food back to the source.
        int gold = source.Gold + battle.AttackCorps.Gold, food = source.Food + battle.AttackCorps.Food;
        // A non-leader army, placed by hand during deployment.
        var army = battle.AttackCorps.AllArmies.First(a => !a.IsLeader);
        // The first attack deployment cell for this source city that no army holds, so the click
        // moves the army rather than selecting another.
        var spot = battle.BattleField.GetAttackLocations(source).First(p => BattleFieldLogic.GetArmyByPoint(p) == null);
        ClickArmy(army);
        ClickTile(spot);
        Assert.Equal(spot, army.Location);
        // Ends deployment and waits up to 60 for the command menu of the player's first turn.
        Deploy();

        var leader = battle.AttackCorps.Leader;
        int points = battle.AttackCorps.ActionPoint;
        // Of the cells the leader can reach, the one with the smallest X + Y is taken; its Cost is
        // what the move should charge.
        var path = BattleFieldLogic.FindPathForRange(leader).OrderBy(p => p.SpotPoint.X + p.SpotPoint.Y).First();
        Command("btnMove");
        ClickTile(path.SpotPoint);
        Command("btnConfirm");
        // The move animates, so the wait lasts until the leader stands on the cell and the command
        // menu is back.
        Assert.True(GameRun.Until(() => leader.Location == path.SpotPoint && PlayerTurn()));
        // Example: 30 points and a path cost of 4 leave 26.
        Assert.Equal(points - path.Cost, battle.AttackCorps.ActionPoint);

        // Defender positions before the AI turn, to show the AI moved something.
        var defence = battle.DefendCorps.AllArmies.Select(a => a.Location).ToArray();
        // Wait then Confirm ends the attacker's turn at once, so the stage is already the
        // defence's.
        Command("btnWait", "btnConfirm");
        Assert.Equal(BattleStage.DefenceTurn, battle.CurrentStage);
        // The AI's whole turn may take a while, hence the longer limit of 60.
        Assert.True(GameRun.Until(() => battle.CurrentStage == BattleStage.AttackTurn && PlayerTurn(), 60));
        Assert.NotEqual(defence, battle.DefendCorps.AllArmies.Select(a => a.Location));
        // The HUD date after that round starts with "2/30".
        Assert.StartsWith("2/30", GameRun.Text(Root + "BattleHUB/txtDate"));

        Command("btnFlee");
        // The flee dialog has one button per city, named by city id; the source city is chosen.
        GameRun.Click(Root + "FleeCitySelect/btnFleeCity" + source.Id);
        Command("btnConfirm");
        Assert.True(GameRun.Until(() => GameRun.Find(Root + "BattleResult") != null));
        // Result texts for the attacker and the defender panels.
        Assert.Equal(GameData.GetText(10228), GameRun.Text(Root + "BattleResult/Attacker/Result/Text"));
        Assert.Equal(GameData.GetText(10227), GameRun.Text(Root + "BattleResult/Defender/Result/Text"));
        BackToMain();
        // The player's turn goes on with the commands left.
        Assert.True(GameRun.Until(() => GameRun.Text(Help) == GameData.GetText(10315)));
        // The battle used no command beyond the one the attack order took.
        Assert.Equal(2, GameData.GetGamePlay().CommandCount);
        // Fleeing returns every attacking general to the source city.
        Assert.All(battle.AttackCorps.Generals, g => Assert.Equal(source.Id, g.CityId));
        Assert.Equal(gold, source.Gold);
        // One day's food for the whole army is spent before the rest returns.
        Assert.Equal(food - CoreMethod.Battle_DailyArmyFood(battle.AttackCorps.TotalArmy), source.Food);
        // The target stays with its owner, kingdom 2.
        Assert.Equal(2, battle.TargetCity.KingdomId);
    }

    [Fact]
    public void DefenceOfAPlayerCityHoldsWhenTheAttackersFoodRunsOutThenMainGetsTheResult()
    {
        // The AI from city 3 attacks city 1, which belongs to the player's kingdom 1.
        var battle = StartDefence(3, 1);
        var army = battle.DefendCorps.AllArmies.First(a => !a.IsLeader);
        var spot = battle.BattleField.DefendLocations.First(p => BattleFieldLogic.GetArmyByPoint(p) == null);
        ClickArmy(army);
        ClickTile(spot);
        Assert.Equal(spot, army.Location);
        Deploy();
        // The player defends, so his first turn after deployment is the defence's turn.
        Assert.Equal(BattleStage.DefenceTurn, battle.CurrentStage);

        // Ending the turn lets the AI attacker act; StartDefence gave it food for one day only, so
        // the FoodOut event follows.
        Command("btnWait", "btnConfirm");
        Assert.True(GameRun.Until(() => GameRun.Text(Root + "BattleEventResult/txtEvent") == GameData.GetText(10181) + GameData.GetText(10183)));
        // The event image's sprite name begins with "image", the event's number and an underscore.
        Assert.StartsWith("image" + (int)BattleEvent.FoodOut + "_", GameRun.Find(Root + "BattleEventResult").GetComponent<Image>().sprite.name);
        Assert.True(GameRun.Until(() => GameRun.Find(Root + "BattleResult") != null));
        // Kingdom index before returning, to see the turn pass to a later kingdom.
        int kingdom = GameData.GetGamePlay().CurrentKingdomIndex;
        BackToMain();
        Assert.Equal(BattleSide.Defence, battle.WinSide);
        // The defended city stays with kingdom 1.
        Assert.Equal(1, battle.TargetCity.KingdomId);
        // Main tells the result, then the next kingdom's turn comes.
        Assert.True(GameRun.Until(() => GameRun.Text(Help) == "<color=black>" + GameData.GetText(10127) + "</color>"));
        // PassMessage clicks messages on and returns false, so the wait ends only when the kingdom
        // index has moved past the recorded one.
        Assert.True(GameRun.Until(() => GameData.GetGamePlay().CurrentKingdomIndex > kingdom || PassMessage(), 60));
    }

    [Fact]
    public void AttackingANeighbourOpensTheFightAndTheBattleGoesOnAfterIt()
    {
        var battle = StartAttack(1, 1, 3);
        Deploy();
        var leader = battle.AttackCorps.Leader;
        // The non-leader defender with the lowest Intelligence.
        var enemy = battle.DefendCorps.AllArmies.Where(a => !a.IsLeader).OrderBy(a => a.General.Intelligence).First();
        // Another defender has fallen: its marker leaves the minimap.
        int markers = MiniMapMarkers();
        // A second non-leader defender is marked dead; the short wait lets the minimap drop its
        // marker.
        battle.DefendCorps.AllArmies.First(a => !a.IsLeader && a != enemy).Status = ArmyStatus.Dead;
        GameRun.Wait(0.1f);
        Assert.Equal(markers - 1, MiniMapMarkers());
        // The enemy has marched up beside the leader.
        enemy.Location = leader.Location.GetAroundPoints(1).First(p => p != leader.Location && BattleFieldLogic.GetArmyByPoint(p) == null);
        // Action points before the attack, since a fight costs two.
        int points = battle.AttackCorps.ActionPoint;

        // Attack followed by Confirm targets the adjacent enemy and loads the Fight scene.
        Command("btnAttack", "btnConfirm");
        Assert.True(GameRun.Until(() => SceneManager.GetSceneByName("Fight").isLoaded));
        // The battle map's UI is removed while the fight is shown.
        Assert.Null(GameRun.Find(Root));
        Assert.Same(leader, FightLogic.CurrentFight.Attacker.BattleArmy);
        Assert.Same(enemy, FightLogic.CurrentFight.Defender.BattleArmy);
        // Ends the fight as the Fight scene would, returning to the battle map.
        EndFight();
        Assert.Equal(points - 2, battle.AttackCorps.ActionPoint);

        // Selecting the leader again brings the command menu back.
        ClickArmy(leader);
        Assert.True(GameRun.Until(PlayerTurn));
        Command("btnWait", "btnConfirm");
        // The AI's turn goes on after any fight it starts.
        while (GameRun.Until(() => SceneManager.GetSceneByName("Fight").isLoaded || battle.CurrentStage == BattleStage.AttackTurn && PlayerTurn(), 60)
            && SceneManager.GetSceneByName("Fight").isLoaded)
        {
            // A fight the AI starts has an army of the AI corps as its attacker.
            Assert.Same(battle.AICorps, FightLogic.CurrentFight.Attacker.BattleArmy.Corps);
            EndFight();
        }
        // The loop also stops on a timed-out wait, so the player's turn is checked once more.
        Assert.True(PlayerTurn());
    }

    [Fact]
    public void SteppingOntoTheCastleTakesTheCityWithItsOwnGoldAndFood()
    {
        var battle = StartAttack(1, 1, 3);
        var target = battle.TargetCity;
        // Taking the city adds the corps' stock to what the target already holds.
        int gold = target.Gold + battle.AttackCorps.Gold, food = target.Food + battle.AttackCorps.Food;
        Deploy();
        var leader = battle.AttackCorps.Leader;
        // The leader has marched up to a castle cell no defender holds.
        var field = battle.BattleField;
        // Scans a 32-wide, 20-high grid row by row (i = 33 gives (1, 1)). It finds free castle
        // cells and takes the first free non-castle cell next to one.
        leader.Location = Enumerable.Range(0, 32 * 20).Select(i => new Point(i % 32, i / 32))
            .Where(p => field.GetTerrainByPoint(p) == TerrainType.Castle && BattleFieldLogic.GetArmyByPoint(p) == null)
            .SelectMany(BattleFieldLogic.GetAroundPoints)
            .First(p => field.GetTerrainByPoint(p) != TerrainType.Castle && BattleFieldLogic.GetArmyByPoint(p) == null);
        // Selecting the leader again brings back the command menu after the location was set
        // directly.
        ClickArmy(leader);
        Assert.True(GameRun.Until(PlayerTurn));
        // The cheapest reachable castle cell; stepping on it ends the battle.
        var castle = BattleFieldLogic.FindPathForRange(leader).Where(p => battle.BattleField.GetTerrainByPoint(p.SpotPoint) == TerrainType.Castle).OrderBy(p => p.Cost).First();
        Command("btnMove");
        ClickTile(castle.SpotPoint);
        Command("btnConfirm");
        Assert.True(GameRun.Until(() => GameRun.Find(Root + "BattleResult") != null));
        BackToMain();
        Assert.Equal(BattleSide.Attack, battle.WinSide);
        Assert.Equal(1, target.KingdomId);
        // The attacking leader becomes the city's leader.
        Assert.Equal(leader.General.Id, target.LeaderId);
        // Its defenders had no city to flee to; the city's own stock stays, the corps' is added.
        Assert.Equal(gold, target.Gold);
        Assert.Equal(food, target.Food);
        // After losing this city, kingdom 2 has the status Extinct.
        Assert.Equal(KingdomStatus.Extinct, GameData.GetKingdomById(2).Status);
    }

    [Fact]
    public void OnDay30TheAttackerWithdraws()
    {
        var battle = StartAttack(1, 1, 3);
        Deploy();
        // The siege has lasted 29 days.
        battle.Turn = 58;
        // Ending this turn carries the battle into day 30, which raises the DayOut event.
        Command("btnWait", "btnConfirm");
        Assert.True(GameRun.Until(() => GameRun.Text(Root + "BattleEventResult/txtEvent") == GameData.GetText(10180), 60));
        Assert.StartsWith("image" + (int)BattleEvent.DayOut + "_", GameRun.Find(Root + "BattleEventResult").GetComponent<Image>().sprite.name);
        Assert.True(GameRun.Until(() => GameRun.Find(Root + "BattleResult") != null));
        Assert.Equal(BattleSide.Defence, battle.WinSide);
        // The attacker's leader withdraws with the status Flee.
        Assert.Equal(ArmyStatus.Flee, battle.AttackCorps.Leader.Status);
    }

    [Fact]
    public void AStrategyOnAnEnemyInRangeIsCastAndPaidFor()
    {
        var battle = StartAttack(1, 1, 3);
        Deploy();
        var leader = battle.AttackCorps.Leader;
        var enemy = battle.DefendCorps.AllArmies.First(a => !a.IsLeader);
        // The enemy has come within casting range, onto open ground.
        enemy.Location = leader.Location.GetRangePoints(3).First(p => battle.BattleField.GetTerrainByPoint(p) == TerrainType.Plain && BattleFieldLogic.GetArmyByPoint(p) == null);
        int points = battle.AttackCorps.ActionPoint;

        Command("btnStrategy");
        // Strategy buttons are named by the strategy's enum value.
        GameRun.Click(Root + "BattleStrategy/Strategy" + (int)BattleStrategy.Fire);
        // Choosing Fire marks the enemies it can reach, including the one just moved within range.
        Assert.True(enemy.Marked);
        ClickArmy(enemy);
        Command("btnConfirm");
        // The strategy's cost is charged on Confirm, before its outcome is shown.
        Assert.Equal(points - BattleStrategy.Fire.Battle_GetStrategyCost(), battle.AttackCorps.ActionPoint);
        // Whether it works or not, the result is told.
        string success = string.Format(GameData.GetText(10221), BattleStrategy.Fire.GetDescription(), enemy.General.Name);
        string failure = string.Format(GameData.GetText(10222), BattleStrategy.Fire.GetDescription(), enemy.General.Name);
        // The success message may go on after the formatted part, while the failure message must
        // match exactly.
        Assert.True(GameRun.Until(() => GameRun.Text(Root + "BattleMessage/txtMessage").StartsWith(success) || GameRun.Text(Root + "BattleMessage/txtMessage") == failure));
        Assert.True(GameRun.Until(PlayerTurn));
    }

    [Fact]
    public void TheShopHospitalAndSchoolTilesServeTheArmyOnThem()
    {
        // Kingdom 2 attacks from city 3 on city 1.
        var battle = StartAttack(2, 3, 1);
        Deploy();
        var corps = battle.AttackCorps;
        var buyer = corps.Leader;
        // An army whose general has Intelligence from 60 to 69.
        var student = corps.AllArmies.First(a => a.General.Intelligence >= 60 && a.General.Intelligence < 70);
        // A third army, different from the buyer and the student.
        var patient = corps.AllArmies.First(a => a != buyer && a != student);
        // The armies have marched onto the weapon shop, the hospital and the school; one is wounded.
        buyer.Location = new Point(20, 7);
        patient.Location = new Point(20, 13);
        student.Location = new Point(12, 7);
        // The general loses 30 stamina so the hospital has something to restore.
        patient.General.CurrentStamina -= 30;
        // Gold and Intelligence before the services, to compare against.
        int gold = corps.Gold, intelligence = student.General.Intelligence;

        ClickArmy(buyer);
        Command("btnShop");
        // Shop items are children named "equipment" plus an id, so "equipment12" gives 12.
        var item = GameRun.Find(Root + "EquipmentSelect/Scroll View/Viewport/Content").transform.Cast<Transform>()
            .Select(t => GameData.GetEquipmentById(short.Parse(t.name.Substring("equipment".Length))))
            .First(e => e.PlayerPrice <= gold && buyer.General.GetWeapon() != e && buyer.General.GetArmor() != e);
        GameRun.Click(Root + "EquipmentSelect/Scroll View/Viewport/Content/equipment" + item.Id);
        Command("btnConfirm");
        Assert.True(GameRun.Until(() => corps.Gold == gold - item.PlayerPrice));
        // The bought item ends up as either the weapon or the armor.
        Assert.Contains(item.Id, new[] { buyer.General.WeaponId, buyer.General.ArmorId });

        ClickArmy(patient);
        Command("btnHospital", "btnConfirm");
        // The hospital restores stamina to the full Stamina value.
        Assert.True(GameRun.Until(() => patient.General.CurrentStamina == patient.General.Stamina));

        ClickArmy(student);
        Command("btnSchool", "btnConfirm");
        // The school raises Intelligence by some amount.
        Assert.True(GameRun.Until(() => student.General.Intelligence > intelligence));
    }

    /// <summary>
    /// Starts a new game as the kingdom and attacks from city from on city to. The attack uses 1000
    /// food, 200 gold and all of the source city's generals under its leader. It then loads the
    /// scene.
    /// </summary>
    static Battle StartAttack(int kingdom, int from, int to)
    {
        NewGame(kingdom);
        var city = GameData.GetCityById((short)from);
        BattleLogic.StartMyAttackBattle(new BattleCorps(BattleSide.Attack, 1000, 200, city.GetLeader(), city.GetGenerals()), GameData.GetCityById((short)to));
        return Load();
    }

    /// <summary>
    /// The AI's attack as AIMethod builds it, with food for one day.
    /// </summary>
    static Battle StartDefence(int from, int to)
    {
        // The player is kingdom 1, and the attack comes from a city outside it.
        NewGame(1);
        var source = GameData.GetCityById((short)from);
        var target = GameData.GetCityById((short)to);
        var generals = source.GetGenerals();
        // Food is one day's worth for the summed armies and gold is 100. The general with the
        // highest MilitaryScore leads.
        var attack = new BattleCorps(BattleSide.Attack, CoreMethod.Battle_DailyArmyFood(generals.Sum(g => g.Army)), 100,
            generals.OrderByDescending(g => g.MilitaryScore).First(), generals);
        // The defence brings the target city's whole food and gold and its TopGenerals.
        var defence = new BattleCorps(BattleSide.Defence, target.Food, target.Gold, target.GetLeader(), target.TopGenerals);
        // The battle is built directly, with BattleSide.Defence as its last argument, and handed
        // to StartMyDefenceBattle.
        BattleLogic.StartMyDefenceBattle(new Battle(source, target, attack, defence, BattleSide.Defence));
        return Load();
    }

    /// <summary>
    /// Logs in and starts a new game as the given kingdom.
    /// </summary>
    static void NewGame(int kingdom)
    {
        GameRun.StartLoggedIn();
        GameRun.NewGamePlay((short)kingdom);
    }

    /// <summary>
    /// Fades into the Battle scene and waits for the deployment stage, when the Deployment button
    /// is shown but Move is not. Only then is the current battle returned.
    /// </summary>
    static Battle Load()
    {
        GameUI.FadeOut("Battle");
        Assert.True(GameRun.Until(() => GameRun.Find(Commands + "btnDeployment") != null && !PlayerTurn()));
        return BattleLogic.CurrentBattle;
    }

    static void Deploy()
    {
        // Clicks Deployment and waits up to 60 for the first command menu.
        Command("btnDeployment");
        Assert.True(GameRun.Until(PlayerTurn, 60));
    }

    /// <summary>
    /// What the Fight scene does at its end: the fight's result, then back to the battle map.
    /// </summary>
    static void EndFight()
    {
        // Units are generated for both sides before FinalizeFight settles the fight's result.
        FightLogic.CurrentFight.Attacker.GenerateUnits();
        FightLogic.CurrentFight.Defender.GenerateUnits();
        FightLogic.FinalizeFight();
        // The Fight scene is unloaded before the battle map is told the fight is over.
        SceneHelper.Unload("Fight");
        BattleInstance.EndFight();
        // A short wait lets the battle map refresh.
        GameRun.Wait(0.1f);
    }

    static void BackToMain()
    {
        // Closes the result panel, then waits for Main to be the active scene with the
        // BattleToMain status.
        GameRun.Click(Root + "BattleResult/Close");
        Assert.True(GameRun.Until(() => SceneManager.GetActiveScene().name == "Main"));
        Assert.Equal(GamePlayStatus.BattleToMain, GameData.GetGamePlay().Status);
    }

    /// <summary>
    /// A click that hurries a message on; false, so the wait goes on.
    /// </summary>
    static bool PassMessage()
    {
        // Presses the left mouse button to move a shown message on.
        Engine.PressKey("Mouse0");
        return false;
    }

    /// <summary>
    /// Counts the minimap's children named "Hero", one per marker.
    /// </summary>
    static int MiniMapMarkers() { return BattleMiniMap.Instance.transform.Cast<Transform>().Count(t => t.name == "Hero"); }

    /// <summary>
    /// The Move button exists only while the player's command menu is open.
    /// </summary>
    static bool PlayerTurn() { return GameRun.Find(Commands + "btnMove") != null; }

    static void Command(params string[] buttons)
    {
        // Clicks the buttons in the order given, such as an order and then its Confirm.
        foreach (var button in buttons) { GameRun.Click(Commands + button); }
    }

    static void ClickArmy(BattleArmy army)
    {
        // Single fails the test unless exactly one controller shows this army.
        Engine.Click(Object.FindObjectsOfType<BattleArmyController>().Single(c => c.Army == army).gameObject);
    }

    static void ClickTile(Point point)
    {
        // Finds the active tile whose local position matches the map point's position on the
        // field; inactive tiles are skipped.
        var position = BattleInstance.GetBattleFieldPosition(point);
        Engine.Click(GameRun.Find(Root + "Map/Viewport/BattleField").transform.Cast<Transform>()
            .First(t => t.name.StartsWith("BattleFieldTile") && t.gameObject.activeSelf && (Vector2)t.localPosition == position).gameObject);
    }
}
