using System;
using System.Collections.Generic;

namespace Game.Data
{
	/// <summary>
	/// 战场
	/// </summary>
	public class BattleField
	{
		/// <summary>
		/// The grid is 32 by 20 cells, which gives the limits for every Point stored on this field.
		/// </summary>
		public const int WIDTH = 32;
        public const int HEIGHT = 20;

        public BattleField()
        {
            // This is created empty so callers can add attacker start points per key without a
            // null check.
            AttackLocations = new Dictionary<Int16, Point[]>();
        }

        /// <summary>
		/// 战场编号
		/// </summary>
        public Int16 Id { get; set; }
		/// <summary>
		/// 地图1-3
		/// </summary>
        public String Terrain { get; set; }
		/// <summary>
		/// 文件名上城池坐标
		/// </summary>
        public Point CastleLocation { get; set; }
		/// <summary>
		/// 防守方起点
		/// </summary>
        public Point[] DefendLocations { get; set; }
		/// <summary>
		/// 进攻方起点
		/// </summary>
        public Dictionary<short,Point[]> AttackLocations { get; private set; }

	}


}
