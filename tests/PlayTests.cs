using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// Playing a stage: build and start, intro, HUD, moving (keys, joystick), pushing, box rules, hero skills,
// fight items and their buffs, loot pickup. Driven through the host from the login as a player would.
public class PlayTests
{
    // Level n started from the level map; the intro runs, the stage has started (controls live 0.5 s after the build).
    private static string ToLevel(int n)
    {
        return Host.ToLevel(n, "2.5");
    }

    private static int Count(string text, string part)
    {
        return Regex.Matches(text, Regex.Escape(part)).Count;
    }

    // The grid is the level file's (5x7 floor, crate at (2,1), hero at the birth point (2,0)); the
    // monster lands at (2,4) only after the first wave's alarm.
    [Fact]
    public void StartingAStageBuildsTheLevelAndTheMonsterLandsAfterTheWave()
    {
        var host = Host.Player();
        host.Run(Host.ToLevel(1, "1.8") + "map\nwait 0.7\nmap\n");
        var maps = host.Maps();
        Assert.Equal(new[] { ".....", ".....", ".....", ".....", ".....", "..B..", "..P.." }, maps[0].Rows);
        Assert.Equal('M', maps[1].Cell(2, 4));
        Assert.Contains("map level 1 hp 3", host.Output);
        Assert.Contains("[Audio] music Bgm_grass", host.Output);
    }

    // StageGoWindow fades in, shows `go_img` after 1 s and closes itself 1.7 s after opening.
    [Fact]
    public void StageGoIntroShowsGoThenClosesItself()
    {
        var host = Host.Player();
        host.Run(Host.ToLevel(1, "1.6") + "show\nwait 1.2\nshow\nwait 0.6\nshow\n");
        Assert.Contains("== StageGoWindow\n  go_img (hidden)", host.Show(1));
        Assert.Contains("== StageGoWindow\n  go_img\n", host.Show(2));
        Assert.DoesNotContain("StageGoWindow", host.Show(3));
        Assert.Contains("== GameingWindow", host.Show(3));
    }

    // The HUD clock counts the level's 90 s down; the goal (one monster) shows on the HUD and in
    // VictoriesRequiredWindow.
    [Fact]
    public void HudCountsTheTimeDownAndShowsTheGoal()
    {
        var host = Host.Player();
        host.Run(ToLevel(1) + "show\nwait 5\nshow\n");
        Assert.Contains("txt_info_time: 01:28", host.Show(1));
        Assert.Contains("txt_info_time: 01:23", host.Show(2));
        Assert.Matches(@"== GameingWindow(\n .*)*\n  txt_num: X1", host.Show(2));
        Assert.Matches(@"== VictoriesRequiredWindow\n  img_icon\n  txt_dec: Goal\n  txt_num: X1", host.Show(2));
    }

    // W/A/S/D walk the hero; the crate, water and the map's border stop him, always on the grid.
    [Fact]
    public void KeysWalkTheHeroUntilABoxWaterOrTheBorderStopsHim()
    {
        var host = Host.Player();
        host.Run(ToLevel(1) + "key W 0.5\nmap\nkey A 1\nmap\nkey W 2.5\nmap\nkey D 0.5\nmap\n");
        var maps = host.Maps();
        Assert.Equal('P', maps[0].Cell(2, 0));
        Assert.Equal('P', maps[1].Cell(0, 0));
        Assert.Equal('P', maps[2].Cell(0, 5));
        Assert.Equal('P', maps[3].Cell(0, 5));
    }

    // Letting go stops the hero on a tile centre: a tap on the d-pad or a key moves him one tile, a held key
    // moves him on without a stop at the centres he passes, and a release between two tiles ends on the next one.
    [Fact]
    public void LettingGoStopsTheHeroOnTheNextTile()
    {
        var host = Host.Player();
        host.Run(ToLevel(1) + "press real_ctrl 100 0\nwait 0.05\nrelease real_ctrl\nwait 1\nmap\nkey A 0.05\nwait 1\nmap\nkey A 0.5\nmap\nwait 1\nmap\n");
        var maps = host.Maps();
        Assert.Equal((3f, 0f), (maps[0].X, maps[0].Y));
        Assert.Equal((2f, 0f), (maps[1].X, maps[1].Y));
        Assert.InRange(maps[2].X, 0.3f, 0.6f);
        Assert.Equal((0f, 0f), (maps[3].X, maps[3].Y));
    }

