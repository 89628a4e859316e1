/*
 * Army kinds 1 to 3, each with a Chinese Description label.
 */
using UnityEngine;
using System.ComponentModel;

namespace Game
{
	public enum ArmyType
	{
		[Description("平军")]
		Plain = 1,
		[Description("山军")]
		Mountain = 2,
		[Description("水军")]
		Navy = 3,
	}
}
