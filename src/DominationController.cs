/*
 * Drives the step-by-step flow of issuing an order from a city. Each step of TargetCommand either
 * shows one child panel or hands over to the city map so the player can pick a target city. Panels
 * report choices through callbacks such as selectGenerals and selectEquipment, which store them in
 * the command and call NextStep. NextStep raises the step index, and _showCommandStep dispatches
 * on the new step. BackStep and a right click lower the index, and once the command reports
 * Completed it is dropped and Main.PlayMyTurn runs.
 */
using System;
using System.Linq;
using UnityEngine;
using Game;
using Game.Data;
using Game.Logic;

public class DominationController : MonoBehaviour
{
    /// <summary>
    /// City the order menu was opened for. ShowOrder sets it, and later steps use it as the source
    /// of generals and city data.
    /// </summary>
    private City _currentCity;
    private Transform _palMain;
    private Transform _imgCityData;
    private Transform _imgOrder;
    private Transform _imgGeneralList;
    private Transform _imgGeneralDetails;
    private Transform _imgResourceSelect;
    private Transform _imgKindomSelect;
    private Transform _imgEquipmentSelect;
    private Main _main;
    private ResultController _result;
    private CityDataController _cityData;
    private CitiesController _cities;
    private OrderController _order;
    private GeneralSelectController _generalList;
    private GeneralDetailsController _generalDetails;
    private ResourceSelectController _resourceSelect;
    private KingdomSelectController _kingdomSelect;
    private EquipmentSelectController _equipmentSelect;
    private AttorneyController _attorney;

    /// <summary>
    /// Command being built. It is null while the player is still choosing an order, and BackStep
    /// and Update treat null as the order-menu state.
    /// </summary>
    public Command TargetCommand { get; set; }
    /// <summary>
    /// Last step passed to _showCommandStep. selectGenerals reads it to decide which command field
    /// a pick fills.
    /// </summary>
    public CommandStep CurrentStep { get; set; }
    /// <summary>
    /// Right clicks in Update are ignored unless this is true.
    /// </summary>
    public bool Enabled { get; set; }


    // Use this for initialization
    public void Awake()
    {
        _palMain = transform.parent;
        // Child panels are found by object name. If a name does not match, Find returns null and
        // the GetComponent calls below throw.
        _imgCityData = transform.Find("imgCityData");
        _imgOrder = transform.Find("imgOrder");
        _imgGeneralList = transform.Find("imgGeneralSelect");
        _imgGeneralDetails = transform.Find("imgGeneralDetails");
        _imgResourceSelect = transform.Find("imgResourceSelect");
        _imgKindomSelect = transform.Find("imgKingdomSelect");
        _imgEquipmentSelect = transform.Find("imgEquipmentSelect");

        // Main is searched upward from this object. The result and cities controllers are searched
        // under the parent, and the attorney panel under this object's own children.
        _main = GetComponentInParent<Main>();
        _result = transform.parent.GetComponentInChildren<ResultController>();
        _cities = _palMain.GetComponentInChildren<CitiesController>();
        _cityData = _imgCityData.GetComponent<CityDataController>();
        _order = _imgOrder.GetComponent<OrderController>();
        _generalList = _imgGeneralList.GetComponent<GeneralSelectController>();
        _generalDetails = _imgGeneralDetails.GetComponent<GeneralDetailsController>();
        _resourceSelect = _imgResourceSelect.GetComponent<ResourceSelectController>();
        _kingdomSelect = _imgKindomSelect.GetComponent<KingdomSelectController>();
        _equipmentSelect = _imgEquipmentSelect.GetComponent<EquipmentSelectController>();
        _attorney = transform.GetComponentInChildren<AttorneyController>();
        // Equipment picks flow back into selectEquipment, which stores the chosen item on the
        // command and advances.
        _equipmentSelect.SelectEquipment = selectEquipment;
    }

