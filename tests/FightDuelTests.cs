using System.Linq;
using Game;
using Game.AI;
using Game.Data;
using Game.Logic;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The Fight and Duel scenes, entered as the battle map enters them: a fight between two armies of
/// an attack (order 8), loaded over the Battle scene.
/// </summary>
public class FightDuelTests
{
    const string Info = "FightRoot/Fight/FightInfo/Title";
    const string Resume = "FightRoot/Fight/FightInfo/Resume";
    const string Commands = "BattleRoot/Battle/BattleMessage/BattleCommand/";

    /// <summary>
    /// Logged in, a new game as kingdom 1, and an attack (order 8) from city 1 on its neighbour 3
    /// with food for the march and gold for the arrows.
    /// </summary>
    static Battle Attack()
    {
        GameRun.StartLoggedIn();
        GameRun.NewGamePlay();
        City source = GameData.GetCityById(1);
        Command attack = new Command(source, GameData.GetOrderById(8));
        attack.Init();
        attack.TargetCity = GameData.GetCityById(3);
        attack.TargetGenerals = source.GetGenerals().Take(1).ToArray();
        attack.NeedFood = 1000;
        attack.NeedGold = 500;
        attack.Perform();
        return BattleLogic.CurrentBattle;
    }

    /// <summary>
    /// The battle map as Main opens it, deployed; the enemy general named has marched up beside the
    /// player's leader, who attacks him: the Fight scene.
    /// </summary>
    static Fight AttackOnTheMap(Battle battle, short enemy)
    {
        GameUI.FadeOut("Battle");
        Assert.True(GameRun.Until(() => GameRun.Find(Commands + "btnDeployment") != null && GameRun.Find(Commands + "btnMove") == null));
        GameRun.Click(Commands + "btnDeployment");
        Assert.True(GameRun.Until(() => GameRun.Find(Commands + "btnMove") != null, 60));
        BattleArmy leader = battle.AttackCorps.Leader;
        battle.DefendCorps.AllArmies.Single(a => a.General.Id == enemy).Location =
            leader.Location.GetAroundPoints(1).First(p => p != leader.Location && BattleFieldLogic.GetArmyByPoint(p) == null);
        GameRun.Click(Commands + "btnAttack");
        GameRun.Click(Commands + "btnConfirm");
        Assert.True(GameRun.Until(() => GameRun.Find("FightRoot/FightFormat") != null));
        Assert.Null(GameRun.Find("BattleRoot/Battle"));
        return FightLogic.CurrentFight;
    }

    /// <summary>
    /// Formation 3 clicked and confirmed, the fight begun.
    /// </summary>
    static void Begin()
    {
        GameRun.Click("FightRoot/FightFormat/Format3");
        GameRun.Click("FightRoot/FightFormat/Confirm");
        GameRun.Click(Resume);
    }

    static Button Speed(int i) { return FightScene.CommandCtrl.SpeedToggles[i]; }

    [Fact]
    public void FightRunsFromFormationToItsEndAndTheLossesStay()
    {
        Battle battle = Attack();
        // The fastest speed, as Settings saves its third toggle; a leader clever enough to bomb
        // against a weak neighbour.
        GameInstance.FightSpeed = 2;
        GameInstance.SaveSetting();
        General player = battle.AttackCorps.Leader.General, ai = GameData.GetGeneralById(9);
        player.Intelligence = 93;
        Fight fight = AttackOnTheMap(battle, ai.Id);
        int points = battle.AttackCorps.ActionPoint;
        Assert.False(Speed(2).interactable);
        Assert.Equal(2, GameInstance.FightSpeed);

        GameRun.Click("FightRoot/FightFormat/Format3");
        Assert.False(GameRun.Find("FightRoot/FightFormat/Format3").GetComponent<Button>().interactable);
        Assert.True(GameRun.Find("FightRoot/FightFormat/Confirm").GetComponent<Button>().interactable);
        Transform units = GameRun.Find("FightRoot/Fight/ScrollMap/Viewport/FightField/palFightUnit").transform;
        Assert.Equal(fight.PlayerArmy.Units.Count, units.childCount);
        GameRun.Click("FightRoot/FightFormat/Confirm");
        Assert.Equal(GameData.GetText(10260), GameRun.Text(Info));
        GameRun.Click(Resume);
        Assert.Equal(FightStatus.Fight, fight.Status);

        // The bomb, which takes the stratagem points; a pause; then every troop charges, each
        // order pausing until Resume.
        GameRun.Call("FightCommandController", "SendCommand", "1:5");
        Assert.NotNull(GameRun.Find("FightRoot/Fight/Strategy"));
        GameRun.Call("FightCommandController", "SendStrategy", "6");
        Assert.Equal(0, fight.PlayerArmy.StrategyPoint);
        Assert.True(GameRun.Until(() => units.Find("FightBomb") != null, 5));
        GameRun.Click("FightRoot/Fight/ScrollMap/Viewport/FightField");
        Assert.Equal(GameData.GetText(10258), GameRun.Text(Info));
        GameRun.Click(Resume);
        foreach (var type in new[] { "2", "3", "4" })
        {
            GameRun.Call("FightCommandController", "SendCommand", type + ":2");
            Assert.Equal(FightStatus.Pause, fight.Status);
            GameRun.Click(Resume);
        }
        Assert.All(fight.PlayerArmy.Units.Skip(1), u => Assert.Equal(FightCommand.Forward, u.Command));
        GameRun.Click("FightRoot/Fight/FightCommand/Speed1");
        Assert.Equal(1, PlayerPrefs.GetInt("FightSpeed"));

        int gold = battle.AttackCorps.Gold;
        bool moved = false, aiSpoke = false;
        Assert.True(GameRun.Until(() =>
        {
            moved |= fight.Attacker.Units.Concat(fight.Defender.Units).Any(u => u.Status == FightUnitStatus.Move);
            aiSpoke |= !string.IsNullOrEmpty(GameRun.Text("FightRoot/Fight/FightCommand/GeneralRight/Talk/Text"));
            return fight.Status == FightStatus.End;
        }, 300));
        Assert.True(moved && aiSpoke);
        Assert.True(gold > battle.AttackCorps.Gold);

        // Back to the battle map with what is left of both armies; the fight cost two points.
        int playerLeft = fight.PlayerArmy.GetArmyAmount(true), aiLeft = fight.AIArmy.GetArmyAmount(true);
        GameRun.Click(Resume);
        Assert.True(GameRun.Until(() => GameRun.Find("FightRoot") == null && GameRun.Find("BattleRoot/Battle") != null, 1));
        Assert.Equal(playerLeft, player.Army);
        Assert.Equal(aiLeft, ai.Army);
        Assert.Equal(points - 2, battle.AttackCorps.ActionPoint);
    }

