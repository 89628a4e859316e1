/*
 * Holds the state of a running game so it can be serialized: scenario, calendar, player kingdom,
 * the kingdom, city, general and equipment lists, the advisor, and the ids of cities attacking
 * this month. StartPlay creates a fresh game from a scenario. Status is not serialized, while
 * difficulty starts at NORMAL.
 */
using System;
using System.Collections.Generic;

namespace Game.Data
{
	/// <summary>
	/// 正在进行的游戏
	/// </summary>
	[Serializable]
    public class GamePlay
    {
        public GamePlay()
		{
		}

        /// <summary>
        /// 开始游戏
        /// </summary>
        public static GamePlay StartPlay(GameScenario scenario)
        {
            // Sets the year to the start year, the month to 1, an advisor with 3 command and an
            // empty attack list. The kingdom, city, general and equipment lists and PlayerKingdom
            // stay null for the caller to fill. The advisor and the attack list are assigned to
            // their fields directly.
            GamePlay play = new GamePlay
            {
                ScenarioId = scenario.Id,
                ScenarioName = scenario.Name,
                StartYear = scenario.StartYear,
                Year = scenario.StartYear,
                Month = 1,
                CurrentKingdomIndex = 0,
                Status = GamePlayStatus.Running,
                attornery = new Attorney(3),
                _currentMonthAttackCityIDs = new List<Int16>(),
            };
            return play;
        }

		/// <summary>
        /// 场景名
		/// </summary>
		public String ScenarioName 
		{
			get { return scenarioName; }
			set { scenarioName = value; }
		}

		/// <summary>
        /// 玩家国家
		/// </summary>
        public Kingdom PlayerKingdom { get { return myKingdom; } set { myKingdom = value; } }
		/// <summary>
		/// 命令数
		/// </summary>
        public int CommandCount { get { return commandCount; } set { commandCount = value; } }
		/// <summary>
		/// 开始年
		/// </summary>
        public Int16 StartYear { get { return startYear; } set { startYear = value; } }
		/// <summary>
		/// 当前年
		/// </summary>
        public Int16 Year { get { return year; } set { year = value; } }
        /// <summary>
        /// 当前月
        /// </summary>
        public Int16 Month { get { return month; } set { month = value; } }
		/// <summary>
		/// 当前国家的下标
		/// 对应当前是第几个国家（玩家国除外）
		/// 通常为0
		/// </summary>
		public int CurrentKingdomIndex { get { return currentKingdomIndex; } set { currentKingdomIndex = value; } }
		/// <summary>
		/// 游戏时间 
		/// 秒
		/// </summary>
        public int PlayTime { get { return playTime; } set { playTime = value; } }
		public List<Kingdom> Kingdoms { get { return kingdoms; } set { kingdoms = value; } }
		public List<City> Cities { get { return cities; } set { cities = value; } }
		public List<General> Generals { get { return generals; } set { generals = value; } }
		public List<Equipment> Equipments { get { return equipments; } set { equipments = value; } }

		/// <summary>
		/// 游戏类型状态
		/// </summary>
        public GamePlayStatus Status { get { return status; } set { status = value; } }

		/// <summary>
		/// 游戏难度
		/// </summary>
        public GameDifficulty Difficulty { get { return this.difficulty; } set { this.difficulty = value; } }
        /// <summary>
        /// The same difficulty as an int, taken by casting the enum value.
        /// </summary>
        public int GetDifficulty { get { return (int)this.difficulty; } }

		/// <summary>
		/// 场景编号
		/// </summary>
        public Int16 ScenarioId { get { return scenarioId; } set { scenarioId = value; } }

        Int16 scenarioId;
        String scenarioName;
        Kingdom myKingdom;
        int commandCount;
        Int16 startYear;
        Int16 year;
        Int16 month;
        int currentKingdomIndex;
        int playTime;
        List<Kingdom> kingdoms;
        List<City> cities;
        List<General> generals;
        List<Equipment> equipments;
        Attorney attornery;
        List<Int16> _currentMonthAttackCityIDs;

        /// <summary>
        /// Not serialized, so after a load Status holds the enum's default value until it is set.
        /// </summary>
        [NonSerialized]
        GamePlayStatus status;
        GameDifficulty difficulty = GameDifficulty.NORMAL;

		/// <summary>
		/// 军师
		/// </summary>
		public Attorney Attornery
		{
			get { return attornery; }
			set { attornery = value; }
		}

		/// <summary>
		/// 本月参与攻击的城池id列表
		/// </summary>
        public List<short> CurrentMonthAttackCityIDs
		{
            get { return _currentMonthAttackCityIDs; }
            set { _currentMonthAttackCityIDs = value; }
		}

        public int PassYear
        {
            // Counts the first year as 1. Example: start 190 and year 192 give 3.
            get { return Year - StartYear + 1; }
        }
    }
}
