using UnityEngine;

namespace Game
{
	/// <summary>
	/// Starts at 1; zero is no unit type.
	/// </summary>
	public enum FightUnitType
	{
		zhujiang=1,//主将
		qibing=2,//骑兵
		gongbing=3,//弓兵
		qiangbing=4,//枪兵
	}
}
