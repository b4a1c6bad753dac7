/*
 * On start, loads the player model, re-applies the saved music and vibration settings, initialises
 * purchasing, opens the window named by firstWindow, then starts a GameCenter login that reports
 * back through the Logining event.
 */
using BW_Event;
using UnityEngine;

/// <summary>
/// 场景里唯一的启动物体：读玩家数据，初始化商店，打开第一个界面，登录 GameCenter
/// </summary>
public class GameStart : MonoBehaviour
{
    //第一个界面（类名），测试时可改为 TestWindow、MainMenuWindow
    public string firstWindow = "LoginWindow";

    void Start()
    {
        PlayerModel.GetInstence().InitPlayerModel();
        //存档里的声音和震动设置
        PlayerModel.SetMusic(PlayerModel.GetMusic());
        PlayerModel.SetVibrate(PlayerModel.GetVibrate());
        IOSPurchasing.GetInstence().Init();
        UIManager.OpenUIWindow(firstWindow);
        //登录结果：0 已登录，1 未登录
        GameCenter.Login(() => GlobalEvent.DispatchEvent(EnumEvents.Login.Logining, 0),
            () => GlobalEvent.DispatchEvent(EnumEvents.Login.Logining, 1));
    }
}
