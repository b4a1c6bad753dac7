using System.Text.RegularExpressions;
using Xunit;

// The economy jobs: shop (browse, buy with money / ad / cash), bag and chests, heroes (select, unlock, grow-up),
// daily sign-in, 7-day ad reward, stamina, settings, and the outside hosts behind them (ads, store, vibration; Game
// Center's is with the login in MetaTests). Each test plays the host from the start.
public class EconomyTests
{
    private const string Map = Host.ToLevelMap;
    private const string Shop = Map + "click btn_shop\nwait 1\n";
    private const string Bag = Map + "click btn_storage\nwait 1\n";

    // Tabs from Shop row "0", the rows of each tab, and the tab asked for by the currency bar.
    [Fact]
    public void ShopListsTheTabsAndTheRowsOfEachTab()
    {
        var host = new Host();
        host.Run(Shop + "show\nclick btn_shop_idx#3\nwait 0.5\nshow\nclick btn_return\nclick btn_add_diamo\nwait 1\nshow\n");
        string chests = host.Show(1, "ShopWindow");
        Assert.Equal(5, Regex.Matches(chests, @"\n    btn_shop_idx\n").Count);
        Assert.Contains("txt_idx: Diamonds", chests);
        Assert.Equal(3, Regex.Matches(chests, "item_shop_big").Count);
        Assert.Contains("txt_title: Small Chest", chests);
        Assert.Contains("txt_btn_shop: 500", chests);
        string energy = host.Show(2, "ShopWindow");
        Assert.Matches(@"txt_idx: Energy\n\s+lay_ani\n\s+img_btn_idx_down\n", energy);
        Assert.Matches(@"txt_own_num: X5\n(.*\n){4}\s+img_head\n\s+txt_head: Daily limit: 3", energy);
        Assert.Contains("txt_btn_shop: Free", energy);
        string diamonds = host.Show(3, "ShopWindow");
        Assert.Matches(@"txt_idx: Diamonds\n\s+lay_ani\n\s+img_btn_idx_down\n", diamonds);
        Assert.Contains("txt_own_num: X60", diamonds);
        Assert.Contains("txt_btn_shop: 0.99", diamonds);
    }

    // OK in the confirm dialog pays, grants the item, saves it and counts the day's purchase.
    [Fact]
    public void BuyingWithGoldThroughTheConfirmDialogPaysAndGrants()
    {
        var host = new Host();
        host.Save("player_item", "3599", "150");
        host.Run(Shop + "click btn_shop_idx#2\nwait 0.5\nclick btn_shop\nshow\nclick btn_ok\nshow\n");
        string dialog = host.Show(1, "ConfirmAlterWindow");
        Assert.Contains("txt_num: 100", dialog);
        Assert.Contains("txt_dec: Power Up", dialog);
        Assert.Equal("50", host.Record("player_item")["3599"]);
        Assert.Equal("1", host.Record("player_item")["3502"]);
        Assert.Equal("1", host.Record("ShopBuyInfo")["21"]);
        Assert.DoesNotContain("ConfirmAlterWindow", host.Show(2));
        Assert.Contains("txt_num: 1", host.Show(2, "GoodsAlterWindow"));
        Assert.Contains("txt_gold_num: 50", host.Show(2, "ShopWindow"));
    }

    // A chest row (id < 4) also opens the bought chest: the chest is spent and its loot granted.
    [Fact]
    public void BuyingAChestRowOpensTheChest()
    {
        var host = new Host();
        host.Save("player_item", "3599", "600");
        host.Run(Shop + "click btn_shop\nclick btn_ok\nshow\n");
        var items = host.Record("player_item");
        Assert.Equal("0", items["3400"]);
        Assert.Equal("200", items["3599"]);
        Assert.Equal("50", items["3596"]);
        Assert.Contains("== GoodsAlterWindow", host.Show(1));
    }

    // Energy as the price is the stamina (SetItem routes 3598 to it, GetItem reads it back).
    [Fact]
    public void BuyingWithEnergyPaysStamina()
    {
        var host = new Host();
        host.Run(Map + "click btn_add_power\nwait 1\nclick btn_shop#4\nclick btn_ok\nshow\n");
        Assert.Equal("28", host.Record("PlayerInfo")["HealthPower"]);
        Assert.Equal("50", host.Record("player_item")["3596"]);
        Assert.Contains("txt_power_num: 28", host.Show(1, "ShopWindow"));
    }

