using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The session and menu jobs: boot, login, debug start windows, loading, level map, level info and boosters, level
// start, currency bar, language, guide and popups. Each test plays the host from the start.
public class MetaTests
{
    // The player model is read from the records before the first window.
    [Fact]
    public void BootReadsTheSavedHeroStarsItemsAndRegainsOfflineStamina()
    {
        var host = new Host(true);
        host.Save("CustonInfo", "fight_id", "101", "unlock_101", "1", "PlayerGrowUp_gain_gold101", "2");
        host.Save("stage_star", "1", "2");
        host.Save("player_item", "3599", "50");
        host.Save("PlayerInfo", "ClearStage", "1", "HealthPower", "10", "HealthTime", (Host.TimeStamp() - 650).ToString());
        host.Run(Host.ToInfo(1) + "show\n");
        string info = host.After("show");
        Assert.Contains("txt_power_num: 12", info);
        Assert.Contains("txt_gold_num: 50", info);
        Assert.Contains("img_lock_01 (hidden)", info);
        Assert.Contains("img_start_02\n", info);
        Assert.Contains("img_start_03 (hidden)", info);
        Assert.Contains("txt_num_gold: 10 %", info);
        Assert.Contains("MOD_role_101", info);
        Assert.Equal("12", host.Record("PlayerInfo")["HealthPower"]);
        Assert.Equal("5", host.Record("PlayerInfo")["ADDayTime"]);
        Assert.Equal("1", host.Record("CustonInfo")["unlock_100"]);
    }

    // The start signs in to Game Center; the login button stays hidden until the answer shows it.
    [Fact]
    public void LoginShowsItsButtonAfterGameCenterAnswersAndEntersTheLevelMap()
    {
        var host = new Host(true);
        host.Run("show\nwait 0.1\nshow\nclick btn_login\nwait 1\nshow\n");
        Assert.Contains("lay_btn (hidden)", host.Show(1, "LoginWindow"));
        Assert.Contains("\n  lay_btn\n", host.Show(2, "LoginWindow"));
        Assert.Contains("== NewLevelWindow", host.Show(3));
        Assert.DoesNotContain("== LoginWindow", host.Show(3));
        Assert.Equal("com.example.boxpuzzle", host.Record("CustonInfo")["MID"]);
    }

    // The debug menu starts the typed level, level 1 when empty (without the stamina gate), or opens the map.
    [Fact]
    public void DebugMenuStartsTheTypedLevelOrLevelOneOrOpensTheMap()
    {
        var typed = new Host(true);
        typed.Run("wait 1\ntext txt_lv 2\nclick btn_start_game\nwait 1\nmap\n", "MainMenuWindow");
        Assert.Contains("map level 2", typed.After("map"));

        var empty = new Host(true);
        empty.Save("PlayerInfo", "HealthPower", "0");
        empty.Run("wait 1\nclick btn_start_game\nwait 1\nmap\n", "MainMenuWindow");
        Assert.Contains("map level 1", empty.After("map"));
        Assert.Equal("0", empty.Record("PlayerInfo")["HealthPower"]);

        var map = new Host(true);
        map.Run("wait 1\nclick btn_tst\nwait 1\nshow\n", "MainMenuWindow");
        Assert.Contains("== NewLevelWindow", map.After("show"));
    }

    [Fact]
    public void TestWindowIgnoresAnEmptyLevelAndStartsTheTypedOne()
    {
        var host = new Host(true);
        host.Run("wait 1\nclick btn_test\nwait 1\nshow\ntext txt_test_level 3\nclick btn_test\nwait 1\nmap\n", "TestWindow");
        Assert.Contains("== TestWindow", host.Show(1));
        Assert.DoesNotContain("== LoadingWindow", host.Show(1));
        Assert.Contains("map level 3", host.After("map"));
    }

