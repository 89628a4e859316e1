/*
 * Shows a scrolling list of generals for the player to pick from. For a city, it instead spreads
 * the city's reserve troops across its generals with sliders. A caller passes generals and a
 * callback to ShowForSelect, or to ShowForArmyAdjustment, which sets the city first. The list is
 * filtered by Filter, sorted by OrderProperty and OrderDesc, and drawn as one button per general.
 * Clicks record general ids in _selectGeneralIds, and confirmSelect turns them back into generals,
 * hides the panel and hands them to the callback. Outside the "Battle" scene the panel starts
 * hidden until a show call.
 */
using Game;
using Game.Data;
using Game.Logic;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class GeneralSelectController : MonoBehaviour
{
    public Vector2 ShowPosition = new Vector2(0, 10);
    /// <summary>
    /// Position of the first row; each later row sits ITEM_HEIGHT lower.
    /// </summary>
    private Vector2 _topPoint = new Vector2(0, -80);
    private Vector2 OriginalPosition;

    public bool OrderDesc = false;
    public GeneralFilter Filter;
    /// <summary>
    /// Name of the General property to sort by; _orderGeneras matches it exactly, so any other
    /// string leaves the filtered order unchanged.
    /// </summary>
    public string OrderProperty = "Loyal";

    private const string GENERAL_PREFIX = "general";
    private GeneralSelectMode _selectMode = GeneralSelectMode.Single;
    /// <summary>
    /// Set only by ShowForArmyAdjustment, and it must be set before any slider change reaches
    /// _changeGeneralArmy.
    /// </summary>
    private City _currentCity = null;
    private General[] _displayGenerals = null;
    private GameObject[] _btnGenerals = null;
    private Action<General[]> _onSelect = null;
    /// <summary>
    /// Used both for the paging checks and as the cap on ids picked in Multiple mode.
    /// </summary>
    private const int PAGE_SIZE = 10;
    private const float ITEM_HEIGHT = 140;
    private int _pageIndex = 0;
    private Transform _prev;
    private Transform _next;
    private Transform _confirm;
    private Transform _imgRedif;
    /// <summary>
    /// Ids in click order; recreated empty on every show, so picks never carry over between shows.
    /// </summary>
    private List<short> _selectGeneralIds;

    void Awake()
    {
        Filter = GeneralFilter.All;
        _selectMode = GeneralSelectMode.Single;
        _prev = transform.Find("Prev");
        _next = transform.Find("Next");
        _confirm = transform.Find("imgControl/ButtonYes");
        _prev.GetComponent<Button>().onClick.AddListener(prevPage);
        _next.GetComponent<Button>().onClick.AddListener(nextPage);
        _confirm.GetComponent<Button>().onClick.AddListener(confirmSelect);
        _imgRedif = transform.Find("imgRedif");

        // Outside the battle scene the panel hides at wake and appears only through a show call;
        // in battle it stays as placed.
        if (!IsBattleMenu())
        {
            gameObject.SetActive(false);
        }
    }

    void Start()
    {
        OriginalPosition = transform.localPosition;

        // Outside battle, the shared controller's battle commands are hidden once the panel
        // starts, when that controller exists.
        if (!IsBattleMenu() && GameBaseController.Instance != null && GameBaseController.Instance.P_BattleCommandController != null)
        {
            GameBaseController.Instance.P_BattleCommandController.HideBatleCommands();
        }
    }

    public void ShowForSelect(General[] generals, Action<General[]> onSelect, GeneralSelectMode mode = GeneralSelectMode.Single)
    {
        // An empty or null list skips the panel: the callback at once gets an empty array and
        // nothing is shown.
        if (generals == null || generals.Length == 0)
        {
            if (onSelect != null)
                onSelect(new General[0]);
            return;
        }
        if(IsBattleMenu())
        {
            // In battle the panel is re-centred on its anchor before being shown.
            gameObject.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
        }
        gameObject.SetActive(true);
        _selectMode = mode;
        _onSelect = onSelect;
        _selectGeneralIds = new List<short>();
        // Filtering runs before sorting, so _orderGeneras only orders generals that will be shown.
        _displayGenerals = GeneralLogic.FilterGenerals(generals, Filter);
        _orderGeneras();

        _pageIndex = 0;
        var isArmyAdust = _selectMode == GeneralSelectMode.ArmyAdjust;
        // The reserve-troops banner shows only in ArmyAdjust mode, where it is filled from
        // _currentCity.
        _imgRedif.gameObject.SetActive(isArmyAdust);
        if (isArmyAdust)
            _updateRedif();
        _addGeneralButtons();
    }

    /// <summary>
    /// Sets the city first, so the banner and the slider callback can read its reserve.
    /// </summary>
    public void ShowForArmyAdjustment(City city, Action<General[]> onSelect)
    {
        _currentCity = city;
        ShowForSelect(_currentCity.GetGenerals(), onSelect, GeneralSelectMode.ArmyAdjust);
    }

    /// <summary>
    /// Hides without calling the callback, so a panel closed this way reports nothing.
    /// </summary>
    public void Hide()
    {
        _clearAllButtons();
        gameObject.SetActive(false);
    }
    #region private functions

    private void _addGeneralButtons()
    {
        _clearAllButtons();
        var isArmyAdjust = _selectMode == GeneralSelectMode.ArmyAdjust;
        // Every general in _displayGenerals gets a button, stacked down from _topPoint; e.g. the
        // third (loop 2) is placed at y = -80 - 2 * 140 = -360.
        var pageGenerals = _displayGenerals;
        _btnGenerals = new GameObject[pageGenerals.Length];
        var content = transform.Find("Scroll View").GetComponent<ScrollRect>().content;
        for (var loop = 0; loop < pageGenerals.Length; loop++)
        {
            var g = pageGenerals[loop];
            var button = AlleriaUnity.Instantiate<GameObject>("Main/btnGeneral", content, new Vector2(_topPoint.x, _topPoint.y - ITEM_HEIGHT * (loop)), true);
            var imgGeneralFace = button.transform.Find("Face").gameObject;
            // The button and its face image carry the same "general"+Id name, which _selectGeneral
            // and showGeneralDetail parse back into the id.
            button.name = GENERAL_PREFIX + pageGenerals[loop].Id;
            imgGeneralFace.name = GENERAL_PREFIX + pageGenerals[loop].Id;
            imgGeneralFace.GetComponent<Image>().sprite = GameUI.GetGeneralImage(g);
            button.transform.Find("txtName").GetComponent<Text>().text = "<color=black>" + g.Name + "</color>";
            button.transform.Find("txtLevel").GetComponent<Text>().text = "Lv." + g.Level.ToString();
            button.transform.Find("txtStamina").GetComponent<Text>().text = GameUI.FormatStamina(g.CurrentStamina, g.Stamina);
            button.transform.Find("txtForce").GetComponent<Text>().text = GameUI.FormatProperty(g.Force);
            button.transform.Find("txtIntelligence").GetComponent<Text>().text = GameUI.FormatProperty(g.Intelligence);
            button.transform.Find("txtMorality").GetComponent<Text>().text = GameUI.FormatProperty(g.Morality);
            // A loyalty of exactly 100 is shown as "--" instead of a number.
            button.transform.Find("txtLoyal").GetComponent<Text>().text = g.Loyal == 100 ? "--" : GameUI.FormatProperty(g.Loyal);
            button.transform.Find("txtArmy").GetComponent<Text>().text = g.Army.ToString();
            button.transform.Find("txtAramyType").GetComponent<Text>().text = g.ArmyType.GetDescription();
            imgGeneralFace.GetComponent<Button>().onClick.AddListener(showGeneralDetail);
            button.GetComponent<Button>().onClick.AddListener(_selectGeneral);
            // Multiple mode re-marks ids already picked when buttons are rebuilt; Single mode
            // starts every button unmarked.
            if (_selectMode == GeneralSelectMode.Multiple)
            {
                _markButtonSelected(button, _selectGeneralIds.Contains(g.Id));
            }
            else
            {
                _markButtonSelected(button, false);
            }
            // In ArmyAdjust the rows are not clickable, and the army count is edited through the
            // slider instead of shown as text.
            button.transform.Find("txtArmy").gameObject.SetActive(!isArmyAdjust);
            button.GetComponent<Button>().interactable = !isArmyAdjust;
            button.transform.Find("sliderInt").gameObject.SetActive(isArmyAdjust);
            if (isArmyAdjust)
            {
                var slider = button.transform.Find("sliderInt").GetComponent<SliderBar>();
                // The slider moves in GENERAL_UNIT_AMOUNT steps between 0 and GENERAL_MAX_ARMY and
                // starts at the general's army. It keeps the general in Data so _changeGeneralArmy
                // can write the accepted value back.
                slider.Step = GameParams.GENERAL_UNIT_AMOUNT;
                slider.MaxValue = GameParams.GENERAL_MAX_ARMY;
                slider.CurrentValue = g.Army;
                slider.MinValue = 0;
                slider.ValueChange = _changeGeneralArmy;
                slider.Data = g;
                // The IOS_CHECK login type swaps the slider background sprite; NORMAL keeps the
                // prefab's.
                switch ((LoginImageType)Game.GameData.entryResult.loginkv)
                {
                    case LoginImageType.NORMAL:// 正常
                        break;
                    case LoginImageType.IOS_CHECK:// 审核包
                        var imageSliderBg = slider.transform.Find("ImageSliderBg").GetComponent<Image>();
                        imageSliderBg.sprite = AlleriaUnity.Load<Sprite>("Common/bg_cell_normal_2");
                        break;
                }
            }
            _btnGenerals[loop] = button;
        }

        // Single and Multiple need at least one pick to confirm. ArmyAdjust can always confirm,
        // and since its rows can't be clicked, the callback then receives an empty array.
        if (_selectMode == GeneralSelectMode.Multiple || _selectMode == GeneralSelectMode.Single)
        {
            _confirm.GetComponent<Button>().interactable = _selectGeneralIds.Count > 0;
        }
        else
        {
            _confirm.GetComponent<Button>().interactable = true;
        }

        _prev.GetComponent<Button>().interactable = _pageIndex > 0;
        // Next stays enabled while rows remain past the current page. With 25 generals it is on at
        // pages 0 and 1 and off at page 2, since 3 * 10 = 30 is not below 25.
        _next.GetComponent<Button>().interactable = (_pageIndex + 1) * PAGE_SIZE < _displayGenerals.Length;
    }

    /// <summary>
    /// Page changes rebuild all buttons; Multiple picks survive because they live in
    /// _selectGeneralIds.
    /// </summary>
    private void prevPage()
    {
        _pageIndex--;
        _addGeneralButtons();
    }

    private void nextPage()
    {
        _pageIndex++;
        _addGeneralButtons();
    }

    public void confirmSelect()
    {
        // Ids are turned back into generals in the order they were selected. The panel hides
        // first, so a next step may show it again.
        var generals = _selectGeneralIds.Select(GameData.GetGeneralById).ToArray();
        Hide();
        if (_onSelect != null)
            _onSelect(generals);
    }

    private void _clearAllButtons()
    {
        // A null array means no buttons were ever built; the array is kept after destroying, and
        // the next build replaces it.
        for (var loop = 0; _btnGenerals != null && loop < _btnGenerals.Length; loop++)
        {
            GameObject.DestroyObject(_btnGenerals[loop]);
        }
    }

    private void _selectGeneral()
    {
        // The clicked button is read from the event system, and its id comes from the digits after
        // the "general" prefix.
        var button = EventSystem.current.currentSelectedGameObject;
        var id = Int16.Parse(button.name.Substring(GENERAL_PREFIX.Length));
        if (_selectMode == GeneralSelectMode.Multiple)
        {
            // Multiple mode toggles the id. A new pick is ignored once PAGE_SIZE (10) ids are
            // held, so an eleventh click leaves its button unmarked.
            if (_selectGeneralIds.Contains(id))
            {
                _selectGeneralIds.Remove(id);
            }
            else if (_selectGeneralIds.Count < PAGE_SIZE)
            {
                _selectGeneralIds.Add(id);
            }
            _markButtonSelected(button, _selectGeneralIds.Contains(id));
            _confirm.GetComponent<Button>().interactable = _selectGeneralIds.Count > 0;
        }
        else if (_selectMode == GeneralSelectMode.Single)
        {
            // Single mode unmarks every button, marks the clicked one and keeps only its id.
            foreach (var btn in _btnGenerals)
            {
                _markButtonSelected(btn, false);
            }
            _markButtonSelected(button, true);
            _selectGeneralIds.Clear();
            _selectGeneralIds.Add(id);
            _confirm.GetComponent<Button>().interactable = _selectGeneralIds.Count > 0;
        }
    }

    private void showGeneralDetail()
    {
        // The face image's name carries the id, so the detail view opens for that row's general.
        var button = EventSystem.current.currentSelectedGameObject;
        var id = Int16.Parse(button.name.Substring(GENERAL_PREFIX.Length));
        var general = GameData.GetGeneralById(id);

        GameUI.ShowGeneralDetail(general);
    }

    private void _markButtonSelected(GameObject button, bool select)
    {
        button.transform.Find("imgSelected").gameObject.SetActive(select);
    }

    private void _updateRedif()
    {
        if (_currentCity != null)
        {
            // Text 10306 is used as the format string, filled with the city's reserve count.
            _imgRedif.Find("txtRedif").GetComponent<Text>().text = string.Format(GameData.GetText(10306), _currentCity.Redif);
        }
    }

    /// <summary>
    /// Slider callback that moves troops between the city's reserve (Redif) and the general, and
    /// returns the value the slider should show. Lowering an army gives troops back, since delta is
    /// negative. Raising past the reserve grants only what is left: with Redif 50, moving from 100
    /// to 200 gives delta 100, so the army becomes 150, Redif becomes 0 and 150 is returned. With
    /// Redif 0 the old value is kept.
    /// </summary>
    private int _changeGeneralArmy(SliderBar source, int oldValue, int newValue)
    {
        var delta = newValue - oldValue;
        if (_currentCity.Redif - delta >= 0)
        {
            _currentCity.Redif = _currentCity.Redif - delta;
            (source.Data as General).Army = newValue;
            _updateRedif();
            return newValue;
        }
        if (_currentCity.Redif > 0)
        {
            var oldResult = oldValue + _currentCity.Redif;
            (source.Data as General).Army = oldResult;
            _currentCity.Redif = 0;
            _updateRedif();
            return oldResult;
        }
        return oldValue;
    }

    /// <summary>
    /// Sorts _displayGenerals by the property named in OrderProperty, descending when OrderDesc is
    /// set. LINQ's OrderBy is stable, so ties keep the filtered order, and at most one name matches
    /// per call.
    /// </summary>
    private void _orderGeneras()
    {
        if (_displayGenerals == null) return;
        bool isOrderDesc = OrderDesc;

        if (OrderProperty == "Force")
        {
            _displayGenerals =
                isOrderDesc
                    ? _displayGenerals.OrderByDescending(g => g.Force).ToArray()
                    : _displayGenerals.OrderBy(g => g.Force).ToArray();
        }
        if (OrderProperty == "Intelligence")
        {
            _displayGenerals =
                isOrderDesc
                    ? _displayGenerals.OrderByDescending(g => g.Intelligence).ToArray()
                    : _displayGenerals.OrderBy(g => g.Intelligence).ToArray();
        }
        if (OrderProperty == "Morality")
        {
            _displayGenerals = isOrderDesc ? _displayGenerals.OrderByDescending(g => g.Morality).ToArray() : _displayGenerals.OrderBy(g => g.Morality).ToArray();
        }
        if (OrderProperty == "Loyal")
        {
            _displayGenerals = isOrderDesc ? _displayGenerals.OrderByDescending(g => g.Loyal).ToArray() : _displayGenerals.OrderBy(g => g.Loyal).ToArray();
        }
        if (OrderProperty == "Level")
        {
            _displayGenerals = isOrderDesc ? _displayGenerals.OrderByDescending(g => g.Level).ToArray() : _displayGenerals.OrderBy(g => g.Level).ToArray();
        }
        if (OrderProperty == "Army")
        {
            _displayGenerals = isOrderDesc ? _displayGenerals.OrderByDescending(g => g.Army).ToArray() : _displayGenerals.OrderBy(g => g.Army).ToArray();
        }
        if (OrderProperty == "Score")
        {
            _displayGenerals = isOrderDesc ? _displayGenerals.OrderByDescending(g => g.Score).ToArray() : _displayGenerals.OrderBy(g => g.Score).ToArray();
        }
        if (OrderProperty == "CurrentStamina")
        {
            _displayGenerals = isOrderDesc ? _displayGenerals.OrderByDescending(g => g.CurrentStamina).ToArray() : _displayGenerals.OrderBy(g => g.CurrentStamina).ToArray();
        }

    }
    /// <summary>
    /// True when the active scene is named "Battle"; Awake, Start and ShowForSelect use it to
    /// choose between battle and non-battle behaviour.
    /// </summary>
    private bool IsBattleMenu()
    {
        return SceneManager.GetActiveScene().name.Equals("Battle");
    }
    #endregion
}