    // Without the money OK only shows the money tip; cancel pays nothing; neither counts.
    [Fact]
    public void NotEnoughMoneyShowsTheMoneyTipAndCancelPaysNothing()
    {
        var host = new Host();
        host.Save("player_item", "3599", "50", "3597", "100");
        host.Run(Shop + "click btn_shop\nshow\nclick btn_ok\nshow\nclick btn_shop#2\nclick btn_cancel\nshow\n");
        Assert.Contains("== ConfirmAlterWindow", host.Show(1));
        Assert.Contains("txt_content: Not enough gold.", host.Show(2, "AlterWindow"));
        Assert.DoesNotContain("ConfirmAlterWindow", host.Show(3));
        var items = host.Record("player_item");
        Assert.Equal("50", items["3599"]);
        Assert.Equal("100", items["3597"]);
        Assert.False(items.ContainsKey("3400") || items.ContainsKey("3401"));
        Assert.Equal("0", host.Record("ShopBuyInfo")["1"]);
        Assert.Equal("0", host.Record("ShopBuyInfo")["2"]);
    }

    // The daily limit stops the purchase before the dialog; a counter from another day starts again.
    [Fact]
    public void DailyLimitStopsTheBuyUntilANewDay()
    {
        var host = new Host();
        host.Save("player_item", "3597", "100");
        host.Save("ShopBuyInfo", "41", "3");
        host.Save("ShopBuyInfoDayLog", "41", Host.Today());
        host.Run(Map + "click btn_add_power\nwait 1\nclick btn_shop\nshow\n");
        Assert.Contains("txt_content: Daily limit reached. Come back tomorrow.", host.Show(1));
        Assert.DoesNotContain("ConfirmAlterWindow", host.Show(1));
        Assert.Equal("100", host.Record("player_item")["3597"]);

        var next = new Host();
        next.Save("player_item", "3597", "100");
        next.Save("ShopBuyInfo", "41", "3");
        next.Save("ShopBuyInfoDayLog", "41", "01/01/2020");
        next.Run(Map + "click btn_add_power\nwait 1\nclick btn_shop\nclick btn_ok\n");
        Assert.Equal("90", next.Record("player_item")["3597"]);
        Assert.Equal("35", next.Record("PlayerInfo")["HealthPower"]);
        Assert.Equal("1", next.Record("ShopBuyInfo")["41"]);
        Assert.Equal(Host.Today(), next.Record("ShopBuyInfoDayLog")["41"]);
    }

    // An ad row plays the ad through the SDK and grants the SignData reward of its ad slot.
    [Fact]
    public void BuyingWithAnAdPlaysItAndGrantsTheReward()
    {
        var host = new Host();
        host.Run(Map + "click btn_add_gold\nwait 1\nclick btn_shop#3\nwait 0.5\nshow\n");
        Assert.Contains("[TGSDK] ShowAd shop_ad", host.Output);
        Assert.Equal("300", host.Record("player_item")["3599"]);
        Assert.Contains("txt_num: 300", host.Show(1, "AlterAwardWindow"));
        var info = host.Record("CustonInfo");
        Assert.Equal("2", info["AD_COUNT_202"]);
        Assert.InRange(int.Parse(info["AD_CD_202"]) - Host.TimeStamp(), 590, 600);
    }

