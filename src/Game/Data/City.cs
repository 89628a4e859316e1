/*
 * Builds a city from a string row: the constructor parses Id from column 0, and Populate fills
 * everything else. Populate overwrites a game-state field such as gold, food or owner only while
 * it still holds its "unset" value (-1, 0 for leaderId, or an empty name). Calling Populate again
 * on a deserialized city therefore keeps the saved values and only reloads the [NonSerialized]
 * static data. Setters clamp values into GameParams ranges. The scores are computed on each read
 * through DataExtension lookups into GameData.
 */
using System;
using System.Linq;

namespace Game.Data
{
	/// <summary>
	/// 城池信息
	/// </summary>
	[Serializable]
	public class City : Element
	{
        public City(string[] data)
        {
            this.Id = Int16.Parse(data[0]);
            Populate(data);
		}

        public void Populate(string[] data)
		{
			if (string.IsNullOrEmpty(Name))
				Name = data[1];
			if (kingdomId == -1)
				kingdomId = Int16.Parse(data[3]);
			if (leaderId == 0)
				leaderId = Int16.Parse(data[4]);
			if (gold == -1)
				gold = Int32.Parse(data[5]);
			if (food == -1)
				food = Int32.Parse(data[6]);
			// The row stores population in hundreds, so "50" becomes 5000.
			if (population == -1)
				population = Int32.Parse(data[7]) * 100;
			if (farm == -1)
				farm = Int32.Parse(data[8]);
			if (antiDisaster == -1)
				antiDisaster = Int32.Parse(data[9]);
			if (rule == -1)
				rule = Int32.Parse(data[10]);
			if (redif == -1)
				redif = Int32.Parse(data[11]);
			if (commerce == -1)
				commerce = Int32.Parse(data[12]);
			if (treasure == -1)
				treasure = Int32.Parse(data[13]);
			// These [NonSerialized] fields are reassigned on every call, unlike the guarded fields
			// above.
			largeMapPosition = GameData.GetPointByData(data[2]);
			markets = data[14];
			aIMarkets = data[15];
			foodSellPrice = Int32.Parse(data[16]);
			foodBuyPrice = Int32.Parse(data[17]);
			connectedCityIds = GameData.GetIdsByData(data[18]);
			battlefieldId = Int16.Parse(data[19]);
		}

		/// <summary>
		/// 发展分
		/// </summary>
        public int DevelopmentScore { get { return Commerce + Farm + (Population / 100); } }

		/// <summary>
		/// 武将武力总和
		/// </summary>
		public int ForceScore 
		{ 
			get 
            {
                // 在野不计算武力
                return KingdomId == 0 ? 0 : TopGenerals.Sum(g => g.ForceScore);  
            } 
		}

		/// <summary>
		/// 武将队列
		/// </summary>
		public General[] TopGenerals 
		{
			get
            {
                // GetGenerals puts the leader first and then sorts by Score, so this list is the
                // leader plus the nine highest-scoring generals.
                return this.GetGenerals().Take(10).ToArray();
			}
		}

		public General[] AllGenerals
		{
            get 
            {
                return this.GetGenerals(); 
            }
		}

		/// <summary>
		/// 敌人武将总统分
		/// </summary>
		public int EnemyForceScore 
		{
			get
			{
                // Considers only neighbours owned by another, non-zero kingdom, and takes the
                // strongest of them; returns 0 when there is none.
                City[] cities = this.GetConnectedCities().Where(c => c.KingdomId != 0 && c.KingdomId != KingdomId).ToArray();
                return cities.Length == 0 ? 0 : cities.Max(c => c.ForceScore);
			}
		}

		public City TopEnemyCity
		{
			get
			{
                // Uses the same filter as EnemyForceScore and returns null when no neighbour
                // qualifies.
                return this.GetConnectedCities().Where(c => c.KingdomId != 0 && c.KingdomId != KingdomId).OrderByDescending(c => c.ForceScore).FirstOrDefault();
			}
		}

		/// <summary>
		/// 座标
		/// </summary>
        public Point MapPosition { get { return largeMapPosition; } }

