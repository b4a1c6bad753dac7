using System.Linq;
using Xunit;

// A level as it is played: monster waves and AI, hits, kills and combos, score and stars, the win and lose conditions,
// pause, the win and lose screens with revive, and the debug win key. Every test starts from the login window.
// The monsters' choices come from the seeded RandomService, so a given list of commands always plays the same way.
public class StageTests
{
    // Level `lv` started from the level map; 3 s later the monsters have landed and the player can move.
    private static string Level(int lv)
    {
        return Host.ToLevel(lv, "3");
    }

    private static string Repeat(string commands, int times)
    {
        return string.Concat(Enumerable.Repeat(commands, times));
    }

    // Level 1: wait for the monster to land in its corridor, then push (J) the crate up into it.
    private const string KillLevel1Monster = "wait 3\nkey J 0.1\nwait 6\n";

    private static int Count(string[] rows, char c)
    {
        return rows.Sum(r => r.Count(ch => ch == c));
    }

    // --- 40 monster waves ---

    [Fact]
    public void SecondWaveLandsAfterSurplusTime()
    {
        var host = Host.Player();
        host.Play(Level(5) + "wait 18\nmap\nwait 10\nmap\n");
        var maps = host.Maps();
        Assert.Equal(2, Count(maps[0].Rows, 'M'));
        Assert.Equal(4, Count(maps[1].Rows, 'M'));
    }

    [Fact]
    public void CrateKillLeavesOneMonsterAndTheSecondWaveLands()
    {
        var host = Host.Player();
        host.Play(Level(2) + "wait 2\n" + Host.Walk(1, 0, "1") + Host.Walk(0, 1, "1") + "map\nkey J 0.1\nwait 3.5\nmap\nshow\n");
        var maps = host.Maps();
        Assert.Equal(2, Count(maps[0].Rows, 'M'));
        Assert.Equal('B', maps[1].Cell(5, 7));
        Assert.Equal(3, Count(maps[1].Rows, 'M'));
        Assert.Contains("txt_num: X3", host.After("show"));
    }

    // --- 41 monster AI ---

    [Fact]
    public void PatrolMonsterWalksItsRing()
    {
        var host = Host.Player();
        host.Play(Level(6) + "wait 2.5\nmap\nwait 2\nmap\nwait 1.5\nmap\nwait 1\nmap\nwait 1\nmap\n");
        var maps = host.Maps();
        // Ring steps 13, 15, 0, 1, 2 of level 6's patrol route.
        Assert.Equal('M', maps[0].Cell(1, 5));
        Assert.Equal('M', maps[1].Cell(1, 3));
        Assert.Equal('M', maps[2].Cell(1, 2));
        Assert.Equal('M', maps[3].Cell(2, 2));
        Assert.Equal('M', maps[4].Cell(3, 2));
    }

    // --- 42 monster attack / player hit, 47 lose LIFE ---

    [Fact]
    public void EachHitTakesOneLifeThenInvincibilityThenLifeLoseOffersRevive()
    {
        var host = Host.Player();
        // The hero stands still at the start; a monster wandering within 2 tiles gets angry, chases and bites.
        host.Play(Level(2) + Repeat("wait 0.5\nmap\n", 26) + "show\n");
        var hp = host.Maps().Select(m => m.Hp).ToList();
        Assert.Equal(new[] { 3, 2, 1, 0 }, hp.Distinct());
        Assert.True(hp.Count(h => h == 2) >= 4 && hp.Count(h => h == 1) >= 4);   // 2 s of invincibility after a hit
        string lose = host.After("show");
        Assert.Contains("== LoseWindow", lose);
        Assert.Contains("  lay_gettime\n", lose);
        Assert.Contains("  img_gethard_icon\n", lose);
        Assert.Contains("  img_get_icon (hidden)", lose);
        Assert.Contains("txt_get_num: x1", lose);
        Assert.Contains("txt_dim_num: x10", lose);
    }

    [Fact]
    public void ChargerDashesThroughCratesAndRunsThePlayerDown()
    {
        var host = Host.Player();
        // Between the crates (2,3) and (4,3); the charger comes along row 3.
        host.Play(Level(7) + Host.Walk(1, 0, "1") + Host.Walk(0, 1, "1") + "map\nwait 32\nmap\n");
        var maps = host.Maps();
        Assert.Equal("..BPB..", maps[0].Rows[5]);
        Assert.Contains("sound Snd_charge", host.Output);
        Assert.Equal(0, maps[1].Hp);
        Assert.Equal("...PM..", maps[1].Rows[5]);
    }

