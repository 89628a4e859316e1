/*
 * Diplomacy kinds; Alliance, at 1, is the only member.
 */
namespace Game
{
    public enum KingdomDiplomacyType
    {
        Alliance = 1,
    }
}