    void Start()
    {
        // Invoke with a zero delay defers the hide until after this Start call returns. _hide then
        // deactivates this object together with all its children.
        Invoke("_hide", 0);
    }

    void Update()
    {
        // While enabled, a right click acts as a back button, with two special cases checked
        // first.
        if (Input.GetMouseButtonDown(1) && Enabled)
        {
            // Ready For Selecting City, Press Right button to move to base city selection
            if (TargetCommand != null && (OrdersType)TargetCommand.Order.Id == OrdersType.ORDER_ZHENCHA)
            {
                // For ORDER_ZHENCHA, a right click at any step goes back to picking a city on the
                // map rather than to the previous step. This includes Confirmation, because this
                // check runs first.
                Hide();
                _cities.StartSelectForCommand(TargetCommand);
                return;
            }

            // At Confirmation the right click is swallowed, since that step has already opened its
            // confirm dialog.
            if (TargetCommand != null && TargetCommand.CurrentStep == CommandStep.Confirmation)
                return;

            BackStep();
        }
    }

    public void ShowOrder(City city)
    {
        // Opening the order menu discards any command in progress.
        _currentCity = city;
        TargetCommand = null;
        _showCommandStep(CommandStep.SelectOrder);
    }

    public void Hide()
    {
        // Hides every child panel but leaves this object active and does not stop city selection
        // on the map.
        _cityData.Hide();
        _order.Hide();
        _generalDetails.Hide();
        _generalList.Hide();
        _resourceSelect.Hide();
        _kingdomSelect.Hide();
        _equipmentSelect.Hide();
        _attorney.Hide();
    }

    public void ShowInfo(City city)
    {
        gameObject.SetActive(true);
        // Sets the details panel's city and shows city data, but opens no order menu.
        _generalDetails.CityInfo = city;
        _cityData.Show(city);
    }

    void _hide()
    {
        AlleriaUnity.SetActiveWithChildren(gameObject, false);
    }


    public void NextStep()
    {
        // Completed is checked before advancing, so the step index only rises while the command
        // still has steps.
        if (!TargetCommand.Completed)
        {
            TargetCommand.CurrentStepIndex++;
            // _showCommandStep may itself call NextStep (an auto-picked leader, an empty result,
            // or a battle against a KingdomId 0 city), so several steps can pass in one call.
            _showCommandStep(TargetCommand.CurrentStep);
        }
        else
        {
            // Clearing the command before PlayMyTurn returns the controller to its no-command
            // state.
            TargetCommand = null;
            _main.PlayMyTurn();
        }
    }

    public void BackStep()
    {
        // Back to prev command step

        if (TargetCommand == null)
        {
            // With no command, the order menu handles back itself. A true return means it had
            // nothing left to undo, so the panels close and the selected city is cleared.
            if (_order.BackOrder())
            {
                Hide();
                _main.SelectCity(null);
            }
            return;
        }

        // At the first step, back leaves the command entirely and returns to the order menu for
        // the same city.
        if (TargetCommand.CurrentStepIndex <= 0)
        {
            TargetCommand = null;
            _showCommandStep(CommandStep.SelectOrder);
            return;
        }

        // Example: from index 3 the index becomes 2 and step 2 is shown again, unless step 2 is
        // SelectHandleResult or later, in which case the index returns to 3.
        TargetCommand.CurrentStepIndex--;
        // Steps at or past SelectHandleResult cannot be shown again, so the decrement is undone
        // and the command stays where it was.
        if (TargetCommand.CurrentStep >= CommandStep.SelectHandleResult)
            TargetCommand.CurrentStepIndex++;
        else
            _showCommandStep(TargetCommand.CurrentStep);
    }

