/*
 * A static hub that finds the battle scene's UI objects once and routes battle-logic requests to
 * their controllers. InitInstance must run before anything else, because every other method
 * dereferences the transforms and controllers it caches. The methods select and center armies,
 * show messages and menus, switch to and from the separate fight scene, and resolve strategy
 * effects. Strategy resolution passes caster, strategy, damage results and callback through static
 * fields, from ShowStrategyEffect or ShowStrategyDelayEffect to the matching finalizer. The last
 * two methods convert between tile coordinates and battlefield UI positions.
 */
using System;
using System.Linq;
using Game;
using Game.Data;
using Game.Core;
using Game.Logic;
using UnityEngine;
using UnityEngine.UI;

internal static class BattleInstance
{
    /// <summary>
    /// Side of one battlefield tile in UI units, shared by both coordinate conversions at the end
    /// of the class.
    /// </summary>
    public const int BATTLEFIELD_TILE_LENGTH = 40;
    /// <summary>
    /// Cached by InitInstance and never re-resolved, so they stay bound to the scene objects found
    /// at that call.
    /// </summary>
    static Transform _battle;
    static Transform _battleAnnounce;
    static Transform _battleField;
    public static Transform BattleField { get { return _battleField; } }
    static Transform _battleCommand;
    static Transform _battleEvent;
    static Transform _battleMessage;
    static Transform _battleStrategy;
    static Transform _equipmentSelect;
    static Transform _battleResult;
    static Transform _generalSelect;
    static BattleController _battleController;
    static BattleFieldController _battleFieldController;
    static BattleCommandController _battleCommandController;
    static BattleMessageController _battleMessageController;
    static BattleEventController _battleEventController;
    static FleeCitySelectController _fleeCitySelectionController;
    static EquipmentSelectController _equipmentSelectController;
    static BattleResultController _battleResultController;
    static GeneralSelectController _generalSelectController;
    static GameBaseController _baseController;
    /// <summary>
    /// Shared strategy state, written by ShowStrategyEffect and read by _finalizeStrategyEffect.
    /// Only one strategy can be resolved at a time, because a second call overwrites these fields.
    /// </summary>
    static BattleStrategyDamage[] _stragtegyDamages;
    static bool _stragtegySuccess;
    static BattleStrategy _currentStrategy;
    static BattleArmy _currentStrategyArmy;
    static Action _currentStrategyCallback;
    /// <summary>
    /// Delayed-strategy state, set by ShowStrategyDelayEffect and read by _finalizeDelayStrategy.
    /// That path also writes _currentStrategyArmy, which the immediate-strategy path shares.
    /// </summary>
    static BattleDelayStrategy _delayStrategyDamage;
    static Action _delayStategyCallback;

    public static void InitInstance()
    {
        // GameObject.Find only finds active objects, so if the battle root is inactive or missing
        // it returns null and .transform throws. The child lookups below use Transform.Find, which
        // also finds inactive children.
        _battle = GameObject.Find("BattleRoot/Battle").transform;
        _battleField = _battle.Find("Map/Viewport/BattleField");
        _battleCommand = _battle.Find("BattleMessage/BattleCommand");
        _battleAnnounce = _battle.Find("BattleAnnounce");
        _battleEvent = _battle.Find("BattleEventResult");
        _battleMessage = _battle.Find("BattleMessage");
        _battleStrategy = _battle.Find("BattleStrategy");
        _equipmentSelect = _battle.Find("EquipmentSelect");
        _battleResult = _battle.Find("BattleResult");
        _generalSelect = _battle.Find("GeneralSelect");
        _battleController = _battle.GetComponent<BattleController>();
        _battleFieldController = _battleField.GetComponent<BattleFieldController>();
        _battleCommandController = _battleCommand.GetComponent<BattleCommandController>();
        _battleEventController = _battleEvent.GetComponent<BattleEventController>();
        _battleMessageController = _battleMessage.GetComponent<BattleMessageController>();
        // Only the controller of the flee-city panel is kept, not its transform.
        _fleeCitySelectionController = _battle.transform.Find("FleeCitySelect").GetComponent<FleeCitySelectController>();
        _equipmentSelectController = _equipmentSelect.GetComponent<EquipmentSelectController>();
        _battleResultController = _battleResult.GetComponent<BattleResultController>();
        _generalSelectController = _generalSelect.GetComponent<GeneralSelectController>();
        _baseController = _battle.GetComponent<GameBaseController>();
    }

