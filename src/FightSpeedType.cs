using UnityEngine;

public enum FightSpeedType {
	SPEED0,
	SPEED1,
	/// <summary>
	/// Value is 3, not 2; a stored speed of 2 matches no member.
	/// </summary>
	SPEED2 = 3,
}
