/*
 * Checks that GetRangePoints from corner (0, 0) with two steps keeps only on-map points one or two
 * steps away, excluding the origin.
 */
using System.Linq;
using Game.Data;
using Game.Logic;
using Xunit;

public class BattleMapTests
{
    [Fact]
    public void StrategyRangeStaysOnTheMapAndWithinItsSteps()
    {
        var corner = new Point(0, 0).GetRangePoints(2);

        Assert.Equal(new[] { new Point(0, 1), new Point(0, 2), new Point(1, 0), new Point(1, 1), new Point(2, 0) },
            corner.OrderBy(p => p.X).ThenBy(p => p.Y));
    }
}