    // Before the stage has started (0.5 s after the build) the keys do nothing.
    [Fact]
    public void KeysBeforeTheStartAreIgnored()
    {
        var host = Host.Player();
        host.Run(Host.ToLevel(1, "1.5") + "key A 0.3\nwait 1\nmap\n");
        Assert.Equal('P', host.Maps()[0].Cell(2, 0));
    }

    // A finger on the d-pad (`real_ctrl`) walks the hero toward the nearest of its points until a blocker.
    [Fact]
    public void DpadWalksTheHeroTowardTheTouchedPoint()
    {
        var host = Host.Player();
        host.Run(ToLevel(1) + "press real_ctrl -90 10\nwait 1\nrelease real_ctrl\nmap\n");
        Assert.Equal('P', host.Maps()[0].Cell(0, 0));
    }

    // The joystick walks the hero in the nearest of four directions and stops him when let go.
    [Fact]
    public void JoystickWalksTheHeroAndStopsWhenLetGo()
    {
        var host = Host.Player();
        host.Run(ToLevel(1) + "drag JoyClick -1 0.2\nwait 0.3\nenddrag JoyClick\nwait 1\nmap\ndrag JoyClick 0.1 1\nwait 1\nmap\n");
        var maps = host.Maps();
        Assert.Equal('P', maps[0].Cell(1, 0));
        Assert.Equal('P', maps[1].Cell(1, 1));
    }

    // A tap on a floor tile walks the hero there, round the crate; a tap on the crate beside him pushes it.
    [Fact]
    public void TapWalksTheHeroToTheTileAndPushesTheCrateBesideHim()
    {
        var host = Host.Player();
        host.Run(ToLevel(1) + "tap 1 1\nwait 1\nmap\ntap 3 1\nwait 2\nmap\ntap 2 1\nwait 1\nmap\n");
        var maps = host.Maps();
        Assert.Equal('P', maps[0].Cell(1, 1));
        Assert.Equal('P', maps[1].Cell(3, 1));
        Assert.Equal('B', maps[2].Cell(0, 1));
        Assert.Equal('P', maps[2].Cell(3, 1));
    }

    // A tap on a tile that water and the crate shut off (here behind the monster), or off the map, leaves
    // the hero where he is.
    [Fact]
    public void TapOnATileOutOfReachLeavesTheHeroWhereHeIs()
    {
        var host = Host.Player();
        host.Run(ToLevel(1) + "tap 2 5\nwait 1\nmap\ntap 9 3\nwait 1\nmap\n");
        Assert.All(host.Maps(), map => Assert.Equal((2f, 0f), (map.X, map.Y)));
    }

    // The pushed crate slides to the last free cell (the top row); the `push` button pushes.
    [Fact]
    public void PushSlidesTheBoxToTheLastFreeCell()
    {
        var host = Host.Player();
        host.Run(ToLevel(5) + "key W 1\nmap\npress push\nrelease push\nwait 1.5\nmap\n");
        var maps = host.Maps();
        Assert.Equal('P', maps[0].Cell(0, 2));
        Assert.Equal('B', maps[0].Cell(0, 3));
        Assert.Equal('B', maps[1].Cell(0, 8));
        Assert.NotEqual('B', maps[1].Cell(0, 3));
    }

    // The pillar (speed 0) does not move and plays the refusal sound; a push within 0.5 s of the last
    // one is ignored.
    [Fact]
    public void ImmovableBoxRefusesAndPushesWaitHalfASecond()
    {
        var host = Host.Player();
        host.Run(ToLevel(6) + Host.Walk(1, 0, "0.9") + "key W 2\nkey J 0.02\nwait 0.3\nkey J 0.02\nwait 0.5\nmap\nkey J 0.02\nwait 0.5\n");
        Assert.Equal(1, Count(host.Before("key J"), "Snd_0019"));
        Assert.Equal(2, Count(host.Output, "Snd_0019"));
        Assert.Equal('B', host.Maps()[0].Cell(3, 4));
        Assert.Equal('P', host.Maps()[0].Cell(3, 3));
    }

    // A push with an empty cell in front moves nothing and plays no push sound.
    [Fact]
    public void PushWithNothingInFrontDoesNothing()
    {
        var host = Host.Player();
        host.Run(ToLevel(1) + Host.Walk(-1, 0, "0.3") + "key J 0.02\nwait 1\nmap\n");
        Assert.DoesNotContain("Snd_0005", host.Output);
        Assert.Equal('B', host.Maps()[0].Cell(2, 1));
        Assert.Equal('P', host.Maps()[0].Cell(1, 0));
    }