    [Fact]
    public void ChallengeOpensTheDuelAndTheWinnerTakesTheLosersWeapon()
    {
        Battle battle = Attack();
        General player = battle.AttackCorps.Leader.General, ai = battle.DefendCorps.Leader.General;
        // A worn-out enemy leader with a weapon worth taking.
        ai.CurrentStamina = 5;
        Equipment spear = GameData.GetEquipmentsByType(EquipmentGainMethod.City | EquipmentGainMethod.BattleField | EquipmentGainMethod.General | EquipmentGainMethod.Rand).First(e => !e.isArmor && e.IsSpecial());
        ai.GainEquipment(spear);
        Fight fight = AttackOnTheMap(battle, ai.Id);
        Begin();

        // Challenged until he takes it up.
        while (fight.Status != FightStatus.Duel)
        {
            Assert.True(fight.PlayerArmy.StrategyPoint >= 10);
            GameRun.Call("FightCommandController", "SendCommand", "1:5");
            GameRun.Call("FightCommandController", "SendStrategy", "2");
            GameRun.Wait(0.05f);
        }
        Assert.Equal(GameData.GetText(10257), GameRun.Text(Info));
        GameRun.Click(Resume);
        // The view zooms in from wide to normal, then the opening line is spoken.
        Assert.True(GameRun.Until(() => GameRun.Text("UI/Duel/LeftGeneral/Talk/Text") == GameData.GetText(10231), 15));
        Assert.InRange(Object.FindObjectsOfType<DuelController>().Single().DuelCamera.GetComponent<Camera>().fieldOfView, 59f, 61f);
        Assert.Null(GameRun.Find("FightRoot/Fight"));

        // The player strikes whenever it is his turn, the enemy answers, until one of them loses.
        ConfirmBoxController offer = null;
        Assert.True(GameRun.Until(() =>
        {
            if (GameRun.Find("UI/Duel/Skills/Attack").GetComponent<Button>().interactable)
            {
                GameRun.Call("DuelGeneralController", "PerformCommand", "1", "UI/Generals/LeftGeneral");
            }
            return (offer = Object.FindObjectsOfType<ConfirmBoxController>().FirstOrDefault()) != null;
        }, 60));
        Assert.Equal(DuelSide.Right, DuelLogic.LoseSide);
        Engine.Click(offer.transform.Find("Yes").gameObject);
        Assert.Equal(spear, player.GetWeapon());
        Assert.False(ai.GetWeapon().IsSpecial());

        // Back in the fight, which the duel has decided.
        Assert.True(GameRun.Until(() => GameRun.Find("UI/Duel") == null && GameRun.Find("FightRoot/Fight") != null, 1));
        Assert.Equal(FightStatus.End, fight.Status);
        Assert.Contains(GameRun.Text(Info), new[] { GameData.GetText(10111), GameData.GetText(10112) });
    }

    [Fact]
    public void TheAIChoosesByThePlayersGeneralAndChargesHarderWhenWornOut()
    {
        Battle battle = Attack();
        BattleArmy player = battle.AttackCorps.Leader, ai = battle.DefendCorps.Leader;
        player.General.Force = ai.General.Force = 100;

        // Storming the castle the player holds, the AI reads the player's cavalry: a mountain
        // army has few, a plain one many.
        player.Location = battle.BattleField.CastleLocation;
        Fight fight = FightLogic.CurrentFight = new Fight(ai, player);
        player.General.ArmyType = ArmyType.Mountain;
        ai.General.ArmyType = ArmyType.Plain;
        Assert.Equal(FightFormat.SwordMan, AIMethod.Fight_AI_SelectFormat());
        player.General.ArmyType = ArmyType.Plain;
        ai.General.ArmyType = ArmyType.Mountain;
        Assert.Equal(FightFormat.Gongbing, AIMethod.Fight_AI_SelectFormat());

        // In a duel, an AI general below a third of his stamina charges so hard that even his
        // lead of 25 in Force and stamina (which trades charging for fighting) leaves some of it.
        fight.PlayerArmy.GenerateUnits();
        fight.AIArmy.GenerateUnits();
        player.General.Force = 65;
        player.General.Stamina = 10;
        ai.General.Stamina = 100;
        ai.General.Intelligence = player.General.Intelligence;
        fight.PlayerArmy.Leader.Amount = 10;
        fight.AIArmy.Leader.Amount = 20;
        DuelCommand[] answers = Enumerable.Range(0, 2000).Select(i => AIMethod.Duel_Command(fight.AIArmy, fight.PlayerArmy)).ToArray();
        Assert.Contains(DuelCommand.Ctritical, answers);
    }
}