    public static void ShowAnnounce()
    {
        _battleAnnounce.gameObject.SetActive(true);
    }

    public static void PlayMusic(bool play)
    {
        _baseController.ToggleAudio(play);
    }

    /// <summary>
    /// Silences the music and hides the battle root, then publishes the new fight through
    /// FightLogic.CurrentFight for the Fight scene. It clears any delayed strategy at the
    /// defender's tile before loading that scene. EndFight reverses the hiding and the music.
    /// </summary>
    public static void StartFight(BattleArmy attacker, BattleArmy defender)
    {
        PlayMusic(false);
        _battle.gameObject.SetActive(false);
        FightLogic.CurrentFight = new Fight(attacker, defender);
        BattleStrategyLogic.RemoveDelayStrategy(defender.Location);
        SceneHelper.ToScene("Fight", false);
    }

    /// <summary>
    /// Called when the fight scene returns. It works out which of the two fighters belongs to the
    /// player, then handles three outcomes: the player's leader fell, the AI's leader fell, or
    /// neither did.
    /// </summary>
    public static void EndFight()
    {
        _battle.gameObject.SetActive(true);
        PlayMusic(true);

        BattleArmy currentArmy = BattleLogic.GetCurrentBattleArmy();
        BattleSide playerSide = BattleLogic.CurrentBattle.PlayerSide;
        // The current army may belong to either side, and its opponent is always its TargetArmy.
        // For example, if an AI army attacked, currentArmy is the AI's, so playerArmy becomes
        // currentArmy.TargetArmy.
        BattleArmy playerArmy = currentArmy.Corps.Side == playerSide ? currentArmy : currentArmy.TargetArmy;
        BattleArmy aiArmy = currentArmy.Corps.Side == playerSide ? currentArmy.TargetArmy : currentArmy;

        // 玩家主将被俘或阵亡
        if (playerArmy.IsLeader && ((playerArmy.Status == ArmyStatus.Captured) || (playerArmy.Status == ArmyStatus.Dead)))
        {
            _battleCommandController.HideBatleCommands();
            _battleMessageController.ShowOnlyMessage(string.Format(GameData.GetText(10201), GameUI.FormatDanger(playerArmy.General.Name)));
            // If the fallen leader was the king, the player picks a new king before retreating,
            // and the retreat happens in alterKingAfterKingFailForPlayer once the choice is
            // confirmed. Any other leader makes the corps flee at once.
            if (playerArmy.General.IsKing)
            {
                _battleMessageController.ShowGeneralMessage(playerArmy, GameData.GetText(10202));
                // Generals of this corps who were captured or killed are excluded as candidates.
                // Except compares the General objects with default equality.
                var playerGenerals = playerArmy.Corps.AllArmies.Where(a =>
                    a.Status == ArmyStatus.Captured || a.Status == ArmyStatus.Dead).Select(a => a.General);
                var selectGenerals = playerArmy.General.GetKingdom().GetGenerals().Except(playerGenerals).ToArray();
                _generalSelectController.ShowForSelect(selectGenerals, alterKingAfterKingFailForPlayer, GeneralSelectMode.Single);
                _battleCommandController.HideBatleCommands();
                _battleCommandController.GetBtnConfirm.GetComponent<Button>().interactable = true;
                _battleCommandController.GetBtnConfirm.gameObject.SetActive(true);
                // The confirm button is shared with other menus, so its old listeners are cleared
                // first; without this, earlier handlers would also fire on confirm.
                _battleCommandController.GetBtnConfirm.GetComponent<Button>().onClick.RemoveAllListeners();
                _battleCommandController.GetBtnConfirm.GetComponent<Button>().onClick.AddListener(_generalSelectController.confirmSelect);
            }
            else
                playerArmy.Corps.Flee();
        }
        // AI主将被俘或阵亡，敌军全军撤退。
        else if (aiArmy.IsLeader && ((aiArmy.Status == ArmyStatus.Captured) || (aiArmy.Status == ArmyStatus.Dead)))
        {
            // 隐藏战斗菜单。
            _battleCommandController.HideAllCommands();
            // 提示玩家获取城池。
            _battleMessageController.ShowOnlyMessage(string.Format(GameData.GetText(10203), GameUI.FormatSuccess(aiArmy.General.Name)));
            // 敌军全军撤退。
            aiArmy.Corps.Flee();
        }
        else
        {
            // The attack's action-point cost is only charged on this branch. Both leader-loss
            // branches end in a retreat instead.
            BattleLogic.SpendActionPoint(GameParams.BATTLE_ATTACK_COST);

            if (aiArmy.Status == ArmyStatus.Captured)
                _battleMessageController.ShowGeneralMessage(playerArmy, string.Format(GameData.GetText(10204), GameUI.FormatSuccess(aiArmy.General.Name)));
            if (aiArmy.Status == ArmyStatus.Dead)
                _battleMessageController.ShowGeneralMessage(playerArmy, string.Format(GameData.GetText(10205), GameUI.FormatSuccess(aiArmy.General.Name)));
            if (playerArmy.Status == ArmyStatus.Captured)
            {
                _battleMessageController.ShowGeneralMessage(playerArmy, string.Format(GameData.GetText(10206), GameUI.FormatDanger(playerArmy.General.Name)));
                // After losing this army, selection and the camera move to the player's leader.
                MoveToMyLeader();
            }
            if (playerArmy.Status == ArmyStatus.Dead)
            {
                _battleMessageController.ShowGeneralMessage(playerArmy, string.Format(GameData.GetText(10207), GameUI.FormatDanger(playerArmy.General.Name)));
                MoveToMyLeader();
            }
            // 若为人工智能回合，人工智能继续其回合行为。
            if (BattleLogic.GetCurrentSide() == BattleLogic.CurrentBattle.AISide)
                _battleController.NextAIBattleArmy();
        }
    }

