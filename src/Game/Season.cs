/*
 * Seasons numbered 1 to 4, Spring first; zero matches none.
 */
namespace Game
{
	public enum Season
	{
		Spring=1,
		Summer=2,
		Fall=3,
		Winter=4,
	}
}