    // No plays left -> tip with the count; cooling down -> tip with a running countdown.
    [Fact]
    public void AdWithoutPlaysLeftOrCoolingDownOnlyShowsWhy()
    {
        var host = new Host();
        host.Save("CustonInfo", "AD_DAY_203", Host.Today(), "AD_COUNT_203", "0");
        host.Run(Map + "click btn_add_diamo\nwait 1\nclick btn_shop#3\nwait 0.5\nshow\n");
        Assert.Contains("txt_content: No video available now (0).", host.Show(1));
        Assert.DoesNotContain("ShowAd", host.Output);

        var cd = new Host();
        cd.Save("CustonInfo", "AD_DAY_202", Host.Today(), "AD_COUNT_202", "3", "AD_CD_202", (Host.TimeStamp() + 600).ToString());
        cd.Run(Map + "click btn_add_gold\nwait 1\nclick btn_shop#3\nshow\nwait 2.5\nshow\n");
        Assert.DoesNotContain("ShowAd", cd.Output);
        var first = Regex.Match(cd.Show(1), @"No video available now \((\d\d):(\d\d)\)\.");
        var later = Regex.Match(cd.Show(2), @"No video available now \((\d\d):(\d\d)\)\.");
        Assert.True(first.Success && later.Success);
        int left = int.Parse(first.Groups[1].Value) * 60 + int.Parse(first.Groups[2].Value);
        Assert.InRange(left, 590, 600);
        Assert.Equal(left - 2, int.Parse(later.Groups[1].Value) * 60 + int.Parse(later.Groups[2].Value));
    }

    // The store is initialised at the start with the Shop products; a cash row goes to it, the
    // headless store declines (unpaid) -> "Purchase failed", nothing granted or recorded.
    [Fact]
    public void CashPurchaseReachesTheStoreAndUnpaidGrantsNothing()
    {
        var host = new Host();
        host.Run(Map + "click btn_add_diamo\nwait 1\nclick btn_shop\nwait 0.2\nshow\n");
        Assert.Contains("OnInitializedCallBack isSuccess:True", host.Output);
        Assert.Contains("purchase of boxpuzzle_diamond_60 declined", host.Output);
        Assert.Contains("txt_content: Purchase failed", host.Show(1, "AlterWindow"));
        Assert.DoesNotContain("ConfirmAlterWindow", host.Show(1));
        Assert.False(host.Record("player_item").ContainsKey("3597"));
        Assert.False(host.Record("CustonInfo").ContainsKey("61"));
        Assert.False(host.Record("CustonInfo").ContainsKey("first_charge"));
    }

    // The bag lists shown items with counts; a click shows the details; only chests offer btn_open.
    [Fact]
    public void BagShowsItemDetailsAndOpenOnlyForChests()
    {
        var host = new Host();
        host.Save("player_item", "3400", "2", "3601", "3", "3599", "10");
        host.Run(Bag + "click btn_bag\nwait 0.5\nshow\nclick item_01\nshow\n");
        string bag = host.Show(1, "BagWindow");
        Assert.Contains("txt_item_num_00: 2", bag);
        Assert.Contains("txt_item_num_01: 3", bag);
        Assert.Contains("item_02 (hidden)", bag);
        Assert.Contains("txt_detail_name: Small Chest", bag);
        Assert.Contains("\n    btn_open\n", bag);
        string piece = host.Show(2, "BagWindow");
        Assert.Contains("txt_detail_name: Hero Piece (Jumper)", piece);
        Assert.Contains("txt_detail_4item: Collect 10 to unlock the jumping hero.", piece);
        Assert.Contains("btn_open (hidden)", piece);
    }

    // btn_open spends one chest, grants and lists its loot; closing the list refreshes the bag.
    [Fact]
    public void OpeningAChestListsTheLootAndRefreshesTheBag()
    {
        var host = new Host();
        host.Save("player_item", "3400", "2");
        host.Run(Bag + "click btn_bag\nwait 0.5\nclick item_00\nclick btn_open\nwait 0.5\nshow\nclick chest_open\nwait 0.5\nshow\n");
        string chest = host.Show(1, "ChestOpenWindow");
        Assert.Contains("OneChestnum: 100", chest);
        Assert.Contains("OneChestnum: 50", chest);
        var items = host.Record("player_item");
        Assert.Equal("1", items["3400"]);
        Assert.Equal("100", items["3599"]);
        Assert.Equal("50", items["3596"]);
        Assert.DoesNotContain("ChestOpenWindow", host.Show(2));
        Assert.Contains("txt_item_num_00: 1", host.Show(2, "BagWindow"));
    }

