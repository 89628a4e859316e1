/*
 * Drives the battle command bar for the army whose turn it is. A button click records the chosen
 * BattleCommand in BattleLogic.CurrentCommand, then either asks first for a path, target, city,
 * strategy or item, or goes straight to ShowConfirm. The confirm button's _confirm checks the
 * command's conditions and plays a result through BattleInstance; the callback it passes,
 * _finalizeCommand, applies the effect. The fleeing city, the chosen equipment and the acting army
 * are kept in fields between these steps, so each later step relies on an earlier one having set
 * them.
 */
using UnityEngine;
using Game;
using Game.Data;
using Game.Core;
using Game.Logic;
using UnityEngine.UI;

public class BattleCommandController : MonoBehaviour
{
    Transform _btnMove;
    Transform _btnAttack;
    Transform _btnStrategy;
    Transform _btnWait;
    Transform _btnFlee;
    Transform _btnDeployment;
    Transform _btnConfirm;
    Transform _btnBack;
    Transform _btnShop;
    Transform _btnHospital;
    Transform _btnSchool;
    Transform _setting;

    /// <summary>
    /// Set by _selectFleetCity and read when a flee is confirmed and carried out. It is never
    /// cleared, so it keeps its last value between commands.
    /// </summary>
    City _fleetCity;
    /// <summary>
    /// Set by selectEquipment. ShowConfirm, _confirm and _finalizeCommand read it for Shop.
    /// </summary>
    Equipment _equipment;
    /// <summary>
    /// Captured in _confirm so that _finalizeCommand, which runs later as a callback, acts on the
    /// army that confirmed.
    /// </summary>
    BattleArmy _currentArmy;

    float WaitShowControlBtn = -1; //这个值为负的时候代表没有等待处理的显示按键工作， 并且不处理任何事情。
    //这个值为正的时候，记录了一个时间，当这个时间超过一定的值后， 在显示按键控制。

    public Transform GetBtnConfirm
    {
        get
        {
            return _btnConfirm;
        }
    }

    /// <summary>
    /// Finds each child by name and wires its click handler. A missing child makes Find return
    /// null, and the GetComponent call that follows then throws.
    /// </summary>
    void Awake()
    {
        _btnMove = transform.Find("btnMove");
        _btnAttack = transform.Find("btnAttack");
        _btnStrategy = transform.Find("btnStrategy");
        _btnWait = transform.Find("btnWait");
        _btnFlee = transform.Find("btnFlee");
        _btnDeployment = transform.Find("btnDeployment");
        _btnConfirm = transform.Find("btnConfirm");
        _btnBack = transform.Find("btnBack");
        _btnShop = transform.Find("btnShop");
        _btnHospital = transform.Find("btnHospital");
        _btnSchool = transform.Find("btnSchool");
        _setting = transform.Find("Setting");

        _btnMove.GetComponent<Button>().onClick.AddListener(_performMoveCommand);
        _btnAttack.GetComponent<Button>().onClick.AddListener(_performAttackCommand);
        _btnStrategy.GetComponent<Button>().onClick.AddListener(_performStrategyCommand);
        _btnWait.GetComponent<Button>().onClick.AddListener(_performWaitCommand);
        _btnFlee.GetComponent<Button>().onClick.AddListener(PerformFleeCommand);
        _btnDeployment.GetComponent<Button>().onClick.AddListener(_finishDeployment);
        _btnConfirm.GetComponent<Button>().onClick.AddListener(_confirm);
        _btnBack.GetComponent<Button>().onClick.AddListener(_back);
        _btnShop.GetComponent<Button>().onClick.AddListener(_performShopCommand);
        _btnHospital.GetComponent<Button>().onClick.AddListener(_performHospitalCommand);
        _btnSchool.GetComponent<Button>().onClick.AddListener(_performSchoolCommand);
        _setting.GetComponent<Button>().onClick.AddListener(_showSetting);

    }

    /// <summary>
    /// Deployment shows only the finish-deployment button besides the message.
    /// </summary>
    internal void ShowForDeployment(BattleArmy army)
    {
        HideAllCommands();
        _btnDeployment.gameObject.SetActive(true);
        BattleInstance.ShowArmyMessage(army, GameData.GetText(10146));
    }

