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

    /// <summary>
    /// Logged in, a new game as kingdom 1, an attack with gold for the arrows on a neighbouring
    /// enemy city, the two leaders set out on the battle map.
    /// </summary>
    static Battle NewBattle()
    {
        GameRun.StartLoggedIn();
        Title.GameDifficultyCaChe = GameDifficulty.NORMAL;
        GameData.StartGamePlay(GameData.GetAllScenarios().Single(s => s.Available));
        GamePlay play = GameData.GetGamePlay();
        play.StartGame(GameData.GetKingdomById(1));
        City source = play.PlayerKingdom.GetCities().First();
        Command attack = new Command(source, GameData.GetOrderById(8));
        attack.Init();
        attack.TargetCity = source.GetConnectedCities().First(c => c.KingdomId > 1);
        attack.TargetGenerals = source.GetGenerals().Take(1).ToArray();
        attack.NeedGold = 500;
        attack.Perform();
        Battle battle = BattleLogic.CurrentBattle;
        battle.AttackCorps.Leader.Location = BattleFieldLogic.GetAttackLocations(battle.BattleField, source).First();
        battle.DefendCorps.Leader.Location = battle.BattleField.DefendLocations.First(p => BattleFieldLogic.GetTerrainByPoint(battle.BattleField, p) != TerrainType.Castle);
        return battle;
    }

    /// <summary>
    /// The leaders' fight, as BattleInstance.StartFight opens it; formation 3 chosen, the fight begun.
    /// </summary>
    static Fight StartFight(Battle battle, bool begin = true)
    {
        SceneHelper.ToScene("Battle");
        GameRun.Wait(0.05f);
        Fight fight = FightLogic.CurrentFight = new Fight(battle.AttackCorps.Leader, battle.DefendCorps.Leader);
        SceneHelper.ToScene("Fight", false);
        Assert.True(GameRun.Until(() => GameRun.Find("FightRoot/FightFormat") != null, 1));
        if (begin)
        {
            GameRun.Call("FightController", "SelectFormat", "3");
            GameRun.Call("FightController", "ConfirmFormat");
            GameRun.Click(Resume);
        }
        return fight;
    }

    static Button Speed(int i) { return FightScene.CommandCtrl.SpeedToggles[i]; }

    [Fact]
    public void FightRunsFromFormationToItsEndAndTheLossesStay()
    {
        Battle battle = NewBattle();
        // The fastest speed, as Settings saves its third toggle; a leader clever enough to bomb.
        GameInstance.FightSpeed = 2;
        GameInstance.SaveSetting();
        General player = battle.AttackCorps.Leader.General, ai = battle.DefendCorps.Leader.General;
        player.Intelligence = 93;
        Fight fight = StartFight(battle, false);
        Assert.False(Speed(2).interactable);
        Assert.Equal(2, GameInstance.FightSpeed);

        GameRun.Call("FightController", "SelectFormat", "3");
        Transform units = GameRun.Find("FightRoot/Fight/ScrollMap/Viewport/FightField/palFightUnit").transform;
        Assert.Equal(fight.PlayerArmy.Units.Count, units.childCount);
        GameRun.Call("FightController", "ConfirmFormat");
        Assert.Equal(GameData.GetText(10260), GameRun.Text(Info));
        GameRun.Click(Resume);
        Assert.Equal(FightStatus.Fight, fight.Status);

        // The cavalry charges; every order pauses until Resume.
        GameRun.Call("FightCommandController", "SendCommand", "2:2");
        Assert.Equal(FightStatus.Pause, fight.Status);
        Assert.All(fight.PlayerArmy.Units.Where(u => u.Type == FightUnitType.qibing), u => Assert.Equal(FightCommand.Forward, u.Command));
        GameRun.Click(Resume);
        GameRun.Call("FightCommandController", "SendCommand", "1:5");
        Assert.NotNull(GameRun.Find("FightRoot/Fight/Strategy"));
        GameRun.Call("FightCommandController", "SendStrategy", "6");
        Assert.Equal(0, fight.PlayerArmy.StrategyPoint);
        Assert.True(GameRun.Until(() => units.Find("FightBomb") != null, 5));
        GameRun.Click("FightRoot/Fight/ScrollMap/Viewport/FightField");
        Assert.Equal(GameData.GetText(10258), GameRun.Text(Info));
        GameRun.Click(Resume);
        GameRun.Click("FightRoot/Fight/FightCommand/Speed1");
        Assert.Equal(1, PlayerPrefs.GetInt("FightSpeed"));

        int gold = battle.AttackCorps.Gold;
        bool moved = false;
        Assert.True(GameRun.Until(() => (moved |= fight.Attacker.Units.Concat(fight.Defender.Units).Any(u => u.Status == FightUnitStatus.Move)) && fight.Status == FightStatus.End, 300));
        Assert.True(gold > battle.AttackCorps.Gold);
        Assert.False(string.IsNullOrEmpty(GameRun.Text("FightRoot/Fight/FightCommand/GeneralRight/Talk/Text")));

        // Back to the battle map with what is left of both armies.
        int playerLeft = fight.PlayerArmy.GetArmyAmount(true), aiLeft = fight.AIArmy.GetArmyAmount(true);
        GameRun.Click(Resume);
        Assert.True(GameRun.Until(() => GameRun.Find("FightRoot") == null, 1));
        Assert.Equal(playerLeft, player.Army);
        Assert.Equal(aiLeft, ai.Army);
    }

    [Fact]
    public void ChallengeOpensTheDuelAndTheWinnerTakesTheLosersWeapon()
    {
        Battle battle = NewBattle();
        General player = battle.AttackCorps.Leader.General, ai = battle.DefendCorps.Leader.General;
        // A worn-out enemy with a weapon worth taking.
        ai.CurrentStamina = 5;
        Equipment spear = GameData.GetEquipmentsByType((EquipmentGainMethod)15).First(e => !e.isArmor && e.IsSpecial());
        ai.GainEquipment(spear);
        Fight fight = StartFight(battle);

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
        Assert.True(GameRun.Until(() => GameRun.Text("UI/Duel/LeftGeneral/Talk/Text") == GameData.GetText(10231), 5));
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
        Battle battle = NewBattle();
        BattleArmy player = battle.AttackCorps.Leader, ai = battle.DefendCorps.Leader;
        player.General.Force = ai.General.Force = 100;

        // Storming the castle the player holds, the AI reads the player's cavalry: a mountain
        // army has few, a plain one many.
        player.Location = battle.BattleField.CastleLocation;
        FightLogic.CurrentFight = new Fight(ai, player);
        player.General.ArmyType = ArmyType.Mountain;
        ai.General.ArmyType = ArmyType.Plain;
        Assert.Equal(FightFormat.SwordMan, AIMethod.Fight_AI_SelectFormat());
        player.General.ArmyType = ArmyType.Plain;
        ai.General.ArmyType = ArmyType.Mountain;
        Assert.Equal(FightFormat.Gongbing, AIMethod.Fight_AI_SelectFormat());

        // In a duel, an AI general below a third of his stamina charges so hard that even his
        // lead of 25 in Force and stamina (which trades charging for fighting) leaves some of it.
        Fight duel = new Fight(player, ai);
        duel.PlayerArmy.GenerateUnits();
        duel.AIArmy.GenerateUnits();
        player.General.Force = 65;
        player.General.Stamina = 10;
        ai.General.Stamina = 100;
        ai.General.Intelligence = player.General.Intelligence;
        duel.PlayerArmy.Leader.Amount = 10;
        duel.AIArmy.Leader.Amount = 20;
        DuelCommand[] answers = Enumerable.Range(0, 2000).Select(i => AIMethod.Duel_Command(duel.AIArmy, duel.PlayerArmy)).ToArray();
        Assert.Contains(DuelCommand.Ctritical, answers);
    }
}
