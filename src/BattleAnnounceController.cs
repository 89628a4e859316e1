/*
 * Shows a battle-stage banner for about one second. Each time the object is enabled, it plays its
 * AudioSource, fills its child Text according to the current battle stage and resets a timer.
 * Update advances that timer until it hides the object again.
 */
using UnityEngine;
using Game;
using Game.Data;
using Game.Core;
using Game.Logic;
using UnityEngine.UI;

public class BattleAnnounceController : MonoBehaviour
{
    float StayTime = 1;
    float stayTimeCount;

    public void OnEnable()
    {
        _showAnnounce();

    }

    // Update is called once per frame
    void Update()
    {

        stayTimeCount += Time.deltaTime;
        if (stayTimeCount > StayTime)
        {
            this.gameObject.SetActive(false);
        }
    }

    private void _showAnnounce()
    {
        GetComponent<AudioSource>().Play();
        // A stage other than these three leaves the text as it was from the previous showing.
        if (BattleLogic.CurrentBattle.CurrentStage == BattleStage.Deployment)
        {
            GetComponentInChildren<Text>().text = GameData.GetText(10140);
        }
        else if (BattleLogic.CurrentBattle.CurrentStage == BattleStage.AttackTurn)
        {
            GetComponentInChildren<Text>().text = GameData.GetText(10141);
        }
        else if (BattleLogic.CurrentBattle.CurrentStage == BattleStage.DefenceTurn)
        {
            GetComponentInChildren<Text>().text = GameData.GetText(10142);
        }
        AlleriaUnity.SetTextNewLine(GetComponentInChildren<Text>());
        stayTimeCount = 0;
    }
}
