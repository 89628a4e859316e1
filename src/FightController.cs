/*
 * Runs one fight scene from the formation choice to leaving it, with status values driving the
 * flow. Awake calls FightScene.Init so the static references used everywhere else exist before any
 * Start. Start draws the field and either shows the formation picker or, for a castle defender,
 * picks Snake and confirms it; ConfirmFormat spawns both armies and leaves the fight in Prepare.
 * Resume, tied to the info overlay's Resume button, moves Prepare or Pause to Fight, Duel to the
 * duel scene and End to unloading. While in Fight, Update advances fight time, checks for the end,
 * polls the AI's command and switches to Duel when either side holds Challenge.
 */
using Game;
using Game.AI;
using Game.Logic;
using Game.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 战斗界面。
/// </summary>
public class FightController : MonoBehaviour
{
    /// <summary>
    /// Last AI command announced; starting at None means any other first command is announced.
    /// </summary>
    private FightCommand _aiCurrentCommand;
    /// <summary>
    /// The formation button currently disabled as the chosen one.
    /// </summary>
    private Button _selectedFormat;
    public Button Confirm;
    /// <summary>
    /// Frame time collected between AI command polls.
    /// </summary>
    private float _aiTimer;

    private void Awake()
    {
        FightScene.Init();
        ChangeIamge.Instance.ChangeCanvasImage();
    }

    void Start()
    {
        FightScene.HideFightInfo();

        // 设置战场
        var fieldBg = FightScene.FightField.Find("Background");
        fieldBg.GetComponent<Image>().sprite = GameUI.GetFightFieldImage(FightLogic.CurrentFight.Field);
        // Clicking the field pauses; ShowFightInfo disables this button while the overlay is up.
        FightScene.FightField.GetComponent<Button>().onClick.AddListener(Pause); // 战场单击暂停

        FightScene.FightInfo.Find("Resume").GetComponent<Button>().onClick.AddListener(Resume); // 战场暂停继续
        if (FightLogic.CurrentFight.PlayerSide == FightSide.Defender)
        {
            // A player defender sees the background mirrored by negating its x scale; only the
            // background image is flipped.
            var scale = fieldBg.localScale;
            scale.x *= -1;
            fieldBg.localScale = scale;
        }

        _aiCurrentCommand = FightCommand.None;

        // A defender in a castle does not choose: Snake is picked and confirmed automatically
        // after a short delay.
        if (FightLogic.CurrentFight.PlayerSide == FightSide.Defender && FightLogic.CurrentFight.InCastle)
        {
            SelectFormat((int)FightFormat.Snake);
            // Invoke by name, so the string must match the method name; the short delay lets the
            // confirmation run outside Start.
            Invoke("ConfirmFormat", 0.1f);
        }
        else
        {
            FightScene.FightFormat.localPosition = Vector2.zero;
            FightScene.FightFormat.gameObject.SetActive(true);
        }
    }

    void Update()
    {
        if (FightLogic.CurrentFight.Status == FightStatus.Fight)
        {
            // Fight time grows only in Fight status, so pause, prepare and duel stop the clock.
            FightLogic.CurrentFight.Time += Time.deltaTime;
            string endMessage;
            // The end check comes before AI polling and the challenge check, and returning skips
            // both once the fight is over.
            if (FightLogic.TestEndFight(out endMessage))
            {
                FightScene.ShowFightInfo(endMessage);
                return;
            }

            _aiTimer += Time.deltaTime;
            // Strictly more than 0.1 s must pass, and the timer is reset to 0 rather than reduced,
            // so at 60 fps the AI is asked about every seventh frame.
            if (_aiTimer > 0.1f)
            {
                var newAICommand = AIMethod.FIght_AICommand();
                if (_aiCurrentCommand != newAICommand)
                {
                    showAICommandChange(newAICommand);
                    _aiCurrentCommand = newAICommand;
                }
                _aiTimer = 0;
            }

            var hasDefenderChallenge = FightArmyLogic.HasStrategy(FightLogic.CurrentFight.Defender, FightStrategy.Challenge);
            var hasAttackerChallenge = FightArmyLogic.HasStrategy(FightLogic.CurrentFight.Attacker, FightStrategy.Challenge);
            // Either side's Challenge moves the fight to Duel and shows the overlay; pressing
            // Resume then calls startDuel.
            if (hasDefenderChallenge || hasAttackerChallenge)
            {
                FightLogic.CurrentFight.Status = FightStatus.Duel;
                GameUI.PlaySound(gameObject, "Duel/Enter");
                FightScene.ShowFightInfo(GameData.GetText(10257));
                return;
            }
        }
    }

