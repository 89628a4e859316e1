using Game;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneRoster
{
    static partial void BuildFight()
    {
        var root = Canvas("FightRoot").transform;
        var fight = root.Find("Fight");
        var fightCtrl = fight.gameObject.AddComponent<FightController>();
        // The formations come up once the fight has started; a pick marks the button clicked and
        // lets the choice be confirmed.
        var formats = root.Find("FightFormat");
        formats.gameObject.SetActive(false);
        for (var f = FightFormat.Snake; f <= FightFormat.Fish; f++)
        {
            var format = (int)f;
            formats.Find("Format" + format).GetComponent<Button>().onClick.AddListener(() => fightCtrl.SelectFormat(format));
        }
        fightCtrl.Confirm = formats.Find("Confirm").GetComponent<Button>();
        fightCtrl.Confirm.interactable = false;
        fightCtrl.Confirm.onClick.AddListener(fightCtrl.ConfirmFormat);
        fight.gameObject.AddComponent<GameBaseController>();

        // The field's picture sets the scale of the unit positions; the units' sounds play above them.
        var field = fight.Find("ScrollMap/Viewport/FightField");
        field.GetComponent<Image>().sprite = Resources.Load<Sprite>("Fight/fightback1");
        field.gameObject.AddComponent<AudioSource>();

        var command = fight.Find("FightCommand").gameObject.AddComponent<FightCommandController>();
        command.SpeedToggles = Children<Button>(command.transform, "Speed0", "Speed1", "Speed2");
        foreach (var general in new[] { "GeneralLeft", "GeneralRight" })
        {
            command.transform.Find(general + "/Talk/Text").GetComponent<MessageController>();
        }
        // A row per troop type, in type order; the leader's row has Back for Flee.
        foreach (var info in new[] { "ArmyInfoLeft", "ArmyInfoRight" })
        {
            Children<Transform>(command.transform.Find(info), "General", "Qibing", "Gongbing", "Qiangbing");
        }
        var control = command.transform.Find("ArmyControl");
        Children<Transform>(control.Find("General"), "Wait", "Forward", "Back");
        foreach (var row in new[] { "Qibing", "Gongbing", "Qiangbing" })
        {
            Children<Transform>(control.Find(row), "Wait", "Forward", "Flee");
        }

        // A unit's soldier count.
        Resources.Load<GameObject>("Fight/FightUnit").transform.Find("AmountBack/Text").GetComponent<Text>();
    }

    static partial void BuildDuel()
    {
        var ui = Canvas("UI").transform;
        var duel = ui.Find("Duel").gameObject.AddComponent<DuelController>();
        // The left general's commands, Attack to Surround.
        Children<Button>(duel.transform.Find("Skills"), "Attack", "Heavy", "Ctritical", "Induce", "Flee", "Surround");
        foreach (var side in new[] { DuelSide.Left, DuelSide.Right })
        {
            var panel = duel.transform.Find(side + "General").gameObject.AddComponent<DuelGeneralUIController>();
            panel.Side = side;
            panel.transform.Find("Talk/Text").GetComponent<MessageController>();
            var general = ui.Find("Generals/" + side + "General").gameObject.AddComponent<DuelGeneralController>();
            general.Side = side;
            // Each rides towards the other.
            general.transform.localPosition = new Vector3(side == DuelSide.Left ? -3 : 3, 0, 0);
            general.MoveOffset = side == DuelSide.Left ? 2.5f : -2.5f;
        }
    }
}
