/*
 * Draws the world map. A short delay after start, it places one button per city and a line per
 * connection, scaled from a fixed reference map to this panel's width. A city click either selects
 * the city through Main or, while a command is choosing its target, is checked against the
 * command's current step and handed to the DominationController. StartSelectForCommand marks which
 * buttons may be chosen and StopSelectForCommand restores them, and the flag they set tells Select
 * which mode it is in. Connection lines are shown or hidden every frame from a game setting.
 */
using System.Collections.Generic;
using Game;
using Game.Logic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Game.Data;
using System.Linq;

public class CitiesController : MonoBehaviour
{
    GameObject[] _cityButtons;
    GameObject[] _cityLines;
    GamePlay _gamePlay;
    public DominationController _domination;
    public Main _main;
    private Image wordMapImage;
    /// <summary>
    /// Looks up the map's Image on first use and caches it.
    /// </summary>
    private Image getWordMapImage
    {
        get
        {
            if (wordMapImage == null)
            {
                wordMapImage = gameObject.GetComponent<Image>();
            }
            return wordMapImage;
        }
    }
    public float OffX = -100;
    /// <summary>
    /// True between StartSelectForCommand and StopSelectForCommand. Select reads it to choose
    /// between targeting a command and plain city selection.
    /// </summary>
    bool _selecingForCommand;
    Command _curentCommand;

    // Use this for initialization
    public void Awake()
    {
        _gamePlay = GameData.GetGamePlay();
        this._selecingForCommand = false;
        // Shifts the map sideways by OffX when it loads.
        this.transform.localPosition = new Vector3(OffX, 0, 0);
        ShowIosWordMap();
    }

    // Use this for initialization
    void Start()
    {
        // Builds the map 0.3 seconds after Start. Until then _cityButtons and _cityLines are null.
        this.Invoke("_addAllCities", 0.3f);
    }

    // Update is called once per frame
    void Update()
    {
        // _toggleCityLines does nothing while the lines are not yet built.
        this._toggleCityLines(GameInstance.MapLine);
    }

    /// <summary>
    /// Help-text callback for scouting: it ends target selection and returns to the player's turn.
    /// </summary>
    void _exitScout()
    {
        this.StopSelectForCommand();
        _main.PlayMyTurn();
    }

    /// <summary>
    /// Runs after a scout target is shown: it restores the scout help prompt with its exit callback
    /// and hides the domination panel.
    /// </summary>
    void _showScout()
    {
        this._main.UpdateHelp(GameData.GetText(10276), this._exitScout);
        this._domination.Hide();
    }

    void _backOrder()
    {
        this.StopSelectForCommand();
        this._domination.BackStep();
    }

    void _addAllCities()
    {
        // City positions are stored for a 1505-wide reference map. Both heights use the same 1.678
        // ratio, so ws and hs come out equal. For example, a 752.5-wide panel gives 0.5, putting a
        // city at X 1000 at 500.
        float width = 1505.0f;
        float height = width / 1.678f;
        RectTransform rect = this.gameObject.GetComponent<RectTransform>();
        float mapWidth = rect.sizeDelta.x;
        float mapHeight = mapWidth / 1.678f;
        float ws = mapWidth / width;
        float hs = mapHeight / height;

        City[] cities = GameData.GetAllCities();
        List<GameObject> lines = new List<GameObject>();
        for (int i = 0; i < cities.Length; i++)
        {
            Vector3 position = new Vector3(cities[i].MapPosition.X * ws, cities[i].MapPosition.Y * hs);
            // Keeps only neighbours with a larger id, so a connection listed on both cities yields
            // a single line, drawn from the lower-id city.
            var connectedCities = cities[i].ConnectedCityIds.Where(id => id > cities[i].Id).Select(GameData.GetCityById);
            foreach (var cc in connectedCities)
            {
                Vector2 cp = new Vector3(cc.MapPosition.X * ws, cc.MapPosition.Y * hs);
                GameObject line = AlleriaUnity.Instantiate("Main/objMapLine", this.transform);
                line.GetComponent<UILineRenderer>().MakeSingleLine(position, cp);
                lines.Add(line);
            }
        }
        this._cityLines = lines.ToArray();

        this._cityButtons = new GameObject[cities.Length];
        for (int i = 0; i < cities.Length; i++)
        {
            Vector3 position = new Vector3(cities[i].MapPosition.X * ws, cities[i].MapPosition.Y * hs);
            GameObject cityButton = AlleriaUnity.Instantiate("Main/btnCity", this.transform, position, true);
            cityButton.transform.Find("txtName").GetComponent<Text>().text = cities[i].Name;
            // Every button shares Select, which finds the clicked city through the CityController
            // on the currently selected object.
            cityButton.GetComponent<Button>().onClick.AddListener(this.Select);
            cityButton.GetComponent<CityController>().City = cities[i];

            this._cityButtons[i] = cityButton;
        }
    }