    private void _showCommandStep(CommandStep step)
    {
        // The controller is activated at every step, even steps that only hand over to the map or
        // to the result dialog.
        gameObject.SetActive(true);

        // King and city leader are looked up in advance for SelectSelfLeaderForArmy. The
        // null-conditional leaves both null while no command exists, as in SelectOrder.
        var kingGeneral = TargetCommand?.CurrentCity.GetKingdom().GetKing();
        var leaderGeneral = TargetCommand?.CurrentCity.GetLeader();

        CurrentStep = step;
        switch (CurrentStep)
        {
            // Detail used to represent city information
            case CommandStep.SelectOrder:
                _generalList.Hide();
                _resourceSelect.Hide();
                _kingdomSelect.Hide();
                _equipmentSelect.Hide();
                _attorney.Hide();
                _generalDetails.CityInfo = _currentCity;
                _cityData.Show(_currentCity);
                _cities.StopSelectForCommand();

                // City data is shown for any city, but orders are offered only when the player's
                // kingdom holds it.
                if (GameData.GetGamePlay().PlayerKingdom.HasCity(_currentCity))
                {
                    _order.Show(_currentCity);
                    _updateHelp(GameData.GetText(10279));
                }
                break;

            // Self select one general
            case CommandStep.SelectSelfGeneral:
            case CommandStep.SelectSelfGenerals:
                _cityData.Hide();
                _resourceSelect.Hide();
                _generalDetails.Hide();
                _kingdomSelect.Hide();
                _equipmentSelect.Hide();
                _order.Hide();
                // The list is sorted by the order's main property, in the direction the order
                // gives.
                _generalList.OrderProperty = TargetCommand.Order.MajorProperty;
                _generalList.OrderDesc = TargetCommand.Order.MajorPropertyDesc;
                _generalList.Filter = TargetCommand.NeedGeneralFilter;
                // SelectSelfGenerals allows several picks, which land in TargetGenerals; the
                // singular step stores one pick in CurrentGeneral.
                _generalList.ShowForSelect(_currentCity.GetGenerals(), selectGenerals, step == CommandStep.SelectSelfGenerals ? GeneralSelectMode.Multiple : GeneralSelectMode.Single);
                _updateHelp(GameData.GetOrdersText(TargetCommand.Order));
                break;

            case CommandStep.SelectSelfLeaderForArmy:
                // The leader is picked without asking when the choice is clear: the only chosen
                // general, else the king if chosen, else the city leader if chosen. Example:
                // choosing {A, King} makes the king lead, while {A, B} with neither asks the
                // player.
                var found = true;
                if (TargetCommand.TargetGenerals.Length == 1)
                    TargetCommand.CurrentGeneral = TargetCommand.TargetGenerals[0];
                else if (TargetCommand.TargetGenerals.Contains(kingGeneral))
                    TargetCommand.CurrentGeneral = kingGeneral;
                else if (TargetCommand.TargetGenerals.Contains(leaderGeneral))
                    TargetCommand.CurrentGeneral = leaderGeneral;
                else
                    found = false;
                if (!found)
                {
                    _cityData.Hide();
                    _resourceSelect.Hide();
                    _generalDetails.Hide();
                    _order.DisableButtons(false);
                    _generalList.OrderProperty = TargetCommand.Order.MajorProperty;
                    _generalList.ShowForSelect(TargetCommand.TargetGenerals, selectGenerals, GeneralSelectMode.Single);
                    _updateHelp(GameData.GetText(10281));
                }
                else
                {
                    // An auto-pick skips this step's list by advancing straight away.
                    NextStep();
                }
                break;

            // Self, select one general from other city
            case CommandStep.SelectOtherGeneral:
                _cityData.Hide();
                _generalDetails.Hide();
                _order.DisableButtons(false);
                // Generals of the target city are listed by loyalty, lowest first.
                _generalList.OrderProperty = "Loyal";
                _generalList.OrderDesc = false;
                _generalList.Filter = TargetCommand.NeedGeneralFilter;
                _generalList.ShowForSelect(TargetCommand.TargetCity.GetGenerals(), selectGenerals, GeneralSelectMode.Single);
                _updateHelp(GameData.GetOrdersText(TargetCommand.Order));
                break;

            // Self select city with operative
            case CommandStep.SelectOtherCity:
            case CommandStep.SelectAttackableCity:
            case CommandStep.SelectOtherKingdomCity:
            case CommandStep.SelectOtherKingdomConnectedCity:
            case CommandStep.SelectSelfCity:
            case CommandStep.SelectSelfConnectedCity:
            case CommandStep.SelectSelfCityWithoutSelf:
                Hide();
                // City picking moves to the map controller, which receives the whole command, and
                // every panel here is hidden.
                _cities.StartSelectForCommand(TargetCommand);
                _updateHelp(String.Format(GameData.GetText(10283), TargetCommand.Order.Name));
                break;

            case CommandStep.SelectGoldFood:
            case CommandStep.SelectGold:
            case CommandStep.SelectFood:
            case CommandStep.SelectTreasure:
            case CommandStep.SelectGoldFoodTreasure:
                _generalDetails.Hide();
                _generalList.Hide();
                _order.DisableButtons(false);
                _cityData.Show(_currentCity);
                // One picker serves all five resource steps and receives the whole command.
                _resourceSelect.ShowForResource(TargetCommand);
                _updateHelp(GameData.GetText(10284));
                break;

            case CommandStep.SelectRecruiment:
                _generalDetails.Hide();
                _order.DisableButtons(false);
                _resourceSelect.ShowForRecruitment(TargetCommand);
                _updateHelp(GameData.GetText(10285));
                break;

            case CommandStep.SelectSelfGeneralWithArmy:
                _cityData.Hide();
                // All generals are listed regardless of the order's filter, sorted by force. Picks
                // made here are not stored, because selectGenerals only advances for this step.
                _generalList.Filter = GeneralFilter.All;
                _generalList.OrderProperty = "Force";
                _generalList.ShowForArmyAdjustment(_currentCity, selectGenerals);
                _updateHelp(GameData.GetText(10286));
                break;

            case CommandStep.SelectHandleResult:
                // Perform runs the command logic now; whether a dialog appears depends on the
                // result it leaves.
                CommandLogic.Perform(TargetCommand);
                var hasResult = TargetCommand.Result != null;
                // For ORDER_SEARCH, only a GeneralResource counts as a result, so any other result
                // object advances silently.
                if ((OrdersType)TargetCommand.Order.Id == OrdersType.ORDER_SEARCH)
                    hasResult = TargetCommand.Result is GeneralResource;
                if (hasResult)
                {
                    Hide();
                    // PlayMyTurn is passed to the confirm dialog as its callback.
                    _result.ShowCommandConfirm(TargetCommand, _main.PlayMyTurn);
                }
                else
                {
                    NextStep();
                }
                break;

            case CommandStep.SelectKingdom:
                _cityData.Hide();
                _generalDetails.Hide();
                _generalList.Hide();
                _order.Hide();
                _kingdomSelect.ShowForDiplomacy();
                _updateHelp(GameData.GetText(10287));
                break;

            case CommandStep.SelectAttorney:
                _cityData.Hide();
                _generalDetails.Hide();
                _generalList.Hide();
                _order.Hide();
                _attorney.Show(TargetCommand.CurrentCity);
                _updateHelp(GameData.GetText(10288));
                break;

            case CommandStep.SelectEquipment:
                _cityData.Hide();
                _generalDetails.Hide();
                _generalList.Hide();
                _order.Hide();
                _equipmentSelect.Show(EquipmentGainMethod.City, TargetCommand.TargetEquipmentType, TargetCommand.CurrentCity, TargetCommand.CurrentGeneral);
                _updateHelp(GameData.GetText(10289));
                break;

            case CommandStep.SelectStartBattle:
                _result.Hide();
                // A target city with KingdomId 0 settles the battle without opening the battle
                // scene, then advances.
                if (TargetCommand.TargetCity.KingdomId != 0)
                    _main.ShowBattleScene();
                else
                {
                    BattleLogic.FinalizeBattle(TargetCommand.Result as Battle);
                    NextStep();
                }
                break;

            case CommandStep.Confirmation:
                try
                {
                    // Prepare may throw GameException. In that case the index drops by one, so the
                    // next NextStep re-enters Confirmation, and the message appears in the help
                    // bar in black.
                    CommandLogic.Prepare(TargetCommand);
                    Hide();
                    _result.ShowCommandConfirm(TargetCommand, _main.PlayMyTurn);
                }
                catch (Game.GameException ge)
                {
                    TargetCommand.CurrentStepIndex--;
                    _updateHelp("<color=black>" + ge.Message + "</color>");
                }
                break;

            case CommandStep.Processing:
                Hide();
                _result.ShowCommandProcessing(TargetCommand);
                break;

            case CommandStep.Result:
                try
                {
                    Hide();
                    // Errors in Perform do not stop the flow: the message becomes the result
                    // description, and the result dialog is still shown.
                    CommandLogic.Perform(TargetCommand);
                    // The header is refreshed only when Perform succeeds.
                    _main.UpdateHeader();
                }
                catch (Game.GameException ge)
                {
                    TargetCommand.ResultDescription = GameUI.FormatDanger(ge.Message);
                }
                _result.ShowCommandResult(TargetCommand);
                break;

            case CommandStep.Save:
                _result.Hide();
                // The command is performed before the save panel opens. Choosing a slot calls
                // _saveGamePlay, which saves and then advances.
                CommandLogic.Perform(TargetCommand);
                var palSave = AlleriaUnity.Instantiate<GameObject>("Title/palSave", transform);
                var save = palSave.GetComponent<SaveSelectController>();
                save.TitleText.text = GameData.GetText(10290);
                save.Show(SaveSelectController.Usage.Save, _saveGamePlay);
                break;

            case CommandStep.Exit:
                _result.Hide();
                _main.ShowTitleScene();
                break;

            default:
                Debug.LogError("Unknown step: " + step);
                break;
        }
    }