    /// <summary>
    /// On the player's side, the shop, hospital or school button matching the terrain appears at
    /// once. The timer started here makes Update show the move, attack, strategy, wait and flee
    /// buttons a second later. On the opponent's side, only a message is shown.
    /// </summary>
    internal void ShowForGeneral(BattleArmy army)
    {
        TerrainType terrain = BattleFieldLogic.GetTerrainByPoint(BattleLogic.CurrentBattle.BattleField, army.Location);

        HideAllCommands();

        if (BattleLogic.GetCurrentSide() == BattleLogic.CurrentBattle.PlayerSide)
        {
            _btnShop.gameObject.SetActive(terrain == TerrainType.Weapon);
            _btnHospital.gameObject.SetActive(terrain == TerrainType.Hopital);
            _btnSchool.gameObject.SetActive(terrain == TerrainType.School);

            BattleInstance.ShowArmyMessage(army, GameData.GetText(10147));
            WaitShowControlBtn = Time.time;
        }
        else
        {
            BattleInstance.ShowArmyMessage(army, GameData.GetText(10148));
        }
    }

    void ShowControlBtn()
    {
        // The side is checked again at the moment of showing. The timer is cleared in both cases,
        // so this runs once per ShowForGeneral.
        if (BattleLogic.GetCurrentSide() == BattleLogic.CurrentBattle.PlayerSide)
        {
            _btnMove.gameObject.SetActive(true);
            _btnAttack.gameObject.SetActive(true);
            _btnStrategy.gameObject.SetActive(true);
            _btnWait.gameObject.SetActive(true);
            _btnFlee.gameObject.SetActive(true);

            BattleInstance.HideArmyMessage();
        }
        WaitShowControlBtn = -1;
    }


    void Update()
    {
        if (WaitShowControlBtn > 0)
        {
            // Fires once more than one second has passed: a timer started at 12.3 shows the
            // buttons on the first frame with Time.time above 13.3.
            if (Time.time - WaitShowControlBtn > 1)
            {
                ShowControlBtn();
            }
        }

    }

    /// <summary>
    /// Always overwrites the army's TargetArmy, so a call without a target clears it. The Attack
    /// and Strategy texts read the target's general, Flee reads _fleetCity and Shop reads
    /// _equipment, so each must be set before its command reaches here.
    /// </summary>
    internal void ShowConfirm(BattleArmy currentArmy, BattleArmy tagetArmy = null, bool NoHideEquipmentSelect = false)
    {
        currentArmy.TargetArmy = tagetArmy;
        // Passing true keeps the equipment list open beside the confirm button, as selectEquipment
        // does.
        HideAllCommands(NoHideEquipmentSelect);
        _btnConfirm.GetComponent<Button>().interactable = true;
        _btnConfirm.gameObject.SetActive(true);
        _btnBack.gameObject.SetActive(true);

        // With confirm visible, back sits at x = -345. ShowBackOnly places it alone at -169.
        _btnBack.localPosition = new Vector3(-345, _btnBack.localPosition.y);

        // Cancels any pending delayed display, so the control buttons can't reappear over the
        // confirm step.
        WaitShowControlBtn = -1;

        string message = string.Empty;
        switch (BattleLogic.CurrentCommand)
        {
            case BattleCommand.Wait:
                message = GameData.GetText(10149);
                break;
            case BattleCommand.Flee:
                message = string.Format(GameData.GetText(10150), GameUI.FormatSuccess(currentArmy.IsLeader ? GameData.GetText(10151) : currentArmy.General.Name), GameUI.FormatWarning(_fleetCity.Name));
                break;
            case BattleCommand.Move:
                message = GameData.GetText(10152);
                break;
            case BattleCommand.Strategy:
                // The strategy text pairs the target's name with the current strategy's
                // description.
                message = string.Format(GameData.GetText(10153), GameUI.FormatWarning(tagetArmy.General.Name), GameUI.FormatDanger(BattleStrategyLogic.CurrentStrategy.GetDescription()));
                break;
            case BattleCommand.Attack:
                message = string.Format(GameData.GetText(10154), GameUI.FormatDanger(tagetArmy.General.Name));
                break;
            case BattleCommand.Shop:
                // The message names the item being replaced: the general's current armor for an
                // armor item, otherwise the current weapon.
                var replacedEquipment = _equipment.isArmor ? DataExtension.GetArmor(currentArmy.General) : DataExtension.GetWeapon(currentArmy.General);
                message = string.Format(GameData.GetText(10155), GameUI.FormatSuccess(_equipment.Name), GameUI.FormatWarning(replacedEquipment.Name));
                break;
            case BattleCommand.School:
                message = string.Format(GameData.GetText(10156), GameUI.FormatSuccess(currentArmy.General.Name));
                break;
            case BattleCommand.Hospital:
                message = string.Format(GameData.GetText(10157), GameUI.FormatSuccess(currentArmy.General.Name));
                break;
        }

        BattleInstance.ShowOnlyMessage(message);
    }