    // One effect loads each frame; at the end the window closes and the level starts.
    [Fact]
    public void LoadingScreenCountsUpThenClosesAndStartsTheLevel()
    {
        var host = new Host(true);
        host.Run("wait 1\nclick btn_start_game\nshow\nwait 0.02\nshow\nwait 0.04\nshow\nwait 0.02\nshow\nmap\n", "MainMenuWindow");
        Assert.Contains("txt_loading: Loading 20 %", host.Show(1));
        Assert.Contains("txt_version: Version:1.0.0", host.Show(1));
        Assert.Contains("txt_loading: Loading 40 %", host.Show(2));
        Assert.Contains("txt_loading: Loading 80 %", host.Show(3));
        Assert.DoesNotContain("== LoadingWindow", host.Show(4));
        Assert.Contains("== GameingWindow", host.Show(4));
        Assert.Contains("map level 1", host.After("map"));
    }

    // A locked level cannot be clicked.
    [Fact]
    public void LockedLevelClickOpensNothing()
    {
        var host = new Host(true);
        host.Run(Host.ToLevelMap + "click btn_item_01\nwait 0.2\nshow\n");
        Assert.Contains("no clickable element btn_item_01", host.Output);
        Assert.Contains("img_lock_01\n", host.After("show"));
        Assert.DoesNotContain("== Level_InfoWindow", host.After("show"));
    }

    // Level 9 is on the second page; a second click within 0.5 s is ignored, a later one is taken.
    [Fact]
    public void SecondPageOpensLevelNineAndAQuickSecondClickIsIgnored()
    {
        var host = new Host(true);
        host.Save("PlayerInfo", "ClearStage", "8");
        host.Run(Host.ToLevelMap + "click btn_item_00#2\nclick btn_item_01\nwait 0.2\nshow\n"
            + "click btn_return\nwait 0.6\nclick btn_item_01\nwait 0.2\nshow\n");
        Assert.Contains("txt_lv_num_00: 9", host.Show(1));
        Assert.Contains("txt_start_lv_num: Level 9", host.Show(1));
        Assert.DoesNotContain("Level 2", host.Show(1));
        Assert.Contains("txt_start_lv_num: Level 2", host.Show(2));
        Assert.DoesNotContain("Level 9", host.Show(2));
    }

    // The sign-in badge while today's sign-in is due; the bag badge once an upgrade is affordable.
    [Fact]
    public void RedPointsFollowSignInAndAffordableUpgrades()
    {
        var fresh = new Host(true);
        fresh.Run(Host.ToLevelMap + "show\n");
        Assert.Matches(@"lay_news_fx\n\s+EFX_ui_news\n", fresh.After("show"));
        Assert.DoesNotContain("EFX_ui_head_worlds", fresh.After("show"));

        var rich = new Host(true);
        rich.Save("PlayerInfo", "last_signday_string", Host.Today());
        rich.Save("player_item", "3596", "1000");
        rich.Run(Host.ToLevelMap + "show\n");
        Assert.DoesNotContain("EFX_ui_news", rich.After("show"));
        Assert.Matches(@"lay_storage_fx\n\s+EFX_ui_head_worlds\n\s+txt_ad_num: Level up!", rich.After("show"));
    }

    // The reward comes after the ad; during the ad's cool-down a click does nothing.
    [Fact]
    public void StageBoardVideoPaysAfterTheAdAndNothingDuringItsCooldown()
    {
        var host = new Host(true);
        host.Run(Host.ToLevelMap + "click img_video_00\nshow\nwait 0.5\nshow\nclick btn_img_bg\nclick img_video_00\nwait 0.5\nshow\n");
        Assert.DoesNotContain("== AlterAwardWindow", host.Show(1));
        Assert.Contains("txt_gold_num: 0", host.Show(1));
        Assert.Matches(@"== AlterAwardWindow\n(.*\n)*\s+item_award_goods\n\s+img_icon\n\s+txt_num: 200", host.Show(2));
        Assert.Contains("txt_gold_num: 200", host.Show(2));
        Assert.DoesNotContain("== AlterAwardWindow", host.Show(3));
        Assert.Equal("200", host.Record("player_item")["3599"]);
        Assert.Equal("102", host.Record("CustonInfo")["AD_SIGN_DAY_STAGE_BOARD"]);
    }