    // After the last chest is opened, the bag selects from what is left; with nothing left the details
    // (and their open button) are hidden, so the gone chest can't be opened again.
    [Fact]
    public void OpeningTheLastChestLeavesNoChestToOpenAgain()
    {
        var host = new Host();
        host.Save("player_item", "3400", "2");
        string open = "click btn_open\nwait 0.5\nclick chest_open\nwait 0.5\n";
        host.Run(Bag + "click btn_bag\nwait 0.5\nclick item_00\n" + open + open + "show\nclick btn_open\n");
        string bag = host.Show(1, "BagWindow");
        Assert.Contains("item_00 (hidden)", bag);
        Assert.Contains("lay_detail_info (hidden)", bag);
        Assert.Contains("no clickable element btn_open", host.After("click btn_open"));
        Assert.Equal("200", host.Record("player_item")["3599"]);
    }

    // Selecting an unlocked hero shows its stats; btn_attr_use makes it the fighting hero.
    [Fact]
    public void SelectingAnUnlockedHeroSetsTheFightingHero()
    {
        var host = new Host();
        host.Save("CustonInfo", "unlock_101", "1");
        host.Run(Bag + "click one_player_icon#2\nshow\nclick btn_attr_use\nshow\n");
        string hero = host.Show(1, "BagWindow");
        Assert.Contains("txt_item_attr_02: 3.5", hero);
        Assert.Contains("txt_arrt_use: Use", hero);
        Assert.Contains("txt_arrt_use: In use", host.Show(2, "BagWindow"));
        Assert.Equal("101", host.Record("CustonInfo")["fight_id"]);
    }

    // Enough pieces unlock the hero 1.7 s after the click, spending the pieces; a second click or another
    // hero chosen meanwhile neither spends them again nor changes the hero unlocked.
    [Fact]
    public void UnlockingAHeroSpendsThePiecesAfterTheEffect()
    {
        var host = new Host();
        host.Save("player_item", "3601", "12");
        host.Run(Bag + "click one_player_icon#2\nshow\nclick btn_attr_buy\nclick btn_attr_buy\nclick one_player_icon#3\nwait 1\nshow\nwait 1\nshow\n");
        Assert.Contains("buy_charactor_txt: 12/10", host.Show(1));
        Assert.Contains("btn_attr_use (hidden)", host.Show(2));
        string unlocked = host.Show(3, "BagWindow");
        Assert.Contains("\n  btn_attr_use\n", unlocked);
        Assert.Contains("buy_charactor (hidden)", unlocked);
        Assert.Equal("1", host.Record("CustonInfo")["unlock_101"]);
        Assert.False(host.Record("CustonInfo").ContainsKey("unlock_102"));
        Assert.Equal("2", host.Record("player_item")["3601"]);
    }

    // A grow-up pays its GrowUpData cost in cookies and saves the level; at the level limit the button is off.
    [Fact]
    public void GrowUpPaysCookiesAndStopsAtTheLimit()
    {
        var host = new Host();
        host.Save("player_item", "3596", "15");
        host.Save("CustonInfo", "PlayerGrowUp_power100", "5");
        host.Run(Bag + "click btn_attr_lvup\nshow\nclick lay_attrup_button_0\nshow\nclick lay_attrup_button_1\n");
        string before = host.Show(1, "BagWindow");
        Assert.Contains("lay_attrup_button_up_num_0: 10", before);
        Assert.Contains("lay_attrup_val_0: 0 → 1", before);
        Assert.Contains("\n  lay_attrup_button_max_1: MAX", before);
        string after = host.Show(2, "BagWindow");
        Assert.Contains("lay_attrup_val_0: 1 → 2", after);
        Assert.Contains("lay_attrup_button_up_num_0: 20", after);
        Assert.Contains("txt_cookies_num: 5", after);
        Assert.Equal("5", host.Record("player_item")["3596"]);
        Assert.Equal("1", host.Record("CustonInfo")["PlayerGrowUp_blood100"]);
        Assert.Contains("no clickable element lay_attrup_button_1", host.Output);
        Assert.Equal("5", host.Record("CustonInfo")["PlayerGrowUp_power100"]);
    }

