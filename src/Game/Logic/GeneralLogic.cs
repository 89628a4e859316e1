/*
 * Extension methods that apply a general's actions to the shared game data. Most of them change
 * General fields in place, and any cost is taken from the gold of the city the general is in,
 * using formulas from CoreMethod. Special abilities come from a SpecialMark string. Its first
 * letter sets when it runs: S at initialisation, M each month, Y in month 12 and F after a fight.
 * The rest is a list of tokens split by ';'. A "?" token is a condition that stops the later
 * tokens when it fails, and a ":" token sets or changes stats.
 */
using System;
using System.Linq;
using Game.Data;
using Game.Core;
using UnityEngine;

namespace Game.Logic
{
    public static class GeneralLogic
    {
        /// <summary>
        /// Any filter value without a case returns the input array as it is. WithoutLeader drops
        /// each general who leads their own city.
        /// </summary>
        public static Data.General[] FilterGenerals(this Data.General[] generals, GeneralFilter filter)
        {
            switch (filter)
            {
                case GeneralFilter.WithoutLeader:
                    generals = generals.Where(g => GameData.GetCityById(g.CityId).LeaderId != g.Id).ToArray();
                    break;
                case GeneralFilter.Wounded:
                    generals = generals.Where(g => g.CurrentStamina < g.Stamina).ToArray();
                    break;
                case GeneralFilter.LoyalCanReward:
                    generals = generals.Where(g => g.Loyal < GameParams.GENERAL_CANREWARD_LOYAL).ToArray();
                    break;
                case GeneralFilter.IntelligenceCanStudy:
                    generals = generals.Where(g => g.Intelligence < GameParams.GENERAL_CANSTUDY_INTELLIGENCE).ToArray();
                    break;
            }
            return generals;
        }

        public static void MoveToCity(this Data.General general, City city)
        {
            // Only moving the king reassigns the new city's leader; the old city is left as it
            // was.
            general.CityId = city.Id;
            if (general.IsKing)
                CityLogic.AutoAssignLeader(city);
        }

        public static int Study(this Data.General general)
        {
            // The fee is taken from the city before the intelligence gain is drawn and added.
            general.GetCity().Gold -= general.General_StudyFee();
            int addNum = general.General_AddIntelligence();
            general.Intelligence += addNum;
            return addNum;
        }

        public static int Cure(this Data.General general, bool needCost)
        {
            // Always heals to full. For example, Stamina 80 and CurrentStamina 50 adds 30, and the
            // fee is charged only because 30 > 0 and needCost is true.
            int addNum = general.Stamina - general.CurrentStamina;
            general.CurrentStamina += addNum;
            if (addNum > 0 && needCost)
                general.GetCity().Gold -= CoreMethod.General_CureFee();
            return addNum;
        }

        public static int SowDiscord(this Data.General general, Data.General target)
        {
            int decNum = general.General_Sow(target);
            target.Loyal -= decNum;
            return decNum;
        }

        public static bool InstigateDefection(this Data.General general, Data.General target)
        {
            bool success = general.General_Defection(target);
            if (success)
            {
                City oldCity = target.GetCity();
                target.Army = 0;
                target.CityId = general.CityId;
                // Integer math. Target Loyal 40 under a king with Morality 79 gives 75 - 40 - 20/2
                // = 25. Loyal 80 with Morality 0 gives 75 - 80 - 49 = -54.
                target.Loyal = 75 - target.Loyal - (99 - general.GetKingdom().GetKing().Morality) / 2;
                // oldCity was read before CityId changed, so leadership and emptiness are checked
                // on the city the target left.
                if (oldCity.LeaderId == target.Id)
                    CityLogic.AutoAssignLeader(oldCity);
                CityLogic.TryEmpty(oldCity);
            }
            return success;
        }
  
        public static void PurchaseEquipment(this Data.General general, Equipment equipment)
        {
            general.GetCity().Gold -= equipment.PlayerPrice;
            general.GainEquipment(equipment);
        }

        public static void Dismiss(this Data.General general)
        {
            general.Army = 0;
            // Loyalty is halved with integer division, so 75 becomes 37.
            general.Loyal = general.Loyal / 2;
            general.Status = GeneralStatus.Dismissed;
        }

        public static void RandomCity(this Data.General general)
        {
            general.CityId = GameMath.RandomItem(GameData.GetAllCities()).Id;
        }

        public static void Die(this Data.General general)
        {
            // When generals never die, the general comes back dismissed with 1 stamina in a random
            // city. Special generals skip Reset and keep their stats.
            if (GameInstance.GeneralNeverDie)
            {
                if (!general.IsSpecial)
                    general.Reset();
                general.CurrentStamina = 1;
                general.Dismiss();
                general.RandomCity();
            }
            else
                general.Status = GeneralStatus.Dead;
        }

