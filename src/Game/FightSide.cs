/*
 * Fight sides; Defender is 1 and Attacker 2, so zero names neither.
 */
namespace Game
{
    public enum FightSide
    {
        Attacker = 2,
        Defender = 1,
    }
}
