/*
 * Animates a projectile across the fight field from an attacker to a target point and then applies
 * its effect. FireArrow or FireBomb must run first: each activates the object, records the
 * attacker, and sets the start position, the target and the sprite frames. While the current
 * fight's status is Fight, Update cycles the frames and moves toward the target, then calls
 * _finalize once it is within one unit. An arrow applies the attack, destroys itself and runs the
 * callback; a bomb hides its image, shows its Explode child, applies bomb damage and is destroyed
 * two seconds later.
 */
using UnityEngine;
using System.Linq;
using Game;
using Game.Logic;
using Game.Data;

public class BulletController : MonoBehaviour {
	private enum BulletType {
		Arrow = 1,
		Bomb = 2,
	}
	
	private UnityEngine.UI.Image _arrowImage;
	/// <summary>
	/// Fractional frame position: its floor indexes _currentSprites, and it resets to zero after
	/// the last frame.
	/// </summary>
	private float _animationCounter = 0f;
	public float AnimationSpeed = 5f;
	public float MoveSpeed = 150f;
	private FightUnit _attacker {get;set;}
	private Vector2 _targetPostion {get;set;}
	private Sprite[] _currentSprites;
	private BulletType _type {get;set;}
	private System.Action _callback = null;
	/// <summary>
	/// Gates Update; _finalize clears it first, so the hit or bomb effect is applied only once.
	/// </summary>
	private bool _active = false;
	
	void Awake() {
		_arrowImage = GetComponent<UnityEngine.UI.Image>();
		
		// Stays hidden until a Fire method activates it.
		gameObject.SetActive(false);
		_active = false;
	}
	
	// Update is called once per frame
	void Update() {
		if(_attacker == null) return;
		if(_active == false) return;
		
		// Both animation and movement pause while the fight is not in progress.
		if(FightLogic.CurrentFight.Status != FightStatus.Fight) return;
		
		_animationCounter += Time.deltaTime * AnimationSpeed;
		
		var currentIndex = Mathf.FloorToInt(_animationCounter);
		// At AnimationSpeed 5 the counter gains 5 frames per second; with the 4 bomb frames, index
		// 4 wraps back to frame 0.
		if(currentIndex >= _currentSprites.Length) {
			currentIndex = 0;
			_animationCounter = 0;
		}
		
		_arrowImage.sprite = _currentSprites[currentIndex];
		
		// Speed scales with GameInstance.FightSpeed: at FightSpeed 2 the step is 150 × 1.5 = 225
		// units per second.
		transform.localPosition = Vector2.MoveTowards(transform.localPosition, _targetPostion, MoveSpeed * (1 + GameInstance.FightSpeed * 0.25f) * Time.deltaTime);
		
		if(Vector2.Distance(transform.localPosition, _targetPostion) < 1) {
			_finalize();
		}
	}
	
	/// <summary>
	/// Returned vector is used as Euler angles, angleX on x and angleZ on z. A
	/// vertical gap above 20 overrides the horizontal facing.
	/// </summary>
	Vector3 GetArrowOrientation(Vector3 startPos, Vector3 targetPos){
		var angleX = 0f;
		var angleZ = 0f;
		
		// A target to the right sets 180 on both x and z.
		if(startPos.x < targetPos.x) {
			angleX = 180;
			angleZ = 180;			
		}
		
        // Start y 100 and target y 50 give a gap of 50, which is over 20, so z becomes 90 whatever
        // the horizontal order.
        if(Mathf.Abs(startPos.y-targetPos.y) > 20) {
            if(startPos.y > targetPos.y) {
            	angleX = 0;
            	angleZ = 90;
        	}
			else {
				angleX = 0;
				angleZ = 270;
        	}
        }

        return new Vector3(angleX, 0, angleZ);
	}
	
	public void FireArrow(FightUnit attacker,  System.Action callback) {
		gameObject.SetActive(true);
		_active = true;
		
		_callback = callback;
		
		_type = BulletType.Arrow;
		
		_attacker = attacker;
		
		transform.localPosition = FightScene.GetFightFieldPosition(attacker.Location);
		_targetPostion = FightScene.GetFightFieldPosition(_attacker.TargetUnit.Location);
		
		// The FireArrow sprites are used when the attacker's army has the FireArrow strategy,
		// otherwise the Arrow sprites.
		_currentSprites = AlleriaUnity.LoadAll<Sprite>("Fight/" + (FightArmyLogic.HasStrategy(attacker.FightArmy, FightStrategy.FireArrow) ? "FireArrow" : "Arrow"), true);
		
		transform.localEulerAngles = GetArrowOrientation(transform.localPosition, _targetPostion);
	}
	
	public void FireBomb(FightUnit attacker) {
		gameObject.SetActive(true);
		_active = true;
		
		_type = BulletType.Bomb;
		
		_attacker = attacker;
		
		transform.localPosition = FightScene.GetFightFieldPosition(attacker.Location);
		
		var fieldDirection = FightArmyLogic.GetForwardDirection(attacker.FightArmy);
		// A bomb flies two cells in its army's forward direction, not toward a target unit.
		_targetPostion = FightScene.GetFightFieldPosition(_attacker.Location + (fieldDirection == FightUnitDirection.Left ? Point.Left : Point.Right) * 2);
		
		// Bomb frames are grouped four per direction, and the direction's enum value minus one
		// picks the group, so value 2 takes frames 4 to 7.
		_currentSprites = AlleriaUnity.LoadAll<Sprite>("Fight/Bomb", true).Skip(((int)fieldDirection - 1) * 4).Take(4).ToArray();
	}
	
	private void _finalize() {
		_active = false;
		
		switch(_type) {
		case BulletType.Arrow:
			FightUnitLogic.AttackTarget(_attacker);
			DestroyObject(gameObject);
			
			if(_callback != null) {
				_callback();
			}
			
			break;
		case BulletType.Bomb:
			// The transparent color hides the bomb while Explode shows, and the two-second delayed
			// destroy keeps the object alive meanwhile.
			_arrowImage.color = new Color(0, 0, 0, 0);
			transform.Find("Explode").gameObject.SetActive(true);
			FightUnitLogic.BombTarget(_attacker);
			DestroyObject(gameObject, 2f);
			break;
		}
		
	}
}