    // dieway 1: a fragile crate pushed against water breaks.
    [Fact]
    public void FragileBoxBreaksWhenPushedAgainstABlocker()
    {
        var host = Host.Player();
        host.Run(ToLevel(8) + "key W 1\nkey A 1\nkey W 1.5\nkey A 1\nkey S 0.5\nkey J 0.02\nwait 1\nkey S 0.5\nmap\nkey J 0.02\nwait 0.5\nmap\n");
        var maps = host.Maps();
        Assert.Equal('B', maps[0].Cell(0, 2));
        Assert.Contains("Snd_box_break", host.After("key J"));
        Assert.NotEqual('B', maps[1].Cell(0, 2));
    }

    // dieway 2: an ice block (pushed with Space) breaks where it stops.
    [Fact]
    public void IceBoxBreaksWhereItStops()
    {
        var host = Host.Player();
        host.Run(ToLevel(9) + "key W 1\nkey Space 0.02\nwait 1\nmap\n");
        var map = host.Maps()[0];
        Assert.Contains("Snd_box_break", host.After("key Space"));
        Assert.NotEqual('B', map.Cell(0, 3));
        Assert.NotEqual('B', map.Cell(0, 4));
        Assert.Equal('B', map.Cell(0, 5));
    }

    // dieway 3: a stone pushed against the border stays whole.
    [Fact]
    public void StoneSurvivesBeingPushedAgainstTheBorder()
    {
        var host = Host.Player();
        host.Run(ToLevel(7) + "key W 1\nkey J 0.02\nwait 1\nkey W 1.5\nkey J 0.02\nwait 1\nmap\n");
        Assert.Contains("Snd_0005", host.After("key J"));
        Assert.DoesNotContain("Snd_box_break", host.Output);
        Assert.Equal('B', host.Maps()[0].Cell(0, 8));
    }

    // dieway 5: a crate sliding into glass breaks the glass; the glass goal count drops on the HUD.
    [Fact]
    public void GlassBreaksWhenACrateHitsIt()
    {
        var host = Host.Player();
        host.Run(ToLevel(4) + "key W 1.5\nkey J 0.02\nwait 1\nmap\nshow\n");
        var map = host.Maps()[0];
        Assert.Equal('B', map.Cell(1, 6));
        Assert.NotEqual('B', map.Cell(1, 7));
        Assert.Matches(@"== GameingWindow(\n .*)*\n  txt_num: X2", host.After("show"));
    }

    // dieway 6: the key crate sliding into the lock breaks the lock.
    [Fact]
    public void KeyBreaksTheLockItHits()
    {
        var host = Host.Player();
        host.Run(ToLevel(5) + "key W 1\nkey D 1\nkey W 1\n" + Host.Walk(1, 0, "0.6") + Host.Walk(0, 1, "0.3") + "key D 0.3\nmap\nkey J 0.02\nwait 1\nmap\n");
        var maps = host.Maps();
        Assert.Equal('P', maps[0].Cell(3, 5));
        Assert.Equal('B', maps[0].Cell(6, 5));
        Assert.Equal('B', maps[1].Cell(5, 5));
        Assert.NotEqual('B', maps[1].Cell(6, 5));
    }

    // dieway 7: the bomb breaks when it stops against stone (its hurtbox); the stone stays.
    [Fact]
    public void BombBreaksWhenItHitsStone()
    {
        var host = Host.Player();
        host.Run(ToLevel(5) + "key W 1\nkey D 1\nkey W 1\nmap\nkey J 0.02\nwait 1\nmap\n");
        var maps = host.Maps();
        Assert.Equal('B', maps[0].Cell(1, 5));
        Assert.Contains("Snd_box_break", host.After("key J"));
        Assert.NotEqual('B', maps[1].Cell(1, 6));
        Assert.Equal('B', maps[1].Cell(1, 7));
    }

    // diecall: the nest (dieway 1) pushed against a crate breaks and calls a monster next to it.
    [Fact]
    public void NestBrokenAgainstACrateCallsAMonster()
    {
        var host = Host.Player();
        host.Run(ToLevel(5) + "key W 1\nkey D 1\nkey J 0.02\nwait 1\nkey D 1\nmap\nkey J 0.02\nwait 0.5\nmap\n");
        var maps = host.Maps();
        Assert.Equal('B', maps[0].Cell(4, 2));
        Assert.Contains("create_monster_LIVE 5001 3 2", host.After("key J"));
        Assert.NotEqual('B', maps[1].Cell(4, 2));
    }

