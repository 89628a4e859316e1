/*
 * Drives one general's on-screen actions in a turn-based duel. PerformCommand disables the skill
 * buttons and has the general speak a line, and when that talk calls back, _startCommand branches.
 * Induce speaks again and then rolls the induce result, Flee rolls a flee result, Surround marks
 * the leader Capture, and the attack commands start the Forward action. Update works as a small
 * state machine: Forward rides to _destination, Attack triggers an animation and schedules _attack
 * and _endAttack, Back returns to the start, and Flee rides to _fleePosition. Each of these paths
 * leads to _nextTurn, and the opponent's controllers, looked up in Start, receive the hurt, block
 * and flee calls.
 */
using UnityEngine;
using Game;
using Game.Logic;
using Game.Data;
using Game.Core;
using Game.AI;

public class DuelGeneralController : MonoBehaviour {
	public DuelSide Side;
	
	public float MoveSpeed = 50f;
	/// <summary>
	/// Horizontal distance from the start: the general rides this far right to attack and this far
	/// left to flee.
	/// </summary>
	public float MoveOffset = 0;
	
	private Vector3 _orginalPosition;
	private Vector3 _destination;
	private Vector3 _fleePosition;
	
	/// <summary>
	/// Update does nothing while this is false; finishing a Back or Flee movement clears it.
	/// </summary>
	private bool _acting = false;
	private DuelAction _action = DuelAction.None;
	private enum DuelAction {
		None,
		Forward,
		Attack,
		Back,
		Flee
	}
	
	private Animator _animator = null;
	private DuelCommand _command = DuelCommand.Attack;
	
	private DuelGeneralUIController _myGeneralUICtrl;
	private DuelGeneralUIController _opGeneralUICtrl;
	
	private DuelGeneralController _opGeneralCtrl;
	
	private FightArmy _myArmy;
	private FightArmy _opArmy;
		
	// Use this for initialization
	void Start() {
		_animator = GetComponent<Animator>();
		_orginalPosition = transform.position;
		_destination = _orginalPosition + Vector3.right * MoveOffset;
		_fleePosition = _orginalPosition - Vector3.right * MoveOffset;
		_acting = false;
		_action = DuelAction.None;
		
		var opSide = DuelLogic.GetOpponentDuelSide(Side);
		_myArmy = DuelLogic.GetFightArmyBySide(Side);
		_opArmy = DuelLogic.GetFightArmyBySide(opSide);
		
		_opGeneralCtrl = DuelScene.GetGeneralControllerBySide(opSide);
		_opGeneralUICtrl = DuelScene.GetGeneralUIControllerBySide(opSide);
		_myGeneralUICtrl = DuelScene.GetGeneralUIControllerBySide(Side);
	}
	
	// Update is called once per frame
	void Update() {
		if(_acting == false) return;
		
		switch(_action) {
		case DuelAction.Forward:
			_animator.SetFloat("moveSpeed", 0.3f);
			transform.position = Vector3.MoveTowards(transform.position, _destination, MoveSpeed * Time.deltaTime);
			// On arrival the state becomes Attack, which runs once on the next frame because that
			// case sets _action back to None.
			if(Vector3.Distance(transform.position, _destination) < 0.001f) {
				_action = DuelAction.Attack;
			}
			break;
		case DuelAction.Attack:
			GameUI.PlaySound(gameObject, "Duel/Soar");
			// Each command sets the animation state, the time the hit applies (attackDelay) and
			// the time the ride back starts (attackLength); for Heavy the hit lands at 1.5 s and
			// the return starts at 1.83 s.
			var state = "attack01";
			
			var attackLength = 1f;
			var attackDelay = 0.5f;
			
			// Commands other than Heavy and Ctritical keep attack01 and the 1 s / 0.5 s timing.
			if(_command == DuelCommand.Heavy) {
				state = "attack02";
				
				attackLength = 1.83f;
				attackDelay = 1.5f;
			}
			
			if(_command == DuelCommand.Ctritical) {
				state = "attack03";
				
				attackLength = 1.17f;
				attackDelay = 0.7f;
			}
			
			_animator.SetFloat("moveSpeed", 0);
			_animator.SetTrigger(state);
			// Cleared here so the trigger and the Invoke calls are not repeated every frame while
			// the timers run.
			_action = DuelAction.None;
			
			// Invoke finds these methods by name, so renaming _attack or _endAttack stops these
			// calls.
			Invoke("_attack", attackDelay);
			Invoke("_endAttack", attackLength);
			break;
		case DuelAction.Back:
			_animator.SetFloat("moveSpeed", 0.3f);
			transform.position = Vector3.MoveTowards(transform.position, _orginalPosition, MoveSpeed * Time.deltaTime);
			if(Vector3.Distance(transform.position, _orginalPosition) < 0.001f) {
				_end();
			}
			break;
		case DuelAction.Flee:
			_animator.SetFloat("moveSpeed", 0.3f);
			transform.position = Vector3.MoveTowards(transform.position, _fleePosition, MoveSpeed * Time.deltaTime);
			if(Vector3.Distance(transform.position, _fleePosition) < 0.01f) {
				_fleed();
			}
			break;
		}
	}
	