    /// <summary>
    /// Shows the back button alone with a prompt. The move, flee, strategy and shop commands use
    /// it, and so does attack when several enemies are adjacent, while a choice is pending.
    /// </summary>
    internal void ShowBackOnly(string messsage)
    {

        HideAllCommands();
        _btnBack.gameObject.SetActive(true);
        _btnBack.localPosition = new Vector3(-169, _btnBack.localPosition.y);
        WaitShowControlBtn = -1;

        BattleInstance.ShowOnlyMessage(messsage);

    }


    /// <summary>
    /// Closes the flee-city, equipment and strategy panels and hides every button except the
    /// settings one. It does not clear the delayed-display timer.
    /// </summary>
    internal void HideAllCommands(bool NoHideEquipmentSelect = false)
    {
        BattleInstance.HideFleeCitySelect();
        if (!NoHideEquipmentSelect)
        {
            BattleInstance.HideEquipmentSelect();
        }
        BattleInstance.ToggleBattleStrategy(false);

        _btnDeployment.gameObject.SetActive(false);
        _btnConfirm.gameObject.SetActive(false);
        _btnBack.gameObject.SetActive(false);
        _btnShop.gameObject.SetActive(false);
        _btnHospital.gameObject.SetActive(false);
        _btnSchool.gameObject.SetActive(false);

        HideBatleCommands();
    }
    public void HideBatleCommands()
    {
        _btnMove.gameObject.SetActive(false);
        _btnAttack.gameObject.SetActive(false);
        _btnStrategy.gameObject.SetActive(false);
        _btnWait.gameObject.SetActive(false);
        _btnFlee.gameObject.SetActive(false);
    }
    /// <summary>
    /// Uses the move button as the sign that the control buttons are showing, since the five are
    /// always shown and hidden together.
    /// </summary>
    public bool IsShowButton() {
        return _btnMove.gameObject.activeSelf;
    }

    private void _performWaitCommand()
    {
        BattleLogic.CurrentCommand = BattleCommand.Wait;
        ShowConfirm(BattleLogic.GetCurrentBattleArmy());
    }

    /// <summary>
    /// Used by the flee button. The public overload below also passes BattleFinish on to the city
    /// selection.
    /// </summary>
    private void PerformFleeCommand()
    {
        BattleLogic.CurrentCommand = BattleCommand.Flee;
        ShowBackOnly(GameData.GetText(10158));
        BattleInstance.ShowFleeCitySelect(BattleLogic.GetCurrentBattleArmy(), _selectFleetCity);
    }

    public void PerformFleeCommand(bool BattleFinish)
    {
        BattleLogic.CurrentCommand = BattleCommand.Flee;
        ShowBackOnly(GameData.GetText(10158));
        BattleInstance.ShowFleeCitySelect(BattleLogic.GetCurrentBattleArmy(), _selectFleetCity , BattleFinish);
    }

    private void _performMoveCommand()
    {
        BattleLogic.CurrentCommand = BattleCommand.Move;
        ShowBackOnly(GameData.GetText(10159));
        BattleInstance.ShowPath();
    }

    private void _performAttackCommand()
    {
        BattleLogic.CurrentCommand = BattleCommand.Attack;
        var currentArmy = BattleLogic.GetCurrentBattleArmy();
        // Action points are checked before looking for targets. Too few only shows a warning and
        // leaves the current buttons as they are.
        if (currentArmy.Corps.ActionPoint < GameParams.BATTLE_ATTACK_COST)
        {
            BattleInstance.ShowOnlyMessage(GameUI.FormatWarning(GameData.GetText(10160)));
            return;
        }
        var AroundEnemys = BattleFieldLogic.GetAroundEnemyAmies(currentArmy);
        // One adjacent enemy goes straight to confirmation. With several, all of them are flagged
        // Marked and only back is offered. With none, a warning is shown.
        if (AroundEnemys.Length == 1)
        {
            ShowConfirm(currentArmy, AroundEnemys[0]);
        }
        else if (AroundEnemys.Length > 1)
        {
            foreach (var enemy in AroundEnemys)
            {
                enemy.Marked = true;
            }
            ShowBackOnly(GameData.GetText(10161));
        }
        else
        {
            BattleInstance.ShowOnlyMessage(GameUI.FormatWarning(GameData.GetText(10162)));
        }
    }