    // Too few pieces or cookies only alert (TipsData "5" / "7"); nothing is spent.
    [Fact]
    public void TooFewPiecesOrCookiesOnlyAlert()
    {
        var host = new Host();
        host.Save("player_item", "3602", "19", "3596", "15");
        host.Save("CustonInfo", "PlayerGrowUp_blood100", "1");
        host.Run(Bag + "click one_player_icon#3\nclick btn_attr_buy\nshow\nwait 2.5\nclick one_player_icon\nclick btn_attr_lvup\nclick lay_attrup_button_0\nshow\n");
        Assert.Contains("txt_content: Not enough pieces.", host.Show(1, "AlterWindow"));
        Assert.Contains("txt_content: Not enough cookies.", host.Show(2, "AlterWindow"));
        var items = host.Record("player_item");
        Assert.Equal("19", items["3602"]);
        Assert.Equal("15", items["3596"]);
        Assert.False(host.Record("CustonInfo").ContainsKey("unlock_102"));
        Assert.Equal("1", host.Record("CustonInfo")["PlayerGrowUp_blood100"]);
    }

    // btn_news opens the calendar; btn_get grants today's slot and saves the day; a second claim is refused.
    [Fact]
    public void DailySignInGrantsTheDayOnce()
    {
        var host = new Host();
        host.Run(Map + "click btn_news\nwait 0.5\nshow\nclick btn_get\nshow\nclick btn_img_bg\nclick btn_get\n");
        string before = host.Show(1, "DailyRewardWindow");
        Assert.Matches(@"\n  btn_day_00\n  item_00\n    EFX_ui_day\n", before);
        Assert.Contains("txt_name_day_00: 200", before);
        Assert.Contains("txt_num: 200", host.Show(2, "AlterAwardWindow"));
        Assert.Contains("\n  img_hock_day_00\n", host.Show(2, "DailyRewardWindow"));
        Assert.Contains("no clickable element btn_get", host.Output);
        Assert.Equal("200", host.Record("player_item")["3599"]);
        Assert.Equal("1", host.Record("PlayerInfo")["last_signday"]);
        Assert.Equal(Host.Today(), host.Record("PlayerInfo")["last_signday_string"]);
    }

    // Day 28 is the last of the cycle; claiming it starts the calendar again at day 1.
    [Fact]
    public void SignInCycleWrapsAfterDay28()
    {
        var host = new Host();
        host.Save("PlayerInfo", "last_signday", "27", "last_signday_string", "01/01/2020");
        host.Run(Map + "click btn_news\nwait 0.5\nshow\nclick btn_get\nshow\n");
        string before = host.Show(1, "DailyRewardWindow");
        Assert.Contains("txt_name_day_06: 80", before);
        Assert.Contains("\n  btn_day_06\n", before);
        Assert.Equal("80", host.Record("player_item")["3597"]);
        Assert.Equal("0", host.Record("PlayerInfo")["last_signday"]);
        Assert.Contains("txt_name_day_06: 20", host.Show(2, "DailyRewardWindow"));
    }

    // btn_bouns plays the day's ad, grants its SignData items, moves to the next day and sets the cooldown.
    [Fact]
    public void SevenDayAdRewardPlaysTheAdAndAdvancesTheDay()
    {
        var host = new Host();
        host.Run(Map + "click btn_ad\nwait 0.5\nshow\nclick btn_bouns\nwait 0.5\nshow\n");
        string before = host.Show(1, "AdWindow");
        Assert.Contains("ad_info_txt: Watch a video to get today's gift!", before);
        Assert.Contains("btn_gray_bouns (hidden)", before);
        Assert.Contains("[TGSDK] ShowAd sign_ad", host.Output);
        Assert.Equal("300", host.Record("player_item")["3599"]);
        var info = host.Record("CustonInfo");
        Assert.Equal("2", info["AD_SIGN_DAY"]);
        Assert.Equal("0", info["AD_COUNT_1"]);
        Assert.InRange(int.Parse(info["AD_CD_1"]), Host.TimeStamp() - 10, Host.TimeStamp());
        string after = host.Show(2, "AdWindow");
        Assert.Contains("ad_info_txt: Come back tomorrow for the next gift.", after);
        Assert.Contains("btn_bouns (hidden)", after);
        Assert.Contains("txt_num: 300", host.Show(2, "AlterAwardWindow"));
    }