    // boxchange: the cracked crate breaks into a plain crate, which then no longer breaks.
    [Fact]
    public void CrackedCrateTurnsIntoACrate()
    {
        var host = Host.Player();
        host.Run(ToLevel(8) + "key W 1\nkey A 1\nkey W 1.5\nkey J 0.02\nwait 1\nkey W 1\nkey J 0.02\nwait 0.6\nmap\nkey J 0.02\nwait 0.6\nmap\n");
        Assert.Equal(1, Count(host.Output, "Snd_box_break"));
        Assert.Contains("Snd_box_break", host.Before("key J"));
        Assert.Equal('B', host.Maps()[0].Cell(1, 7));
        Assert.Equal('B', host.Maps()[1].Cell(1, 7));
    }

    // The goal crate breaks against a crate and leaves its supply (3450) where it
    // stood; walking onto it collects it: the goal count drops and the score lights the first star.
    [Fact]
    public void GoalCrateLeavesItsItemAndWalkingOntoItCollectsIt()
    {
        var host = Host.Player();
        host.Run(ToLevel(3) + "key W 1\nkey D 1\nkey J 0.02\nwait 1\nkey D 1\nkey J 0.02\nwait 0.3\nshow\nkey D 1\nwait 0.5\nshow\n");
        Assert.Contains("Snd_box_break", host.Between("key J", "show"));
        Assert.Matches(@"== GameingWindow(\n .*)*\n  img_info_star_00 \(hidden\)(\n .*)*\n  txt_num: X2", host.Show(1));
        Assert.Contains("Snd_0028", host.Between("key D 1", "show"));
        Assert.Matches(@"== GameingWindow(\n .*)*\n  img_info_star_00\n(  .*\n)*  txt_num: X1", host.Show(2));
    }

    // The skill button shows only from ClearStage 2 on.
    [Fact]
    public void SkillButtonIsHiddenBeforeLevelTwoIsCleared()
    {
        var host = new Host(true);
        host.Run(ToLevel(1) + "show\n");
        Assert.Contains("  skill (hidden)", host.After("show"));
    }

    // Hero 100 (501 swap): the crate in front is swapped silently, then the skill cools down.
    [Fact]
    public void SwapSkillTakesTheCrateThenCoolsDown()
    {
        var host = Host.Player();
        host.Run(ToLevel(1) + "press skill\nrelease skill\nwait 0.5\nmap\npress skill\nrelease skill\n");
        Assert.DoesNotContain("Snd_0020", host.Before("map"));
        Assert.Contains("Snd_0020", host.After("press skill"));
        Assert.Equal('B', host.Maps()[0].Cell(2, 1));
    }

    // Hero 100: a stone is no swap target: the first use is refused with the sound.
    [Fact]
    public void SwapSkillRefusesAStone()
    {
        var host = Host.Player();
        host.Run(ToLevel(7) + "key W 1\npress skill\nrelease skill\nwait 0.5\nmap\n");
        Assert.Contains("Snd_0020", host.After("press skill"));
        Assert.Equal('B', host.Maps()[0].Cell(0, 4));
    }

    // Hero 101 (502 jump): the hero leaps over the crate onto the free cell behind it.
    [Fact]
    public void JumpSkillLeapsOverTheCrate()
    {
        var host = Host.Player("fight_id", "101", "unlock_101", "1");
        host.Run(ToLevel(1) + "press skill\nrelease skill\nwait 1\nmap\n");
        var map = host.Maps()[0];
        Assert.Equal('P', map.Cell(2, 2));
        Assert.Equal('B', map.Cell(2, 1));
    }

    // Hero 102 (503 lift and throw): the crate is lifted (no pushing while it is held), then thrown
    // onto the free cell in front.
    [Fact]
    public void LiftSkillPicksUpTheCrateAndThrowsItAhead()
    {
        var host = Host.Player("fight_id", "102", "unlock_102", "1");
        host.Run(ToLevel(1) + "press skill\nrelease skill\nkey J 0.02\nwait 1\ndrag JoyClick -1 0\nenddrag JoyClick\npress skill\nrelease skill\nwait 1\nmap\n");
        var map = host.Maps()[0];
        Assert.Contains("HoldUpBox", host.Output);
        Assert.DoesNotContain("Snd_0005", host.Output);
        Assert.Equal('B', map.Cell(1, 0));
        Assert.NotEqual('B', map.Cell(2, 1));
    }

    // An owned fight item is used at once: the count drops and the effect shows.
    [Fact]
    public void OwnedFightItemIsUsed()
    {
        var host = Host.Player();
        host.Save("player_item", "3502", "2");
        host.Run(ToLevel(1) + "click item_1\nwait 0.2\nshow\n");
        Assert.Contains("item_num_1: 1", host.After("show"));
        Assert.Contains("EFX_ui_liliang", host.After("show"));
        Assert.Equal("1", host.Record("player_item")["3502"]);
    }

