/*
 * Duel sides, with None as the zero default.
 */
namespace Game
{
    public enum DuelSide
    {
        None = 0,
        Left = 1,
        Right = 2,
    }
}