    public void SelectFormat(int format)
    {
        // The previously chosen button becomes clickable again before the new one is disabled.
        if (_selectedFormat)
        {
            _selectedFormat.interactable = true;
        }

        // The clicked button is taken from the event system's selection, not from format; when
        // nothing is selected, as in the automatic Snake pick, the previous button is kept.
        if (EventSystem.current.currentSelectedGameObject != null)
        {
            _selectedFormat = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
        }
        if (_selectedFormat)
        {
            _selectedFormat.interactable = false;
        }

        // format is the int value of Game.FightFormat sent by the button.
        FightLogic.CurrentFight.PlayerArmy.Format = (Game.FightFormat) format;
        // Player units are regenerated and redrawn as a preview; the container is cleared first so
        // repeated picks don't stack objects.
        FightArmyLogic.GenerateUnits(FightLogic.CurrentFight.PlayerArmy);

        var parent = FightScene.FightField.Find("palFightUnit");
        AlleriaUnity.ClearChildren(parent);
        foreach (var unit in FightLogic.CurrentFight.PlayerArmy.Units)
        {
            var fightUnitObj = AlleriaUnity.Instantiate<GameObject>("Fight/FightUnit", parent);
            fightUnitObj.GetComponent<FightUnitController>().Show(unit);
        }

        Confirm.interactable = true;
    }

    public void ConfirmFormat()
    {
        FightScene.FightFormat.gameObject.SetActive(false);
        // The AI chooses its formation only after the player has confirmed.
        FightLogic.CurrentFight.AIArmy.Format = AIMethod.Fight_AI_SelectFormat();
        FightScene.CommandCtrl.Show();
        // _startFight clears the preview and regenerates both armies, including the player's, from
        // their chosen formations.
        _startFight();
    }

    public void Pause()
    {
        // Pause only acts during Fight, so it cannot replace an end, duel or prepare overlay.
        if (FightLogic.CurrentFight.Status == FightStatus.Fight)
        {
            FightLogic.CurrentFight.Status = FightStatus.Pause;
            FightScene.ShowFightInfo(GameData.GetText(10258));
        }
    }

    public void Resume()
    {
        if (FightLogic.CurrentFight.Status == FightStatus.End)
        {
            _endFight();
        }
        else if (FightLogic.CurrentFight.Status == FightStatus.Duel)
        {
            startDuel();
        }
        else if (FightLogic.CurrentFight.Status == FightStatus.Pause)
        {
            FightScene.HideFightInfo();
            FightScene.CommandCtrl.HideStrategy();
            FightLogic.CurrentFight.Status = FightStatus.Fight;
            // Resuming from a pause continues with the next unit, while Prepare below begins a
            // fresh turn.
            FightLogic.ActionNextUnit();
        }
        else if (FightLogic.CurrentFight.Status == FightStatus.Prepare)
        {
            FightScene.HideFightInfo();
            FightLogic.CurrentFight.Status = FightStatus.Fight;
            FightLogic.StartTurn();
        }
    }

