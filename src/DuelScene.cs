/*
 * Static access point to the duel scene's objects and its turn loop. Each property searches the
 * hierarchy by path (UI/Duel, UI/Generals and their children) on every read, so nothing is cached
 * and the objects must exist when read. StartDuel and NextTurn advance DuelLogic and then call
 * _action. If a side has lost, _action ends the duel through DuelController; on the Left side's
 * turn it enables the skill buttons; otherwise the AI picks a command for the right general.
 */
using UnityEngine;
using Game;
using Game.Logic;
using Game.Core;
using Game.AI;

public static class DuelScene {
	public static Transform DuelUI {
		get {
			return GameObject.Find("UI/Duel").transform;
		}
	}
	
	public static Transform Gelerals {
		get {
			return GameObject.Find("UI/Generals").transform;
		}
	}
	
	public static Transform LeftGeneral {
		get {
			return Gelerals.Find("LeftGeneral");
		}
	}
	
	public static Transform RightGeneral {
		get {
			return Gelerals.Find("RightGeneral");
		}
	}
	
	public static DuelGeneralController LeftGeneralCtrl {
		get {
			return LeftGeneral.GetComponent<DuelGeneralController>();
		}
	}
	
	public static DuelGeneralController RightGeneralCtrl {
		get {
			return RightGeneral.GetComponent<DuelGeneralController>();
		}
	}
	
	public static DuelController DuelCtrl {
		get {
			return DuelUI.GetComponent<DuelController>();
		}
	}
	
	public static Transform UI_Skills {
		get {
			return DuelUI.Find("Skills");
		}
	}
	
	public static void SetSkillsInteractable(bool interactable) {
    	foreach(Transform child in UI_Skills) {
			// Every child of Skills is expected to carry a Button.
			child.gameObject.GetComponent<UnityEngine.UI.Button>().interactable = interactable;
		}
	}
	
	public static DuelGeneralUIController LeftGeneralUI {
		get {
			return DuelUI.Find("LeftGeneral").GetComponent<DuelGeneralUIController>();
		}
	}
	
	public static DuelGeneralUIController RightGeneralUI {
		get {
			return DuelUI.Find("RightGeneral").GetComponent<DuelGeneralUIController>();
		}
	}
	
	public static void Init() {
    	
	}
	
	public static DuelGeneralController GetGeneralControllerBySide(DuelSide side) {
		// Any side other than Left maps to the right-hand controller.
		return side == DuelSide.Left ? LeftGeneralCtrl : RightGeneralCtrl;
	}
	
	public static DuelGeneralUIController GetGeneralUIControllerBySide(DuelSide side) {
		return side == DuelSide.Left ? LeftGeneralUI : RightGeneralUI;
	}
	
	public static void StartDuel() {
		DuelLogic.StartDuel();
		_action();
	}
	
	public static void NextTurn() {
		DuelLogic.NextTurn();
		_action();
	}
	
	private static void _action() {
		if(DuelLogic.GetLoseSide() == true) {
			DuelCtrl.FinalizeDuel();
			return;
		}
		
		if(DuelLogic.CurrentActionSide == DuelSide.Left) {
			SetSkillsInteractable(true);
		} else {
			// The AI's choice runs through PerformCommand, so the right general's turn plays its
			// talk and actions and ends in NextTurn like any other command.
			RightGeneralCtrl.PerformCommand((int)AIMethod.Duel_Command(DuelLogic.RightGeneral, DuelLogic.LeftGeneral));
		}
	}
}