    public void StartOrder(GameOrder order)
    {
        // A fresh command replaces any previous one. If Init throws GameException, no step is
        // shown and the help bar carries the message.
        TargetCommand = new Command(_currentCity, order);
        try
        {
            CommandLogic.Init(TargetCommand);
            NextStep();
        }
        catch (Game.GameException ge)
        {
            _updateHelp("<color=black>" + ge.Message + "</color>");
        }
    }

    private void _updateHelp(string message)
    {
        // Both help bars get the same text, with BackStep as their back action.
        _main.UpdateHelp(message, BackStep);
        _order.UpdateHelp(message, BackStep);
    }

    public void _saveGamePlay(int index)
    {
        // Saving happens before advancing, so the slot holds the state left by the Save step's
        // Perform.
        GameData.SaveGamePlay(index);
        NextStep();
    }

    private void selectEquipment(short id)
    {
        // The id is resolved to its equipment record and stored as the command's target.
        TargetCommand.TargetEquipment = GameData.GetEquipmentById(id);
        NextStep();
    }

    #region Generals

    private void selectGenerals(General[] generals)
    {
        // In the army-adjustment step the callback only advances, and the passed generals are
        // ignored.
        if (CurrentStep == CommandStep.SelectSelfGeneralWithArmy)
        {
            NextStep();
            return;
        }

        // A null or empty pick is ignored, and the step stays open.
        if (generals != null && generals.Length > 0)
        {
            switch (CurrentStep)
            {
                case CommandStep.SelectSelfGeneral:
                case CommandStep.SelectSelfLeaderForArmy:
                    TargetCommand.CurrentGeneral = generals[0];
                    break;

                case CommandStep.SelectOtherGeneral:
                    TargetCommand.TargetGeneral = generals[0];
                    break;

                case CommandStep.SelectSelfGenerals:
                    TargetCommand.TargetGenerals = generals;
                    break;
            }
            NextStep();
        }

    }

    public void ShowGeneralsDetail()
    {
        _generalDetails.Show();
    }

    #endregion
}
