/*
 * Shows a scrollable list of equipment the given general could take, filtered by gain method and
 * type, with four tabs that switch the type and rebuild the list. Each item button carries its id
 * in its object name. Clicking an item records the id and enables the confirm button, and
 * confirming hands the id to the SelectEquipment callback. In the Battle scene a click confirms at
 * once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Game;
using Game.Data;
using Game.Logic;
using UnityEngine.EventSystems;

/// <summary>
/// Used to handle controls event for equipment selection
/// </summary>
public class EquipmentSelectController : MonoBehaviour
{
    /// <summary>
    /// Prefix of each item button's name; the rest of the name is the item id, which
    /// _selectEquipment parses back.
    /// </summary>
    private const string EQUIPMENT_PREFIX = "equipment";

    private EquipmentGainMethod _gain;
    private EquipmentType _type;
    private City _city;
    private General _general;

    #region Controls
    public Vector2 ShowPosition = new Vector2(0, 10);
    private Vector2 OriginalPosition;
    public System.Action<short> SelectEquipment;
    public Button btnYes;
    public Button[] btnTabs;
    private GameObject[] _equipmentButtoms;
    #endregion

    /// <summary>
    /// -1 means nothing is picked, and onSelectEquipmentOk does nothing until a button click has
    /// set an id.
    /// </summary>
    private short _selectEquipmentId = -1;

    #region Initialize
    // Use this for initialization
    void Start()
    {
        OriginalPosition = transform.localPosition;
    }
    #endregion

    #region Methods

    /// <summary>
    /// Show equipments window
    /// </summary>
    /// <param name="gain">Criteria for equipment items</param>
    /// <param name="type">Equipment type</param>
    /// <param name="city">Current city to get equipments</param>
    /// <param name="general">General who will use the equipment</param>
    public void Show(EquipmentGainMethod gain, EquipmentType type, City city, General general)
    {
        // A second Show while the panel is open is ignored, keeping the earlier city, general and
        // type.
        if (gameObject.activeSelf) return;

        gameObject.SetActive(true);

        _gain = gain;
        // The list starts on the type passed in; the tabs then switch it.
        _type = type;
        _city = city;
        _general = general;

        _refreshEquipmentsList();
    }
    #endregion

    #region Callbacks

    public void onClickTab1()
    {
        _type = EquipmentType.Blade;
        _refreshEquipmentsList();

        // Refresh re-enables every tab, so disabling the clicked tab has to come after it.
        Button btn = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
        btn.interactable = false;
    }

    public void onClickTab2()
    {
        _type = EquipmentType.Sword;
        _refreshEquipmentsList();

        Button btn = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
        btn.interactable = false;
    }

    public void onClickTab3()
    {
        _type = EquipmentType.Spear;
        _refreshEquipmentsList();

        Button btn = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
        btn.interactable = false;
    }

    public void onClickTab4()
    {
        _type = EquipmentType.Armor;
        _refreshEquipmentsList();

        Button btn = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
        btn.interactable = false;
    }

    private void _refreshEquipmentsList()
    {
        _clearEquipmentButtons();
        foreach (var tab in btnTabs)
            tab.interactable = true;

        // Show equipment list
        var equipments = EquipmentLogic.GetAvailableEquipments(_gain, _type, _city, _general);
        _equipmentButtoms = new GameObject[equipments.Length];
        var content = transform.Find("Scroll View").GetComponent<ScrollRect>().content;
        for (int i = 0; i < equipments.Length; i++)
        {
            var item = equipments[i];
            // Items fill two columns at x -140 and 140, two per row, with rows 64 apart starting
            // at y 120. For example, index 3 lands at (140, 56).
            var button = AlleriaUnity.Instantiate<GameObject>("Main/btnEquipmentSelect", content.transform, new Vector2(i % 2 == 0 ? -140 : 140, 120 - i / 2 * 64), true);
            button.name = EQUIPMENT_PREFIX + item.Id;
            button.transform.Find("imgEquipment").GetComponent<Image>().sprite = GameUI.GetEquipmentImage(item);
            button.transform.Find("txtName").GetComponent<Text>().text = item.Name;
            button.transform.Find("txtProperty").GetComponent<Text>().text = _formatEquipmentProperty(item, _general);
            button.transform.Find("txtPrice").GetComponent<Text>().text = String.Format(GameData.GetText(10291), item.PlayerPrice);
            button.GetComponent<Button>().onClick.AddListener(_selectEquipment);

            // Items the general already wears cannot be clicked.
            button.GetComponent<Button>().interactable = _general.GetWeapon() != item && _general.GetArmor() != item;

            _equipmentButtoms[i] = button;
        }

        // Confirm stays off until an item in the new list is clicked.
        btnYes.interactable = false;
    }

    private string _formatEquipmentProperty(Equipment equipment, General general)
    {
        // Format equipment property, with different color if it is used
        string description = string.Empty;
        Equipment eq;

        // Armor is compared with the worn armor, and anything else with the worn weapon.
        if (equipment.Type == EquipmentType.Armor)
        {
            description = String.Format(GameData.GetText(10292), equipment.Property);
            eq = general.GetArmor();
        }
        else
        {
            description = String.Format(GameData.GetText(10293), equipment.Property);
            eq = general.GetWeapon();
        }

        if (eq == equipment)
            description += GameData.GetText(10294);
        else
        {
            // Example: property 30 against a worn 25 gives (+5), 20 gives (-5), and an equal but
            // different item gives (0).
            int diff = equipment.Property - eq.Property;
            description += diff > 0 ? "<color=black>(+" + diff + ")</color>" : "<color=black>(" + diff + ")</color>";
        }
        return description;
    }


    private void _selectEquipment()
    {
        var button = EventSystem.current.currentSelectedGameObject;
        // Example: a button named equipment12 yields id 12.
        _selectEquipmentId = Int16.Parse(button.name.Substring(EQUIPMENT_PREFIX.Length));
        btnYes.interactable = true;

        // The Battle scene has no separate confirm click.
        if (SceneManager.GetActiveScene().name.Equals("Battle"))
            onSelectEquipmentOk();
    }

    public void onSelectEquipmentOk()
    {
        if (_selectEquipmentId != -1 && SelectEquipment != null)
            SelectEquipment(_selectEquipmentId);
    }

    public void Hide()
    {
        _clearEquipmentButtons();
        gameObject.SetActive(false);
    }

    private void _clearEquipmentButtons()
    {
        if (_equipmentButtoms != null)
        {
            foreach (var button in _equipmentButtoms)
            {
                GameObject.DestroyObject(button);
            }
        }
    }

    #endregion
}