	public void PerformCommand(int command) {
		DuelScene.SetSkillsInteractable(false);
	
		// The int is cast directly to DuelCommand; a value outside the six cases below leaves the
		// skills disabled and starts nothing.
		_command = (DuelCommand)command;
		
		switch(_command) {
		case DuelCommand.Attack:
			_myGeneralUICtrl.Talk(GameData.GetText(10237),  _startCommand);
			break;
		case DuelCommand.Heavy:
			_myGeneralUICtrl.Talk(GameData.GetText(10238),  _startCommand);
			break;
		case DuelCommand.Ctritical:
			_myGeneralUICtrl.Talk(GameData.GetText(10239),  _startCommand);
			break;
		case DuelCommand.Induce:
			_myGeneralUICtrl.Talk(GameData.GetText(10240),  _startCommand);
			break;
		case DuelCommand.Flee:
			_myGeneralUICtrl.Talk(GameData.GetText(10241),  _startCommand);
			break;
		case DuelCommand.Surround:
			_myGeneralUICtrl.Talk(GameData.GetText(10242),  _startCommand);
			break;
		}
	}
	
	private void _startCommand() {
		if(_command == DuelCommand.Induce) {
			_myGeneralUICtrl.Talk(GameData.GetText(10243),  _induce);
		} else if(_command == DuelCommand.Flee) {
			// A non-Idle result is stored on this leader; only Flee makes the general ride off,
			// and any other result lets the opponent speak before the turn passes.
			var initiative = CoreMethod.Duel_Flee(_myArmy, _opArmy);
			if(initiative != FightUnitStatus.Idle) {
				_myArmy.Leader.Status = initiative;
			}
			
			if(initiative == FightUnitStatus.Flee) {
				Flee();
			} else {
				_opGeneralUICtrl.Talk(GameData.GetText(10244),  _nextTurn);
			}
		} else if(_command == DuelCommand.Surround) {
			surround();
		} else {
			forward();
		}
    }
	
	private void forward() {
		_action = DuelAction.Forward;
		_acting = true;
		run();
	}
	
	private void _attack() {
		// The sign of the damage decides the outcome: positive hurts the opponent, negative hurts
		// this general while the opponent blocks, and zero has the opponent block and still
		// refresh its stamina bar.
		var damage = CoreMethod.Duel_GetDamage(_myArmy, _opArmy, _command);
		Debug.Log(string.Format(GameData.GetText(10245), _myArmy.BattleArmy.General.Name, _opArmy.BattleArmy.General.Name, _command, damage));
		if(damage > 0) {
			GameUI.PlaySound(gameObject, "Duel/Hit");
			
			_opGeneralCtrl.Hurt(damage);
			_opGeneralUICtrl.ShowHurt();
		} else if(damage < 0) {
			Hurt(damage);
			_myGeneralUICtrl.ShowHurt();
			
			_opGeneralCtrl.Block();
		} else {
			_opGeneralCtrl.Block();
			_opGeneralUICtrl.ShowHurt();
		}
	}
	
	private void _endAttack() {
		// Faces the general back (180 on y) for the ride home; _end restores the forward facing.
		transform.localEulerAngles = new Vector3(0, 180, 0);
		
		_action = DuelAction.Back;
	}
	
	private void _return() {
		transform.localEulerAngles = new Vector3(0, 180, 0);
		
		_action = DuelAction.Back;
		run();
	}
	
	private void _end() {
		_action = DuelAction.None;
		_animator.SetFloat("moveSpeed", 0);
		
		transform.localEulerAngles = new Vector3(0, 0, 0);
		_acting = false;
		// Ends a finished attack: stops the run animation and Update, then passes the turn after
		// 1.5 seconds.
		Invoke("_nextTurn", 1.5f);
	}
	
	private void _induce() {
		var ratio = 0f;
		var initiative = CoreMethod.Duel_Induce(_myArmy, _opArmy, out ratio);
			
		// A non-Idle result is applied to the opponent's leader; on Flee the opponent's controller
		// rides off, and its own _fleed passes the turn.
		if(initiative != FightUnitStatus.Idle) {
			_opArmy.Leader.Status = initiative;
				
			if(initiative == FightUnitStatus.Flee) {
				_opGeneralCtrl.Flee();
			} else {
				_nextTurn();
			}
		} else {
			_opGeneralUICtrl.Talk(GameData.GetText(10246),  _nextTurn);
		}
	}
	
	private void surround() {
		// Surround marks this leader as Capture and passes the turn without any movement.
		_myArmy.Leader.Status = FightUnitStatus.Capture;
		_nextTurn();
	}
	
	/// <summary>
	/// Public so the opposing controller can make this general ride off after a successful induce.
	/// </summary>
	public void Flee() {
		_action = DuelAction.Flee;
		_acting = true;
		run();
	}
	
	private void _fleed() {
		_action = DuelAction.None;
		_animator.SetFloat("moveSpeed", 0);
		_acting = false;
		
		_nextTurn();
	}
	
	private void _nextTurn() {
		DuelScene.NextTurn();
	}
	
	private void run() {
		GameUI.PlaySound(gameObject, "Duel/Horse");
	}
	
	/// <summary>
	/// The hurt animation plays only for positive damage, but MakeDamage receives the value either
	/// way, including the negative amount passed from _attack.
	/// </summary>
	public void Hurt(int damage) {
		if(damage > 0) {
			_animator.SetTrigger("hurt");
		}
		
		DuelLogic.MakeDamage(_myArmy, damage);
	}
	
	public void Block() {
		GameUI.PlaySound(gameObject, "Duel/Block");
		_animator.SetTrigger("block");
	}
	
	public void Die() {
		_animator.SetTrigger("die");
	}
}
