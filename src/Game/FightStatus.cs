/*
 * Fight phases from 0 to 4; Prepare is the zero default.
 */
namespace Game
{
	public enum FightStatus
	{
		Prepare=0,
		Pause=1,
		Fight=2,
		Duel=3,
		End=4,
	}
}