    // --- 43 kills with boxes and combos, 44 skill objects ---

    [Fact]
    public void CrateHittingTheTwoLifeChargerBreaksAndLeavesItAlive()
    {
        var host = Host.Player();
        host.Play(Level(7) + Host.Walk(1, 0, "1") + Host.Walk(0, 1, "1") + "wait 21.4\nmap\n" + Host.Walk(-1, 0, "0.05") + "key J 0.1\nwait 1\nmap\n");
        var maps = host.Maps();
        Assert.Equal(".MBPB..", maps[0].Rows[5]);                                       // the charger (hp 2) beyond crate (2,3)
        Assert.Equal("M..PB..", maps[1].Rows[5]);                                       // crate broken on it, the charger lives
        Assert.DoesNotContain("Snd_monster_die", host.Output);
    }

    [Fact]
    public void BombBlastKillsTwoMonstersForAComboWithLoot()
    {
        var host = Host.Player();
        // Under the bomb (1,5); pushed up it slides against the stone (1,7) and blows up (skill 521, 3x3 around it).
        host.Play(Level(5) + Host.Walk(1, 0, "0.3") + Host.Walk(0, 1, "1.3") + "wait 21.5\nmap\nkey J 0.1\nwait 1\nmap\nshow\n"
            + "key G 0.1\nwait 5\nshow\n");
        var maps = host.Maps();
        Assert.Equal('B', maps[0].Cell(1, 5));
        Assert.Equal('M', maps[0].Cell(0, 6));
        Assert.Equal('.', maps[1].Cell(1, 5));
        Assert.Equal('.', maps[1].Cell(1, 6));
        Assert.Equal(0, Count(maps[1].Rows, 'M'));
        Assert.Equal(1, Count(maps[1].Rows, '*'));                                      // combo loot (KillScoreData 2)
        Assert.Contains("txt_num: X2", host.Show(1));
        Assert.Contains("txt_score: Score:  250", host.Show(2));                           // 100 + 100 + combo 50
    }

    // --- 45 score and stars, 46 win by collecting ---

    [Fact]
    public void CollectingSuppliesWinsAndStarsFollowTheScoreThresholds()
    {
        var host = Host.Player();
        // Goal crates break against the water (2,3) and against the right edge; a slid crate kills the monster on the way.
        host.Play(Level(3) + "wait 3\n"
            + Host.Walk(1, 0, "0.64") + Host.Walk(0, 1, "0.3") + "key J 0.1\nwait 1\n" + Host.Walk(0, 1, "0.3") + "wait 1\nshow\n"
            + Host.Walk(1, 0, "0.33") + Host.Walk(0, 1, "0.64") + Host.Walk(1, 0, "0.1") + "key J 0.1\nwait 1\nshow\n"
            + Host.Walk(1, 0, "0.3") + "key J 0.1\nwait 1\ndrag JoyClick 1 0\nwait 5.3\nshow\n");
        Assert.Contains("img_info_star_00\n  img_info_star_01 (hidden)", host.Show(1));      // supply: 50 of 50/100/200
        Assert.Contains("img_info_star_01\n  img_info_star_02 (hidden)", host.Show(2));      // + monster: 150
        Assert.Contains("txt_score: Score:  200", host.Show(3));                              // + supply: 200
        Assert.Contains("img_start_03\n", host.Show(3));
        Assert.Equal("3", host.Record("stage_star")["3"]);
        Assert.Equal("5", host.Record("player_item")["3597"]);                          // award_star3
    }

    [Fact]
    public void Star3AwardOnlyTheFirstTimeAndBestStarsKept()
    {
        var host = Host.Player();
        host.Save("stage_star", "1", "3");
        host.Play(Level(1) + KillLevel1Monster + "click btn_continue\nwait 1\nshow\n");
        Assert.Equal("3", host.Record("stage_star")["1"]);
        Assert.Equal("100", host.Record("player_item")["3599"]);
        Assert.False(host.Record("player_item").ContainsKey("3597"));
        Assert.Contains("== NewLevelWindow", host.After("show"));
        Assert.DoesNotContain("Level_InfoWindow", host.After("show"));
    }

