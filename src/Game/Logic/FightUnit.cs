/*
 * State of one unit on the fight grid: position, soldier amount, command, target and per-turn
 * flags. It also derives attack range, action count and queue priority from its type, side and
 * army.
 */
using System;
using Game.Core;
using Game.Data;

namespace Game.Logic
{
    public class FightUnit
    {
        #region Fields
        int _amount;
        #endregion

        public FightUnit()
        {
            Status = FightUnitStatus.Idle;
            Command = FightCommand.Wait;
            Prepare = Action = false;
            Hurting = false;
        }

        public int Index { get; set; }

        public FightArmy FightArmy { get; set; }

        public Point Location { get; set; }

        public Point TargetLocation { get; set; }

        public FightUnitType Type { get; set; }

        public int Amount 
        {
            get { return _amount; }
            set 
            {
                // Amount is kept within 0 to 99999, and reaching 0 marks the unit Dead; setting a
                // positive value never changes Status back.
                _amount = GameMath.Clamp(value, 0, 99999);
                if (_amount <= 0)
                {
                    Status = FightUnitStatus.Dead;
                }
            }
        }

        public FightUnitStatus Status { get; set; }

        public FightUnitDirection Direction { get; set; }

        public FightCommand Command { get; set; }

        /// <summary>
        /// gongbing units get the archer range plus the longbow bonus while their army has LongBow;
        /// every other type has a range of 1.
        /// </summary>
        public int AttackRange { get { return (Type == FightUnitType.gongbing ? GameParams.FIGHT_ARCHER_RANGE : 1) + (FightArmy.HasStrategy(FightStrategy.LongBow) && Type == FightUnitType.gongbing ? GameParams.FIGHT_ARCHER_LONGBOW_RANGE : 0); } }

        public FightUnit TargetUnit { get; set; }

        public int ActionCount
        {
            // zhujiang and qibing act FIGHT_CAVERY_ACTION_COUNT times per turn, every other type
            // once.
            get { return (Type == FightUnitType.zhujiang || Type == FightUnitType.qibing) ? GameParams.FIGHT_CAVERY_ACTION_COUNT : 1; }
        }

        public int Priority
        {
            // Type weighs 1000 and side 100, so ordering is by type, then side, then Index.
            // Example: type value 2, side value 1 and index 5 give 2105.
            get { return (int)FightArmy.Side * 100 + (int)Type * 1000 + Index; }
        }

        public bool Hurting { get; set; }
        public bool Action { get; set; }
        public bool Prepare { get; set; }
    }
}
