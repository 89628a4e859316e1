/*
 * Decides which equipment a general or city may obtain by reading keyed numbers from an
 * equipment's Feature string, and reads combat bonuses from its ExtraProperties.
 * GetAvailableEquipments and GenerateMysticalEquipment both use the same eligibility check.
 * GenerateMysticalEquipment also hands the chosen item to a random general of an AI kingdom.
 */
using System.Linq;
using Game.Data;

namespace Game.Logic {
    static class EquipmentLogic
    {


        public static Equipment[] GetAvailableEquipments(EquipmentGainMethod method, EquipmentType type, City city, General general = null)
        {
            return GameData.GetEquipmentsByType(method, type).Where(e => checkEquipmentAvailable(e, city, general)).ToArray();
        }


        static bool checkEquipmentAvailable(Equipment equipment, City city = null, General general = null)
        {
            bool result = equipment != null && equipment.Visiable;

            int i = 0;
            if (result && GameData.GetSpecialProperty(equipment.Feature, "O", out i))
            {
                // O caps the number of holders: with O set to 1, the item is offered only while no
                // general has it as weapon or armor.
                result &= GameData.GetAllGenerals().Where(g => g.WeaponId == equipment.Id || g.ArmorId == equipment.Id).Count() < i;
            }

            if (result && GameData.GetSpecialProperty(equipment.Feature, "G", out i))
            {
                result &= general != null && general.Id == i;
            }

            if (result && GameData.GetSpecialProperty(equipment.Feature, "M", out i))
            {
                result &= general != null && general.Morality >= i;
            }

            if (result && GameData.GetSpecialProperty(equipment.Feature, "I", out i))
            {
                result &= general != null && general.Intelligence >= i;
            }

            if (result && GameData.GetSpecialProperty(equipment.Feature, "F", out i))
            {
                result &= general != null && general.Force >= i;
            }

            if (result && GameData.GetSpecialProperty(equipment.Feature, "C", out i))
            {
                result &= city != null && city.Id == i;
            }
            return result;
        }


        /// <summary>
        /// 是否保留了不可买卖的装备类型
        /// </summary>
        public static bool IsSpecial(this Equipment equipment)
        {
            int i = 0;
            return equipment != null && GameData.GetSpecialProperty(equipment.Feature, "T", out i);
        }


        public static void GetExtraProperties(this Equipment equipment, out int damage, out int hitRate)
        {
            damage = hitRate = 0;
            int[] ips;
            if (GameData.GetSpecialProperty(equipment.ExtraProperties, "D", out ips))
            {
                // One value is used as is; two or more give a random value between the first two;
                // an absent key leaves 0.
                if (ips.Length == 1)
                {
                    damage = ips[0];
                }
                else if (ips.Length >= 2)
                {
                    damage = GameMath.Rand(ips[0], ips[1]);
                }
            }
            if (GameData.GetSpecialProperty(equipment.ExtraProperties, "H", out ips))
            {
                if (ips.Length == 1)
                {
                    hitRate = ips[0];
                }
                else if (ips.Length >= 2)
                {
                    hitRate = GameMath.Rand(ips[0], ips[1]);
                }
            }
        }


        /// <summary>
        /// 随机生成一个神话装备
        /// </summary>
        public static bool GenerateMysticalEquipment(out Equipment equipment, out General general)
        {
            equipment = null;
            general = null;
            bool found = false;

            int rate = 0;
            Equipment[] es = GameData.GetEquipmentsByType(EquipmentGainMethod.Rand, EquipmentType.All);
            foreach (var item in es)
            {
                // Items with an A key are skipped unless GameMath.Rate(rate, 10000) succeeds.
                // Items without it are always tried.
                if (GameData.GetSpecialProperty(item.Feature, "A", out rate) && !GameMath.Rate(rate, 10000))
                {
                    continue;
                }

                // City is passed as null, so an item with a C key is never placed here. Generals
                // already holding a special weapon or armor are excluded.
                var gs = GameData.GetAllEmployedGenerals().Where(g => g.GetKingdom().IsAI() && !g.GetWeapon().IsSpecial() && !g.GetArmor().IsSpecial() && checkEquipmentAvailable(item, null, g)).ToArray();
                if (gs.Length > 0)
                {
                    // The first item with any eligible general wins, and the loop stops.
                    general = GameMath.RandomItem(gs);
                    equipment = item;
                    general.GainEquipment(equipment);

                    found = true;
                    break;
                }
            }

            return found;
        }

    }
}