    // --- 46 win by destroying boxes ---

    [Fact]
    public void DestroyingThreeGlassBlocksWins()
    {
        var host = Host.Player();
        host.Play(Level(4)
            + Host.Walk(0, 1, "0.64") + Host.Walk(1, 0, "0.05") + "key J 0.1\nwait 1\nshow\n"       // glass slides into glass
            + Host.Walk(0, 1, "0.64") + "key J 0.1\nwait 1\n"                                  // crate into glass (1,7)
            + Host.Walk(0, -1, "1") + Host.Walk(1, 0, "1.3") + Host.Walk(0, 1, "1") + "key J 0.1\nwait 5\nshow\n");
        Assert.Contains("txt_num: X2", host.Show(1));
        Assert.Contains("== WinWindow", host.Show(2));
        Assert.Equal("150", host.Record("player_item")["3599"]);
    }

    // --- 47 lose by TIME and by BOX ---

    [Fact]
    public void TimeRunsOutThenCountdownEndsAndAgainReopensTheLevel()
    {
        var host = Host.Player();
        host.Play(Level(1) + "wait 91\nshow\nwait 14\nshow\nclick btn_again\nwait 1\nshow\n");
        Assert.Contains("txt_info_time: 00:00", host.Show(1));
        Assert.Contains("  img_get_icon\n", host.Show(1));
        Assert.Contains("txt_get_num: x30", host.Show(1));
        Assert.Contains("  lay_failure (hidden)", host.Show(1));
        Assert.Contains("  lay_again_failure\n", host.Show(2));                             // no revive: the end
        Assert.Contains("txt_start_lv_num: Level 1", host.Show(3));
        Assert.Equal("29", host.Record("PlayerInfo")["HealthPower"]);
    }

    [Fact]
    public void BreakingTheLastBreakableBoxLosesAtOnce()
    {
        var host = Host.Player();
        // Hero 100's skill turns level 1's crate into a fragile one; slid to the edge and pushed again, it breaks.
        host.Play(Level(1) + "press skill\nrelease skill\nwait 1.5\n" + Host.Walk(-1, 0, "0.33") + Host.Walk(0, 1, "0.33") + Host.Walk(1, 0, "0.05")
            + "key J 0.1\nwait 1\n" + Host.Walk(1, 0, "0.6") + "key J 0.1\nwait 1\nmap\nshow\n"
            + "click btn_continue\nwait 3\nclick btn_return\nwait 1\nshow\n");
        Assert.Equal(0, Count(host.Maps()[0].Rows, 'B'));
        Assert.Contains("  lay_gettime (hidden)", host.Show(1));
        Assert.Contains("  lay_failure\n", host.Show(1));
        Assert.Contains("no clickable element btn_continue", host.Output);               // no revive offer
        Assert.Contains("== NewLevelWindow", host.Show(2));
        Assert.DoesNotContain("LoseWindow", host.Show(2));
    }

    // --- 48 pause ---

    [Fact]
    public void PauseStopsTheClockContinueResumesExitGoesToTheMap()
    {
        var host = Host.Player();
        host.Play(Level(1) + "wait 3\nclick btn_return\nwait 1\nshow\nwait 20\nshow\nclick btn_continue\nwait 2\nshow\n"
            + "click btn_return\nwait 1\nclick btn_exit\nwait 1\nshow\n");
        Assert.Contains("txt_gettime_title: Level 1", host.Show(1));
        Assert.Contains("txt_info_time: 01:25", host.Show(1));
        Assert.Contains("txt_info_time: 01:25", host.Show(2));                              // 20 s paused
        Assert.Contains("txt_info_time: 01:23", host.Show(3));
        Assert.DoesNotContain("PauseWindow", host.Show(3));
        Assert.Contains("== NewLevelWindow", host.Show(4));
        Assert.DoesNotContain("GameingWindow", host.Show(4));
        Assert.Equal("29", host.Record("PlayerInfo")["HealthPower"]);                    // not refunded
    }

    // --- 49 win screen ---

