/// <summary>
/// 主菜单状态：关卡地图和菜单上的各界面。界面的开关在游戏中也会被调用，不依赖当前状态
/// </summary>
public class MainMenuStatus : ApplicationStatus
{
    //从结算"再来一次"回来：重新打开当前关卡的信息界面
    public static bool iscom4agin;

    public enum Event4UI
    {
        bagclick,
        levelclick,
        videoclick,
    }

    public override void OnEnterStatus()
    {
        // The level map opens on every entry; the flag below decides whether the level info window
        // is stacked on top.
        OpenLevelWindow();
        if (iscom4agin)
        {
            // Cleared before use so the info window reopens for this one entry only.
            iscom4agin = false;
            OpenLevelInfoWindow();
        }
    }

    //先加载特效，再进入游戏
    public void StartGame(int lv)
    {
        // Stored first because GameingStatus.OnEnterStatus builds the level curr_lv names; the
        // state is entered only from the callback ShowLoading runs once the effects from
        // GetFx4config are loaded.
        GameingStatus.curr_lv = lv;
        LoadManager.GetInstance().ShowLoading(PlayerModel.GetInstence().GetFx4config(), () =>
        {
            ApplicationStatusManager.EnterStatus<GameingStatus>();
        });
    }

    public void OpenLevelWindow()
    {
        // This and the other Open/Close methods only forward a window type to UIManager and keep
        // no state of their own.
        UIManager.OpenUIWindow<NewLevelWindow>();
    }

    public void OpenLevelInfoWindow()
    {
        UIManager.OpenUIWindow<Level_InfoWindow>();
    }

    public void CloseLevelInfoWindow()
    {
        UIManager.CloseUIWindow<Level_InfoWindow>();
    }

    public void OpenShopWindow()
    {
        UIManager.OpenUIWindow<ShopWindow>();
    }

    public void CloseShopWindow()
    {
        UIManager.CloseUIWindow<ShopWindow>();
    }

    public void OpenBagWindow()
    {
        UIManager.OpenUIWindow<BagWindow>();
    }

    public void CloseBagWindow()
    {
        UIManager.CloseUIWindow<BagWindow>();
    }

    public void OpenAdWindow()
    {
        UIManager.OpenUIWindow<AdWindow>();
    }

    //调用方只传 null
    public void CloseAdWindow(CallBack cb)
    {
        UIManager.CloseUIWindow<AdWindow>();
    }

    public void OpenDailyRewardWindow()
    {
        UIManager.OpenUIWindow<DailyRewardWindow>();
    }

    public void CloseDailyRewardWindow()
    {
        UIManager.CloseUIWindow<DailyRewardWindow>();
    }

    public void OpenStageGoWindow()
    {
        UIManager.OpenUIWindow<StageGoWindow>();
    }

    public void CloseStageGoWindow()
    {
        UIManager.CloseUIWindow<StageGoWindow>();
    }

    public void OpenChestOpenWindowWindow()
    {
        UIManager.OpenUIWindow<ChestOpenWindow>();
    }

    public void CloseChestOpenWindowWindow()
    {
        UIManager.CloseUIWindow<ChestOpenWindow>();
    }
}
