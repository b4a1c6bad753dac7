using System.Linq;
using Xunit;

// Monster skills that only level 9's climbing spitter (MonsterData 5004, wave 2, landing in the top-left corner
// behind a crate) reaches: climbing over boxes (cross), its shot (SkillData 514, isflyskill -> Fly) and its shriek
// (a skill object through SkillAgency 515) that reverses the controls (ItemData 3523, operation). The monsters'
// choices come from the seeded RandomService, so a given list of commands always plays the same way. Five life
// upgrades (8 lives) carry the hero through level 9's crowd.
public class MonsterSkillTests
{
    // Level 9 started; the hero walks up to (0,2) (map), then right to (6,2) under the cracked crate, where he
    // stops. Wave 2 lands 21 s after the start.
    private static readonly string Level9 = Host.ToLevel(9, "3") + "key W 1\nmap\nkey D 1.9\n";

    // No box-free way leads out of its corner, so at full anger the spitter climbs down column 0 over the
    // crate (0,7), the crate (0,5) and the ice block (0,3), standing on each; the boxes stay where they were.
    [Fact]
    public void SpitterClimbsOverTheBoxesOfItsCorner()
    {
        var host = Host.Player("PlayerGrowUp_blood100", "5");
        host.Play(Level9 + "wait 19.68\nmap\nwait 1.5\nmap\nwait 1.75\nmap\nwait 1.5\nmap\n");
        var maps = host.Maps();
        Assert.Equal('B', maps[0].Cell(0, 7));
        Assert.Equal('M', maps[1].Cell(0, 7));
        Assert.Equal('M', maps[2].Cell(0, 5));
        Assert.Equal('M', maps[3].Cell(0, 3));
        Assert.All(new[] { 7, 5, 3 }, y => Assert.Equal('B', maps[4].Cell(0, y)));
    }

    // The spitter at (4,2) spits to the right; the shot flies two cells and costs the hero at (6,2) a life
    // while no monster stands next to him.
    [Fact]
    public void SpitterShotHitsThePlayerThreeCellsAway()
    {
        var host = Host.Player("PlayerGrowUp_blood100", "5");
        host.Play(Level9 + "wait 30.2\nmap\nwait 0.6\nmap\n");
        var maps = host.Maps();
        Assert.Contains("Snd_spit", host.Between("wait 0.6", "map"));
        Assert.Equal(new[] { 4, 3 }, new[] { maps[1].Hp, maps[2].Hp });
        foreach (var map in maps.Skip(1))
        {
            Assert.Equal('P', map.Cell(6, 2));
            Assert.Equal('M', map.Cell(4, 2));
            Assert.NotEqual('M', map.Cell(5, 2));
            Assert.NotEqual('M', map.Cell(6, 1));
            Assert.NotEqual('M', map.Cell(6, 3));
        }
    }

    // Operation: the same spit's shriek (a skill object around the spitter) reverses the controls for 5 s:
    // W, which took the hero up at the start, now takes him down (a short press: one cell).
    [Fact]
    public void ShriekReversesTheControls()
    {
        var host = Host.Player("PlayerGrowUp_blood100", "5");
        host.Play(Level9 + "wait 30.8\nmap\nkey W 0.15\nwait 0.3\nmap\n");
        var maps = host.Maps();
        Assert.Equal('P', maps[0].Cell(0, 2));
        Assert.Equal('P', maps[1].Cell(6, 2));
        Assert.Equal('P', maps[2].Cell(6, 1));
    }
}
