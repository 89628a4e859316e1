/*
 * Drives the monthly turn loop of the main map scene. StartTurn first checks for a win or loss,
 * then resumes after a load or a battle, or opens a new month whose events are shown one by one.
 * PlayTurn walks the active kingdom array by CurrentKingdomIndex: AI kingdoms generate events, and
 * the player's slot hands control to city selection until CommandCount runs out. Each message is
 * shown through the result panel with a callback that continues the chain, so _performMonthEvents,
 * _performKingdomEvents and PlayTurn pass control through callbacks rather than loops. The header
 * and help texts are refreshed from the shared game-play state as turns advance.
 */
using System;
using System.Linq;
using Game;
using Game.AI;
using Game.Core;
using Game.Data;
using Game.Logic;
using UnityEngine;
using UnityEngine.UI;

public class Main : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake and not cleared here, so Instance is null until the first Awake and then
    /// returns the last component that ran Awake.
    /// </summary>
    static Main instance;
    public static Main Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// May be a city of any kingdom, or null; SelectCity and UpdateHelp branch on whether the
    /// player's kingdom owns it.
    /// </summary>
    Game.Data.City SelectedCity;
    GamePlay _gamePlay;
    /// <summary>
    /// Rebuilt at every StartTurn; CurrentKingdomIndex indexes into it.
    /// </summary>
    Kingdom[] _kingdoms;
    /// <summary>
    /// _events and _currentEventIndex form one cursor shared by the month-event chain and the
    /// kingdom-event chain, and each chain resets it before it starts; a step advances only from
    /// the callback of the previous message.
    /// </summary>
    GameEvent[] _events;
    int _currentEventIndex;

    Transform _imgHeader;
    Transform _imgHelp;
    Transform _palDomination;
    Transform _palResult;
    Transform _palBack;

    DominationController _domination;
    ResultController _result;

    GameBaseController _baseCtrl;

    public void Awake()
    {
        // WebGL builds start a demo game play before GetGamePlay reads it, so the scene has state
        // without a title or load screen.
        if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            GameData.StartDemoGamePlay(3, 1);
        }

        instance = this;
        _gamePlay = GameData.GetGamePlay();

        _imgHeader = transform.Find("imgHeader");
        _imgHelp = transform.Find("imgHelp");
        _palDomination = transform.Find("palDomination");
        _palResult = transform.Find("palResult");
        _palBack = transform.Find("ScrollMap/Viewport/palCities");

        _domination = GetComponentInChildren<DominationController>();
        _result = GetComponentInChildren<ResultController>();

        _baseCtrl = GetComponent<GameBaseController>();

        ChangeIamge.Instance.ChangeCanvasImage();
    }

    void Start()
    {
        // Invoke with a zero delay defers hideSomeUI instead of running it inline, and the first
        // turn starts half a second later.
        Invoke("hideSomeUI", 0);
        Invoke("StartTurn", 0.5f);
        GameUI.FadeIn();

        transform.Find("Version").GetComponent<Text>().text = Application.version;

        _imgHelp.Find("imgMessage/imgCity").GetComponent<Image>().sprite = GameUI.GetCityImage(_gamePlay.PlayerKingdom.KingColor, "middle");
        _imgHelp.Find("imgMessage/imgGeneralFace").GetComponent<Image>().sprite = GameUI.GetGeneralImage(_gamePlay.PlayerKingdom.GetKing());
        _imgHelp.Find("imgMessage/txtGeneralName").GetComponent<Text>().text = _gamePlay.PlayerKingdom.GetKing().Name;
    }

    void LateUpdate()
    {
        if (GameInstance.DebugMode)
        {
            if (Input.GetKeyDown(KeyCode.R))
            {
                CheatLogic.CityFullResource(SelectedCity);
            }
            if (Input.GetKeyDown(KeyCode.L))
            {
                CheatLogic.CityFullLevel(SelectedCity);
            }
        }

        // The play-time label is rewritten every frame from PlayTime.
        _imgHeader.Find("txtPlayTime").GetComponent<Text>().text = GameUI.FormatTime(_gamePlay.PlayTime);
    }

    void hideSomeUI()
    {
        _palDomination.gameObject.SetActive(false);
        _palResult.gameObject.SetActive(false);
    }

    public void StartTurn()
    {
        UpdateHeader();

        _kingdoms = GameData.GetAllActiveKingdomsBySorce();

        // The win check runs before the loss check. If the player's kingdom is the only one left,
        // _win runs for it; if the player is out and a single AI kingdom remains, _win also runs,
        // for that AI kingdom.
        if (_kingdoms.Length == 1)
        {
            _win(_kingdoms[0]);
            return;
        }

        if (_gamePlay.PlayerKingdom.Status != KingdomStatus.Running)
        {
            _lose();
            return;
        }

        // Three entry modes: resuming a loaded game goes straight to the player's commands,
        // returning from a battle continues the interrupted turn, and anything else opens a new
        // month.
        if (_gamePlay.Status == GamePlayStatus.LoadingGame)
        {
            GamePlayLogic.CheckAndAdapt(_gamePlay);
            _gamePlay.Status = GamePlayStatus.Running;
            PlayMyTurn();
        }
        else if (_gamePlay.Status == GamePlayStatus.BattleToMain)
        {
            _gamePlay.Status = GamePlayStatus.Running;

            Action action = null;

            // After an attack the player launched, the player keeps spending the remaining
            // commands. After a defence, the battle result replaces _events as a one-element list,
            // so once it is shown _performKingdomEvents advances to the next kingdom.
            if (BattleLogic.CurrentBattle.PlayerSide == BattleSide.Attack)
            {
                action = PlayMyTurn;
            }
            else if (BattleLogic.CurrentBattle.PlayerSide == BattleSide.Defence)
            {
                _events = new GameEvent[] { GameEventLogic.GetBattleResultEvent(BattleLogic.CurrentBattle) };
                _currentEventIndex = 0;
                action = _performKingdomEvents;
            }

            // When the battle wiped out the target kingdom, the extinction message is shown first
            // and the chosen continuation runs when it is closed.
            if (BattleLogic.CurrentBattle.TargetKingdom.Status == KingdomStatus.Extinct)
            {
                // 胜杯演出
                _result.ShowMonthEventMessage(new GameEvent(GameEventType.Extinct, GameData.GetText(10310))    // 灭国成功
                {
                    Description = string.Format(GameData.GetText(10311), GameUI.FormatDanger(BattleLogic.CurrentBattle.TargetKingdom.Name)),
                }, action);
            }
            else
            {
                action();
            }
        }
        else
        {
            // The kingdom index and event cursor are reset before StartMonth produces the new
            // month's events.
            _gamePlay.CurrentKingdomIndex = 0;
            _currentEventIndex = 0;
            _events = GamePlayLogic.StartMonth(_gamePlay);

            // The first-month message names the highest- and lowest-scoring kingdoms from
            // _kingdoms. For example, scores of 50, 80 and 30 name the 80 kingdom first and the 30
            // kingdom last.
            if (_gamePlay.Month == 1)
            {
                _result.ShowMessage(string.Format(GameData.GetText(10312),
                    GameUI.FormatWarning(_gamePlay.Year),
                    GameUI.FormatWarning(_gamePlay.Month),
                    GameUI.FormatSuccess(_kingdoms.OrderByDescending(k => k.Score).First().Name),
                    GameUI.FormatDanger(_kingdoms.OrderByDescending(k => k.Score).Last().Name)),
                    _performMonthEvents);
            }
            else
            {
                _performMonthEvents();
            }

            // This runs after the event chain has started. When the chain finishes synchronously
            // (no month events, so no message is shown), this text replaces whatever help PlayTurn
            // has already set.
            UpdateHelp(GameData.GetText(10313));    // 新的一个月份开始。
        }
    }

    void _performMonthEvents()
    {
        // Each call applies one event's effect before showing it, advances the cursor, and passes
        // itself as the close callback. Events therefore apply in order, one per message, and
        // PlayTurn follows the last one.
        if (_currentEventIndex >= _events.Length)
        {
            PlayTurn();
        }
        else
        {
            GameEvent ev = _events[_currentEventIndex];
            GameEventLogic.Perform(ev);
            _currentEventIndex++;
            _result.ShowMonthEventMessage(ev, _performMonthEvents);
        }
    }

    public void PlayTurn()
    {
        // Example: with three kingdoms, index 3 means every kingdom has acted, so the month
        // advances and a new turn starts.
        if (_gamePlay.CurrentKingdomIndex >= _kingdoms.Length)
        {
            GamePlayLogic.NextMonth(_gamePlay);
            StartTurn();
        }
        else if (_kingdoms[_gamePlay.CurrentKingdomIndex] == _gamePlay.PlayerKingdom)
        {
            // The player's command count is recomputed each time the player's slot is reached.
            _gamePlay.CommandCount = KingdomLogic.GetCommandCount(_gamePlay.PlayerKingdom);
            StartMyTurn();
        }
        else
        {
            Kingdom kingdom = _kingdoms[_gamePlay.CurrentKingdomIndex];
            if (kingdom.Status == KingdomStatus.Running)
            {
                UpdateHelp(string.Format(GameData.GetText(10314), kingdom.Name));
                _result.ShowKingdomMessage(kingdom);
                _gamePlay.CommandCount = KingdomLogic.GetCommandCount(kingdom);
                // The AI decides its whole turn at once and returns it as events, which are then
                // shown one at a time.
                _events = AIMethod.Kingdom_Domination(kingdom, _gamePlay);
                _currentEventIndex = 0;
                _performKingdomEvents();
            }
            else
            {
                // Kingdoms that are no longer Running are skipped by advancing the index and
                // recursing.
                ++_gamePlay.CurrentKingdomIndex;
                PlayTurn();
            }
        }
    }

    void _performKingdomEvents()
    {
        if (_currentEventIndex >= _events.Length)
        {
            _gamePlay.CurrentKingdomIndex++;
            // Invoke calls PlayTurn by name after the AI wait time, which spaces consecutive AI
            // turns apart.
            Invoke("PlayTurn", GameParams.AI_KINGDOM_WAIT_TIME);
        }
        else
        {
            GameEvent ev = _events[_currentEventIndex];
            _currentEventIndex++;

            if (ev.Type == GameEventType.AttackPlayerCity)
            {
                // An attack on a player city registers the defence battle and opens the battle
                // scene when the message closes. The chain stops here; StartTurn's BattleToMain
                // branch continues it with the battle result.
                BattleLogic.StartMyDefenceBattle(ev.Result as Battle);
                _result.ShowKingdomEventMessage(ev, ShowBattleScene);
            }
            else
            {
                _result.ShowKingdomEventMessage(ev, _performKingdomEvents);
            }
        }
    }

    public void StartMyTurn()
    {
        _result.Hide();
        // Reselects the previously selected city so its order panel reopens for the next command.
        SelectCity(SelectedCity);
    }

    public void PlayMyTurn()
    {
        // When commands are used up, the panels are closed and the domination input is disabled.
        // The game is autosaved while the index still points at the player, and only then does
        // control pass to the next kingdom.
        if (_gamePlay.CommandCount <= 0)
        {
            _result.Hide();
            _domination.Hide();
            _domination.Enabled = false;
            GameData.AutoSaveGamePlay();
            _gamePlay.CurrentKingdomIndex++;
            PlayTurn();
        }
        else
        {
            StartMyTurn();
        }
    }

    public void SelectCity(Game.Data.City city = null)
    {
        _domination.Enabled = true;

        SelectedCity = city;

        // The order panel opens only for the player's own cities; a foreign city or null hides it
        // and shows the selection prompt instead.
        if (SelectedCity != null && _gamePlay.PlayerKingdom.HasCity(SelectedCity))
        {
            _domination.ShowOrder(SelectedCity);
        }
        else
        {
            _domination.Hide();
            UpdateHelp(GameData.GetText(10315));    // 点击地图上选定你的城市，然后选择政务开始你的统治
        }

        UpdateHeader();
    }

    public void UpdateHelp(string msg = null, Action click = null)
    {
        // Priority of the help text: an explicit msg first, then a text for the selected city
        // (owned or foreign), and otherwise the remaining command count.
        string help = string.Format(GameData.GetText(10316), _gamePlay.CommandCount);
        if (!string.IsNullOrEmpty(msg))
        {
            help = msg;
        }
        else if (SelectedCity != null)
        {
            if (_gamePlay.PlayerKingdom.HasCity(SelectedCity))
            {
                help = string.Format(GameData.GetText(10317), SelectedCity.Name); // 选择“{0}”需要执行的政令，以便在下一个月作用于其他地区。
            }
            else
            {
                help = string.Format(GameData.GetText(10318), SelectedCity.Name); // 选择“{0}”发起军事行动，以便在下一个月作用于其他地区。
            }
        }

        _imgHelp.Find("ImageHelp/TextHelp").GetComponent<Text>().text = help;
        _imgHelp.Find("ImageHelp/TextHelp").GetComponent<Text>().SetTextNewLine();

        Button btnCancel = _imgHelp.Find("btnCancel").GetComponent<Button>();
        // Listeners are cleared first so repeated calls don't stack handlers, and the cancel
        // button is shown only when a callback is given.
        btnCancel.onClick.RemoveAllListeners();
        if (click != null)
        {
            btnCancel.gameObject.SetActive(true);
            btnCancel.onClick.AddListener(click.Invoke);
        }
        else
        {
            btnCancel.gameObject.SetActive(false);
        }

        // 更新同级别帮助
        var helpPanels = new System.Collections.Generic.List<Transform>();
        helpPanels.Add(transform.Find("palDomination/imgGeneralSelect/imgControl"));
        helpPanels.Add(transform.Find("palDomination/imgKingdomSelect/imgControl"));
        helpPanels.Add(transform.Find("palDomination/imgEquipmentSelect/imgControl"));
        helpPanels.Add(transform.Find("palDomination/imgResourceSelect"));

        foreach (var b in helpPanels)
        {
            // The implicit Unity bool check skips panels whose transform was not found. Only
            // sub-panels active in the hierarchy receive the same text and back callback.
            if (b && b.gameObject.activeInHierarchy)
            {
                var t = b.Find("ImageHelp/TextHelp");
                t.GetComponent<Text>().text = help;
                t.GetComponent<Text>().SetTextNewLine();
                var c = b.Find("ButtonBack").GetComponent<Button>();
                c.onClick.RemoveAllListeners();
                if (click != null)
                {
                    c.onClick.AddListener(click.Invoke);
                }
                else
                {
                    c.gameObject.SetActive(false);
                }
            }
        }
    }

    public void UpdateHeader()
    {
        _imgHeader.Find("txtYear").GetComponent<Text>().text = _gamePlay.Year + GameData.GetText(10319);
        _imgHeader.Find("txtMonth").GetComponent<Text>().text = _gamePlay.Month + GameData.GetText(10320);

        _imgHeader.Find("txtScenarioName").GetComponent<Text>().text = _gamePlay.ScenarioName;
        if (SelectedCity != null)
        {
            _imgHeader.Find("txtCityName").GetComponent<Text>().text = SelectedCity.Name;
            Kingdom k = SelectedCity.GetKingdom();
            _imgHeader.Find("txtKingName").GetComponent<Text>().text = k != null ? k.Name : string.Empty;
        }
        else
        {
            _imgHeader.Find("txtCityName").GetComponent<Text>().text = string.Empty;
            _imgHeader.Find("txtKingName").GetComponent<Text>().text = string.Empty;
        }
        // A negative command count is shown as an empty string rather than a number; for example,
        // -1 blanks both command labels.
        string cm = _gamePlay.CommandCount >= 0 ? _gamePlay.CommandCount.ToString() : string.Empty;
        _imgHeader.Find("txtCommandNum").GetComponent<Text>().text = cm;
        _palDomination.Find("imgOrder").Find("txtCommandNum").GetComponent<Text>().text = cm;
    }

    public void ShowTitleScene()
    {
        GameUI.FadeOut("Title");
    }

    public void ShowBattleScene()
    {
        GameUI.FadeOut("Battle");
    }

    public void ShowSetting()
    {
        GameUI.ShowSetting();
    }

    public void ToggleMusic(bool play)
    {
        _baseCtrl.ToggleAudio(play);
    }

    void _toggleSeasonMap()
    {
        _palBack.GetComponent<Image>().sprite = AlleriaUnity.Load<Sprite>("Main/WorldMap1");
    }


    void _win(Kingdom winner)
    {
        GameEvent ev = new GameEvent(GameEventType.Win, GameData.GetText(10321))    // 统一中华！
        {
            Description = string.Format(GameData.GetText(10322), // {0}统一中华。\n统一年份：{1}年，历时{2}个月。\n占据土地：{3}%\n游戏时间：{4}
            GameUI.FormatSuccess(winner.Name), _gamePlay.Year, _gamePlay.Month, GameUI.FormatWarning(CoreMethod.Kingdom_GetDominationRate(winner)), GameUI.FormatTime(_gamePlay.PlayTime)),
        };
        // Winning leads to the ending scene once the message is closed, while losing returns to
        // the title scene.
        _result.ShowMonthEventMessage(ev, _ending);
    }

    void _lose()
    {
        GameEvent ev = new GameEvent(GameEventType.Lose, GameData.GetText(10323))    // 社稷覆灭！
        {
            Description = string.Format(GameData.GetText(10324), GameUI.FormatDanger(_gamePlay.PlayerKingdom.Name), _gamePlay.Year, _gamePlay.Month),          // 〖{0}〗社稷覆灭。\n覆灭年份：{1}年，历时{2}个月。
        };
        _result.ShowMonthEventMessage(ev, ShowTitleScene);
    }

    void _ending()
    {
        GameUI.FadeOut("End");
    }

}
