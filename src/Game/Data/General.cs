/*
 * Builds a general from a string row. Populate keeps the row for Reset and fills each stat only
 * while it holds its unset value (0, or a negative army), so a loaded save keeps its progress.
 * Static data such as the army type, years, start method, special mark and comment is re-read on
 * every call. Reset restores stamina, intelligence, loyalty and morality from the saved row and
 * marks the general Dismissed. The score properties weight the stats through
 * GameMath.ScoreProperty, and City.ForceScore sums ForceScore.
 */
using System;

namespace Game.Data
{
	/// <summary>
	/// 武将
	/// </summary>
	[Serializable]
	public class General : Element
	{
		public General(string[] data)
		{
            Id = Int16.Parse(data[0]);
            Populate(data);
		}

		public void Reset()
		{
			// originalData is not serialized, so after a load Reset does nothing until Populate
			// has run again.
			if (originalData == null) { return; }
			stamina = Int16.Parse(originalData[2]);
			currentStamina = stamina;
			intelligence = Int32.Parse(originalData[4]);
			loyal = Int32.Parse(originalData[5]);
			morality = Int32.Parse(originalData[6]);
			status = GeneralStatus.Dismissed;
		}

		public void Populate(string[] data)
		{
            originalData = data;

			if(stamina == 0)
				stamina = Int16.Parse(data[2]);
			
			// Must follow the stamina line, so that a fresh general starts with full stamina.
			if(currentStamina == 0)
				currentStamina = stamina;
			
			if(force == 0)
				force = Int32.Parse(data[3]);
			
			if(intelligence == 0)
				intelligence = Int32.Parse(data[4]);
			
			if(loyal == 0)
				loyal = Int32.Parse(data[5]);
			
			if(morality == 0)
				morality = Int32.Parse(data[6]);
			
			// Checked before status is filled below, so for a fresh general status is still 0 here
			// and cityId is always read.
			if(cityId == 0 || status == 0)
				cityId = Int16.Parse(data[7]);
			
			// army starts at -1 because 0 troops is a legitimate value.
			if(army < 0)
				army = Int32.Parse(data[9]);
			
			if(weaponId == 0)
				weaponId = Int16.Parse(data[10]);
			
			if(armorId == 0)
				armorId = Int16.Parse(data[11]);
			
			if(status == 0)
                status = (GeneralStatus)Int32.Parse(data[14]);
			
			// Column 20 is optional too; a shorter row keeps avatar 0.
			if(avatarId == 0 && data.Length > 20)
				avatarId = Int16.Parse(data[20]);
			
			// Level and experience load together; the row gives experience in hundreds, so "3"
			// becomes 300.
			if(level == 0)
			{
				this.level = Int32.Parse(data[13]);
				experience = Int32.Parse(data[8]) * 100;
			}
        
            Name = data[1];
			// Keeps currentStamina within stamina once both are filled.
			if (currentStamina > stamina)
				currentStamina = stamina;
			
			armyType = (ArmyType)Int32.Parse(data[12]);
			endYear = Int32.Parse(data[15]);
			startYear = Int32.Parse(data[16]);

			// The first character picks the start method: "*" Any, "&" Folllow, "@" Persuade, "+"
			// Join (each of these three followed by an id), "!" Special followed by a condition
			// string. Example: "&12" gives Folllow with id 12. Any other prefix leaves startMothod
			// unchanged.
			if(data[17].StartsWith("*"))
				startMothod = GeneralStartMethod.Any;
			else if( data[17].StartsWith( "&" ) )
			{
				startMothod = GeneralStartMethod.Folllow;
				startRelatedId = Int16.Parse( data[17].Substring( 1 ) );
			}
			else if(data[17].StartsWith("@"))
			{
				startMothod = GeneralStartMethod.Persuade;
				startRelatedId = Int16.Parse( data[17].Substring( 1 ) );
			}
			else if(data[17].StartsWith("+"))
			{
				startMothod = GeneralStartMethod.Join;
				startRelatedId = Int16.Parse( data[17].Substring( 1 ) );
			}
			else if(data[17].StartsWith("!"))
			{
				startMothod = GeneralStartMethod.Special;
				this.specialStartCondition = data[17].Substring(1);
			}
			// Columns 18 and 19 are optional, and a shorter row keeps the empty defaults.
			if (data.Length >= 19) { this.specialMark = data[18];}

            if (data.Length >= 20) { this.comment = data[19]; }
		}

