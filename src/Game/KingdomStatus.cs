/*
 * Kingdom states numbered 1 to 3; zero matches no member.
 */
using UnityEngine;

namespace Game
{
	public enum KingdomStatus
	{
		Running=1,
		Exile=2,
		Extinct=3,
	}
}