    public void Select()
    {
        GameObject go = EventSystem.current.currentSelectedGameObject;
        var city = go.GetComponent<CityController>().City;
        if (this._selecingForCommand)
        {
            if (go.GetComponent<CityController>().IsSelectable)
            {
                // A scout order leaves selection mode open. It only shows the city's info and a
                // help prompt, so more cities can still be picked.
                if ((OrdersType)this._curentCommand.Order.Id == OrdersType.ORDER_ZHENCHA)
                {
                    this._main.UpdateHelp(GameData.GetText(10277), this._showScout);
                    this._domination.ShowInfo(city);
                }
                else
                {
                    // Other orders end selection first, clearing highlights and re-enabling
                    // buttons, then store the target and advance the command.
                    this.StopSelectForCommand();
                    this._curentCommand.TargetCity = city;
                    this._domination.NextStep();
                }
            }
            else
            {
                // Clicking a city that cannot be chosen only shows help naming that city, and
                // selection stays active.
                this._main.UpdateHelp(string.Format(GameData.GetText(10278), city.Name));
            }
        }
        else
        {
            this._main.SelectCity(city);
        }
    }

    public void StartSelectForCommand(Command command)
    {
        this._selecingForCommand = true;
        this._curentCommand = command;
        // The neighbour list is built once from the command's current city and reused by every
        // adjacency rule below.
        City[] connectedCities = command.CurrentCity.GetConnectedCities();

        foreach (var cityGo in this._cityButtons)
        {
            CityController ctrl = cityGo.GetComponent<CityController>();
            City city = ctrl.City;
            // Each step applies its own rule. For a step not listed here, the button keeps its
            // previous IsSelectable value.
            if (this._curentCommand.CurrentStep == CommandStep.SelectSelfCity)
            {
                ctrl.IsSelectable = this._gamePlay.PlayerKingdom.HasCity(city);
            }
            else if (this._curentCommand.CurrentStep == CommandStep.SelectSelfCityWithoutSelf)
            {
                ctrl.IsSelectable = this._gamePlay.PlayerKingdom.HasCity(city) && city != this._curentCommand.CurrentCity;
            }
            else if (this._curentCommand.CurrentStep == CommandStep.SelectSelfConnectedCity)
            {
                ctrl.IsSelectable = this._gamePlay.PlayerKingdom.HasCity(city) && connectedCities.Contains(city);
            }
            else if (this._curentCommand.CurrentStep == CommandStep.SelectOtherCity)
            {
                ctrl.IsSelectable = !this._gamePlay.PlayerKingdom.HasCity(city);
            }
            else if (this._curentCommand.CurrentStep == CommandStep.SelectAttackableCity)
            {
                // A city can be attacked only if it is not the player's, is adjacent, is not
                // allied with the player's kingdom and is not already in this month's
                // attacked-city list.
                ctrl.IsSelectable = !this._gamePlay.PlayerKingdom.HasCity(city)
                    && connectedCities.Contains(city)
                    && !KingdomLogic.IsAlliance(this._gamePlay.PlayerKingdom, city.GetKingdom())
                    && !this._gamePlay.CurrentMonthAttackCityIDs.Contains(city.Id);
            }
            else if (this._curentCommand.CurrentStep == CommandStep.SelectOtherKingdomCity)
            {
                ctrl.IsSelectable = !this._gamePlay.PlayerKingdom.HasCity(city) && city.KingdomId != 0;
            }
            else if (this._curentCommand.CurrentStep == CommandStep.SelectOtherKingdomConnectedCity)
            {
                // Unlike SelectOtherKingdomCity, this rule compares KingdomId with the player's id
                // instead of calling HasCity, and it also needs adjacency.
                ctrl.IsSelectable = city.KingdomId != 0
                    && city.KingdomId != this._gamePlay.PlayerKingdom.Id
                    && connectedCities.Contains(city);
            }
            // During selection only selectable buttons respond to clicks.
            cityGo.GetComponent<Button>().interactable = ctrl.IsSelectable;
        }

        if ((OrdersType)command.Order.Id == OrdersType.ORDER_ZHENCHA)
        {
            this._main.UpdateHelp(GameData.GetText(10276), this._exitScout);
        }
    }

    /// <summary>
    /// Clears the mode and every highlight, which stops the blinking, then makes every button
    /// clickable again for normal selection.
    /// </summary>
    public void StopSelectForCommand()
    {
        this._selecingForCommand = false;

        foreach (var cityGo in this._cityButtons)
        {
            CityController ctrl = cityGo.GetComponent<CityController>();
            ctrl.IsSelectable = false;
            cityGo.GetComponent<Button>().interactable = true;
        }
    }

    void _toggleCityLines(bool show)
    {
        if (this._cityLines != null)
        {
            foreach (var line in this._cityLines)
            {
                line.SetActive(show);
            }
        }
    }
    /// <summary>
    /// 控制苹果审查登录页的世界地图的图片显示
    /// </summary>
    void ShowIosWordMap()
    {
        //ios审查新需求。如果不是走normal路线背景图片全切换处理。WorldMap部分
        var logininfo = GameData.entryResult;
        switch ((LoginImageType)logininfo.loginkv)
        {
            case LoginImageType.NORMAL:
                break;
            case LoginImageType.IOS_CHECK:
                var sprite = AlleriaUnity.Load<Sprite>("Main/IOS_WorldMap1");
                getWordMapImage.sprite = sprite;
                break;
        }
    }
}
