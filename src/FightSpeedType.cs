/*
 * Three speed levels with implicit values 0, 1 and 2.
 */
using UnityEngine;

public enum FightSpeedType {
	SPEED0,
	SPEED1,
	SPEED2,
}