        public static void Follow(this Data.General general, Data.General fatherGeneral)
        {
            // Copies only status and city; army, loyalty and equipment stay as they were.
            general.Status = fatherGeneral.Status;
            general.CityId = fatherGeneral.CityId;
        }

        public static void GainEquipment(this Data.General general, Equipment equipment)
        {
            if (equipment.isArmor)
                general.ArmorId = equipment.Id;
            else
                general.WeaponId = equipment.Id;
        }

        public static void GiveEquipment(this Data.General sender, Data.General receiver, bool isArmor)
        {
            Equipment equipment = isArmor ? sender.GetArmor() : sender.GetWeapon();
            // Only special equipment changes hands. The sender is given the lowest-Id
            // city-obtainable item of the same type in return. Other equipment leaves both
            // generals unchanged.
            if (equipment.IsSpecial())
            {
                receiver.GainEquipment(equipment);
                Equipment returnEquipment = GameData.GetEquipmentsByType(EquipmentGainMethod.City, equipment.Type).OrderBy(e => e.Id).First();
                sender.GainEquipment(returnEquipment);
            }
        }

        public static bool AdaptFight(this Data.General general, TerrainType terrain)
        {
            // && binds tighter than ||. Plain armies suit five terrains, while mountain and navy
            // armies each suit one.
            return general.ArmyType == ArmyType.Plain && (terrain == TerrainType.Plain || terrain == TerrainType.School ||
                                                 terrain == TerrainType.Weapon || terrain == TerrainType.Hopital || terrain == TerrainType.Forest)
                   || general.ArmyType == ArmyType.Mountain && terrain == TerrainType.Mounain
                   || general.ArmyType == ArmyType.Navy && terrain == TerrainType.River;
        }

        public static void InitializeSpecial(this Data.General general)
        {
            // Only marks starting with "S" apply at initialisation. For example, "S:F+5;:I=80~90"
            // splits into ":F+5" and ":I=80~90".
            if (string.IsNullOrEmpty(general.SpecialMark) || !general.SpecialMark.StartsWith("S"))
                return;
            string[] individuals = general.SpecialMark.Substring(1).Split(';');
            foreach (var individual in individuals)
            {
                // In this path "?" conditions are skipped, so every ":" token applies.
                if (individual.StartsWith(":"))
                    _setSpecialAbility(general, individual);
            }
        }

        public static void RefreshSpecialMonthly(this Data.General general, int month)
        {
            if (!GameInstance.SpecialGeneral)
                return;
            if (string.IsNullOrEmpty(general.SpecialMark) || !general.SpecialMark.StartsWith("M") && !general.SpecialMark.StartsWith("Y"))
                return;
            // "Y" marks act only in month 12, while "M" marks act every month.
            if (general.SpecialMark.StartsWith("Y") && month != 12)
                return;
            string[] individuals = general.SpecialMark.Substring(1).Split(';');
            foreach (var individual in individuals)
            {
                // The first failing condition stops the loop, and tokens before it stay applied.
                // With "M?F>80;:I+2", intelligence rises by 2 only in months when Force is above
                // 80.
                if (individual.StartsWith("?") && !_checkSpecialCondition(general, individual))
                    break;
                if (individual.StartsWith(":"))
                    _setSpecialAbility(general, individual);
            }
        }

        public static void RefreshSpecialAfterFight(this Data.General general, Data.General opponent, bool win)
        {
            if (!GameInstance.SpecialGeneral)
                return;
            if (string.IsNullOrEmpty(general.SpecialMark) || !general.SpecialMark.StartsWith("F"))
                return;
            string[] individuals = general.SpecialMark.Substring(1).Split(';');
            foreach (var individual in individuals)
            {
                if (individual.StartsWith("?"))
                {
                    var str = individual.Substring(1);
                    // WIN needs a win with Force no greater than the opponent's, and LOSE needs a
                    // loss with Force no smaller. A bare "?WIN" has no operator, so
                    // _checkSpecialCondition then returns true.
                    if (str.Contains("WIN") && (!win || general.Force > opponent.Force))
                        break;
                    if (str.Contains("LOSE") && (win || general.Force < opponent.Force))
                        break;
                    if (!_checkSpecialCondition(general, individual))
                        break;
                }
                if (individual.StartsWith(":"))
                    _setSpecialAbility(general, individual);
            }
        }

