/*
 * A Unity panel lists generals as scrollable rows under three toggle tabs. The first tab shows the
 * selected city's generals in pages of five. The second shows every player city's generals grouped
 * under city headers. The third shows each city's search results, with a placeholder row when a
 * city has none. Each tab handler sets SelectHeroType, refreshes the help text, clears the scroll
 * content and instantiates prefab rows at offsets derived from a row index. Clicking a portrait
 * reads the general's id back from the portrait object's name and opens the detail view.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Game;
using Game.Data;
using System.Linq;
using System.Text;
using Game.Core;

public class GeneralDetailsController : MonoBehaviour {
    public Toggle[] TitleBtnToggle;
    private HeroTitleType SelectHeroType;
    public Text HelpText;
    public Vector2 ShowPosition = new Vector2(100, 65);
    Vector2 OriginalPosition;
    private City _cityInfo;
    private Transform _txtTreasure;
    private Transform _txtRedif;
    public City CityInfo
    {
        set
        {
            // Setting the city reloads its generals and resets to the first page.
            // _addGeneralButtons uses the paging buttons found in Awake, so Awake must run before
            // this setter.
            _cityInfo = value;
            _generals = _cityInfo.GetGenerals();
            // Ceiling division: 12 generals gives 12 % 5 = 2, so 12 / 5 + 1 = 3 pages; 10 generals
            // gives exactly 2; 0 generals gives 0 pages.
            _pageCount = (_generals.Length % PAGE_SIZE == 0) ? _generals.Length / PAGE_SIZE : _generals.Length / PAGE_SIZE + 1;
            _pageIndex = 0;
            _addGeneralButtons();
            txtRedif.GetComponent<Text>().text = string.Format(GameData.GetText(10300), _cityInfo.Redif);
            txtTreasure.GetComponent<Text>().text = string.Format(GameData.GetText(10301), _cityInfo.Treasure);
            SetHelpText();
        }
    }
    /// <summary>
    /// Caches the child lookup. If no child has that name, the field stays null and Find runs again
    /// on every access.
    /// </summary>
    private Transform txtTreasure
    {
        get
        {
            if (_txtTreasure == null)
            {
                _txtTreasure = transform.Find("txtTreasure");
            }
            return _txtTreasure;
        }
    }
    private Transform txtRedif
    {
        get
        {
            if (_txtRedif == null)
            {
                _txtRedif = transform.Find("txtRedif");
            }
            return _txtRedif;
        }
    }
    /// <summary>
    /// The reserve and treasure texts are visible only on the current-city tab; the other tabs hide
    /// them.
    /// </summary>
    void ShowRedif(bool show)
    {
        if (txtRedif!=null)
            txtRedif.gameObject.SetActive(show);
        if (txtTreasure != null)
            txtTreasure.gameObject.SetActive(show);
    }
    /// <summary>
    /// Call this after SelectHeroType changes. The city tab's text formats _cityInfo.Name, so a
    /// city must already be set.
    /// </summary>
    void SetHelpText()
    {
        switch (SelectHeroType)
        {
            case HeroTitleType.CITYHERO:
                HelpText.text = string.Format(GameData.GetText(10302), _cityInfo.Name);
                ShowRedif(true);
                break;
            case HeroTitleType.OTHERCITY:
                HelpText.text = GameData.GetText(10303);
                ShowRedif(false);
                break;
            case HeroTitleType.LOSEHERO:
                HelpText.text = GameData.GetText(10304);
                ShowRedif(false);
                break;
        }
    }
    private RectTransform content;
    /// <summary>
    /// Every row is parented under the ScrollRect's content, and _clearAllButtons empties that same
    /// transform.
    /// </summary>
    private RectTransform ScrollViewcontent
    {
        get
        {
            if (content == null)
            {
                content = transform.Find("Scroll View").GetComponent<ScrollRect>().content;
            }
            return content;
        }
    }
    void Awake()
    {
        _btnPageup = transform.Find("btnPageup");
        _btnPagedown = transform.Find("btnPagedown");

        // The toggle array must hold at least three entries in this order: current city, other
        // cities, searched generals. Each handler acts only when its toggle turns on, so the tab
        // being switched off does not redraw.
        TitleBtnToggle[0].onValueChanged.AddListener(SelectCityHero);
        TitleBtnToggle[1].onValueChanged.AddListener(SelectOtherHero);
        TitleBtnToggle[2].onValueChanged.AddListener(SelectLoseHero);
    }
    void SelectCityHero(bool select) {
        if (select) {
            // Returning to this tab redraws the page that was last shown; _pageIndex is not reset
            // here.
            _addGeneralButtons();
        }
    }
    void SelectOtherHero(bool select)
    {
        if (select) {
            ShowAllCityHero();
        }
    }
    void SelectLoseHero(bool select) {
        if (select) {
            ShowLoseHero();
        }
    }
    void Start () {
        // Show moves the panel back to this recorded position. If Show ran before Start, it would
        // use the zero vector.
        OriginalPosition = transform.localPosition;
    }

    public void Show() {
        GameUI.MoveIn(gameObject, OriginalPosition, Vector2.down);
    }
    public void Hide()
    {
        GameUI.MoveOut(gameObject,Vector2.up, true);
    }
    /// <summary>
    /// The row counter runs across all cities, so rows continue below one another. With two cities,
    /// the first having two results and the second none, rows are: 0 title, 1 and 2 generals, 3
    /// title, 4 placeholder.
    /// </summary>
    void ShowLoseHero()
    {
        SelectHeroType = HeroTitleType.LOSEHERO;
        SetHelpText();
        _clearAllButtons();
        int row = 0;
        City[] _allcities = GameData.GetGamePlay().PlayerKingdom.GetCities();
        for (int i = 0; i < _allcities.Length; i++)
        {
            CreatCityTitle(_allcities[i], row);
            row++;
           

            General[] searchGenerals = CoreMethod.GetCitySearchGeneral(_allcities[i]);
            for (int j = 0; j < searchGenerals.Length; j++)
            {
                CreatcurrentGenerals(searchGenerals[j], row);
                row++;
            }
            if (searchGenerals.Length == 0)
            {
                CreatCityHeroNull(row);
                row++;
            }
        }
    }
    /// <summary>
    /// Same layout as the search view, but it lists each city's AllGenerals and adds no placeholder
    /// row for an empty city.
    /// </summary>
    void ShowAllCityHero()
    {
        SelectHeroType = HeroTitleType.OTHERCITY;
        SetHelpText();
        _clearAllButtons();
        int row = 0;
        City[] _allcities = GameData.GetGamePlay().PlayerKingdom.GetCities();
        for (int i = 0; i < _allcities.Length; i++)
        {
            CreatCityTitle(_allcities[i], row);
            row++;
            General[] cityGenerals = _allcities[i].AllGenerals;
            for (int j = 0; j < cityGenerals.Length; j++)
            {
                CreatcurrentGenerals(cityGenerals[j], row);
                row++;
            }
        }

    }
    /// <summary>
    /// Rows restart at index 0 for each page. The page buttons' interactable flags are the only
    /// bounds on _pageIndex.
    /// </summary>
    void _addGeneralButtons()
    {
        SelectHeroType = HeroTitleType.CITYHERO;
        SetHelpText();
        _clearAllButtons();
        int i = 0;
        // Only the commanders of the current page are laid out.
        foreach (var _general in _generals.Skip(_pageIndex * PAGE_SIZE).Take(PAGE_SIZE))
        {
            CreatcurrentGenerals(_general, i);
            i++;
        }

        _btnPageup.GetComponent<Button>().interactable = _pageIndex > 0;
        // With zero pages _pageCount - 1 is -1, so page down stays disabled; page up is enabled
        // only after leaving the first page.
        _btnPagedown.GetComponent<Button>().interactable = _pageIndex < _pageCount - 1;
    }
    /// <summary>
    /// Row i sits at TOP_POSITION + (0, -48 * i); for example, i = 3 lands at (-37, 105 - 144) =
    /// (-37, -39). The portrait is renamed to GENERAL_PREFIX plus the id so that showGeneralDetail
    /// can recover the general on click.
    /// </summary>
    void CreatcurrentGenerals(General _general, int i)
    {
        GameObject obj = AlleriaUnity.Instantiate<GameObject>("Main/objGeneralDetail", ScrollViewcontent,TOP_POSITION+new Vector2(0,-HEIGHT * i), true);
        GameObject button_face = obj.transform.Find("imgFace").gameObject;
        button_face.name = GENERAL_PREFIX + _general.Id;
        button_face.GetComponent<Image>().sprite = GameUI.GetGeneralImage(_general);
        // 武将名称
        obj.transform.Find("txtName").GetComponent<Text>().text = _general.Name;
        // 体力
        obj.transform.Find("txtStamina").GetComponent<Text>().text = GameUI.FormatStamina(_general.CurrentStamina, _general.Stamina);
        // 武力
        obj.transform.Find("txtForce").GetComponent<Text>().text = GameUI.FormatProperty(_general.Force);
        // 智力
        obj.transform.Find("txtIntelligence").GetComponent<Text>().text = GameUI.FormatProperty(_general.Intelligence);
        // 政治
        obj.transform.Find("txtMorality").GetComponent<Text>().text = GameUI.FormatProperty(_general.Morality);
        // 忠诚
        obj.transform.Find("txtLoyal").GetComponent<Text>().text = (_general.Loyal == 100 ? "--" : GameUI.FormatProperty(_general.Loyal));
        //兵力
        obj.transform.Find("txtArmy").GetComponent<Text>().text = _general.Army.ToString();
        //兵种
        obj.transform.Find("txtAramyType").GetComponent<Text>().text = _general.ArmyType.GetDescription();
        //等级
        obj.transform.Find("txtLevel").GetComponent<Text>().text = _general.Level.ToString();
        //统帅经验
        obj.transform.Find("txtExperience").GetComponent<Text>().text = (_general.Experience/100).ToString();
        //武器
        obj.transform.Find("Weapon").GetComponent<Image>().sprite = GameUI.GetEquipmentImage(_general.GetWeapon());
        //护甲
        obj.transform.Find("Armor").GetComponent<Image>().sprite = GameUI.GetEquipmentImage(_general.GetArmor());

        // A new listener is attached to each freshly instantiated portrait, and it is discarded
        // when the row is destroyed.
        button_face.GetComponent<Button>().onClick.AddListener(new UnityAction(showGeneralDetail));
        // If the general has no comment, the whole comment bubble is hidden rather than left
        // empty.
        if (!string.IsNullOrEmpty(_general.Comment))
        {
            obj.transform.Find("Comment/Text").GetComponent<Text>().text = _general.Comment;
        }
        else
        {
            obj.transform.Find("Comment").gameObject.SetActive(false);
        }

        // The force score appears only in debug mode; otherwise the txtScore child keeps the
        // prefab's active state.
        if (GameInstance.DebugMode)
        {
            obj.transform.Find("txtScore").gameObject.SetActive(true);
            obj.transform.Find("txtScore").GetComponent<Text>().text = _general.ForceScore.ToString();
        }
    }

    void CreatCityHeroNull(int i)
    {
        GameObject obj = AlleriaUnity.Instantiate<GameObject>("Main/GeneralNull", ScrollViewcontent, TOP_POSITION + new Vector2(0, -HEIGHT * i), true);
        obj.transform.Find("text").GetComponent<Text>().text = GameData.GetText(10305);
    }
    /// <summary>
    /// Header rows use the same HEIGHT step as general rows. The city name's characters are joined
    /// with three spaces, so a two-character name "AB" becomes "A   B".
    /// </summary>
    void CreatCityTitle(City _city,int i)
    {
        GameObject obj = AlleriaUnity.Instantiate<GameObject>("Main/GeneralTitle", ScrollViewcontent, TOP_POSITION + new Vector2(0, -HEIGHT * i), true);
        Text _title = obj.transform.Find("title").GetComponent<Text>();
           StringBuilder sb = new StringBuilder();
           for (int i1 = 0; i1 < _city.Name.Length; i1++)
           {
               sb.Append(i1 == 0 ? string.Empty : "   ");
               sb.Append(_city.Name[i1]);
           }
           _title.text = sb.ToString(); 
    }
    /// <summary>
    /// Destroy is deferred until the end of the frame, so childCount stays fixed during this loop
    /// and indexing by i reaches every child. Rows created right after this call coexist with the
    /// old ones until then.
    /// </summary>
    void _clearAllButtons()
    {
        for (int i = 0; i < ScrollViewcontent.childCount; i++)
        {
            Destroy(ScrollViewcontent.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// No clamping happens here; staying in range depends on the button states that
    /// _addGeneralButtons set.
    /// </summary>
    public void PageUp()
    {
        _pageIndex--;
        _addGeneralButtons();
    }

    public void PageDown()
    {
        _pageIndex++;
        _addGeneralButtons();
    }

    void _clickGeneral()
    {
        GameObject current = EventSystem.current.currentSelectedGameObject;
    }

    /// <summary>
    /// Relies on the clicked portrait being the selected object. Its name minus the prefix is
    /// parsed as a short, so "general42" gives id 42.
    /// </summary>
    void showGeneralDetail()
    {
        GameObject current = EventSystem.current.currentSelectedGameObject;
        short generalId = short.Parse(current.name.Substring(GENERAL_PREFIX.Length));

        General general = GameData.GetGeneralById(generalId);
        GameUI.ShowGeneralDetail(general);
    }



    private General[] _generals;
    private Transform _btnPageup;
    private Transform _btnPagedown;

    /// <summary>
    /// Number of generals per page on the current-city tab; it is also used to compute _pageCount.
    /// </summary>
    private const int PAGE_SIZE = 5;
    private const string GENERAL_PREFIX = "general";
    /// <summary>
    /// Anchor of row 0 inside the scroll content; each later row is HEIGHT units lower.
    /// </summary>
    private static readonly Vector2 TOP_POSITION = new Vector2(-37, 105);
    private const int HEIGHT = 48;
    private const int TitleHEIGHT = 24;

    private int _pageCount;
    /// <summary>
    /// Zero-based page index into _generals, reset to 0 whenever CityInfo is set.
    /// </summary>
    private int _pageIndex;
}