        /// <summary>
        /// Intelligence weighs 1.1 and morality half, and GameMath.Int turns the sum back into an
        /// int.
        /// </summary>
        public int Score { get { return GameMath.Int(GameMath.ScoreProperty(Force) + GameMath.ScoreProperty(Intelligence) * 1.1f + GameMath.ScoreProperty(Morality) / 2); } }
        /// <summary>
        /// Doubles the weight of force and adds Level.
        /// </summary>
        public int MilitaryScore { get { return GameMath.Int(GameMath.ScoreProperty(Force) * 2f + GameMath.ScoreProperty(Intelligence) + Level); } }
        /// <summary>
        /// Subtracts 50 for each point of intelligence or force above 80. Example: Intelligence 85
        /// and Force 90 subtract 250 + 500 = 750 from the morality score.
        /// </summary>
        public int AdminScore { get { return GameMath.ScoreProperty(Morality) - (Intelligence >= 80 ? (Intelligence - 80) * 50 : 0) - (Force >= 80 ? (Force - 80) * 50 : 0); } }
		/// <summary>
		/// Intelligence counts double, and troops add in at GameParams.CITY_ARMY_FORCE_RATE each,
		/// plus Level.
		/// </summary>
		public int ForceScore { get { return GameMath.Int(GameMath.ScoreProperty(Force) + GameMath.ScoreProperty(Intelligence) * 2f + (Army * GameParams.CITY_ARMY_FORCE_RATE + Level)); } }

		/// <summary>
		/// 一般武力大于知力会指挥战斗
		/// 当武力等于知力时则要求武力不低于70
		/// </summary>
		public bool IsMilitary { get { return Force > Intelligence || (Force >= 70 && Force >= Intelligence); } }
		/// <summary>
		/// 是否是国王
		/// </summary>
		public bool IsKing
		{
			get
			{
                // False when no kingdom is found for the general's city.
                Kingdom kingdom = this.GetKingdom();
                return kingdom != null && kingdom.KingGeneralId == Id;
			}
		}

		/// <summary>
		/// 天下闻名的武将，在野期间会被邀请
		/// </summary>
		public bool IsSuper
		{
			get
			{
				return  Force >= 90 || Intelligence >= 90;
			}
		}

		/// <summary>
		/// 当前体力
		/// </summary>
        public int CurrentStamina {
            get { return currentStamina; }
            set { currentStamina = GameMath.Clamp(value, 0, Stamina); }
        }

		/// <summary>
		/// 体力
		/// </summary>
        public int Stamina {
            get { return stamina; }
            // Clamps to 1..100 and refills currentStamina, so changing the maximum also restores
            // full stamina.
            set
            {
                stamina = GameMath.Clamp(value, 1, 100);
                currentStamina = stamina;
            }
        }

		/// <summary>
		/// 武力
		/// </summary>
        public int Force { get { force = GameMath.Clamp(force, 1, GameParams.GENERAL_MAX_PROPERTY_HIGH); return force; } set { force = GameMath.Clamp(value, 1, GameParams.GENERAL_MAX_PROPERTY_HIGH); } }

		/// <summary>
		/// 忠诚
		/// </summary>
        public int Loyal { get { loyal = GameMath.Clamp(loyal, 1, 100); return loyal; } set { loyal = GameMath.Clamp(value, 1, 100); } }

