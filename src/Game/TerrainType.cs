/*
 * Terrain kinds stored as ushort with explicit, non-sequential values; zero names none.
 */
namespace Game
{
	public enum TerrainType : ushort
	{
		Plain=45,
		Forest =42,
		Mounain =94,
		River =61,
		School=83,
		Hopital=72,
		Weapon=87,
		Castle=67,
	}
}
