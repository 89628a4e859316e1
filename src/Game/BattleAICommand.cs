using UnityEngine;

namespace Game
{
	public enum BattleAICommand
	{
		Stop = 0,       // 待机
		/// <summary>
		/// Not declared in value order; Back is 3 and Forward 4, after Defence and Wait.
		/// </summary>
		Back = 3,       // 撤退、后退
		Forward = 4,    // 进攻、前进
		Defence = 1,    // 防御
		Wait = 2,       // 等待
		Strategy = 5,   // 策略
		Flee = 6,       // 逃跑
	}
}