    // Stamina saved earlier regenerates one point per healthpower_rev_time (300 s), capped at 30.
    [Fact]
    public void OfflineStaminaRegeneratesPerIntervalUpToTheMax()
    {
        int since = Host.TimeStamp() - 650;
        var host = new Host();
        host.Save("PlayerInfo", "HealthPower", "10", "HealthTime", since.ToString());
        host.Run(Map + "show\n");
        Assert.Contains("txt_power_num: 12", host.Show(1));
        Assert.Equal("12", host.Record("PlayerInfo")["HealthPower"]);
        Assert.Equal((since + 600).ToString(), host.Record("PlayerInfo")["HealthTime"]);

        var full = new Host();
        full.Save("PlayerInfo", "HealthPower", "25", "HealthTime", (Host.TimeStamp() - 3000).ToString());
        full.Run(Map + "show\n");
        Assert.Contains("txt_power_num: 30", full.Show(1));
        Assert.Equal("-1", full.Record("PlayerInfo")["HealthTime"]);
    }

    // While the game runs, the 1 s timer adds a point once the interval has passed (wall clock).
    [Fact]
    public void StaminaTimerRegeneratesWhileTheGameRuns()
    {
        int since = Host.TimeStamp() - 294;
        var host = new Host();
        host.Save("PlayerInfo", "HealthPower", "10", "HealthTime", since.ToString());
        host.Run(Map + "show\n", pause: 7, then: "wait 1.1\nclick btn_shop\nwait 0.5\nshow\n");
        Assert.Contains("txt_power_num: 10", host.Show(1));
        Assert.Contains("txt_power_num: 11", host.Show(2, "ShopWindow"));
        Assert.Equal("11", host.Record("PlayerInfo")["HealthPower"]);
        Assert.Equal((since + 300).ToString(), host.Record("PlayerInfo")["HealthTime"]);
    }

    // The pause window's toggles save Music / Vibrate and silence sounds and the vibration plugin.
    [Fact]
    public void PauseTogglesSaveAndSwitchOffMusicAndVibration()
    {
        var host = new Host(true);
        host.Run(Host.ToLevel(1) + "click btn_return\nwait 0.6\nshow\nclick btn_music\nclick btn_vibration\nshow\nclick btn_continue\nwait 0.5\nkey J 0.1\nwait 1\n");
        string on = host.Show(1, "PauseWindow");
        Assert.Contains("img_btn_music_not (hidden)", on);
        Assert.Contains("img_btn_vibration_not (hidden)", on);
        string off = host.Show(2, "PauseWindow");
        Assert.Contains("img_btn_music_yes (hidden)", off);
        Assert.Contains("img_btn_vibration_yes (hidden)", off);
        Assert.Equal("0", host.Record("PlayerInfo")["Music"]);
        Assert.Equal("0", host.Record("PlayerInfo")["Vibrate"]);
        string push = host.After("key J");
        Assert.Contains("[Audio] sound Snd_slide volume 0", push);
        Assert.DoesNotContain("AndroidJavaClass", push);
    }

    // A push vibrates through the Android plugin; the host's vibration test scene plays and stops it
    // (stop before anything played and a length below 1 do nothing).
    [Fact]
    public void VibrationReachesThePlugin()
    {
        var host = new Host();
        host.Run("vibrate-stop\n" + Host.ToLevel(1) + "key J 0.1\nvibrate 50\nvibrate 0\nvibrate-test\nvibrate-stop\n");
        Assert.DoesNotContain("AndroidJavaClass", host.Before("key J"));
        Assert.Contains("SataticVibration.Play([0, 10], -1)", host.After("key J"));
        Assert.Contains("SataticVibration.Play([0, 50], -1)", host.After("vibrate 50"));
        Assert.DoesNotContain("AndroidJavaClass", host.Between("vibrate 0", "vibrate-test"));
        Assert.Contains("SataticVibration.Play([100, 200, 300, 400], -1)", host.After("vibrate-test"));
        Assert.Contains("SataticVibration.Stop()", host.After("vibrate-stop"));
    }

    // The saved settings hold from the start: with vibration and music off nothing vibrates or sounds.
    [Fact]
    public void SavedSettingsOffHoldFromTheStart()
    {
        var host = new Host();
        host.Save("PlayerInfo", "Vibrate", "0", "Music", "0");
        host.Run(Host.ToLevel(1) + "vibrate 50\n");
        Assert.DoesNotContain("AndroidJavaClass", host.Output);
        Assert.Matches(@"\[Audio\] music \w+ volume 0 loop", host.Output);
    }
}
