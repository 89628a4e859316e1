/*
 * Represents one side of a fight: the fight it belongs to, whether it attacks or defends, its
 * formation, its units and leader, and the strategy points and strategies used. The opponent is
 * found through the owning fight rather than stored.
 */
using System.Collections.Generic;

namespace Game.Logic {
    public class FightArmy
    {
        public FightArmy(Fight fight, BattleArmy army, FightSide side)
        {
            CurrentFight = fight;
            BattleArmy = army;
            Side = side;
            // Starts in the Goose formation with empty unit and strategy lists. Leader is left
            // null until assigned.
            Format = FightFormat.Goose;
            Units = new List<FightUnit>();
            // Strategy points are derived from the army's general when the fight army is built.
            StrategyPoint = Game.Core.CoreMethod.Fight_GetStrategyPoint(army.General);
            Strategies = new List<FightStrategyInfo>();
        }


        /// <summary>
        /// 所属战斗
        /// </summary>
        public Fight CurrentFight
        {
            get;
            private set;
        }


        /// <summary>
        /// 获取攻击方或防守方
        /// </summary>
        public FightSide Side
        {
            get;
            private set;
        }


        /// <summary>
        /// 获取对阵方阵营
        /// </summary>
        public FightArmy OpponentArmy
        {
            get
            {
                // Any side other than Attacker resolves to the fight's Attacker.
                return Side == FightSide.Attacker ? CurrentFight.Defender : CurrentFight.Attacker;
            }
        }


        /// <summary>
        /// 阵型
        /// </summary>
        public FightFormat Format
        {
            get;
            set;
        }


        /// <summary>
        /// 布阵之前的战斗部队
        /// </summary>
        public BattleArmy BattleArmy
        {
            get;
            private set;
        }


        /// <summary>
        /// 大将
        /// </summary>
        public FightUnit Leader
        {
            get;
            set;
        }


        /// <summary>
        /// 可用军师点数
        /// </summary>
        public int StrategyPoint
        {
            get;
            set;
        }


        /// <summary>
        /// 所属的战斗单元
        /// </summary>
        public List<FightUnit> Units
        {
            get;
            private set;
        }


        /// <summary>
        /// 使用过的军师技
        /// </summary>
        public List<FightStrategyInfo> Strategies
        {
            get;
            set;
        }
    }
}
