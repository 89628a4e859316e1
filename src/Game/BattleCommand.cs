/*
 * Battle commands with Chinese Description labels; Move to Flee use 1 to 5, while Shop, Hospital
 * and School start at 11.
 */
using UnityEngine;
using System.ComponentModel;

namespace Game
{
	public enum BattleCommand
	{
		[Description("移动")]
		Move=1,
		[Description("攻击")]
		Attack=2,
		[Description("策略")]
		Strategy=3,
		[Description("待机")]
		Wait =4,
		[Description("撤退")]
		Flee=5,
		[Description("武器店")]
		Shop = 11,
		[Description("医院")]
		Hospital = 12,
		[Description("学校")]
		School = 13,
	}
}