    // The currency bar follows the spent gold.
    [Fact]
    public void BoostersSelectDeselectAndBuyWithOrWithoutEnoughMoney()
    {
        var host = new Host(true);
        host.Save("player_item", "3505", "2", "3599", "300");
        host.Run(Host.ToInfo(1) + "click btn_use_00\nshow\nclick btn_buyok_00\nshow\n"
            + "click btn_buy_02\nclick btn_ok\nshow\nclick btn_buy_01\nclick btn_ok\nshow\n");
        Assert.Contains("btn_use_00 (hidden)", host.Show(1));
        Assert.Contains("btn_buyok_00\n", host.Show(1));
        Assert.Contains("btn_use_00\n", host.Show(2));
        Assert.Contains("btn_buyok_00 (hidden)", host.Show(2));
        Assert.Contains("btn_buyok_02\n", host.Show(3));
        Assert.Contains("txt_item_num_02: 1", host.Show(3));
        Assert.Contains("txt_gold_num: 100", host.Show(3));
        Assert.Contains("txt_content: Not enough diamonds.", host.Show(4));
        Assert.Contains("btn_buy_01\n", host.Show(4));
        Assert.Equal("100", host.Record("player_item")["3599"]);
        Assert.Equal("1", host.Record("player_item")["3501"]);
    }

    // One stamina spent, the chosen boosters used up and dropped on the map, the intro shown.
    [Fact]
    public void StartingALevelSpendsStaminaAndDropsTheChosenBoosters()
    {
        var host = new Host(true);
        host.Save("player_item", "3505", "2", "3501", "1");
        host.Run(Host.ToInfo(1) + "click btn_use_00\nclick btn_use_02\nclick btn_go\nwait 2\nshow\nwait 4\nmap\n");
        Assert.Contains("== StageGoWindow", host.After("show"));
        Assert.Contains("map level 1", host.After("map"));
        Assert.Equal(2, host.After("map").Count(c => c == '*'));
        Assert.Equal("29", host.Record("PlayerInfo")["HealthPower"]);
        Assert.Equal("1", host.Record("player_item")["3505"]);
        Assert.Equal("0", host.Record("player_item")["3501"]);
    }

    // A booster chosen on an info screen that was closed is not spent by the next start (the reopened
    // screen shows it unchosen).
    [Fact]
    public void BoosterChosenOnAClosedInfoScreenIsNotSpent()
    {
        var host = new Host(true);
        host.Save("player_item", "3505", "2");
        host.Run(Host.ToInfo(1) + "click btn_use_00\nclick btn_return\nwait 1\nclick btn_item_00\nwait 1\nshow\nclick btn_go\nwait 6\nmap\n");
        Assert.Contains("btn_use_00\n", host.After("show"));
        Assert.DoesNotContain("*", host.After("map"));
        Assert.Equal("2", host.Record("player_item")["3505"]);
    }

    // The alert closes itself after 2 s.
    [Fact]
    public void NoStaminaAlertsInsteadOfStartingAndTheAlertClosesItself()
    {
        var host = new Host(true);
        host.Save("PlayerInfo", "HealthPower", "0");
        host.Run(Host.ToInfo(1) + "click btn_go\nwait 1.9\nshow\nwait 0.2\nshow\n");
        Assert.Contains("txt_content: Not enough energy.", host.Show(1));
        Assert.Contains("== Level_InfoWindow", host.Show(1));
        Assert.DoesNotContain("== LoadingWindow", host.Output);
        Assert.DoesNotContain("== AlterWindow", host.Show(2));
        Assert.Equal("0", host.Record("PlayerInfo")["HealthPower"]);
    }

