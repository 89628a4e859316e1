using System;

namespace Game.Data
{
	/// <summary>
	/// 游戏场景
	/// </summary>
	public class GameScenario : Element
	{
        public GameScenario(string[] data)
        {
            Id = Int16.Parse(data[0]);
            Name = data[1];
            LongName = data[2];
            StartYear = Int16.Parse(data[3]);
            // Boolean.Parse accepts only "True" or "False" in any case and throws on other text.
            Available = Boolean.Parse(data[4]);
        }
		/// <summary>
		/// 游戏名称
		/// </summary>
        public String LongName { get; set; }
		/// <summary>
		/// 开始年
		/// </summary>
        public Int16 StartYear { get; set; }
		/// <summary>
		/// 是否可用
		/// </summary>
        public Boolean Available { get; set; }
    }
}
