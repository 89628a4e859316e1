/*
 * Duel commands numbered 1 to 6; zero matches no member.
 */
namespace Game
{
    public enum DuelCommand
    {
        Attack = 1,
        Heavy = 2,
        Ctritical = 3,
        Induce = 4,
        Flee = 5,
        Surround = 6,
    }
}
