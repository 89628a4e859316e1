/*
 * Shows the message and result screens for events, command confirmation, command processing and
 * command results, and decides when control moves on. Each Show method sets _needClick,
 * _nextAction and _showingResult, then has MessageController type the text. A flow ends in
 * _endMessage, reached either by a timed Invoke or, after _waitMessage switches to WaitClick, by a
 * click detected in Update. In command flows the next action is _nextStep, which hides the screen
 * and either returns to the player's turn or advances DominationController.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using Game;
using Game.Data;
using Game.Logic;

public class ResultController : MonoBehaviour {

	private Transform _imgMessage;
	private Transform _imgResult;
	private Transform _imgClick;
	private Transform _btnOK;
	private Transform _btnCancel;
	private Main _main;
	private AudioClip _sound;
	private bool _needClick;
	private Command _currentCommand;
	private ResultStatus _showingResult;
	private DominationController _domination;
	private MessageController _message;
	private Action _nextAction;

	void Awake() {
		_imgMessage = transform.Find("imgMessage");
		_message = _imgMessage.GetComponentInChildren<MessageController>();
		_imgResult = transform.Find("imgResult");
		_imgClick = transform.Find("imgClick");
		_btnOK = transform.Find("btnOK");
		_btnCancel = transform.Find("btnCancel");
		_main = transform.GetComponentInParent<Main>();
		// OK calls _nextStep directly rather than _endMessage, so this path neither restores the
		// music nor sets the status to End.
		_btnOK.GetComponent<Button>().onClick.AddListener(() => _nextStep());
		_domination = transform.parent.GetComponentInChildren<DominationController>();
		iTween.Stop(_imgClick.gameObject);
		_imgClick.gameObject.GetComponent<Image>().color = Color.white;
		iTweenHelper.FadeTo(_imgClick.gameObject, 0, 0.5f, 0, true);
	}

	void Update() {
		// A click counts only after _waitMessage has set WaitClick and the text has finished
		// showing; clicks made while the text is still being shown are ignored.
		if (Input.GetMouseButtonDown(0) && _needClick && _showingResult == ResultStatus.WaitClick)
		{
			if (!_message.Showing) {
				_endMessage();
			}
		}
	}

	public void Hide() {
		AlleriaUnity.SetActiveWithChildren(gameObject, false);
	}

	public void ShowMessage(string message, Action nextAction) {
		_needClick = true;
		_showingResult = ResultStatus.Showing;
		_nextAction = nextAction;
		_imgMessage.Find ("imgGeneralFace").GetComponent<Image>().sprite = AlleriaUnity.Load<Sprite>("Face/people" + GameMath.Rand (0, 9));
		_imgMessage.Find ("txtGeneralName").GetComponent<Text>().text = GameData.GetText(10337);
		gameObject.SetActive(true);
		_btnOK.gameObject.SetActive(false);
		_btnCancel.gameObject.SetActive(false);
		_imgResult.gameObject.SetActive(false);
		_imgMessage.gameObject.SetActive(true);
		_imgClick.gameObject.SetActive(false);
		_startShowMessage(message);
	}

	/// <summary>
	/// _needClick starts false, so finishing the text does not call _waitMessage; instead a timer
	/// calls it after the event sound's length, or after 1.5 s in IOS_CHECK mode, and only then
	/// does a click continue.
	/// </summary>
	public void ShowMonthEventMessage(GameEvent eve, Action nextAction) {
		_needClick = false;
		_nextAction = nextAction;
		_showingResult = ResultStatus.Showing;
		_show ();
		_main.ToggleMusic(false);
		// Mystical-general events use a random face even when Result is a General.
		if (eve.Result is General && eve.Type != GameEventType.MysticalGeneral) {
			General general = eve.Result as General;
			_imgMessage.Find ("imgGeneralFace").GetComponent<Image> ().sprite = GameUI.GetGeneralImage (general);
			_imgMessage.Find ("txtGeneralName").GetComponent<Text> ().text = general.Name;
		} else {
			_imgMessage.Find ("imgGeneralFace").GetComponent<Image>().sprite = AlleriaUnity.Load<Sprite>("Face/people" + GameMath.Rand (0, 9));
			_imgMessage.Find ("txtGeneralName").GetComponent<Text>().text = GameData.GetText(10337);
		}
		_startShowMessage (eve.Description);

		// Only the NORMAL mode animates the result image in.
		switch((LoginImageType) GameData.entryResult.loginkv)
		{
		case (LoginImageType.NORMAL):
			GameUI.ScaleIn(_imgResult.gameObject);
			break;
		case (LoginImageType.IOS_CHECK):
			break;
		}



		GetResultFrame.SetFrame ("Main/Event/image" + ((int)eve.Type), string.Empty);
		_sound = AlleriaUnity.Load<AudioClip> ("Main/Event/sound" + ((int)eve.Type));
		// Stopping first cuts off any earlier clip still playing before the new one starts.
		_imgResult.GetComponent<AudioSource> ().Stop ();
		_imgResult.GetComponent<AudioSource> ().PlayOneShot (_sound);

		_main.UpdateHelp("<color=black>" + eve.Name + "</color>", null);

		// For a loginkv value other than these two cases, no timer is scheduled and the flow does
		// not advance by itself.
		switch((LoginImageType) GameData.entryResult.loginkv)
		{
		case LoginImageType.NORMAL:
			Invoke ("_waitMessage", _sound.length);
			break;
		case LoginImageType.IOS_CHECK:
			Invoke ("_waitMessage", 1.5f);
			break;
		}
	}

	/// <summary>
	/// Kingdom events end on a timer alone: _endMessage runs after the sound, or after 1.5 s, with
	/// no click needed. Attack events show the attacking corps' leader as the face.
	/// </summary>
	public void ShowKingdomEventMessage(GameEvent eve, Action nextAction) {
		_needClick = false;
		_nextAction = nextAction;
		_showingResult = ResultStatus.Showing;
		_show();
		_main.ToggleMusic(false);
		General headGeneral = null;
		if (eve.Type == GameEventType.AttackOtherCity || eve.Type == GameEventType.AttackSuccess || eve.Type == GameEventType.AttackFail) {
			Battle battle = eve.Result as Battle;
			headGeneral = battle.AttackCorps.Leader.General;
		}

		if (headGeneral != null) {
			_imgMessage.Find ("imgGeneralFace").GetComponent<Image> ().sprite = GameUI.GetGeneralImage (headGeneral);
			_imgMessage.Find ("txtGeneralName").GetComponent<Text> ().text = headGeneral.Name;
		} else {
			_imgMessage.Find ("imgGeneralFace").GetComponent<Image>().sprite = AlleriaUnity.Load<Sprite>("Face/people" + GameMath.Rand (0, 9));
			_imgMessage.Find ("txtGeneralName").GetComponent<Text>().text = GameData.GetText(10337);
		}

		switch((LoginImageType) GameData.entryResult.loginkv)
		{
		case (LoginImageType.NORMAL):
			GameUI.ScaleIn(_imgResult.gameObject);
			break;
		case (LoginImageType.IOS_CHECK):
			break;
		}



		GetResultFrame.SetFrame ("Main/Event/image" + ((int)eve.Type), string.Empty);
		_sound = AlleriaUnity.Load<AudioClip> ("Main/Event/sound" + ((int)eve.Type));
		_imgResult.GetComponent<AudioSource> ().Stop ();
		_imgResult.GetComponent<AudioSource> ().PlayOneShot (_sound);

		_main.UpdateHelp ("<color=black>" + eve.Name + "</color>", null);
		_startShowMessage (eve.Description);
			


		switch((LoginImageType) GameData.entryResult.loginkv)
		{
		case LoginImageType.NORMAL:
			Invoke ("_endMessage", _sound.length);
			break;
		case LoginImageType.IOS_CHECK:
			Invoke ("_endMessage", 1.5f);
			break;
		}


	}

	/// <summary>
	/// With no click needed, no timer and no next action, the screen stays up until it is hidden or
	/// another Show call replaces it.
	/// </summary>
	public void ShowKingdomMessage(Kingdom kingdom) {
		_needClick = false;
		_showingResult = ResultStatus.Showing;
		_nextAction = null;
		General king = kingdom.GetKing();

		_imgMessage.Find ("imgGeneralFace").GetComponent<Image>().sprite = GameUI.GetGeneralImage(king);
		_imgMessage.Find ("txtGeneralName").GetComponent<Text>().text = king.Name;
		_show();
		_startShowMessage(GameUI.FormatSuccess(kingdom.Name) + GameData.GetText(10338));
	}



	/// <summary>
	/// OK runs _nextStep. Cancel's listeners are replaced on each call, so only the latest cancel
	/// handler is attached.
	/// </summary>
	public void ShowCommandConfirm(Command command, UnityAction cancel) {
		_needClick = false;
		_currentCommand = command;
		_nextAction = () => _nextStep();
		_showingResult = ResultStatus.Showing;
		General currGeneral = command.CurrentGeneral;
		_btnCancel.GetComponent<Button>().onClick.RemoveAllListeners();
		_btnCancel.GetComponent<Button>().onClick.AddListener(cancel);
		_imgMessage.Find ("imgGeneralFace").GetComponent<Image>().sprite = GameUI.GetGeneralImage(currGeneral);
		_imgMessage.Find ("txtGeneralName").GetComponent<Text>().text = currGeneral.Name;
		_startShowMessage(command.Description);
		_main.UpdateHelp(GameData.GetText(10339), null);
		_show();
		_btnOK.gameObject.SetActive(true);
		_btnCancel.gameObject.SetActive(true);
	}

	/// <summary>
	/// Shows no text, only the order's image and sound; when the timer fires, _endMessage runs
	/// _nextStep.
	/// </summary>
	public void ShowCommandProcessing(Command command) {
		_needClick = false;
		_currentCommand = command;
		_nextAction = () => _nextStep();
		_showingResult = ResultStatus.Showing;
		_show();
		_main.ToggleMusic(false);

		switch((LoginImageType) GameData.entryResult.loginkv)
		{
		case (LoginImageType.NORMAL):
			GameUI.ScaleIn(_imgResult.gameObject);
			break;
		case (LoginImageType.IOS_CHECK):
			break;
		}

		// Looks up the image and sound under the order's own Id first and falls back to its
		// ParentID.
		GetResultFrame.SetFrame("Main/Result/image" + _currentCommand.Order.Id, "Main/Result/image" + _currentCommand.Order.ParentID);
		_sound = AlleriaUnity.LoadAny<AudioClip> (new string[]{"Main/Result/sound" + _currentCommand.Order.Id, "Main/Result/sound" + _currentCommand.Order.ParentID});
		_imgResult.GetComponent<AudioSource>().PlayOneShot(_sound);
		_main.UpdateHelp(string.Format(GameData.GetText(10340), _currentCommand.Order.Name), null);

		switch((LoginImageType) GameData.entryResult.loginkv)
		{
		case LoginImageType.NORMAL:
			Invoke ("_endMessage", _sound.length);
			break;
		case LoginImageType.IOS_CHECK:
			Invoke ("_endMessage", 1.5f);
			break;
		}
	}

	/// <summary>
	/// Waits for a click: finishing the text calls _waitMessage, and the click then leads to
	/// _endMessage and _nextStep.
	/// </summary>
	public void ShowCommandResult(Command command) {
		_needClick = true;
		_currentCommand = command;
		_showingResult = ResultStatus.Showing;
		_nextAction = () => _nextStep();
		_imgMessage.Find ("imgGeneralFace").GetComponent<Image>().sprite = GameUI.GetGeneralImage(_currentCommand.CurrentGeneral);
		_imgMessage.Find ("txtGeneralName").GetComponent<Text>().text = _currentCommand.CurrentGeneral.Name;
		_show();
		_startShowMessage(command.ResultDescription);
	}

	/// <summary>
	/// Leaves _nextAction unchanged, so whatever the previous call stored runs after the click.
	/// </summary>
	public void ShowMessage(string str) {
		_needClick = true;
		_showingResult = ResultStatus.Showing;
		_imgMessage.Find ("imgGeneralFace").GetComponent<Image>().sprite = GameUI.GetGeneralImage(GameData.GetGamePlay().PlayerKingdom.GetKing());
		_imgMessage.Find ("txtGeneralName").GetComponent<Text>().text = GameData.GetGamePlay().PlayerKingdom.GetKing().Name;
		_show();
		_startShowMessage(str);
	}

	private enum ResultStatus {
		End,
		Showing,
		WaitClick
	}

	/// <summary>
	/// Resets the screen to the message-only view, hiding the buttons, the result image and the
	/// click hint.
	/// </summary>
	private void _show() {
		gameObject.SetActive(true);
		_btnOK.gameObject.SetActive(false);
		_btnCancel.gameObject.SetActive(false);
		_imgResult.gameObject.SetActive(false);
		_imgMessage.gameObject.SetActive(true);
		_imgClick.gameObject.SetActive(false);
	}

	/// <summary>
	/// The status check means a timer and a click arriving together still run _nextAction only
	/// once.
	/// </summary>
	private void _endMessage() {
		if (_showingResult != ResultStatus.End) {
			_showingResult = ResultStatus.End;
			_main.ToggleMusic(true);
			if (_nextAction != null) {
				_nextAction();
			}
		}
	}

	/// <summary>
	/// Acts only from Showing, so a late callback after the message has ended or is already waiting
	/// is ignored.
	/// </summary>
	private void _waitMessage() {
		if (_showingResult == ResultStatus.Showing) {
			_needClick = true;
			_showingResult = ResultStatus.WaitClick;
			_main.ToggleMusic(true);
			_imgClick.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Requires _currentCommand to be set. A completed command returns to the player's turn;
	/// otherwise the header is refreshed and domination moves to its next step.
	/// </summary>
	private void _nextStep() {
		Hide();
		if (_currentCommand.Completed) {
			_main.PlayMyTurn();
		} else {
			_main.UpdateHeader();
			_domination.NextStep();
		}
	}

	/// <summary>
	/// The _waitMessage callback is passed only when a click is needed; timed flows advance through
	/// Invoke instead.
	/// </summary>
	private void _startShowMessage(string message) {
		if (_needClick) {
			_message.ShowMessage(message, _waitMessage);
		} else {
			_message.ShowMessage(message, null);
		}
	}

	private ResultFrame _resultFrame;
	/// <summary>
	/// Gets the ResultFrame on _imgResult, adding one if it is missing, and caches it after the
	/// first lookup.
	/// </summary>
	private ResultFrame GetResultFrame {
		get {
			if (_resultFrame == null) {
				_resultFrame = _imgResult.GetComponent<ResultFrame>();
				if (_resultFrame == null) {
					_resultFrame = _imgResult.gameObject.AddComponent<ResultFrame>();
				}
			} 

			return _resultFrame;
		}
	}

}
