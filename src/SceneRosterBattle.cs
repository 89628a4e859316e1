using System;
using System.Linq;
using Game;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneRoster
{
    /// <summary>
    /// The battle map: "BattleRoot/Battle" with the panels BattleInstance finds by path. The popups
    /// that hide themselves in Awake start active; the result and successor panels start hidden.
    /// </summary>
    static partial void BuildBattle()
    {
        var battle = Canvas("BattleRoot").transform.Find("Battle");
        battle.GetComponent<BattleController>();
        var baseController = battle.GetComponent<GameBaseController>();
        battle.Find("Map/Viewport/BattleField").GetComponent<BattleFieldController>();
        var message = battle.Find("BattleMessage").GetComponent<BattleMessageController>();
        message.transform.Find("txtMessage").GetComponent<MessageController>();
        var command = message.transform.Find("BattleCommand").GetComponent<BattleCommandController>();
        battle.Find("BattleAnnounce/Text").GetComponent<Text>();
        battle.Find("BattleAnnounce").GetComponent<BattleAnnounceController>();
        battle.Find("BattleEventResult").GetComponent<BattleEventController>();
        var strategy = battle.Find("BattleStrategy");
        // One button per strategy value except None, named by its number, so a value of 3 is
        // looked up as Strategy3. A new enum value needs a matching child, or Find gives null and
        // GetComponent throws.
        foreach (BattleStrategy s in Enum.GetValues(typeof(BattleStrategy)))
        {
            if (s != BattleStrategy.None) { strategy.Find("Strategy" + (int)s).GetComponent<Button>(); }
        }
        strategy.GetComponent<BattleStrategyController>();
        var equipment = battle.Find("EquipmentSelect").GetComponent<EquipmentSelectController>();
        // The tabs are passed in order, so btnTabs[0] is btnTab1.
        equipment.btnTabs = Children<Button>(equipment.transform, "btnTab1", "btnTab2", "btnTab3", "btnTab4");
        battle.Find("BattleResult").GetComponent<BattleResultController>().gameObject.SetActive(false);
        battle.Find("GeneralSelect").GetComponent<GeneralSelectController>().gameObject.SetActive(false);
        var flee = battle.Find("FleeCitySelect").GetComponent<FleeCitySelectController>();
        var heroInfo = battle.Find("BattleHeroInfo").GetComponent<BattleHeroInfoPanel>();
        message.BattleHeroInfo = heroInfo;
        battle.Find("BattleHUB").GetComponent<BattleHUBController>();
        // These are the same instances found above, so the base controller and the message
        // controller hold one shared hero info panel.
        baseController.P_BattleMiniMap = battle.Find("BattleMiniMap").GetComponent<BattleMiniMap>();
        baseController.P_BattleHeroInfoPanel = heroInfo;
        baseController.P_BattleCommandController = command;
        baseController.P_BattleMessageController = message;
        baseController.P_FleeCitySelectController = flee;
    }
}
