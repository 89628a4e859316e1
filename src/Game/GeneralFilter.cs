/*
 * Filters for listing generals, with All as the zero default.
 */
namespace Game
{
    public enum GeneralFilter
    {
        All = 0,
        WithoutLeader = 1,
        Wounded=2,
        LoyalCanReward=3,
        IntelligenceCanStudy=4,
    }
}
