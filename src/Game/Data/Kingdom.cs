/*
 * Kingdom holds one kingdom's state: its king general id, status, difficulty, diplomacy list, AI
 * slot, ambition and color. A kingdom is built either from a king General or from a string row
 * through Populate, which only fills name, king id and status when they are still unset. Score
 * values are summed over whatever this.GetCities() and this.GetGenerals() return. KingdomDiplomacy
 * records one relation toward a target kingdom with two month counters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game.Data
{
    [Serializable]
    public class Kingdom : Element
    {
        short kingGeneralId;//该王国将军ID
        KingdomStatus status;//代表是选人状态，还是匹配状态，还是正常状态
        short difficulty;//难易度
        List<KingdomDiplomacy> diplomacies;
        int aiIndex;//玩家王国为0
        short ambitious;
        int kingColor;//玩家王国没有该值

        public Kingdom(short id, General king)
        {
            Id = id;
            Name = king.Name + GameData.GetText(10018);
            kingGeneralId = king.Id;
            difficulty = 0;
            // Ambition is the integer average of the king's three stats, so 80, 70 and 60 give 210
            // / 3 = 70.
            ambitious = (short)((king.Force + king.Intelligence + king.Morality) / 3);
            status = KingdomStatus.Running;
            diplomacies = new List<KingdomDiplomacy>();
            aiIndex = 0;
        }

        public Kingdom(string[] data)
        {
            // Column 0 is the id; Populate reads columns 1 to 5.
            Id = short.Parse(data[0]);
            Populate(data);
        }

        /// <summary>
        /// Needs at least five columns, and short.Parse throws on bad text; difficulty and ambition
        /// are always overwritten and aiIndex is reset to 0, while name, king id and status keep
        /// any value already set.
        /// </summary>
        public void Populate(string[] data)
        {
            if (String.IsNullOrEmpty(Name)) Name = data[1];
            if (kingGeneralId == 0)
                kingGeneralId = short.Parse(data[2]);
            difficulty = short.Parse(data[3]);
            ambitious = short.Parse(data[4]);
            // Column 5 is optional; without it kingColor keeps its current value.
            if (data.Length > 5) kingColor = int.Parse(data[5]);
            // The enum's zero value counts as unset here.
            if (status == 0)
                status = KingdomStatus.Running;
            if (diplomacies == null) diplomacies = new List<KingdomDiplomacy>();
            aiIndex = 0;
        }


        public int Score
        {
            get
            {
                var cities = this.GetCities();
                var generals = this.GetGenerals();
                // Each city weighs 1000 and each general 100, so 3 cities, 5 generals and a
                // ForceScore of 2000 give 5500.
                return cities.Length * 1000 + generals.Length * 100 + ForceScore;
            }
        }

        public int ForceScore
        {
            get
            {
                return this.GetCities().Sum(g => g.ForceScore);
            }
        }

        public int EnemyForceScore
        {
            get
            {
                return this.GetCities().Sum(g => g.EnemyForceScore);
            }
        }

        public bool IsRandom
        {
            // The General constructor sets difficulty to 0, so such kingdoms start out random.
            get { return difficulty == 0; }
        }

        public int AiIndex
        {
            get { return aiIndex; }
            set { aiIndex = value; }
        }
        /// <summary>
        /// 王国国际状态
        /// </summary>
        public List<KingdomDiplomacy> Diplomacies
        {
            get { return diplomacies; }
            set { diplomacies = value; }
        }
        /// <summary>
        /// 难度:
        /// 1.白痴（友好）
        /// 2.平易（适中）
        /// 3.普通（强硬）
        /// 4.困难（疯狂）
        /// </summary>
        public short Difficulty
        {
            get { return difficulty; }
            set { difficulty = value; }
        }
        /// <summary>
        /// 王国状态:
        /// 1.自选武将;
        /// 2.匹配对手;
        /// 3.运行中
        /// </summary>
        public KingdomStatus Status
        {
            get { return status; }
            set { status = value; }
        }

        public short KingGeneralId
        {
            get { return kingGeneralId; }
            set { kingGeneralId = value; }
        }
        /// <summary>
        /// 王国野心
        /// </summary>
        public short Ambitious
        {
            get { return ambitious; }
            set { ambitious = value; }
        }

        public int KingColor
        {
            // Read-only here; only Populate sets it, from column 5.
            get { return kingColor; }
        }
    }

    [Serializable]
    public class KingdomDiplomacy
    {
        short tagertKingdomId;
        KingdomDiplomacyType type;
        int signMonths;
        int leftMonths;

        public short TagertKingdomId
        {
            get { return tagertKingdomId; }
            set { tagertKingdomId = value; }
        }
        public KingdomDiplomacyType Type
        {
            get { return type; }
            set { type = value; }
        }
        public int SignMonths
        {
            get { return signMonths; }
            set { signMonths = value; }
        }
        public int LeftMonths
        {
            get { return leftMonths; }
            set { leftMonths = value; }
        }
    }
}
