/*
 * Lists four menu entries, ABOUT through SHARE, valued 0 to 3.
 */
using UnityEngine;

public enum AboutMenuType {
	ABOUT,
	MARKER,
	CONTACT,
	SHARE,
}
