/*
 * Extension methods that resolve the id links between cities, kingdoms, generals, equipment and
 * orders by looking each one up in GameData. A lookup runs on every call and nothing is cached.
 * GetDescription reads the Description attribute of an enum member.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Game.Data
{
	public static class DataExtension
	{
        public static String GetDescription(this Enum enu)
        {
            Type type = enu.GetType();
            // GetName returns null for a value with no single named member, and that case yields
            // an empty string.
            string name = Enum.GetName(type, enu);
            if (name == null)
            {
                return string.Empty;
            }
            FieldInfo field = type.GetField(name);
            DescriptionAttribute attribute = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;
            return attribute == null ? string.Empty : attribute.Description;
        }

        public static Kingdom GetKingdom(this City city)
		{
            return GameData.GetKingdomById(city.KingdomId);
		}

		public static int GetKingdomColor( this City city )
		{
			Kingdom kingdom = GameData.GetKingdomById( city.KingdomId );
			// Returns 0 when the city's kingdom cannot be found.
			return kingdom == null ? 0 : kingdom.KingColor;
		}

		/// <summary>
		/// 武将队列
		/// </summary>
		public static General[] GetGenerals( this City city )
		{
            // Adding 9999 to the leader's Score sorts the leader ahead of the other employed
            // generals, who follow in descending Score.
            return GameData.GetAllGenerals().Where(p => p.CityId == city.Id && p.Status == GeneralStatus.Employed).OrderByDescending(p => p.Score + (p.Id == city.LeaderId ? 9999 : 0)).ToArray();
		}

		public static General GetLeader( this City city )
		{
			return GameData.GetGeneralById( city.LeaderId );
		}

        public static City[] GetConnectedCities(this City city)
        {
            return city.ConnectedCityIds.Select(GameData.GetCityById).ToArray();
        }

		public static General GetKing( this Kingdom kingdom )
		{
			return GameData.GetGeneralById( kingdom.KingGeneralId );
		}

		public static City[] GetCities( this Kingdom kingdom )
		{
			return GameData.GetAllCities().Where(p => p.KingdomId == kingdom.Id).ToArray();
		}

		/// <summary>
		/// 武将队列
		/// </summary>
		public static General[] GetGenerals( this Kingdom kingdom )
		{
            var cityIds = GetCities(kingdom).Select(c => c.Id);
			// Counts every employed general in any city the kingdom owns.
			return GameData.GetAllGenerals().Where(p => cityIds.Contains(p.CityId) && p.Status == GeneralStatus.Employed).ToArray();
		}

		public static bool HasCity( this Kingdom kingdom ,City city)
		{
			return city.KingdomId == kingdom.Id;
		}

		public static City GetMainCity( this Kingdom kingdom )
		{
            // The main city is wherever the king currently is.
            return GetKing(kingdom).GetCity();
		}

		public static City GetCity( this General general )
		{
			return GameData.GetCityById( general.CityId );
		}

		public static Kingdom GetKingdom( this General general )
		{
            City city = GetCity(general);
            return city != null ? city.GetKingdom() : null;
		}

		public static Equipment GetWeapon( this General general )
		{
            return GameData.GetEquipmentById(general.WeaponId);
        }

		public static Equipment GetArmor( this General general )
		{
			 return GameData.GetEquipmentById( general.ArmorId );
		}

        /// <summary>
        /// 获取令状内容
        /// </summary>
        public static GameOrder[] GetSubOrdersByCity(this GameOrder order, City city)
        {
            // Keeps the children of this order. Ids 18 to 21 are kept only if the city has the
            // matching facility: 18 School, 19 Hospital, 20 Market, 21 WeaponHouse. Every other id
            // passes.
            var orders = from p in GameData.GetAllOrders()
                         where p.ParentID == order.Id && ((city.HasMarket(CityMarket.WeaponHouse) && p.Id == 21) || (city.HasMarket(CityMarket.School) && p.Id == 18) || (city.HasMarket(CityMarket.Hospital) && p.Id == 19) || (city.HasMarket(CityMarket.Market) && p.Id == 20) || p.Id < 18 || p.Id > 21)
                         select p;
            return orders.ToArray();
        }
	}
}
