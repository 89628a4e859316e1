using System;
using System.Linq;

namespace Game.Data
{
    /// <summary>
    /// 会战地域
	/// 地域详细用于布阵
    /// </summary>
	public class FightField
	{
		public FightField(  )
		{
		}	

		public int Id { get; set; }

		public string Terrains { private get; set; }

		public bool ApplyTerrain( TerrainType terrain )
		{
			// Each allowed terrain is stored as the character whose code equals the enum value.
			return Terrains.Contains((char)terrain);
		}

		/// <summary>
		/// 禁止通过
		/// </summary>
		public Point[] NoPassLocations { get; set; }
		/// <summary>
		/// 禁止通过（反向）
		/// </summary>
		public Point[] NoPassLocationsContrary { get; set; }
		/// <summary>
		/// 可放置武将
		/// </summary>
		public Point[] FitPassLocations { get; set; }
    }
}
