/*
 * Battle strategies with Chinese Description labels and None as the zero default. Values run from
 * 0 to 16 without gaps, so a number above 16 cast to this type names no member.
 */
using UnityEngine;
using System.ComponentModel;

namespace Game
{
	/// <summary>
	/// for edb
	/// </summary>
	public enum BattleStrategy
	{
		[Description("无")]
		None=0,
		[Description("火计")]
		Fire = 1,
		[Description("陷阱")]
		Trap = 2,
		[Description("要击")]
		Hit = 3,
		[Description("虚兵")]
		False = 4,
		[Description("乱水")]
		Water = 5,
		[Description("火箭")]
		FireArrow = 6,

		[Description("伪击转杀")]
		TurnKill = 7,
		[Description("共杀")]
		Together = 8,
		[Description("笼络")]
		Befriend = 9,
		[Description("落石")]
		Rock = 10,
		[Description("连环")]
		Chain = 11,
		[Description("十面埋伏")]
		Ambush = 12,
		[Description("水攻")]
		Flood = 13,
		[Description("连弩")]
		CrossBow = 14,
		[Description("劫火")]
		Flame = 15,
		[Description("奇门遁甲")]
		Voodoo = 16,
	}
}
