using UnityEngine;

/// <summary>
/// Values are explicit, so reordering members keeps each number stable.
/// </summary>
public enum HeroTitleType {
	CITYHERO		= 0,		//城主
	OTHERCITY		= 1,		//只有其他城池
	LOSEHERO		= 2,		//亡国之君
}
