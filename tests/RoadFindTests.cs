/*
 * Tests the grid path search: Find loads a byte grid into a RoadFind, runs do_FindWay from A to B,
 * and the tests check the ways list it fills.
 */
using Xunit;

public class RoadFindTests
{
    // R is indexed [y, x]; 0 is a blocked cell.
    private static Game.RoadFind Find(byte[,] r, int ax, int ay, int bx, int by)
    {
        // Width comes from GetLength(1) and height from GetLength(0), so the [y, x] grid maps onto
        // x_line and y_line.
        var rf = new Game.RoadFind { x_line = r.GetLength(1), y_line = r.GetLength(0), R = r };
        rf.do_FindWay(new Game.Point { x = ax, y = ay }, new Game.Point { x = bx, y = by });
        return rf;
    }

    [Fact]
    public void FindsAWayRoundBlockedCells()
    {
        // Row 1 is open only at x = 2, so the way from (0,0) to (0,2) must pass (2,1).
        var rf = Find(new byte[,] { { 1, 1, 1 }, { 0, 0, 1 }, { 1, 1, 1 } }, 0, 0, 0, 2);
        Assert.Contains(rf.ways, p => p.x == 2 && p.y == 1);
        Assert.DoesNotContain(rf.ways, p => p.y == 1 && p.x < 2);
        Assert.Contains(rf.ways, p => p.x == 0 && p.y == 0);
    }

    [Fact]
    public void ReportsNoWayWhenTheGoalIsWalledIn()
    {
        var rf = Find(new byte[,] { { 1, 1, 1 }, { 0, 0, 0 }, { 1, 1, 1 } }, 0, 0, 0, 2);
        Assert.Empty(rf.ways);
    }
}