		/// <summary>
		/// 国编号
		/// </summary>
        public Int16 KingdomId 
		{
			get { return kingdomId; }
            set { kingdomId = value; }
        }

		/// <summary>
		/// 太守编号
		/// </summary>
        public Int16 LeaderId
		{
			get { return leaderId; }
            set { leaderId = value; }
        }
		
		/// <summary>
		/// 所持金额( Max= 9999 )
		/// </summary>
        public Int32 Gold 
		{
            get { return gold; }
            set { gold = GameMath.Clamp( value, 0, GameParams.CITY_MAX_RESOURCE ); }
        }

		/// <summary>
		/// 所持粮食 = 9999
		/// </summary>
        public int Food
		{
			get { return food; }
            set { food = GameMath.Clamp(value, 0, GameParams.CITY_MAX_RESOURCE); }
        }

		/// <summary>
		/// 人口 = 999900
		/// </summary>
        public int Population 
		{
            get { return population; }
            // The lower bound is 1, not 0, so population never reaches zero through this setter.
            set { population = GameMath.Clamp(value, 1, GameParams.CITY_MAX_POPULATION); }
        }

		/// <summary>
		/// 农业力 0-999
		/// </summary>
        public int Farm
		{
			get { return farm; }
            set { farm = GameMath.Clamp(value, 0, GameParams.CITY_MAX_DEVELOPMENT); }
        }

		/// <summary>
		/// 防灾力 = 99
		/// </summary>
        public int AntiDisaster 
		{
			get { return antiDisaster; }
            set { antiDisaster = GameMath.Clamp(value, 0, GameParams.CITY_MAX_ANTIDISASTER); }
        }

		/// <summary>
		/// 治安力 = 99
		/// </summary>
        public int Rule 
		{
            get { return rule; }
            set { rule = GameMath.Clamp(value, 0, GameParams.CITY_MAX_RULE); }
        }

		/// <summary>
		/// 士兵质
		/// </summary>
        public int Redif
		{ 
			get { return redif; }
			// Stored without clamping, unlike the neighbouring setters.
			set { redif = value; }
		}

		/// <summary>
		/// 商业发达度 = 999 
		/// </summary>
        public int Commerce 
		{ 
			get { return commerce; }
            set { commerce = GameMath.Clamp(value, 0, GameParams.CITY_MAX_DEVELOPMENT); }
        }

		/// <summary>
		/// 技术进步情况 = 9999 
		/// </summary>
        public int Treasure 
		{
            get { return treasure; }
            set { treasure = GameMath.Clamp(value, 0, GameParams.CITY_MAX_RESOURCE); }
        }

        // 城市市场规模
        [NonSerialized]
        string markets;
        /// <summary>
        /// Matches the enum value as a character inside the markets string. markets is set only by
        /// Populate and is not serialized, so Populate must have run before this is called.
        /// </summary>
        public bool HasMarket(CityMarket market)
        {
            return markets.Contains((char)market);
        }

        public int FoodSellPrice { get { return foodSellPrice; } }
        public int FoodBuyPrice { get { return foodBuyPrice; } }
        public Int16[] ConnectedCityIds { get { return connectedCityIds; } }
        public Int16 BattleFieldId { get { return battlefieldId; } }

        /// <summary>
        /// -1 means "not yet loaded" to Populate; leaderId uses 0 for the same purpose. Kingdom 0
        /// marks an unaffiliated city.
        /// </summary>
        Int16 kingdomId = -1; // 国编号
        Int16 leaderId;
        int gold = -1;
        int food = -1;
        int population = -1;
        int farm = -1;
        int antiDisaster = -1;
        int rule = -1;
        int redif = -1;
        int commerce = -1;
        int treasure = -1;

        [NonSerialized]
        Point smallMapPosition = Point.Zero;
        [NonSerialized]
        Point largeMapPosition;

        [NonSerialized]
        string aIMarkets;
        [NonSerialized]
        int foodSellPrice;
        [NonSerialized]
        int foodBuyPrice;
        [NonSerialized]
        Int16[] connectedCityIds;
        [NonSerialized]
        Int16 battlefieldId;
	}
}