    public static void ShowEventResult(BattleEvent eve, string message, Action callback)
    {
        _battleEventController.Show(eve, message, callback);
    }

    public static void CenterBattleField(Point position, bool forceCenter = true)
    {
        _battleFieldController.CenterPosition(position, forceCenter);
    }

    /// <summary>
    /// Ignored while an army is moving and for armies that are not Active. The player's own armies
    /// get the deployment menu, or the general menu during turns. Selecting an enemy army only
    /// shows a message. Every call that passes the early returns ends by recording the selection in
    /// BattleLogic, even for stages with no menu.
    /// </summary>
    public static void SelectBattleArmy(BattleArmy battleArmy)
    {
        if (_battleFieldController.IsArmyMoving)
            return;
        if (battleArmy.Status != ArmyStatus.Active)
            return;
        if (battleArmy.Corps.Side == BattleLogic.CurrentBattle.PlayerSide)
        {
            switch (BattleLogic.CurrentBattle.CurrentStage)
            {
                case BattleStage.Deployment:
                    _battleCommandController.ShowForDeployment(battleArmy);
                    break;
                case BattleStage.AttackTurn:
                case BattleStage.DefenceTurn:
                    _battleFieldController.ClearSelectTileButtons();
                    // 玩家的正常回合不显示显示战斗菜单。
                    _battleCommandController.HideAllCommands();
					
					//策略延迟到回合开始
					BattleDelayStrategy delayStrategy = BattleStrategyLogic.GetDelayStrategy(battleArmy);
					// A pending delayed strategy with Stop set means this army loses its action,
					// so a warning replaces the command menu.
					if ((delayStrategy != null) && delayStrategy.Stop) {
						ShowArmyMessage(battleArmy, string.Format(GameData.GetText(10208), GameUI.FormatDanger(battleArmy.General.Name)));              
        			} else {
						_battleCommandController.ShowForGeneral(battleArmy);
					}					

                    break;
            }
        }
        else
        {
            _battleMessageController.ShowGeneralMessage(battleArmy, string.Format(GameData.GetText(10209), GameUI.FormatWarning(battleArmy.General.Name)));
            _battleCommandController.HideAllCommands();
        }
        BattleLogic.SelectBattleArmy(battleArmy);
    }

    public static void MoveToMyLeader()
    {
        ShowArmy(BattleLogic.CurrentBattle.PlayerCorps.Leader);
    }

    public static void MoveToAILeader()
    {
        ShowArmy(BattleLogic.CurrentBattle.AICorps.Leader);
    }

    public static void MoveToCurrentArmy()
    {
        ShowArmy(BattleLogic.GetCurrentBattleArmy());
    }

    public static void ShowCurrentArmy()
    {
        // Passes false so the field only recenters when CenterPosition decides it must, not
        // unconditionally.
        ShowArmy(BattleLogic.GetCurrentBattleArmy(), false);
    }

