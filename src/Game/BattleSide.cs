/*
 * Sides in a battle, with None as the zero default.
 */
namespace Game
{
    public enum BattleSide
    {
        None = 0,
        Defence = 1,
        Attack = 2,
    }
}