    private void _startFight()
    {
        var cantainer = FightScene.FightField.Find("palFightUnit");
        AlleriaUnity.ClearChildren(cantainer);

        // Attacker units are created before defender units, all in the same container.
        FightArmyLogic.GenerateUnits(FightLogic.CurrentFight.Attacker);
        foreach (var unit in FightLogic.CurrentFight.Attacker.Units)
        {
            var fightUnitObj = AlleriaUnity.Instantiate<GameObject>("Fight/FightUnit", cantainer);
            fightUnitObj.GetComponent<FightUnitController>().Show(unit);
        }

        FightArmyLogic.GenerateUnits(FightLogic.CurrentFight.Defender);
        foreach (var unit in FightLogic.CurrentFight.Defender.Units)
        {
            var fightUnitObj = AlleriaUnity.Instantiate<GameObject>("Fight/FightUnit", cantainer);
            fightUnitObj.GetComponent<FightUnitController>().Show(unit);
        }

        // The AI prepares after both armies have units.
        AIMethod.FIght_AIPrepare();

        FightScene.Talk(FightSide.Attacker, GameData.GetText(10259));

        // The fight waits in Prepare until the player presses Resume on the overlay.
        FightLogic.CurrentFight.Status = FightStatus.Prepare;
        FightScene.ShowFightInfo(GameData.GetText(10260));
    }

    private void _endFight()
    {
        FightLogic.FinalizeFight();
        SceneHelper.Unload("Fight");
        var battleScene = SceneManager.GetSceneByName("Battle");
        // EndFight is called only when the Battle scene is loaded, once for each root object named
        // BattleRoot.
        foreach (var go in battleScene.isLoaded ? battleScene.GetRootGameObjects() : new GameObject[0])
        {
            if (go.name == "BattleRoot")
            {
                BattleInstance.EndFight();
            }
        }
    }

    private void startDuel()
    {
        DuelLogic.MakeDuel(FightLogic.CurrentFight.PlayerArmy, FightLogic.CurrentFight.AIArmy);
        FightScene.BaseCtrl.ToggleAudio(false);
        // Deactivating this object stops Update while the duel runs; BackToFight reactivates it.
        gameObject.SetActive(false);
        SceneHelper.ToScene("Duel", false);
    }

    private void showAICommandChange(FightCommand newAICommand)
    {
        var aiSide = FightLogic.CurrentFight.AiSide;
        // Text 10261 is the message for any command not listed below.
        var message = GameData.GetText(10261);
        switch (newAICommand)
        {
            case FightCommand.Defence:
                message = GameData.GetText(10262);
                break;
            case FightCommand.Flee:
                message = GameData.GetText(10263);
                break;
            case FightCommand.Forward:
                message = GameData.GetText(10264);
                break;
        }
        FightScene.Talk(aiSide, message);
    }

    /// <summary>
    /// After a duel the fight either shows its end message or sits paused with a message, so the
    /// player resumes by hand.
    /// </summary>
    public void BackToFight()
    {
        FightScene.BaseCtrl.ToggleAudio(true);
        gameObject.SetActive(true);
        SceneHelper.Unload("Duel");

        string endMessage;
        if (FightLogic.TestEndFight(out endMessage))
        {
            FightScene.ShowFightInfo(endMessage);
        }
        else
        {
            FightLogic.CurrentFight.Status = FightStatus.Pause;
            FightScene.ShowFightInfo(GameData.GetText(10265));
        }
    }

    private void ShowSetting()
    {
        GameUI.ShowSetting();
    }

    private void ShowNopass()
    {
        var testObj = Resources.Load<GameObject>("TEST/test");
        var parent = FightScene.FightField.Find("palFightUnit");
        // A player defender uses the contrary list, matching the mirrored background from Start; a
        // test marker is placed at every no-pass tile.
        var locations = FightLogic.CurrentFight.PlayerSide == FightSide.Defender
             ? FightLogic.CurrentFight.Field.NoPassLocationsContrary
             : FightLogic.CurrentFight.Field.NoPassLocations;
        for (var i = 0; i < locations.Length; i++)
        {
            var point = locations[i];
            var pos = FightScene.GetFightFieldPosition(point);
            var obj = AlleriaUnity.InstantiateObj(testObj, parent.gameObject);
            obj.transform.localPosition = pos;
        }
    }
}
