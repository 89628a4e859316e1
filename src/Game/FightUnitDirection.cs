/*
 * Unit facing directions, with Middle as the zero default.
 */
namespace Game
{
    public enum FightUnitDirection
    {
        Middle = 0,
        Down = 1,
        Left = 2,
        Right = 3,
        Up = 4,
    }
}
