using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// Monster skills that only level 9's climbing spitter (MonsterData 5004, wave 2, landing in the top-left corner
// behind a crate) reaches: climbing over boxes (cross), its shot (SkillData 514, isflyskill -> Fly) and its shriek
// (a skill object through SkillAgency 515) that reverses the controls (ItemData 3523, operation); and the end of the
// tutorial guide. The monsters' choices come from the seeded RandomService, so a given list of commands always plays
// the same way.
public class MonsterSkillTests
{
    // A player past the guide with every level open; five life upgrades (8 lives) carry him through level 9's crowd.
    private static Host Player()
    {
        var host = new Host();
        host.Save("GuideRecord", "step", "99");
        host.Save("PlayerInfo", "ClearStage", "9");
        host.Save("CustonInfo", "PlayerGrowUp_blood100", "5");
        return host;
    }

    // Level 9 started; the hero walks up to (0,2) (map), then right to (6,2) under the cracked crate. Wave 2 lands
    // 21 s after the start.
    private const string Level9 = Host.ToLevelMap + "click btn_item_00#2\nwait 1\nclick btn_go\nwait 3\nkey W 1\nmap\nkey D 1.33\n";

    // Runs the commands; nothing may have thrown on the way (exceptions are logged as "ERROR: ...").
    private static void Play(Host host, string commands)
    {
        host.Run(commands);
        Assert.DoesNotContain("ERROR", host.Output);
    }

    // Each `map` printed: the hp, and the rows from the top (highest y) down.
    private static List<(int Hp, string[] Rows)> Maps(string output)
    {
        return Regex.Matches(output, @"map level \d+ hp (\d+)\n((?:[ .BMP*]+\n)+)")
            .Select(m => (int.Parse(m.Groups[1].Value), m.Groups[2].Value.TrimEnd('\n').Split('\n')))
            .ToList();
    }

    private static char Cell(string[] rows, int x, int y)
    {
        return rows[rows.Length - 1 - y][x];
    }

    // The output between the last line that starts with `from` and the next "> map".
    private static string Between(Host host, string from)
    {
        string rest = host.After(from);
        return rest.Substring(0, rest.IndexOf("> map"));
    }

    // Job 41: no box-free way leads out of its corner, so at full anger the spitter climbs down column 0 over the
    // crate (0,7), the crate (0,5) and the ice block (0,3), standing on each; the boxes stay where they were.
    [Fact]
    public void SpitterClimbsOverTheBoxesOfItsCorner()
    {
        var host = Player();
        Play(host, Level9 + "wait 20.25\nmap\nwait 1.5\nmap\nwait 1.75\nmap\nwait 1.5\nmap\n");
        var maps = Maps(host.Output);
        Assert.Equal('B', Cell(maps[0].Rows, 0, 7));
        Assert.Equal('M', Cell(maps[1].Rows, 0, 7));
        Assert.Equal('M', Cell(maps[2].Rows, 0, 5));
        Assert.Equal('M', Cell(maps[3].Rows, 0, 3));
        Assert.All(new[] { 7, 5, 3 }, y => Assert.Equal('B', Cell(maps[4].Rows, 0, y)));
    }

    // Job 44: the spitter at (3,2) spits to the right; the shot flies three cells and costs the hero at (6,2) a life
    // while no monster stands next to him.
    [Fact]
    public void SpitterShotHitsThePlayerThreeCellsAway()
    {
        var host = Player();
        Play(host, Level9 + "wait 30.1\nmap\nwait 0.8\nmap\n");
        var maps = Maps(host.Output);
        Assert.Contains("Snd_spit", Between(host, "wait 0.8"));
        Assert.Equal(new[] { 5, 4 }, new[] { maps[1].Hp, maps[2].Hp });
        foreach (var map in maps.Skip(1))
        {
            Assert.Equal('P', Cell(map.Rows, 6, 2));
            Assert.Equal('M', Cell(map.Rows, 3, 2));
            Assert.NotEqual('M', Cell(map.Rows, 5, 2));
            Assert.NotEqual('M', Cell(map.Rows, 6, 1));
            Assert.NotEqual('M', Cell(map.Rows, 6, 3));
        }
    }

    // Job 38, operation: the same spit's shriek (a skill object around the spitter) reverses the controls for 5 s:
    // W, which took the hero up at the start, now takes him down.
    [Fact]
    public void ShriekReversesTheControls()
    {
        var host = Player();
        Play(host, Level9 + "wait 31\nmap\nkey W 0.3\nwait 0.3\nmap\n");
        var maps = Maps(host.Output);
        Assert.Equal('P', Cell(maps[0].Rows, 0, 2));
        Assert.Equal('P', Cell(maps[1].Rows, 6, 2));
        Assert.Equal('P', Cell(maps[2].Rows, 6, 1));
    }

    // Job 26: from a fresh save the guide ends at the first d-pad press in level 1, so no guide window is left over
    // the win screen, and level 2's pause button works (it is ignored while a guide runs).
    [Fact]
    public void GuideEndsInLevelOneAndLeavesTheWinScreenAndLevelTwoFree()
    {
        var host = new Host();
        Play(host, Host.ToLevelMap + "click btn_item_00\nwait 1\nclick btn_go\nwait 6\npress real_ctrl\nrelease real_ctrl\nwait 0.5\n"
            + "key J 0.1\nwait 5\nshow\nclick btn_continue\nwait 1\nclick btn_item_01\nwait 1\nclick btn_go\nwait 4\nclick btn_return\nwait 1\nshow\n");
        string[] shows = host.Output.Split("> show").Skip(1).ToArray();
        Assert.Contains("== WinWindow", shows[0]);
        Assert.DoesNotContain("== GuideWindow", shows[0]);
        Assert.Contains("== PauseWindow", shows[1]);
        Assert.Equal("3", host.Record("GuideRecord")["step"]);
    }
}
