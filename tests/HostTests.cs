/*
 * Plays level 1 from a fresh save through login, the map and a win, then checks the printed
 * screens, the map grid and the saved stars.
 */
using Xunit;

// The host plays typed commands from the start and prints the screens.
public class HostTests
{
    [Fact]
    public void PlaysLevelOneFromTheLoginAndPrintsTheScreens()
    {
        var host = new Host();
        host.Run("wait 1\nshow\n" + Host.ToLevel(1) + "map\nkey J 0.1\nwait 5\nshow\n");
        Assert.Contains("== LoginWindow", host.Output);
        // The grid is five columns wide: five rows with at most a monster in the middle column,
        // then a box directly above the hero in the bottom middle.
        Assert.Matches(@"map level 1 hp \d+ at .*\n([.]{2}[.M][.]{2}\n){5}..B..\n..P..", host.After("map"));
        Assert.Contains("M", host.After("map").Substring(0, 60));
        Assert.Contains("== WinWindow", host.After("show"));
        Assert.Equal("3", host.Record("stage_star")["1"]);
    }
}
