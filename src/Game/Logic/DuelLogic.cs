/*
 * Runs a one-on-one duel between the leaders of two fight armies using static state, so a second
 * MakeDuel replaces the first duel. The calls fit together as MakeDuel to store both sides,
 * StartDuel to give each side action points, NextTurn between actions, GetLoseSide to test for an
 * end, and EndDuel to clean up.
 */
using Game.Data;

namespace Game.Logic {
    class DuelLogic
    {


        public static FightArmy LeftGeneral;
        public static FightArmy RightGeneral;

        public static DuelSide LoseSide;

        /// <summary>
        /// Action points accumulate and are never spent; the side with the larger running total
        /// acts next.
        /// </summary>
        static int _leftActionPoint;
        static int _rightActionPoint;
        public static DuelSide CurrentActionSide;

        public static DuelSide GetOpponentDuelSide(DuelSide side)
        {
            return side == DuelSide.Left ? DuelSide.Right : DuelSide.Left;
        }


        public static FightArmy GetFightArmyBySide(DuelSide side)
        {
            return side == DuelSide.Left ? LeftGeneral : RightGeneral;
        }


        /// <summary>
        /// 发起单挑
        /// </summary>
        public static void MakeDuel(FightArmy left, FightArmy right)
        {
            LeftGeneral = left;
            RightGeneral = right;

            LoseSide = DuelSide.None;
        }


        /// <summary>
        /// 开始单挑
        /// </summary>
        public static void StartDuel()
        {
            _leftActionPoint = Game.Core.CoreMethod.Duel_GetActionPoint(LeftGeneral);
            _rightActionPoint = Game.Core.CoreMethod.Duel_GetActionPoint(RightGeneral);

            // Ties go to the left side.
            CurrentActionSide = _leftActionPoint >= _rightActionPoint ? DuelSide.Left : DuelSide.Right;
        }


        public static void MakeDamage(FightArmy army,int damage)
        {
            // The absolute value is subtracted, so a negative damage still reduces Amount.
            army.Leader.Amount -=  GameMath.Abs(damage);
        }


        /// <summary>
        /// 单挑的下一个回合
        /// </summary>
        public static void NextTurn()
        {
            // The side that did not just act gains a fresh draw. Example: with left 10 and right
            // 7, left acts; a draw of 6 makes right 13, so right acts; a draw of 5 then makes left
            // 15, so left acts.
            if (CurrentActionSide == DuelSide.Left)
            {
                _rightActionPoint += Game.Core.CoreMethod.Duel_GetActionPoint(RightGeneral);
            }
            else
            {
                _leftActionPoint += Game.Core.CoreMethod.Duel_GetActionPoint(LeftGeneral);
            }

            CurrentActionSide = _leftActionPoint >= _rightActionPoint ? DuelSide.Left : DuelSide.Right;
        }


        public static bool GetLoseSide()
        {
            LoseSide = DuelSide.None;

            // Both leaders are checked. If both have lost, the right check runs last and LoseSide
            // ends as Right.
            if (LeftGeneral.Leader.Status == FightUnitStatus.Dead ||
                LeftGeneral.Leader.Status == FightUnitStatus.Capture ||
                LeftGeneral.Leader.Status == FightUnitStatus.Flee ||
                LeftGeneral.Leader.Status == FightUnitStatus.Leave)
            {
                LoseSide = DuelSide.Left;
            }

            if (RightGeneral.Leader.Status == FightUnitStatus.Dead ||
                RightGeneral.Leader.Status == FightUnitStatus.Capture ||
                RightGeneral.Leader.Status == FightUnitStatus.Flee ||
                RightGeneral.Leader.Status == FightUnitStatus.Leave)
            {
                LoseSide = DuelSide.Right;
            }

            return LoseSide != DuelSide.None;
        }


        /// <summary>
        /// 结束单挑
        /// </summary>
        public static void EndDuel()
        {
            LeftGeneral.RemoveStrategy(FightStrategy.Challenge);
            RightGeneral.RemoveStrategy(FightStrategy.Challenge);

            int dis = Point.Distance(LeftGeneral.Leader.Location, RightGeneral.Leader.Location);
            // A fleeing leader goes back to Idle only when Point.Distance to the opponent exceeds
            // 1; otherwise it stays Flee.
            if (LeftGeneral.Leader.Status == FightUnitStatus.Flee && dis > 1)
            {
                LeftGeneral.Leader.Status = FightUnitStatus.Idle;
            }

            if (RightGeneral.Leader.Status == FightUnitStatus.Flee && dis > 1)
            {
                RightGeneral.Leader.Status = FightUnitStatus.Idle;
            }
        }

    }
}
