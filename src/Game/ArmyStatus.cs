/*
 * Army states numbered 1 to 5, so 0 names none.
 */
using UnityEngine;

namespace Game
{
	public enum ArmyStatus
	{
		Active = 1,
		Flee = 2,
		Captured = 3,
		Dismiss = 4,
		Dead = 5,
	}
}