    public static void ShowArmy(BattleArmy army, bool forceCenter = true)
    {
        // Selection runs first. Its early returns for moving or inactive armies do not prevent the
        // camera from centering.
        SelectBattleArmy(army);
        _battleFieldController.CenterPosition(army.Location, forceCenter);
    }

    /// <summary>
    /// Checks action points first. For example, a cost of 5 against 3 points shows a warning and
    /// stops. It then collects enemies within cast range that the strategy can hit, places tile
    /// buttons on every in-range tile except those enemies' tiles, and marks the hittable enemies.
    /// </summary>
    public static void ShowStrategyRangeSelection()
    {
        BattleArmy battleArmy = BattleLogic.GetCurrentBattleArmy();
        BattleStrategy strategy = BattleStrategyLogic.CurrentStrategy;
        // 先检查行动力是否足够，不然就不用操作了。
        int cost = CoreMethod.Battle_GetStrategyCost(strategy);
		if (battleArmy.Corps.ActionPoint < cost)
        {
			ShowOnlyMessage(GameUI.FormatWarning(GameData.GetText(10210)));
            return;
        }
        // 确定可以对哪些武将使用
        var targets = BattleFieldLogic.GetDistanceEnemyAmies(battleArmy, battleArmy.General.Battle_GetStrategyCastRange());
        // usableTargets is a deferred query, so Count() and the foreach below each re-run
        // CheckStrategyUsable over the targets.
        var usableTargets = targets.Where(e =>
            BattleStrategyLogic.CheckStrategyUsable(battleArmy, e, strategy));
        var enemyPoints = usableTargets.Select(e => e.Location);
        var allRangePoints = battleArmy.Location.GetRangePoints(battleArmy.General.Battle_GetStrategyCastRange());
        // Contains re-enumerates enemyPoints, and through it usableTargets, for every range point;
        // ToArray fixes the result before the buttons are placed.
        var availablePoints = allRangePoints.Where(p => !enemyPoints.Contains(p)).ToArray();
        _battleFieldController.PlaceSelectTileButtons(availablePoints);
        // With no usable target, the tile buttons are still placed and only the message changes.
        if (usableTargets.Count() == 0)
        {
			ShowOnlyMessage(GameUI.FormatWarning(GameData.GetText(10211)));
        }
        else
        {
            foreach (var target in usableTargets)
                target.Marked = true;
			ShowOnlyMessage(string.Format(GameData.GetText(10212), GameUI.FormatWarning(strategy.GetDescription())));
        }
    }

    public static void ShowPath()
    {
        _battleFieldController.ShowPathForCurrentArmy(BattleLogic.GetCurrentBattleArmy());
    }

    public static void StartMove(PathSpot startSpot = null, Action callback = null)
    {
        _battleFieldController.StartMoveArmy(startSpot, callback);
    }

    public static void ShowArmyMessage(BattleArmy army, string message = "")
    {
        _battleMessageController.ShowGeneralMessage(army, message);
    }

    public static void HideArmyMessage()
    {
        _battleMessageController.HideMessage();
    }

    public static void ShowOnlyMessage(string message = "", Action callback = null, float delay = 0f)
    {
        _battleMessageController.ShowOnlyMessage(message, callback, delay);
        // Every plain message also hides the battle command menu.
        _battleCommandController.HideBatleCommands();
    }

    public static void ShowFleeCitySelect(BattleArmy army, Action<City> callback, bool BattleFinish = false)
    {
        _fleeCitySelectionController.Show(army, callback, BattleFinish);
    }

    public static void HideFleeCitySelect()
    {
        _fleeCitySelectionController.Hide();
    }

    public static void ToggleBattleStrategy(bool show)
    {
        if (show)
            _battleStrategy.GetComponent<BattleStrategyController>().Show();
        else
            _battleStrategy.GetComponent<BattleStrategyController>().Hide();
    }

    public static void ShowEquipmentSelect(General general, Action<short> selectEquipment)
    {
        // The callback is assigned before Show, so it is in place by the time the panel opens.
        _equipmentSelectController.SelectEquipment = selectEquipment;
        _equipmentSelectController.Show(EquipmentGainMethod.BattleField, EquipmentType.All, BattleLogic.CurrentBattle.TargetCity, general);
    }

    public static void HideEquipmentSelect()
    {
        _equipmentSelectController.Hide();
    }

    public static void ShowCommandConfirm(BattleArmy targetArmy = null)
    {
        _battleCommandController.ShowConfirm(BattleLogic.GetCurrentBattleArmy(), targetArmy, false);
    }

