/*
 * Two states: CLOCK is 0 and OPEN is 1.
 */
using UnityEngine;

public enum GoogleOpenPayType {
	CLOCK,
	OPEN,
}
