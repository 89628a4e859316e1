/*
 * Holds an advisor's command budget: a total that is shared out among farm, commerce, development
 * and anti-disaster allocations, plus three auto-action flags. Each of the four allocation setters
 * goes through _adjustCommand, which accepts an increase only if it fits in LeftCommand, the
 * unallocated remainder. Because of that check, these setters cannot push the allocations past the
 * total. GamePlay keeps one Attorney as a serialized field.
 */
using System;

namespace Game.Data
{
	/// <summary>
	/// 军师
	/// </summary>
	[Serializable]
    public class Attorney
	{
		private int _totalCommand;
		private int _farmCommand;
		private int _commercialCommand;
		private int _developmentCommand;
		private int _antiDisasterCommand;

		private bool _autoCure;
		private bool _autoStudy;
		private bool _autoRecruit;

        /// <summary>
        /// With the default total of 3, integer division gives farm 1 and commerce 1, which leaves
        /// LeftCommand at 1.
        /// </summary>
        public Attorney(int totalCommand = 3)
        {
            _totalCommand = totalCommand;
            _farmCommand = _totalCommand / 2;
            _commercialCommand = _totalCommand / 2;
            _developmentCommand = 0;
        }

        /// <summary>
        /// Silently ignores a value that is negative, or whose rise over the current value exceeds
        /// LeftCommand. Example: with total 3, farm 1 and commerce 1, setting farm to 2 needs 1 and
        /// is accepted; setting it to 3 needs 2 and is dropped. A decrease to any value of 0 or
        /// more is always accepted.
        /// </summary>
        private void _adjustCommand(ref int adjustCommand , int adjustValue)
        {
            if (adjustValue >= 0 && (adjustValue - adjustCommand) <= LeftCommand)
            {
                adjustCommand = adjustValue;
            }
        }

		/// <summary>
		/// 总统率
		/// </summary>
        public int TotalCommand 
		{ 
			get { return _totalCommand; }
			// Stores the value as given and leaves the four allocations unchanged.
			set { _totalCommand = value; }
		}
		/// <summary>
		/// 农业统率
		/// </summary>
        public int FarmCommand 
		{ 
			get { return _farmCommand; }
			set { _adjustCommand(ref _farmCommand, value); }
		}
		/// <summary>
		/// 商业统率
		/// </summary>
        public int CommerialCommand
		{ 
			get { return _commercialCommand; }
			set { _adjustCommand(ref _commercialCommand, value); }
		}
		/// <summary>
		/// 开发统率
		/// </summary>
        public int DevelopmentCommand
		{ 
			get { return _developmentCommand; }
			set { _adjustCommand(ref _developmentCommand, value); }
		}
		/// <summary>
		/// 防灾统率
		/// </summary>
        public int AntiDisasterCommand
		{ 
			get { return _antiDisasterCommand; }
			set { _adjustCommand(ref _antiDisasterCommand, value); }
		}

		/// <summary>
		/// 剩余统率
		/// </summary>
        public int LeftCommand 
        { 
			get 
            { 
                // Clamped at 0, so if the allocations ever sum above the total, LeftCommand
                // reports 0 rather than a negative number.
                return GameMath.Clamp(TotalCommand - FarmCommand - CommerialCommand - DevelopmentCommand - AntiDisasterCommand,0,99999); 
            }
		}

		/// <summary>
		/// 自动治疗
		/// </summary>
        public bool AutoCure
		{ 
			get {return _autoCure;} 
			set {_autoCure = value;}
		}
		/// <summary>
		/// 自动修学
		/// </summary>
        public bool AutoStudy
		{ 
			get {return _autoStudy;} 
			set {_autoStudy = value;}
		}
		/// <summary>
		/// 自动征兵
		/// </summary>
        public bool AutoRecruit
		{ 
			get {return _autoRecruit;} 
			set {_autoRecruit = value;}
		}
	}
}