    public static void ShowCommandBack(string message)
    {
        _battleCommandController.ShowBackOnly(message);
    }

    public static void HideAllCommands()
    {
        _battleCommandController.HideAllCommands();
    }

    public static void ShowResult()
    {
        _battleResultController.Show();
    }

    public static void ShowGeneralSelect(General[] generals, Action<General[]> selectGenerals)
    {
        _generalSelectController.ShowForSelect(generals, selectGenerals, GeneralSelectMode.Single);
    }

    static void alterKingAfterKingFailForPlayer(General[] king)
    {
        // An empty selection leaves the king unchanged, but the player's corps still flees. The
        // kingdom is chosen by the player's side: attacking means SourceKingdom, defending means
        // TargetKingdom.
        if (king.Length > 0)
        {
            Kingdom kingdom = BattleLogic.CurrentBattle.PlayerSide == BattleSide.Attack
                ? BattleLogic.CurrentBattle.SourceKingdom : BattleLogic.CurrentBattle.TargetKingdom;
            KingdomLogic.AlterKing(kingdom, king[0]);
        }
        BattleLogic.CurrentBattle.PlayerCorps.Flee();
    }

    /// <summary>
    /// Stores caster, strategy and callback, then rolls for success against the caster's
    /// TargetArmy. On success it computes and applies the damages. On failure it spends the
    /// strategy's action-point cost here. Either way the view centers on Point.Center of the
    /// caster's and target's locations.
    /// </summary>
    public static void ShowStrategyEffect(BattleArmy caster, BattleStrategy strategy, Action callback)
    {
        _currentStrategyArmy = caster;
        _currentStrategy = strategy;
        _currentStrategyCallback = callback;
        _stragtegySuccess = BattleStrategyLogic.CheckStrategySuccess(_currentStrategyArmy, _currentStrategyArmy.TargetArmy, strategy);
        if (_stragtegySuccess)
        {
            _stragtegyDamages = BattleStrategyLogic.CalculateStrategyDamage(_currentStrategyArmy, _currentStrategyArmy.TargetArmy, strategy);
            BattleStrategyLogic.FinalizeStrategy(_currentStrategyArmy, _stragtegyDamages, _currentStrategy);
            // The result message and callback run once for each damage entry flagged IsMainTarget.
            // If no entry is flagged, neither runs.
            foreach (var damage in _stragtegyDamages)
                if (damage.IsMainTarget)
                    _finalizeStrategyEffect();
        }
        else
        {
			BattleLogic.SpendActionPoint(_currentStrategy.Battle_GetStrategyCost());
            _finalizeStrategyEffect();
        }
        CenterBattleField(Point.Center(caster.Location, caster.TargetArmy.Location));
    }