    // The bar shows player_item; each add button opens the shop on its tab.
    [Fact]
    public void CurrencyBarShowsTheItemsAndOpensTheShopOnTheRightTab()
    {
        var host = new Host(true);
        host.Save("player_item", "3599", "50", "3597", "100", "3596", "7");
        host.Run(Host.ToLevelMap + "show\n"
            + "click btn_add_gold\nwait 0.5\nshow\nclick btn_return\nwait 0.5\n"
            + "click btn_add_diamo\nwait 0.5\nshow\nclick btn_return\nwait 0.5\n"
            + "click btn_add_power\nwait 0.5\nshow\nclick btn_return\nwait 0.5\n"
            + "click btn_add_cookies\nwait 0.5\nshow\n");
        Assert.Contains("txt_gold_num: 50", host.Show(1));
        Assert.Contains("txt_diamo_num: 100", host.Show(1));
        Assert.Contains("txt_power_num: 30", host.Show(1));
        Assert.Contains("txt_cookies_num: 7", host.Show(1));
        string[] tabs = { "Gold", "Diamonds", "Energy", "Energy" };
        for (int i = 0; i < tabs.Length; i++)
        {
            string shop = host.Show(i + 2);
            Assert.Matches(@"txt_idx: " + tabs[i] + @"\n\s+lay_ani\n\s+img_btn_idx_down\n", shop);
            Assert.Single(Regex.Matches(shop, @"img_btn_idx_down\n"));
        }
    }

    // Texts come from TipsData's English column (LanguageSet).
    [Fact]
    public void TextsComeFromTheEnglishColumn()
    {
        var host = new Host(true);
        host.Run(Host.ToInfo(1) + "show\n");
        Assert.Contains("txt_ad_num: Free Gift", host.After("show"));
        Assert.Contains("txt_start_lv_num: Level 1", host.After("show"));
        Assert.Contains("txt_free_00: Free", host.After("show"));
        Assert.Contains("txt_skill_add_title: Bonus", host.After("show"));
    }

    // The guide points at level 1 and GO, then at the d-pad in level 1; the first d-pad press ends it, so the
    // level is still won with no guide window over the win screen, and level 2's pause button works (it is ignored
    // while a guide runs).
    [Fact]
    public void NewPlayersGuideRunsFromTheMapIntoLevelOneAndFinishes()
    {
        var host = new Host();
        host.Play(Host.ToLevelMap + "show\nclick btn_item_00\nwait 1\nclick btn_go\nwait 6\nshow\n"
            + "press real_ctrl\nrelease real_ctrl\nwait 0.5\nshow\nkey J 0.1\nwait 5\nshow\n"
            + "click btn_continue\nwait 1\nclick btn_item_01\nwait 1\nclick btn_go\nwait 4\nclick btn_return\nwait 1\nshow\n");
        Assert.Matches(@"== GuideWindow\n(.*\n)*\s+mask\n\s+finger\n", host.Show(1));
        Assert.Contains("== GuideWindow", host.Show(2));
        Assert.Contains("== PlayerControlWindow", host.Show(2));
        Assert.DoesNotContain("== GuideWindow", host.Show(3));
        Assert.Contains("== WinWindow", host.Show(4));
        Assert.DoesNotContain("== GuideWindow", host.Show(4));
        Assert.Contains("== PauseWindow", host.Show(5));
        Assert.Equal("3", host.Record("GuideRecord")["step"]);
        Assert.Equal("1", host.Record("PlayerInfo")["ClearStage"]);
    }

    // The purchase confirmation closes on cancel without buying; the goods popup closes on its background.
    [Fact]
    public void ConfirmCancelBuysNothingAndTheGoodsPopupClosesOnItsBackground()
    {
        var host = new Host(true);
        host.Save("player_item", "3597", "100");
        host.Run(Host.ToInfo(1) + "click btn_buy_01\nclick btn_cancel\nshow\nclick btn_return\nwait 0.5\n"
            + "click btn_add_gold\nwait 0.5\nclick btn_shop\nclick btn_ok\nshow\nclick btn_img_bg\nshow\n");
        Assert.DoesNotContain("== ConfirmAlterWindow", host.Show(1));
        Assert.Contains("btn_buy_01\n", host.Show(1));
        Assert.Matches(@"== GoodsAlterWindow\n(.*\n)*\s+item_goods\n\s+txt_num: 1000", host.Show(2));
        Assert.DoesNotContain("== GoodsAlterWindow", host.Show(3));
        Assert.Equal("90", host.Record("player_item")["3597"]);
        Assert.Equal("1000", host.Record("player_item")["3599"]);
    }
}
