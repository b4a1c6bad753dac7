/*
 * Game-play state: entering registers the Win, Lose and Retry handlers, builds the level in
 * LorvaLor, points the main camera's CameraMove at it, starts the game for curr_lv and opens the
 * three play windows; leaving removes the handlers and tears both worlds down. While active,
 * OnUpdate turns a mouse-button press into a walk or push request at the clicked position. Retry
 * enters this same state again, so the exit-then-enter cycle rebuilds the level.
 */
using UnityEngine;

/// <summary>
/// 游戏中状态：进入时建关卡、开始游戏，退出时销毁
/// </summary>
public class GameingStatus : ApplicationStatus
{
    /// <summary>
    /// Level to build; MainMenuStatus.StartGame sets it before the state is entered.
    /// </summary>
    public static int curr_lv;

    public enum GameEvent
    {
        Win,
        Lose,
        Retry,
    }

    public override void OnEnterStatus()
    {
        GlobalEvent.AddEvent(GameEvent.Win, OnWin);
        GlobalEvent.AddEvent(GameEvent.Lose, OnLose);
        GlobalEvent.AddEvent(GameEvent.Retry, OnRetry);

        LorvaLor.GetInstence().Build(curr_lv);
        CameraMove cm = LorvaLor.GetInstence().GetCameras(Camera.main.GetComponent<CameraMove>());
        Game.GetInstence().StartGame(curr_lv);
        //开始后才有关卡和角色位置
        cm.SetGamePos();

        UIManager.OpenUIWindow<GameingWindow>();
        UIManager.OpenUIWindow<PlayerControlWindow>();
        UIManager.OpenUIWindow<VictoriesRequiredWindow>();
    }

    public override void OnExitStatus()
    {
        // Removing exactly the handlers added on entry keeps a re-entered state from handling each
        // event twice.
        GlobalEvent.RemoveEvent(GameEvent.Win, OnWin);
        GlobalEvent.RemoveEvent(GameEvent.Lose, OnLose);
        GlobalEvent.RemoveEvent(GameEvent.Retry, OnRetry);

        Game.GetInstence().DestroyWorld();
        LorvaLor.GetInstence().DestroyWorld();
        // Restores normal time speed whatever value play left it at.
        Time.timeScale = 1;
    }

    //点地面走过去，点身边的箱子推它
    public override void OnUpdate()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Game.GetInstence().mouse_click_move(LorvaLor.GetInstence().GetClickPos());
        }
    }

    private void OnWin(object[] args)
    {
        UIManager.OpenUIWindow<WinWindow>();
    }

    private void OnLose(object[] args)
    {
        UIManager.OpenUIWindow<LoseWindow>().DoAction();
    }

    //重新进入本状态：退出时销毁，进入时重建
    private void OnRetry(object[] args)
    {
        ApplicationStatusManager.EnterStatus<GameingStatus>();
    }

    //复活：成功则关掉失败界面继续玩
    public void ContinueGame(LorvaLor.AcFun ok, LorvaLor.AcFun fail)
    {
        if (Game.GetInstence().StageContine())
        {
            ok();
            UIManager.CloseUIWindow<LoseWindow>();
        }
        else
        {
            fail();
        }
    }

    public void OpenPauseWindow()
    {
        UIManager.OpenUIWindow<PauseWindow>();
    }

    public void ClosePaushWindow()
    {
        UIManager.CloseUIWindow<PauseWindow>();
    }

    public void CloseGameingWindow()
    {
        UIManager.CloseUIWindow<GameingWindow>();
    }

    public void ClosePlayerControlWindow()
    {
        UIManager.CloseUIWindow<PlayerControlWindow>();
    }
}