    /// <summary>
    /// Builds one summary line from the shared state. For example, three damage entries with
    /// ArmyReduce 100, 50 and 0 give armyReduced 150 and add the multi-target text with count 3.
    /// armyCurrent sums the current Army of every receiver. Stamina and food totals are shown
    /// against the main target's stamina and its corps' food.
    /// </summary>
    static void _finalizeStrategyEffect()
    {
        if (_stragtegySuccess)
        {
            BattleStrategyDamage mainTarget = _stragtegyDamages.Where(s => s.IsMainTarget).First();
            BattleArmy mainTargetArmy = mainTarget.Reciever;
            string textMessage = GameUI.FormatWarning(mainTargetArmy.General.Name);
            if (_stragtegyDamages.Length > 1)
                textMessage += string.Format(GameData.GetText(10213), _stragtegyDamages.Length);
            int armyReduced = _stragtegyDamages.Sum(d => d.ArmyReduce);
            int armyCurrent = _stragtegyDamages.Sum(d => d.Reciever.General.Army);
            if (armyReduced > 0)
                textMessage += string.Format(GameData.GetText(10214), GameUI.FormatDanger(armyReduced), GameUI.FormatWarning(armyCurrent));
            int staminaReduced = _stragtegyDamages.Sum(d => d.StaminaReduce);
            if (staminaReduced > 0)
                textMessage += string.Format(GameData.GetText(10215), GameUI.FormatDanger(staminaReduced), GameUI.FormatWarning(mainTargetArmy.General.CurrentStamina));
            int foodReduced = _stragtegyDamages.Sum(d => d.FoodReduce);
            if (foodReduced > 0)
                textMessage += string.Format(GameData.GetText(10216), GameUI.FormatDanger(foodReduced), GameUI.FormatWarning(mainTargetArmy.Corps.Food));
            // Betrayal text takes precedence; the stop-turn text is only added when no entry
            // betrays.
            if (_stragtegyDamages.Count(d => d.Betray) > 0)
                textMessage += GameData.GetText(10217);
            else if (_stragtegyDamages.Count(d => d.StopTurn > 0) > 0)
                textMessage += GameData.GetText(10218);
            if (mainTarget.SelfArmyReduce > 0)
            {
                // Self losses on Ambush are formatted as a success, while any other strategy
                // formats them as danger.
                if (_currentStrategy == BattleStrategy.Ambush)
                    textMessage += string.Format(GameData.GetText(10219), GameUI.FormatSuccess(mainTarget.SelfArmyReduce));
                else
                    textMessage += string.Format(GameData.GetText(10220), GameUI.FormatDanger(mainTarget.SelfArmyReduce));
            }
            // Success keeps the message up for 1.5 seconds and failure for 1 second; the stored
            // callback runs through the message controller in both cases.
            ShowOnlyMessage(string.Format(GameData.GetText(10221), GameUI.FormatSuccess(_currentStrategy.GetDescription()), textMessage), _currentStrategyCallback, 1.5f);
        }
        else
        {
            string textMessage = string.Format(GameData.GetText(10222),
                GameUI.FormatDanger(_currentStrategy.GetDescription()), GameUI.FormatWarning(_currentStrategyArmy.TargetArmy.General.Name));
            ShowOnlyMessage(textMessage, _currentStrategyCallback, 1f);
        }
    }

    /// <summary>
    /// Computes the delayed strategy's effect on the army that triggered it, stores it, and reports
    /// it immediately. The view then centers on the strategy's tile without forcing.
    /// </summary>
    public static void ShowStrategyDelayEffect(BattleArmy target, BattleDelayStrategy delayDamage, Action delayCallBack = null)
    {
        _currentStrategyArmy = target;
        BattleStrategyLogic.CalculateDelayStrategy(delayDamage, _currentStrategyArmy);
        _delayStrategyDamage = delayDamage;
        _delayStategyCallback = delayCallBack;
        _finalizeDelayStrategy();
        CenterBattleField(delayDamage.Location, false);
    }

    static void _finalizeDelayStrategy()
    {
        // Applies the stored delayed effect before reporting. The damage note appears only if
        // Damage is above zero, and the stop note only if Stop is set.
        BattleStrategyLogic.FinalizeDelayStrategy(_delayStrategyDamage, _currentStrategyArmy);
        string textMessage = GameUI.FormatWarning(_currentStrategyArmy.General.Name);
        textMessage += string.Format(GameData.GetText(10223), GameUI.FormatDanger(_delayStrategyDamage.Strategy.GetDescription()));
        if (_delayStrategyDamage.Damage > 0)
            textMessage += string.Format(GameData.GetText(10224), GameUI.FormatDanger(_delayStrategyDamage.Damage));
        if (_delayStrategyDamage.Stop)
            textMessage += GameData.GetText(10225);
        ShowOnlyMessage(textMessage, _delayStategyCallback, 1.5f);
    }

    public static Vector2 GetBattleFieldPosition(Point fieldPoint)
    {
        // Tile centers: the half tile of 20 moves to the cell center, and 640 and 400 shift the
        // origin. Y is flipped because tile rows grow downward while UI y grows upward. For
        // example, (2,3) gives x = 80 + 20 - 640 = -540 and y = 400 - 120 - 20 = 260.
        float fieldX = fieldPoint.X * BATTLEFIELD_TILE_LENGTH + 20 - 640;
        float fieldY = 400 - fieldPoint.Y * BATTLEFIELD_TILE_LENGTH - 20;
        return new Vector2(fieldX, fieldY);
    }

    /// <summary>
    /// Inverse of GetBattleFieldPosition. Example: (-540, 260)
    /// gives (100/40, 140/40), which GameMath.Int turns into cell (2,3) if it truncates.
    /// </summary>
    public static Point GetBattleFieldLocation(Vector2 fieldPoint)
    {
        return new Point(GameMath.Int((fieldPoint.x + 640) / BATTLEFIELD_TILE_LENGTH), GameMath.Int((400 - fieldPoint.y) / BATTLEFIELD_TILE_LENGTH));
    }
}
