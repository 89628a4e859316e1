/*
 * City facilities stored as uint with explicit, non-sequential values; zero names none.
 */
using UnityEngine;

namespace Game
{
	public enum CityMarket : uint
	{
		WeaponHouse = 87,
		School = 90,
		Hospital = 89,
		Market = 83,
	}
}
