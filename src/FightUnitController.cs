/*
 * Animates one battle unit on the fight field and drives its turn. Show binds a FightUnit and
 * loads its sprite sheet. Each LateUpdate then mirrors the unit's amount, hurt flash, prepare
 * marker and animation frames, and, while the unit holds Action, finishes its attack, move or idle
 * turn. Turns end through _done, which clears Action, sets Idle and, unless told not to, schedules
 * FightLogic.ActionNextUnit after a gap, so the fight moves on one acting unit at a time. Units
 * that flee or die are hidden in FixedUpdate, and pass the turn on if they held it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Game;
using Game.Data;
using Game.Util;
using Game.Logic;

public class FightUnitController : MonoBehaviour
{
    private Image _unitImage;
    private float _animationCounter;
    private Sprite[] _moveSprites;
    private Sprite[] _currentSprites;
    private FightUnitStatus _prevStatus;
    private AudioSource _audio;
    private UIGraphicEffect _uiEffect;
    private Transform _amountBack;
    private float _moveAnimationSpeed = 6;
    private float _attackAnimationSpeed = 6;
    private Text _amount;
    private Transform _star;
    private Transform _prepare;
    private bool _dead;
    public FightUnit CurrentFightUnit { get; private set; }

    void Awake()
    {
        Transform img = transform.Find("Image");
        this._unitImage = img.GetComponent<Image>();
        this._uiEffect = img.GetComponent<UIGraphicEffect>();
        this._amountBack = transform.Find("AmountBack");
        this._amount = this._amountBack.GetComponentInChildren<Text>();
        this._star = transform.Find("Star");
        this._prepare = transform.Find("Prepare");
        this._dead = false;
        // Stays hidden until Show binds a unit.
        this.gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
        this._audio = GetComponentInParent<AudioSource>();
    }

    void FixedUpdate()
    {
        // _dead is set on destroy, so removal happens only once.
        if (this.CurrentFightUnit == null || this._dead) return;
        if (this.CurrentFightUnit.Status == FightUnitStatus.Flee || this.CurrentFightUnit.Status == FightUnitStatus.Dead)
        {
            _destroy();
            return;
        }
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // Nothing updates unless the current fight is in the Fight status.
        if (this.CurrentFightUnit == null || FightLogic.CurrentFight.Status != Game.FightStatus.Fight || this._dead) return;
        this._amount.text = this.CurrentFightUnit.Amount.ToString();
        if (this.CurrentFightUnit.Hurting)
        {
            this._uiEffect.ShowEffect();
            this._audio.PlayOneShot(AlleriaUnity.Load<AudioClip>("Fight/Hit"));
            // Clearing Hurting makes each hit flash and sound exactly once.
            this.CurrentFightUnit.Hurting = false;
        }
        // A Bomb strategy on a zhujiang unit is used up here and becomes a single Cast, which
        // _cast handles at the end of this same frame.
        if (this.CurrentFightUnit.Type == FightUnitType.zhujiang && FightArmyLogic.HasStrategy(this.CurrentFightUnit.FightArmy, FightStrategy.Bomb))
        {
            FightArmyLogic.RemoveStrategy(this.CurrentFightUnit.FightArmy, FightStrategy.Bomb);
            this.CurrentFightUnit.Status = FightUnitStatus.Cast;
        }
        if (this.CurrentFightUnit.Status != this._prevStatus)
        {
            this._changeAnimation();
        }
        if (this._prepare.gameObject.activeSelf != this.CurrentFightUnit.Prepare)
        {
            this._prepare.gameObject.SetActive(this.CurrentFightUnit.Prepare);
            if (this.CurrentFightUnit.Prepare)
            {
                iTweenHelper.PunchScale(this._prepare.gameObject, Vector3.one * 0.5f, 0.3f, 0, false);
            }
        }
        // Attack frames advance only for the acting unit. An attacker that is not acting keeps its
        // current frame.
        if (this.CurrentFightUnit.Status == FightUnitStatus.Idle
            || this.CurrentFightUnit.Status == FightUnitStatus.Move
            || this.CurrentFightUnit.Status == FightUnitStatus.Cast
            || (this.CurrentFightUnit.Action && this.CurrentFightUnit.Status == FightUnitStatus.Attack))
        {
            float animationSpeed = (this.CurrentFightUnit.Status == FightUnitStatus.Cast || this.CurrentFightUnit.Status == FightUnitStatus.Attack) ? this._attackAnimationSpeed : this._moveAnimationSpeed;
            // Frame rate grows by a quarter per FightSpeed step. At speed 6 with FightSpeed 2, the
            // counter gains 6 × 1.5 = 9 per second, so a two-frame cycle lasts about 0.22 seconds.
            this._animationCounter += Time.deltaTime * animationSpeed * (1 + GameInstance.FightSpeed * 0.25f);
            int imageIndex = Mathf.FloorToInt(this._animationCounter);
            // When an acting attacker's cycle ends, it lands its hit: AttackRange above 1 fires an
            // arrow, otherwise it strikes in melee. The return skips the rest of this frame.
            if (imageIndex >= this._currentSprites.Length)
            {
                imageIndex = 0;
                this._animationCounter = 0;
                if (this.CurrentFightUnit.Action && this.CurrentFightUnit.Status == FightUnitStatus.Attack)
                {
                    if (this.CurrentFightUnit.AttackRange > 1)
                    {
                        this._fire();
                    }
                    else
                    {
                        this._attack();
                    }
                    return;
                }
            }
            this._unitImage.sprite = this._currentSprites[imageIndex];
        }
        if (this.CurrentFightUnit.Action)
        {
            switch (this.CurrentFightUnit.Status)
            {
                case FightUnitStatus.Idle:
                    // An idle acting unit ends at once with nowait, which picks the AI gap delay
                    // even for player units.
                    this._done(true, true);
                    break;
                case FightUnitStatus.Move:
                    Vector2 targetPosition = FightScene.GetFightFieldPosition(this.CurrentFightUnit.TargetLocation);
                    // Move speed grows by half per FightSpeed step, so FightSpeed 2 doubles it.
                    // Within 1 unit of the target, the unit snaps to it, records the new Location
                    // and ends its turn.
                    this.transform.localPosition = Vector2.MoveTowards(this.transform.localPosition, targetPosition, GameParams.FIGHT_UNIT_MOVE_SPEED * (1 + GameInstance.FightSpeed * 0.5f) * Time.deltaTime);
                    if (Vector2.Distance(this.transform.localPosition, targetPosition) < 1)
                    {
                        this.transform.localPosition = targetPosition;
                        this.CurrentFightUnit.Location = this.CurrentFightUnit.TargetLocation;
                        this._done(true, false);
                    }
                    break;
            }
        }
        if (this.CurrentFightUnit.Status == FightUnitStatus.Cast)
        {
            this._cast();
        }
    }
    void _changeAnimation()
    {
        this._prevStatus = this.CurrentFightUnit.Status;
        this._animationCounter = 0;
        // Each direction owns two consecutive sprites: direction 1 uses frames 0 and 1, and
        // direction 3 uses frames 4 and 5.
        this._currentSprites = _moveSprites.Skip(((int)this.CurrentFightUnit.Direction - 1) * 2).Take(2).ToArray();
        this._unitImage.sprite = this._currentSprites[0];
        this._unitImage.SetNativeSize();
    }

    public void Show(FightUnit unit)
    {
        this.gameObject.SetActive(true);
        this.CurrentFightUnit = unit;
        // Units of AI corps load the sheet with suffix 2, and the player's units load suffix 1.
        int aiNum = unit.FightArmy.BattleArmy.Corps.IsAI ? 2 : 1;
        this._moveSprites = AlleriaUnity.LoadAll<Sprite>("Fight/" + unit.Type.ToString() + aiNum, true);
        this.transform.localPosition = FightScene.GetFightFieldPosition(unit.Location);
        this._star.gameObject.SetActive(unit.Type == FightUnitType.zhujiang);
        this._prepare.gameObject.SetActive(false);
        this._changeAnimation();
    }

    void _attack()
    {
        FightUnitLogic.AttackTarget(this.CurrentFightUnit);
        this._done(true, false);
    }


    void _fire()
    {
        // If arrow gold is spent, the turn ends without scheduling the next unit, and the arrow's
        // _next callback moves the fight on. Otherwise the turn ends with the normal delay.
        if (FightUnitLogic.SpendArrowGold(this.CurrentFightUnit))
        {
            this._done(false, false);
            this._audio.PlayOneShot(AlleriaUnity.Load<AudioClip>("Fight/Fire"));
            AlleriaUnity.Instantiate("Fight/FightArrow", this.transform.parent).GetComponent<BulletController>().FireArrow(this.CurrentFightUnit, this._next);
        }
        else
        {
            this._done();
        }
    }
    void _cast()
    {
        // Setting Idle first keeps the next LateUpdate from casting again.
        this.CurrentFightUnit.Status = FightUnitStatus.Idle;
        this._audio.PlayOneShot(AlleriaUnity.Load<AudioClip>("Fight/Fire"));
        AlleriaUnity.Instantiate("Fight/FightBomb", this.transform.parent).GetComponent<BulletController>().FireBomb(this.CurrentFightUnit);
    }

    void _done(bool autonext = true, bool nowait = false)
    {
        // Only a unit still holding Action can end its turn, so a second call does nothing.
        if (this.CurrentFightUnit.Action)
        {
            this.CurrentFightUnit.Action = false;
            this.CurrentFightUnit.Status = FightUnitStatus.Idle;
            if (autonext)
            {
                // The player delay shrinks by 0.2 seconds per FightSpeed step. For example,
                // FightSpeed 2 takes 0.4 off FIGHT_UNIT_GAP_TIME_PLAYER.
                float delay = (nowait || this.CurrentFightUnit.FightArmy.BattleArmy.Corps.IsAI) ? GameParams.FIGHT_UNIT_GAP_TIME_AI : GameParams.FIGHT_UNIT_GAP_TIME_PLAYER - GameInstance.FightSpeed * 2 * 0.1f;
                AlleriaUnity.Invoke(this, this._next, delay);
            }
        }
    }

    void _next()
    {
        FightLogic.ActionNextUnit();
    }

    void _destroy()
    {
        this._dead = true;
        // A unit removed during its own turn hands the turn on at once, with no delay.
        if (this.CurrentFightUnit.Action)
        {
            this.CurrentFightUnit.Action = false;
            this._next();
        }
        this.gameObject.SetActive(false);
    }
}
