/*
 * Battle event kinds numbered 1 to 7; zero matches no member.
 */
namespace Game
{
	public enum BattleEvent
	{
		ArmyFlee=1,
		ArmyAttack=2,
		DayOut=3,
		FoodOut=4,
		GetWeapon=5,
		Study=6,
		Cure=7,
	}
}
