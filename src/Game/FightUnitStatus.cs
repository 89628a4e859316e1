/*
 * Unit states numbered 1 to 8; zero matches no member.
 */
using UnityEngine;

namespace Game
{
	public enum FightUnitStatus
	{
		Idle = 1,
		Move = 2,
		Attack = 3,
		Cast = 4,
		Flee = 5,
		Dead = 6,
		Capture = 7,
		Leave = 8,
	}
}