    private void _performStrategyCommand()
    {
        BattleLogic.CurrentCommand = BattleCommand.Strategy;
        ShowBackOnly(GameData.GetText(10163));
        BattleInstance.ToggleBattleStrategy(true);
    }

    private void _performShopCommand()
    {
        BattleLogic.CurrentCommand = BattleCommand.Shop;
        ShowBackOnly(GameData.GetText(10164));
        BattleInstance.ShowEquipmentSelect(BattleLogic.GetCurrentBattleArmy().General, selectEquipment);
    }

    private void _performSchoolCommand()
    {
        BattleLogic.CurrentCommand = BattleCommand.School;
        ShowConfirm(BattleLogic.GetCurrentBattleArmy());
    }

    private void _performHospitalCommand()
    {
        BattleLogic.CurrentCommand = BattleCommand.Hospital;
        ShowConfirm(BattleLogic.GetCurrentBattleArmy());
    }

    /// <summary>
    /// Hides the bar first, so a command refused below (too little gold, full stamina or unsuitable
    /// intelligence) leaves no buttons showing, only the army message.
    /// </summary>
    private void _confirm()
    {
        HideAllCommands();

        _currentArmy = BattleLogic.GetCurrentBattleArmy();

        var message = string.Empty;
        switch (BattleLogic.CurrentCommand)
        {
            case BattleCommand.Wait:
                _finalizeCommand();
                break;
            case BattleCommand.Flee:
                // A leader is named by a fixed text rather than by the general's name, both here
                // and in the confirm prompt.
                message = string.Format(GameData.GetText(10165), _currentArmy.IsLeader ? GameData.GetText(10166) : _currentArmy.General.Name, _fleetCity.Name);
                BattleInstance.ShowEventResult(BattleEvent.ArmyFlee, message, _finalizeCommand);
                break;
            case BattleCommand.Move:
                // Move and Strategy hand off to BattleInstance with their own callbacks and never
                // reach _finalizeCommand.
                BattleInstance.StartMove(null, BattleInstance.MoveToCurrentArmy);
                break;
            case BattleCommand.Attack:
                message = string.Format(GameData.GetText(10167), _currentArmy.General.Name, _currentArmy.TargetArmy.General.Name);
                BattleInstance.ShowEventResult(BattleEvent.ArmyAttack, message, _finalizeCommand);
                break;
            case BattleCommand.Strategy:
                BattleInstance.ShowStrategyEffect(_currentArmy, BattleStrategyLogic.CurrentStrategy, BattleInstance.ShowCurrentArmy);
                break;
            case BattleCommand.Shop:
                // Gold is checked here and again in _finalizeCommand before it is spent.
                if (_currentArmy.Corps.Gold >= _equipment.PlayerPrice)
                {
                    message = string.Format(GameData.GetText(10168), _currentArmy.General.Name, _equipment.Name);
                    BattleInstance.ShowEventResult(BattleEvent.GetWeapon, message, _finalizeCommand);
                }
                else
                {
                    BattleInstance.ShowArmyMessage(_currentArmy, GameUI.FormatDanger(GameData.GetText(10169)));
                }
                break;
            case BattleCommand.Hospital:
                // Treatment is offered only while current stamina is below its maximum.
                if (_currentArmy.General.CurrentStamina < _currentArmy.General.Stamina)
                {
                    message = string.Format(GameData.GetText(10170), _currentArmy.General.Name);
                    BattleInstance.ShowEventResult(BattleEvent.Cure, message, _finalizeCommand);
                }
                else
                {
                    BattleInstance.ShowArmyMessage(_currentArmy, GameUI.FormatDanger(GameData.GetText(10171)));
                }
                break;
            case BattleCommand.School:
                // Both bounds are checked in order. Intelligence at or above
                // GENERAL_CANSTUDY_INTELLIGENCE is refused first, then anything below 60 is
                // refused with a different message. Only values in between lead to study.
                if (_currentArmy.General.Intelligence >= GameParams.GENERAL_CANSTUDY_INTELLIGENCE)
                {
                    BattleInstance.ShowArmyMessage(_currentArmy, GameUI.FormatDanger(GameData.GetText(10172)));
                }
                else if (_currentArmy.General.Intelligence < 60)
                {
                    BattleInstance.ShowArmyMessage(_currentArmy, GameUI.FormatDanger(GameData.GetText(10173)));
                }
                else
                {
                    message = string.Format(GameData.GetText(10174), _currentArmy.General.Name);
                    BattleInstance.ShowEventResult(BattleEvent.Study, message, _finalizeCommand);
                }
                break;
        }
    }

