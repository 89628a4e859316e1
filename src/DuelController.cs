/*
 * The duel's outcome runs as a chain of callbacks. FinalizeDuel finds the winner and loser and
 * stores them in fields. Then a spoken line ends in either checkWeapon or over. checkWeapon leads
 * to checkArmor, either directly or through getWeapon, and checkArmor leads to over, directly or
 * through getArmor. Each confirm box passes its accept and decline handlers as the next link.
 * Because of this, FinalizeDuel must run before any later link, since they all read the stored
 * winner and loser. Start widens the camera and Update zooms it back in before the duel begins.
 */
using Game;
using Game.Data;
using Game.Logic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Runs the one-on-one duel scene, then offers the loser's special gear to the winner before going
/// back to the battle. It starts after the generals' panels, whose Start hides the bubble the
/// opening line is spoken in.
/// </summary>
[DefaultExecutionOrder(1)]
public class DuelController : MonoBehaviour
{
    public GameObject DuelCamera;

    private bool _showingDual;

    private Camera _camera;

    private float _normalFieldOfView;

    void Awake()
    {
        DuelScene.Init();

        _camera = DuelCamera.GetComponent<Camera>();

        ChangeIamge.Instance.ChangeCanvasImage();
    }

    void Start()
    {
        DuelScene.SetSkillsInteractable(false);

        // The normal field of view is saved before being overwritten, because Update zooms back
        // toward this value.
        _normalFieldOfView = _camera.fieldOfView;
        _camera.fieldOfView = 180; 

        // Update zooms in to the normal view, then the opening line starts the duel.
        _showingDual = true;
    }

    void Update()
    {
        if (_showingDual)
        {
            // Each frame closes a Time.deltaTime share of the remaining gap. At 60 fps, going from
            // 180 toward 60 first moves about 2 degrees per frame, then slows down as the gap
            // shrinks.
            _camera.fieldOfView = Mathf.Lerp(_camera.fieldOfView, _normalFieldOfView, Time.deltaTime);
            // A 0.5-degree threshold ends the zoom, since the lerp only approaches the target and
            // would otherwise take a very long time to reach it exactly.
            if (Mathf.Abs(_camera.fieldOfView - _normalFieldOfView) < 0.5f)
            {
                _showingDual = false;
                DuelScene.LeftGeneralUI.Talk(GameData.GetText(10231), DuelScene.StartDuel, 1.5f);
            }
        }
    }

    /// <summary>
    /// Set by FinalizeDuel and read by the later links in the callback chain.
    /// </summary>
    private DuelSide winSide;
    private DuelSide loseSide;
    private FightArmy winner;
    private FightArmy loser;
    public void FinalizeDuel()
    {
        loseSide = DuelLogic.LoseSide;
        loser = DuelLogic.GetFightArmyBySide(loseSide);
        winSide = DuelLogic.GetOpponentDuelSide(loseSide);
        winner = DuelLogic.GetFightArmyBySide(winSide);

        DuelGeneralController loserController = DuelScene.GetGeneralControllerBySide(loseSide);
        DuelGeneralUIController loserUi = DuelScene.GetGeneralUIControllerBySide(loseSide);
        DuelGeneralUIController winnerUi = DuelScene.GetGeneralUIControllerBySide(winSide);
        // A dead or captured loser leads to the equipment offers. A loser who fled or left goes
        // straight to over.
        switch (loser.Leader.Status)
        {
            case FightUnitStatus.Dead:
                loserController.Die();
                winnerUi.Talk(GameData.GetText(10232), checkWeapon, 3);
                break;
            case FightUnitStatus.Capture:
                loserUi.Talk(GameData.GetText(10233), checkWeapon, 3);
                break;
            case FightUnitStatus.Flee:
                winnerUi.Talk(GameData.GetText(10234), over, 3);
                break;
            case FightUnitStatus.Leave:
                loserUi.Talk(GameData.GetText(10235), over, 3);
                break;
        }
    }

    private void checkWeapon()
    {
        BattleArmy loserArmy = loser.BattleArmy;
        General loserGeneral = loserArmy.General;
        Equipment loserWeapon = loserGeneral.GetWeapon();
        General winnerGeneral = winner.BattleArmy.General;
        // Only a special weapon owned by an AI-controlled corps is offered. Declining moves on to
        // the armor check.
        if (loserArmy.Corps.IsAI && loserWeapon.IsSpecial())
        {
            string msg = string.Format(GameData.GetText(10236), loserGeneral.Name, loserWeapon.Name, winnerGeneral.Name, winnerGeneral.GetWeapon().Name);
            GameUI.ShowConfirmBox(msg, getWeapon, checkArmor, GameUI.GetEquipmentImage(loserWeapon));
        }
        else
        {
            checkArmor();
        }
    }

    private void getWeapon()
    {
        // The false flag moves the weapon. getArmor passes true to move the armor.
        GeneralLogic.GiveEquipment(loser.BattleArmy.General, winner.BattleArmy.General, false);
        checkArmor();
    }

    private void checkArmor()
    {
        BattleArmy loserArmy = loser.BattleArmy;
        General loserGeneral = loserArmy.General;
        Equipment loserArmor = loser.BattleArmy.General.GetArmor();
        General winnerGeneral = winner.BattleArmy.General;
        if (loserArmy.Corps.IsAI && loserArmor.IsSpecial())
        {
            // The armor prompt is built from a literal format string: loser name, armor name,
            // winner name, winner's current armor.
            string msg = string.Format("从<color=black>{0}</color>身上发现绝世防具<color=black>{1}</color>,是否装备给<color=black>{2}</color>? (当前防具<color=black>{3}</color>) ", loserGeneral.Name, loserArmor.Name, winnerGeneral.Name, winnerGeneral.GetArmor().Name);
            GameUI.ShowConfirmBox(msg, getArmor, over, GameUI.GetEquipmentImage(loserArmor));
        }
        else
        {
            over();
        }
    }

    private void getArmor()
    {
        GeneralLogic.GiveEquipment(loser.BattleArmy.General, winner.BattleArmy.General, true);
        over();
    }

    private void over()
    {
        // The duel scene is unloaded first. The Fight scene's root is then reactivated, and its
        // controller resumes the fight.
        DuelLogic.EndDuel();
        SceneHelper.Unload("Duel");

        foreach (GameObject go in SceneManager.GetSceneByName("Fight").GetRootGameObjects())//获取指定场景的所有gameobject
        {
            if (go.name == "FightRoot")
            {
                Transform fightRoot = go.transform.Find("Fight");
                fightRoot.gameObject.SetActive(true);
                fightRoot.GetComponent<FightController>().BackToFight();
            }
        }
    }
}
