/*
 * Refreshes the battle header on every frame after the update step, looking up each label by its
 * child name. It shows the day as day over limit, then the action points, food and gold of the
 * corps whose side has the turn.
 */
using UnityEngine;
using UnityEngine.UI;

using Game;
using Game.Logic;
using Game.Data;

public class BattleHUBController : MonoBehaviour {
  #region Unity

  private void LateUpdate() {
    BattleCorps currentCorps = BattleLogic.CurrentBattle.GetCorpsBySide(BattleLogic.GetCurrentSide());

    transform.Find("txtDate").GetComponent<Text>().text = BattleLogic.CurrentBattle.Date + "/" + GameParams.BATTLE_MAX_DAY + GameData.GetText(10197);
    transform.Find("txtAction").GetComponent<Text>().text = GameData.GetText(10198) + currentCorps.ActionPoint;
    transform.Find("txtFood").GetComponent<Text>().text = GameData.GetText(10199) + currentCorps.Food;
    transform.Find("txtGold").GetComponent<Text>().text = GameData.GetText(10200) + currentCorps.Gold;
  }


  #endregion Unity
}