    [Fact]
    public void WinScreenGrantsTheRewardsDoublesThemOnceAndAgainReopensTheLevel()
    {
        var host = Host.Player();
        host.Save("CustonInfo", "PlayerGrowUp_gain_score100", "2", "PlayerGrowUp_gain_gold100", "3");   // +10 %, +15 %
        host.Play(Level(1) + KillLevel1Monster + "show\nclick btn_bouns\nwait 2\nshow\nclick btn_again\nwait 1\nshow\n");
        Assert.Contains("txt_score: Score:  110", host.Show(1));
        Assert.Contains("txt_num_power: 10", host.Show(1));
        Assert.Contains("txt_num_gold: 15", host.Show(1));                                  // shown, not granted
        Assert.Contains("img_start_01\n  img_start_02\n  img_start_03\n", host.Show(1));
        Assert.Contains("txt_num_0: 100", host.Show(1));
        Assert.Contains("  btn_gray_bouns (hidden)", host.Show(1));
        Assert.Contains("txt_num_down_0: 200", host.Show(2));
        Assert.Contains("  btn_bouns (hidden)", host.Show(2));
        Assert.Contains("txt_start_lv_num: Level 1", host.Show(3));
        var items = host.Record("player_item");
        Assert.Equal(("200", "40", "10"), (items["3599"], items["3596"], items["3597"]));
    }

    // --- 50 lose screen and revive ---

    [Fact]
    public void ReviveWithEnoughDiamondsPaysAndAddsTime()
    {
        var host = Host.Player();
        host.Save("player_item", "3597", "100");
        host.Play(Level(1) + "wait 91\nclick btn_continue\nwait 0.5\nshow\n");
        Assert.Contains("txt_info_time: 00:29", host.After("show"));
        Assert.DoesNotContain("LoseWindow", host.After("show"));
        Assert.Equal("90", host.Record("player_item")["3597"]);
    }

    [Fact]
    public void ReviveWithoutDiamondsAlertsAndShowsTheEnd()
    {
        var host = Host.Player();
        host.Save("player_item", "3597", "9");
        host.Play(Level(1) + "wait 91\nclick btn_continue\nwait 0.1\nshow\n");
        string lose = host.After("show");
        Assert.Contains("txt_content: Not enough diamonds.", lose);
        Assert.Contains("  lay_gettime (hidden)", lose);
        Assert.Contains("  lay_failure\n", lose);
        Assert.Equal("9", host.Record("player_item")["3597"]);
    }

    [Fact]
    public void FreeReviveWatchesTheAdAndStillPaysDiamonds()
    {
        var host = Host.Player();
        host.Save("player_item", "3597", "100");
        host.Play(Level(1) + "wait 91\nclick btn_free\nwait 0.5\nshow\n");
        Assert.Contains("[TGSDK] ShowAd revive", host.Output);
        Assert.Contains("txt_info_time: 00:29", host.After("show"));
        Assert.Equal("90", host.Record("player_item")["3597"]);
        Assert.Equal("2", host.Record("CustonInfo")["AD_COUNT_333"]);
    }

    [Fact]
    public void LifeReviveAddsALifeAndTheNextHitsStillCount()
    {
        var host = Host.Player();
        host.Save("player_item", "3597", "100");
        host.Play(Level(2) + "wait 12\nmap\nclick btn_continue\nwait 0.5\nmap\nwait 10\nmap\nshow\n");
        var maps = host.Maps();
        Assert.Equal(new[] { 0, 1, 0 }, maps.Select(m => m.Hp));
        Assert.Contains("== LoseWindow", host.After("show"));
        Assert.Equal("90", host.Record("player_item")["3597"]);
    }

    // --- 51 debug win key ---

    [Fact]
    public void KeyGWinsAtOnceWithTheScoreSoFar()
    {
        var host = Host.Player();
        host.Save("PlayerInfo", "ClearStage", "1");
        host.Save("stage_star", "2", "2");
        host.Play(Level(2) + "key G 0.1\nwait 5\nshow\n");
        string win = host.After("show");
        Assert.Contains("== WinWindow", win);
        Assert.Contains("  lay_score (hidden)", win);
        Assert.Contains("  img_start_01 (hidden)", win);
        Assert.Equal("2", host.Record("PlayerInfo")["ClearStage"]);
        Assert.Equal("2", host.Record("stage_star")["2"]);                              // 0 stars do not replace 2
        Assert.Equal("120", host.Record("player_item")["3599"]);
    }
}
