/*
 * Fight commands numbered 0 to 6, with None as the default.
 */
namespace Game
{
	public enum FightCommand
	{
		None=0,
		Wait = 1,
		Forward=2,
		Flee=3,
		Surround=4,
		Strategy=5,
		Defence=6,
	}
}
