using UnityEngine;
using UnityEngine.UI;

public static partial class SceneRoster
{
    /// <summary>
    /// The order panels under palDomination: what their code reads and the placeholders lack.
    /// </summary>
    static partial void BuildOrderPanels(DominationController domination)
    {
        // The amounts panel's description, its first Text.
        domination.transform.Find("imgResourceSelect/txtDescription").GetComponent<Text>();
        // An amount's script, which finds its slider when the copy is made.
        Resources.Load<GameObject>("Main/objResourceSelect").GetComponent<ResourceSelect>();
        // The equipment panel's tabs, Blade to Armor, and its OK, with the handlers they call.
        var equipment = domination.transform.Find("imgEquipmentSelect").GetComponent<EquipmentSelectController>();
        equipment.btnTabs = Children<Button>(equipment.transform, "btnTab1", "btnTab2", "btnTab3", "btnTab4");
        equipment.btnTabs[0].onClick.AddListener(equipment.onClickTab1);
        equipment.btnTabs[1].onClick.AddListener(equipment.onClickTab2);
        equipment.btnTabs[2].onClick.AddListener(equipment.onClickTab3);
        equipment.btnTabs[3].onClick.AddListener(equipment.onClickTab4);
        equipment.btnYes = Labelled<Button>(equipment.transform, "btnYes");
        equipment.btnYes.onClick.AddListener(equipment.onSelectEquipmentOk);
    }
}
