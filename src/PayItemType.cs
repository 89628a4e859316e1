/*
 * Two item kinds: share is 0 and pay is 1.
 */
using UnityEngine;

public enum PayItemType {
	share,
	pay,
}