    private void _back()
    {
        BattleInstance.SelectBattleArmy(BattleLogic.GetCurrentBattleArmy());
    }

    /// <summary>
    /// Ends deployment by moving the battle straight to the attack turn.
    /// </summary>
    private void _finishDeployment()
    {
        BattleLogic.CurrentBattle.CurrentStage = BattleStage.AttackTurn;
    }

    private void _selectFleetCity(City city)
    {
        //如果选中的City是空的，那么就代表是一个错误信息
        if (city != null)
        {
            _fleetCity = city;
            ShowConfirm(BattleLogic.GetCurrentBattleArmy());
        }
        else
        {
            BattleInstance.ShowOnlyMessage(GameUI.FormatDanger(GameData.GetText(10175)));
        }
    }

    /// <summary>
    /// If the lookup gives null, nothing further is shown.
    /// </summary>
    private void selectEquipment(short id)
    {
        _equipment = GameData.GetEquipmentById(id);
        if (_equipment != null)
        {
            ShowConfirm(BattleLogic.GetCurrentBattleArmy(), null, true);
        }

    }

    /// <summary>
    /// Called directly for Wait, and passed to ShowEventResult as the callback for Flee, Attack,
    /// Shop, Hospital and School. It applies each command's effect using _currentArmy and the
    /// stored city or item.
    /// </summary>
    private void _finalizeCommand()
    {
        switch (BattleLogic.CurrentCommand)
        {
            case BattleCommand.Wait:
                BattleLogic.NextStage();
                break;
            case BattleCommand.Flee:
                // A fleeing leader takes the whole corps to the city. Any other general leaves
                // alone, and MoveToMyLeader follows.
                if (_currentArmy.IsLeader)
                {
                    _currentArmy.Corps.Flee(_fleetCity);
                    BattleInstance.ShowOnlyMessage(GameUI.FormatDanger(GameData.GetText(10176)));

                }
                else
                {
                    _currentArmy.Flee(_fleetCity);
                    BattleInstance.MoveToMyLeader();
                }
                break;
            case BattleCommand.Attack:
                // Reselects the acting army before the fight starts.
                _back();
                BattleInstance.StartFight(_currentArmy, _currentArmy.TargetArmy);
                break;
            case BattleCommand.Shop:
                if (_currentArmy.Corps.Gold >= _equipment.PlayerPrice)
                {
                    _currentArmy.Corps.Gold -= _equipment.PlayerPrice;
                    GeneralLogic.GainEquipment(_currentArmy.General, _equipment);
                    BattleInstance.ShowArmyMessage(_currentArmy, string.Format(GameData.GetText(10177), GameUI.FormatSuccess(_equipment.Name)));
                }
                break;
            case BattleCommand.Hospital:
                // The message reports the amount returned by Cure here and by General_DeepStudy
                // below.
                var addedStamina = GeneralLogic.Cure(_currentArmy.General, false);
                BattleInstance.ShowArmyMessage(_currentArmy, string.Format(GameData.GetText(10178), GameUI.FormatSuccess(addedStamina)));
                break;
            case BattleCommand.School:
                var addedIntelligence = CoreMethod.General_DeepStudy(_currentArmy.General);
                BattleInstance.ShowArmyMessage(_currentArmy, string.Format(GameData.GetText(10179), GameUI.FormatSuccess(addedIntelligence)));
                break;
        }
    }

    private void _showSetting()
    {
        GameUI.ShowSetting();
    }

    /// <summary>
    /// Drops a pending delayed display, so re-enabling the bar does not show the control buttons
    /// from an old timer.
    /// </summary>
    void OnDisable()
    {
        WaitShowControlBtn = -1;
    }


}
