/*
 * Screen modes Normal, Min and FullScreen, valued 0 to 2.
 */
using UnityEngine;

public enum ScreenMode {
	Normal,
	Min,
	FullScreen,
}
