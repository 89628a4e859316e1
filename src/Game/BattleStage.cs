/*
 * Battle stages; PrepareDefenceTurn is 6, so ordering by value puts it after End.
 */
namespace Game
{
	public enum BattleStage
	{
		Deployment=1,
		AttackTurn=2,
		DefenceTurn=3,
		PrepareDefenceTurn=6,
		Finalize=4,
		End=5,
	}
}
