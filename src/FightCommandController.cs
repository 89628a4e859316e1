/*
 * Runs the fight command panel, rebuilding its view from FightLogic.CurrentFight. Awake hides
 * every child, gives each unit type the Wait order and caches the strategy panel and the two
 * general portraits; Show turns the children back on and fills in both generals. Every LateUpdate
 * redraws unit counts, strategy status icons, the enable state of each unit-type/command button
 * and which strategies the player can afford. SendCommand stores an order in _currentCommands and
 * pushes it to the player's units, except Strategy, which opens the strategy panel while the fight
 * stays paused through FightScene.FightCtrl until SendStrategy resumes it. The chosen fight speed
 * is kept in GameInstance.FightSpeed and in PlayerPrefs under "FightSpeed".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using Game.Core;
using Game.Logic;
using Game.Data;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 战斗指令。
/// </summary>
public class FightCommandController : MonoBehaviour
{
    public Vector2 StrategyShowPosition = new Vector2(-295, 201);
    /// <summary>
    /// Start indexes elements 0 to 2, so at least three are needed; element i stands for speed i,
    /// and the one left non-interactable marks the current speed, so clicking it again does
    /// nothing.
    /// </summary>
    public Button[] SpeedToggles;

    /// <summary>
    /// Disabled sprite for buttons that cannot be used: no units left, retreat too early,
    /// unaffordable or blocked strategies.
    /// </summary>
    public Sprite GeryBtnBg;
    /// <summary>
    /// Disabled sprite for the command that is the current order; LateUpdate disables that button
    /// so it reads as selected.
    /// </summary>
    public Sprite SelectBtnBg;

    /// <summary>
    /// Captured in Start; SendCommand moves the strategy panel back to it each time the panel
    /// opens.
    /// </summary>
    private Vector2 StrategyOriginalPosition;

    private Transform _strategy;
    private Transform _btnStrategy;
    private Transform _generalLeft;
    private Transform _generalRight;

    /// <summary>
    /// Player's current order per unit type. LateUpdate compares against it to mark the selected
    /// button, and only SendCommand changes it.
    /// </summary>
    private Dictionary<FightUnitType, FightCommand> _currentCommands;

    void Awake()
    {
        // The children stay hidden until Show is called once the formation is confirmed.
        foreach (Transform trans in transform)
        {
            trans.gameObject.SetActive(false);
        }

        _currentCommands = new Dictionary<FightUnitType, FightCommand>();
        // Loops rely on FightUnitType values being contiguous from zhujiang to qiangbing; a
        // type added outside that range gets no default command and no button row.
        for (var type = FightUnitType.zhujiang; type <= FightUnitType.qiangbing; type++)
        {
            _currentCommands[type] = Game.FightCommand.Wait;
        }

        // The strategy panel is found under the parent, not under this object, so the child
        // hide/show loops in Awake and Show never touch it.
        _strategy = transform.parent.Find("Strategy");
        _btnStrategy = transform.Find("btnStrategy");
        _strategy.gameObject.SetActive(false); // bu xian shi 计谋界面
        // The label is text 10253 followed by the player's strategy points, so a current fight
        // must already exist when Awake runs.
        _btnStrategy.Find("Text").GetComponent<Text>().text = GameData.GetText(10253) + FightLogic.CurrentFight.PlayerArmy.StrategyPoint;

        _generalLeft = transform.Find("GeneralLeft");
        _generalRight = transform.Find("GeneralRight");
    }

    private void Start()
    {
        // A saved speed overrides GameInstance.FightSpeed; without the key the current value is
        // kept.
        if (PlayerPrefs.HasKey("FightSpeed"))
        {
            GameInstance.FightSpeed = PlayerPrefs.GetInt("FightSpeed");
        }

        SpeedToggles[0].interactable = true;
        SpeedToggles[1].interactable = true;
        SpeedToggles[2].interactable = true;

        // A value outside the three speeds falls to the default branch, which selects SPEED0 and
        // saves it; a stored 7, for example, becomes speed 0.
        switch ((FightSpeedType)(GameInstance.FightSpeed))
        {
            case FightSpeedType.SPEED0:
                SpeedToggles[0].interactable = false;
                break;
            case FightSpeedType.SPEED1:
                SpeedToggles[1].interactable = false;
                break;
            case FightSpeedType.SPEED2:
                SpeedToggles[2].interactable = false;
                break;
            default:
                ClickSpeedToggles0();
                break;
        }

        SpeedToggles[0].onClick.AddListener(ClickSpeedToggles0);
        SpeedToggles[1].onClick.AddListener(ClickSpeedToggles1);
        SpeedToggles[2].onClick.AddListener(ClickSpeedToggles2);

        _generalLeft.Find("Talk").gameObject.SetActive(false);
        _generalRight.Find("Talk").gameObject.SetActive(false);

        // Read after Awake has hidden the panel but before it is first shown.
        StrategyOriginalPosition = _strategy.localPosition;
    }

    /// <summary>
    /// 设置战斗速度图片1
    /// </summary>
    private void ClickSpeedToggles0()
    {
        SpeedToggles[0].interactable = false;
        SpeedToggles[1].interactable = true;
        SpeedToggles[2].interactable = true;
        SetFightSpeed(FightSpeedType.SPEED0);
    }

    /// <summary>
    /// 设置战斗速度图片2
    /// </summary>
    private void ClickSpeedToggles1()
    {
        SpeedToggles[0].interactable = true;
        SpeedToggles[1].interactable = false;
        SpeedToggles[2].interactable = true;
        SetFightSpeed(FightSpeedType.SPEED1);
    }

    /// <summary>
    /// 设置战斗速度图片3
    /// </summary>
    private void ClickSpeedToggles2()
    {
        SpeedToggles[0].interactable = true;
        SpeedToggles[1].interactable = true;
        SpeedToggles[2].interactable = false;
        SetFightSpeed(FightSpeedType.SPEED2);
    }

    /// <summary>
    /// 设置战斗速度
    /// </summary>
    private void SetFightSpeed(FightSpeedType fightSpeedType)
    {
        // The enum's int value is both the runtime speed and the saved value, which Start casts
        // back, so the enum numbering must stay stable.
        GameInstance.FightSpeed = (int)fightSpeedType;
        PlayerPrefs.SetInt("FightSpeed", (int)fightSpeedType);
    }

    void LateUpdate()
    {
        // Runs every frame, after all Update calls, so the panel reflects any status or unit
        // changes made during that frame.
        _refreshArmyInfo(FightLogic.CurrentFight.PlayerArmy, transform.Find("ArmyInfoLeft"));
        _refreshArmyInfo(FightLogic.CurrentFight.AIArmy, transform.Find("ArmyInfoRight"));

        var armyControl = transform.Find("ArmyControl");
        // Grid layout: ArmyControl child (type - 1), then its child (command - 1), so the
        // hierarchy order must follow the enum order of unit types and commands.
        for (var type = FightUnitType.zhujiang; type <= FightUnitType.qiangbing; type++)
        {
            var unitAmount = FightArmyLogic.GetUnitAmountByType(FightLogic.CurrentFight.PlayerArmy, type);
            for (var command = FightCommand.Wait; command <= FightCommand.Flee; command++)
            {
                // With no units of this type left, every command in its row is greyed out.
                if (unitAmount <= 0) // 判断是否还有兵种
                {
                    SetButton(armyControl.GetChild((int)type - 1).GetChild((int)command - 1).GetComponent<Button>(), false,
                              GeryBtnBg);
                }
                else
                {
                    // Only the current order is disabled, drawn with SelectBtnBg; e.g. with Wait
                    // as the order, the Wait button looks selected and the others stay clickable.
                    SetButton(armyControl.GetChild((int)type - 1).GetChild((int)command - 1).GetComponent<Button>(),
                              _currentCommands[type] != command, SelectBtnBg);
                }
            }
        }

        // The loop above has just set the retreat button from the current order; it stays enabled
        // only from turn 6.
        SetButton(armyControl.Find("General/Back").GetComponent<Button>(), armyControl.Find("General/Back").GetComponent<Button>().interactable && FightLogic.CurrentFight.Turn >= GameParams.FIGHT_FLEE_TURNS, GeryBtnBg);

        _strategy.Find("TotalPoint").GetComponent<Text>().text = GameData.GetText(10253) + FightLogic.CurrentFight.PlayerArmy.StrategyPoint;
        _btnStrategy.Find("Text").GetComponent<Text>().text = GameData.GetText(10253) + FightLogic.CurrentFight.PlayerArmy.StrategyPoint;
        
        // Each strategy's button is Panel/Skill plus its int value, relabelled every frame with
        // its description and cost.
        for (var strategy = FightStrategy.Stop; strategy <= FightStrategy.Raise; strategy++)
        {
            var skill = _strategy.Find("Panel/Skill" + (int)strategy);
            var cost = CoreMethod.Fight_GetStrategyCost(strategy);
            // Affordable when points are at least the cost; 3 points against a cost of 3 enables
            // the button.
            var interactable = FightLogic.CurrentFight.PlayerArmy.StrategyPoint >= cost;

            // LongBow is blocked inside a castle whatever the points.
            if (FightLogic.CurrentFight.InCastle && strategy == FightStrategy.LongBow)
            {
                interactable = false;
            }

            skill.Find("TextTitle").GetComponent<Text>().text = strategy.GetDescription();
            skill.Find("Text").GetComponent<Text>().text = cost.ToString();
            SetButton(skill.GetComponent<Button>(), interactable, GeryBtnBg);
        }
    }

    /// <summary>
    /// The sprite is only swapped when disabling; enabling leaves the last disabled sprite in
    /// place, which is seen again only when the button is next disabled.
    /// </summary>
    public void SetButton(Button btn, bool interactable, Sprite sprite)
    {
        btn.interactable = interactable;
        if (!interactable)
        {
            var spriteState = btn.spriteState;
            spriteState.disabledSprite = sprite;
            btn.spriteState = spriteState;
        }
    }

    /// <summary>
    /// 刷新军队信息
    /// </summary>
    private void _refreshArmyInfo(FightArmy army, Transform armyInfo)
    {
        for (var type = FightUnitType.zhujiang; type <= FightUnitType.qiangbing; type++)
        {
            // Each unit type's info row is child (type - 1), in the same order as the command
            // grid.
            var armyInfoByType = armyInfo.GetChild((int)type - 1);
            armyInfoByType.Find("Amount").GetComponent<Text>().text = FightArmyLogic.GetUnitAmountByType(army, type).ToString();

            // Each row has two status slots, so only the first two active strategies on a unit
            // type get an icon.
            var strategies = army.Strategies.Where(s => s.UnitType == type).ToArray();
            for (var i = 0; i < 2; i++)
            {
                var status = armyInfoByType.Find("Status" + (i + 1));
                if (strategies.Length > i)
                {
                    // The icon is loaded and the punch tween started only when the slot turns on,
                    // so a slot that stays visible is not re-animated every frame.
                    if (!status.gameObject.activeSelf)
                    {
                        status.gameObject.SetActive(true);
                        status.GetComponent<Image>().sprite = AlleriaUnity.Load<Sprite>("Fight/Strategy" + (int)strategies[i].Strategy);
                        iTweenHelper.PunchScale(status.gameObject, Vector3.one * 0.9f, 2.0f, 0);
                    }
                }
                else
                {
                    // Hiding also stops the tween so a later activation starts its animation
                    // fresh.
                    status.gameObject.SetActive(false);
                    iTweenHelper.StopiTween(status.gameObject);
                }
            }
        }
    }

    public void Show()
    {
        // Reveals the children hidden in Awake.
        foreach (Transform trans in transform)
        {
            trans.gameObject.SetActive(true);
        }

        var fight = FightLogic.CurrentFight;
        var playerArmy = fight.PlayerArmy;
        _generalLeft.Find("General").GetComponent<Image>().sprite = GameUI.GetGeneralImage(playerArmy.BattleArmy.General);
        _generalLeft.Find("Name").GetComponent<Text>().text = playerArmy.BattleArmy.General.Name;
        _generalLeft.Find("Force").GetComponent<Text>().text = GameData.GetText(10251) + playerArmy.BattleArmy.General.Force;
        _generalLeft.Find("Intelligence").GetComponent<Text>().text = GameData.GetText(10250) + playerArmy.BattleArmy.General.Intelligence;
        _generalLeft.Find("Loyal").GetComponent<Text>().text = GameData.GetText(10252) + playerArmy.BattleArmy.General.Loyal;

        var aiArmy = fight.AIArmy;
        _generalRight.Find("General").GetComponent<Image>().sprite = GameUI.GetGeneralImage(aiArmy.BattleArmy.General);
        _generalRight.Find("Name").GetComponent<Text>().text = aiArmy.BattleArmy.General.Name;
        // The AI side puts the value before its label text, the player side puts it after.
        _generalRight.Find("Force").GetComponent<Text>().text = aiArmy.BattleArmy.General.Force + GameData.GetText(10254);
        _generalRight.Find("Intelligence").GetComponent<Text>().text = aiArmy.BattleArmy.General.Intelligence + GameData.GetText(10255);
        // A loyalty of exactly 100 is shown as "--".
        _generalRight.Find("Loyal").GetComponent<Text>().text = (aiArmy.BattleArmy.General.Loyal == 100 ? "--" : aiArmy.BattleArmy.General.Loyal.ToString()) + GameData.GetText(10256);

        // The Raise option appears only when the player's general has intelligence of 93 or more.
        _strategy.Find("Panel/Skill" + (int)FightStrategy.Raise).gameObject.SetActive(FightLogic.CurrentFight.PlayerArmy.BattleArmy.General.Intelligence >= 93);
    }

    /// <summary>
    /// commandStr is "unitType:command" as integers, e.g. "2:3"; a non-number makes int.Parse throw
    /// and a missing colon fails on cmds[1].
    /// </summary>
    public void SendCommand(string commandStr)
    {
        var cmds = commandStr.Split(':');
        FightUnitType unitType = (FightUnitType)int.Parse(cmds[0]);
        FightCommand command = (FightCommand)int.Parse(cmds[1]);

        // Every command pauses the fight first; after an ordinary order the player continues
        // through the pause overlay.
        FightScene.FightCtrl.Pause();
        // Strategy changes no unit orders; it swaps the strategy button for the panel, reset to
        // its original position.
        if (command == FightCommand.Strategy)
        {
            _btnStrategy.gameObject.SetActive(false);
            _strategy.gameObject.SetActive(true);
            _strategy.localPosition = StrategyOriginalPosition;
        }
        else
        {
            // The order is applied to every player unit of that type and remembered for the button
            // highlight.
            foreach (var unit in FightLogic.CurrentFight.PlayerArmy.Units.Where(u => u.Type == unitType))
            {
                unit.Command = command;
            }
            _currentCommands[unitType] = command;
        }
    }

    /// <summary>
    /// strategy is the integer value of a FightStrategy, parsed the same way as SendCommand.
    /// </summary>
    public void SendStrategy(string strategy)
    {
        HideStrategy();
        // The panel is hidden before the strategy is used and the fight resumed afterwards,
        // reversing what SendCommand did for Strategy.
        FightArmyLogic.UseStrategy(FightLogic.CurrentFight.PlayerArmy, (FightStrategy)int.Parse(strategy));
        FightScene.FightCtrl.Resume();
    }

    public void HideStrategy()
    {
        _strategy.gameObject.SetActive(false);
        _btnStrategy.gameObject.SetActive(true);
    }

    /// <summary>
    /// 谈话
    /// </summary>
    public void Talk(FightSide side, string message, float delay = 0)
    {
        // The message is shown after delay seconds; with the default 0 it is scheduled rather than
        // shown inside this call.
        this.Invoke(() => _talk(side, message), delay);
    }

    /// <summary>
    /// 谈话
    /// </summary>
    private void _talk(FightSide side, string message)
    {
        // The player's side always speaks from the left portrait and the other side from the
        // right, whichever side attacks.
        var general = FightLogic.CurrentFight.PlayerSide == side ? _generalLeft : _generalRight;

        var talk = general.Find("Talk");
        talk.gameObject.SetActive(true);
        // Scale is reset to one first so ScaleFrom grows the bubble from zero to full size even
        // when a previous talk is still showing.
        talk.localScale = Vector3.one;
        iTweenHelper.ScaleFrom(talk.gameObject, Vector3.zero, 0.2f, 0, false, iTween.EaseType.easeOutCubic);
        talk.GetComponentInChildren<MessageController>().ShowMessage(message);
    }
}