        /// <summary>
        /// Parses "?" + field letters + one of '&gt;', '=' or '&lt;' + an integer. A token with no
        /// operator passes.
        /// </summary>
        private static bool _checkSpecialCondition(Data.General general, string str)
        {
            if (!str.StartsWith("?"))
                return false;
            str = str.Substring(1);
            bool result = true;
            if(str.Contains('>') || str.Contains('=') || str.Contains('<'))
            {
                var splitByOperator = str.Split('>', '=', '<');
                // Exactly one operator is allowed, so "F>=80" splits into three parts and fails.
                if (splitByOperator.Length != 2)
                    return false;
                // The operator is the character just after the left part.
                char operatorChar = str[splitByOperator[0].Length];
                int number = 0;
                // Every letter found on the left must pass, so "?SF>50" needs both Stamina and
                // Force above 50. A number that cannot be parsed fails the condition.
                if (int.TryParse(splitByOperator[1], out number))
                {
                    if (splitByOperator[0].Contains('S'))
                        result &= _compareSpecialNumber(operatorChar, general.Stamina, number);
                    if (splitByOperator[0].Contains('F'))
                        result &= _compareSpecialNumber(operatorChar, general.Force, number);
                    if (splitByOperator[0].Contains('I'))
                        result &= _compareSpecialNumber(operatorChar, general.Intelligence, number);
                    if (splitByOperator[0].Contains('M'))
                        result &= _compareSpecialNumber(operatorChar, general.Morality, number);
                    if (splitByOperator[0].Contains('L'))
                        result &= _compareSpecialNumber(operatorChar, general.Level, number);
                    if (splitByOperator[0].Contains("OC"))
                    {
                        // OC: the number is a city Id. The general must be employed with no army
                        // and be the only general in that city.
                        City city = GameData.GetCityById((short)number);
                        if (city != null)
                            result &= general.CityId == city.Id && general.Status == GeneralStatus.Employed && general.Army == 0 && city.GetGenerals().Length == 1;
                        else
                            result = false;
                    }
                    if (splitByOperator[0].Contains("WG"))
                    {
                        // WG: the number is a general Id, and both generals must be employed in
                        // the same city.
                        Data.General wifeGeneral = GameData.GetGeneralById((short)number);
                        if (wifeGeneral != null)
                            result &= general.CityId == wifeGeneral.CityId && general.Status == GeneralStatus.Employed && wifeGeneral.Status == GeneralStatus.Employed;
                        else
                            result = false;
                    }
                    // Passes by chance, for example "?%<30", by comparing a GameMath.Rand(0, 99)
                    // draw.
                    if (splitByOperator[0].Contains("%"))
                        result &= _compareSpecialNumber(operatorChar, GameMath.Rand(0, 99), number);
                }
                else
                    result = false;
            }
            return result;
        }
        private static bool _compareSpecialNumber(char compareChar, int left, int right)
        {
            // Any other character is treated as equality; the caller only passes '='.
            if (compareChar == '>')
                return left > right;
            else if (compareChar == '<')
                return left < right;
            else
                return left == right;
        }
        private static void _setSpecialAbility(Data.General general, string str)
        {
            if (!str.StartsWith(":"))
                return;
            str = str.Substring(1);

            var splitByOperator = str.Split('=', '+', '-');
            if (splitByOperator.Length != 2)
                return;
            char operatorChar = str[splitByOperator[0].Length];
            // Each matched letter calls _getSpecialNumber again, so with a range such as "SF+1~3"
            // each stat gets its own draw.
            if (splitByOperator[0].Contains('S'))
                general.Stamina = _setSpecialNumber(operatorChar, general.Stamina, _getSpecialNumber(splitByOperator[1]));
            if (splitByOperator[0].Contains('F'))
                general.Force = _setSpecialNumber(operatorChar, general.Force, _getSpecialNumber(splitByOperator[1]));
            if (splitByOperator[0].Contains('I'))
                general.Intelligence = _setSpecialNumber(operatorChar, general.Intelligence, _getSpecialNumber(splitByOperator[1]));
            if (splitByOperator[0].Contains('M'))
                general.Morality = _setSpecialNumber(operatorChar, general.Morality, _getSpecialNumber(splitByOperator[1]));
        }
        private static int _setSpecialNumber(char operatorChar, int old, int val)
        {
            if (operatorChar == '+')
                return old + val;
            else if (operatorChar == '-')
                return old - val;
            else
                return val;
        }
        private static int _getSpecialNumber(string numStr)
        {
            // "a~b" draws GameMath.Rand(a, b), and anything else must be a plain integer.
            // int.Parse throws on malformed text.
            int result = 0;
            if (numStr.Contains('~'))
            {
                string[] arr = numStr.Split('~');
                int left = int.Parse(arr[0]);
                int right = int.Parse(arr[1]);
                result = GameMath.Rand(left, right);
            }
            else
                result = int.Parse(numStr);
            return result;
        }
    }

}