		/// <summary>
		/// 智力
		/// </summary>
        public int Intelligence { get { intelligence = GameMath.Clamp(intelligence, 1, GameParams.GENERAL_MAX_PROPERTY_HIGH); return intelligence; } set { intelligence = GameMath.Clamp(value, 1, GameParams.GENERAL_MAX_PROPERTY_HIGH); } }

		/// <summary>
		/// 魅力
		/// </summary>
        public int Morality { get { morality = GameMath.Clamp(morality, 1, GameParams.GENERAL_MAX_PROPERTY_HIGH); return morality; } set { morality = GameMath.Clamp(value, 1, GameParams.GENERAL_MAX_PROPERTY_HIGH); } }

		/// <summary>
		/// 所在的城池编号
		/// </summary>
        public Int16 CityId { get { return cityId; } set { cityId = value; } }

		/// <summary>
		/// 经验
		/// </summary>
        public int Experience { get { return experience; } set { experience = GameMath.Clamp(value, 0, GameParams.GENERAL_MAX_EXPERIENCE); } }
		/// <summary>
		/// 兵力
		/// </summary>
        public int Army { get { return army; } set { army = GameMath.Clamp(value, 0, GameParams.GENERAL_MAX_ARMY); } }

		/// <summary>
		/// 武器编号
		/// </summary>
        public Int16 WeaponId { get { return weaponId; } set { weaponId = value; } }

		/// <summary>
		/// 防具编号
		/// </summary>
        public Int16 ArmorId { get { return armorId; } set { armorId = value; } }

		/// <summary>
		/// 兵种
		/// </summary>
        public ArmyType ArmyType { get { return armyType; } set { armyType = value; } }

		/// <summary>
		/// 等级
		/// </summary>
        public int Level { get { return level; } set { level = GameMath.Clamp(value, 0, GameParams.GENERAL_MAX_LEVEL); } }

		/// <summary>
		/// 武将状态
		/// </summary>
        public GeneralStatus Status { get { return status; } set { status = value; } }

		/// <summary>
		/// 到了结束年份后武将会消失
		/// </summary>
        public int EndYear { get { return endYear; } }

		/// <summary>
		/// 到了开始年份武将才能开始游戏
		/// </summary>
        public int StartYear { get { return startYear; } }

		/// <summary>
		/// 武将出场方式
		/// </summary>
        public GeneralStartMethod StartMothod { get { return startMothod; } }

        /// <summary>
        /// 武将起始武将/城池编号
        /// </summary>
        public Int16 StartRelatedId { get { return startRelatedId; } }

        /// <summary>
        /// 特殊条件
        /// </summary>
        public string SpecialStartCondition { get { return specialStartCondition; } }

        /// <summary>
        /// 特殊标记
        /// </summary>
        public string SpecialMark { get { return specialMark; } }

        /// <summary>
        /// 评论
        /// </summary>
        public string Comment { get { return comment; } }

        /// <summary>
        /// 头像
        /// </summary>
        public Int16 AvatarId { get { return avatarId; } }

        /// <summary>
        /// These fields are not serialized and are restored only when Populate runs.
        /// </summary>
        [NonSerialized]
        int endYear;
        [NonSerialized]
        int startYear;
        [NonSerialized]
        GeneralStartMethod startMothod;
        [NonSerialized]
        Int16 startRelatedId;
        [NonSerialized]
        string specialStartCondition = String.Empty;
        [NonSerialized]
        string[] originalData;

        int currentStamina;
        int stamina;
        int force;
        int loyal;
        int intelligence;
        int morality;
        short cityId;
        int experience;
        int army = -1;
        short weaponId;
        short armorId;
        ArmyType armyType;
        int level;
        GeneralStatus status;
		
		[NonSerialized]
        string specialMark = String.Empty;
        [NonSerialized]
        string comment = String.Empty;
        short avatarId;

        /// <summary>
        /// True only when column 18 was present and not empty.
        /// </summary>
        public bool IsSpecial { get { return !string.IsNullOrEmpty(specialMark); } }
	}
}
