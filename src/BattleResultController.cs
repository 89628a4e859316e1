/*
 * Shows the end-of-battle summary. It fills one panel for the attacker and one for the defender,
 * hides the battle commands and message strip, and points both the panel's Close button and the
 * shared confirm button at the return to the main scene.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Game;
using Game.Data;
using Game.Logic;
using Game.Core;
using System.Linq;

public class BattleResultController : MonoBehaviour
{
    void Awake()
    {
        transform.Find("Close").GetComponent<Button>().onClick.AddListener(_backToMain);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        // The panel grows from zero scale to full size over 0.6 seconds.
        iTweenHelper.ScaleFrom(gameObject, Vector3.zero, 0.6f);

        bindResult(transform.Find("Attacker"), BattleLogic.CurrentBattle.AttackCorps);

        bindResult(transform.Find("Defender"), BattleLogic.CurrentBattle.DefendCorps);

        GameBaseController.Instance.ShowBattleFinish();
        GameBaseController.Instance.P_BattleCommandController.HideAllCommands(false);
        GameBaseController.Instance.P_BattleMessageController.HideMessage();

        GameBaseController.Instance.P_BattleCommandController.GetBtnConfirm.gameObject.SetActive(true);
        // Clearing old listeners first stops earlier battle handlers on the confirm button from
        // also firing.
        GameBaseController.Instance.P_BattleCommandController.GetBtnConfirm.GetComponent<Button>().onClick.RemoveAllListeners();
        GameBaseController.Instance.P_BattleCommandController.GetBtnConfirm.GetComponent<Button>().onClick.AddListener(_backToMain);

    }

    /// <summary>
    /// The side label is the kingdom of the corps leader's general.
    /// </summary>
    private void bindResult(Transform trans, BattleCorps coprs)
    {
        trans.Find("Name").GetComponent<Text>().text = coprs.Leader.General.GetKingdom().Name;
        trans.Find("Result/Text").GetComponent<Text>().text = (BattleLogic.CurrentBattle.WinSide == coprs.Side ? GameData.GetText(10227) : GameData.GetText(10228));
        // Lost troops add up starting minus current strength for each army: 5000→3200 and
        // 2000→2000 give 1800.
        trans.Find("LoseArmy/Text").GetComponent<Text>().text = coprs.AllArmies.Sum(a => a.OriginalArmy - a.General.Army).ToString();
        trans.Find("DieGeneral/Text").GetComponent<Text>().text = coprs.AllArmies.Count(a => a.Status == ArmyStatus.Dead).ToString();
        trans.Find("CaptureGeneral/Text").GetComponent<Text>().text = coprs.AllArmies.Count(a => a.Status == ArmyStatus.Captured).ToString();
    }

    private void _backToMain()
    {
        // The status is set before the fade so the main scene knows it is coming back from a
        // battle.
        GameData.GetGamePlay().Status = GamePlayStatus.BattleToMain;
        GameUI.FadeOut("Main");
    }
}
