/*
 * Shows the strategies the current army's general can use and handles a click on one of them. Each
 * child button's name is "Strategy" followed by the integer value of a BattleStrategy, and that
 * number connects a button to its enum value. Ambush is checked at once against the player's own
 * army. Every other strategy moves on to range selection.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using EventSystem = UnityEngine.EventSystems.EventSystem;
using Game.Logic;
using Game.Core;
using Game;

public class BattleStrategyController : MonoBehaviour
{
    public Vector2 DisplayPostion;
    private const string NAME_PREFIX = "Strategy";

    void Awake()
    {
        gameObject.SetActive(false);

        // Every direct child must have a Button, and all of them share one handler.
        foreach (Transform child in transform)
        {
            child.GetComponent<Button>().onClick.AddListener(_useStrategy);
        }
    }

    public void Show()
    {
        GameUI.MoveIn(gameObject, DisplayPostion, Vector2.down);

        BattleArmy currentArmy = BattleLogic.GetCurrentBattleArmy();
        BattleStrategy[] strategies = CoreMethod.Battle_GetStrategiesByGeneral(currentArmy.General);

        foreach (Transform child in transform)
        {
            // A child named "Strategy3" maps to (BattleStrategy)3; a name without a number after
            // the prefix makes int.Parse throw.
            BattleStrategy strategy = (BattleStrategy)int.Parse(child.name.Substring(NAME_PREFIX.Length));
            child.gameObject.SetActive(strategies.Contains(strategy));
        }
    }

    public void Hide()
    {
        GameUI.MoveOut(gameObject, Vector2.up, true);
    }

    private void _useStrategy()
    {
        gameObject.SetActive(false);

        // The clicked button is taken from the EventSystem's current selection, because the shared
        // handler receives no sender.
        BattleStrategy strategy = (BattleStrategy)int.Parse(EventSystem.current.currentSelectedGameObject.name.Substring(NAME_PREFIX.Length));
        BattleStrategyLogic.CurrentStrategy = strategy;

        // Ambush targets the acting army itself, so it skips range selection and goes to
        // confirmation or a warning.
        if (strategy == BattleStrategy.Ambush)
        {
            BattleArmy playerArmy = BattleLogic.GetCurrentBattleArmy();
            if (BattleStrategyLogic.CheckStrategyUsable(playerArmy, playerArmy, strategy))
            {
                BattleInstance.ShowCommandConfirm(playerArmy);
                return;
            }
            else
            {
                BattleInstance.ShowOnlyMessage(GameUI.FormatWarning(GameData.GetText(10229)));
                return;
            }
        }

        BattleInstance.ShowStrategyRangeSelection();
    }
}