    // A missing fight item opens the confirm dialog with its price and pauses the stage; OK buys it
    // with gold and uses it.
    [Fact]
    public void MissingFightItemIsBoughtThroughTheConfirmDialog()
    {
        var host = Host.Player();
        host.Save("player_item", "3599", "500");
        host.Run(ToLevel(1) + "click item_2\nshow\nwait 3\nshow\nclick btn_ok\nwait 0.2\nshow\n");
        Assert.Matches(@"== ConfirmAlterWindow(\n .*)*\n  txt_num: 150\n  txt_dec: Speed Up", host.Show(1));
        Assert.Equal(Regex.Match(host.Show(1), "txt_info_time: .*").Value, Regex.Match(host.Show(2), "txt_info_time: .*").Value);
        Assert.Contains("EFX_ui_sudu", host.Show(3));
        Assert.Equal("350", host.Record("player_item")["3599"]);
        Assert.Equal("0", host.Record("player_item")["3503"]);
    }

    // Without the gold, OK shows the money alert; cancel closes the dialog and the clock runs again.
    [Fact]
    public void MissingFightItemWithoutGoldAlertsAndCancelResumes()
    {
        var host = Host.Player();
        host.Run(ToLevel(1) + "click item_1\nclick btn_ok\nwait 0.2\nshow\nclick item_3\nclick btn_cancel\nshow\nwait 2\nshow\n");
        Assert.Contains("txt_content: Not enough gold.", host.Show(1));
        Assert.DoesNotContain("ConfirmAlterWindow", host.Show(3));
        Assert.NotEqual(Regex.Match(host.Show(2), "txt_info_time: .*").Value, Regex.Match(host.Show(3), "txt_info_time: .*").Value);
        Assert.False(host.Record("player_item").ContainsKey("3502"));
    }

    // Power (3502): the pushed crate slides three times as fast (power 1 + 2 against weight 1).
    [Fact]
    public void PowerItemSpeedsUpPushedBoxes()
    {
        string push = "key W 1\nkey J 0.02\nwait 0.7\n";
        var plain = Host.Player();
        plain.Run(ToLevel(5) + push);
        var strong = Host.Player();
        strong.Save("player_item", "3502", "1");
        strong.Run(ToLevel(5) + "click item_1\n" + push);
        Assert.DoesNotContain("Snd_kick", plain.After("key J"));
        Assert.Contains("Snd_kick", strong.After("key J"));
    }

    // Speed (3503): the hero walks 1.5 times as fast for the item's 10 s, then at his own speed.
    [Fact]
    public void SpeedItemSpeedsTheHeroUpForTenSeconds()
    {
        var host = Host.Player();
        host.Save("player_item", "3503", "1");
        host.Run(ToLevel(1) + "key A 1\nclick item_2\nkey W 0.6\nmap\nkey S 2\nwait 8\nkey W 0.6\nmap\n");
        var maps = host.Maps();
        Assert.Equal('P', maps[0].Cell(0, 3));
        Assert.Equal('P', maps[1].Cell(0, 2));
    }

    // Stun (3504 ice): the two monsters stand still for the item's 5 s (the patrol monster, which
    // started at (3,6), takes no item effects and walks on).
    [Fact]
    public void IceItemFreezesTheMonsters()
    {
        var host = Host.Player();
        host.Save("player_item", "3504", "1");
        host.Run(ToLevel(6) + "wait 0.5\nclick item_3\nmap\nwait 4.5\nmap\n");
        var maps = host.Maps();
        var frozen = new List<int>();
        for (int x = 0; x < 7; x++)
            for (int y = 0; y < 9; y++)
                if (maps[0].Cell(x, y) == 'M' && !(x == 3 && y == 6)) frozen.Add(x * 10 + y);
        Assert.Equal(2, frozen.Count);
        Assert.All(frozen, xy => Assert.Equal('M', maps[1].Cell(xy / 10, xy % 10)));
        Assert.Equal("0", host.Record("player_item")["3504"]);
    }

    // Invincibility (3512 after a hit): touching a monster costs one life, then none for 2 s.
    [Fact]
    public void HitMakesTheHeroInvincibleForTwoSeconds()
    {
        var host = Host.Player("fight_id", "101", "unlock_101", "1");
        host.Run(ToLevel(1) + "press skill\nrelease skill\nwait 0.5\nkey W 1\nmap\nwait 1.4\nmap\nwait 2\nmap\n");
        Assert.Equal(new[] { 2, 2, 1 }, host.Maps().Select(m => m.Hp));
    }
}
