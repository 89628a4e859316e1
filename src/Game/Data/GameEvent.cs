using System;

namespace Game.Data
{
	/// <summary>
	/// 游戏中发生的事件
	/// </summary>
	public class GameEvent
	{
        /// <summary>
        /// Description starts empty rather than null. Result stays null until it is set.
        /// </summary>
        public GameEvent(GameEventType type, string name)
        { 
           this.Type = type; 
           this.Name = name; 
           this.Description = string.Empty;
        }

		public GameEventType Type { get; set; }
		 /// <summary>
		 /// 事件的名称
		 /// </summary>
        public string Name { get; set; }
		/// <summary>
		/// 事件的处理结果
		/// </summary>
        public object Result { get; set; }
		/// <summary>
		/// 事件的描述
		/// </summary>
        public string Description { get; set; }
    }
}
