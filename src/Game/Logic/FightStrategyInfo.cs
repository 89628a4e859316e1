/*
 * A timed strategy effect on an army for one unit type; Turns starts low for Stop and high
 * otherwise, and RefreshStrategy counts it down.
 */
namespace Game.Logic
{
    public class FightStrategyInfo
    {
        public FightStrategyInfo(FightUnitType unitType, FightStrategy strategy)
        {
            UnitType = unitType;
            Strategy = strategy;
            Turns = strategy == FightStrategy.Stop ? GameParams.FIGHT_STRATEGY_TURNS_LOW : GameParams.FIGHT_STRATEGY_TURNS_HIGH;
        }

        public FightUnitType UnitType { get; private set; }

        public FightStrategy Strategy { get; private set; }

        public int Turns { get; set; }
    }
}
