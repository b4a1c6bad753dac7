/*
 * In-match HUD. On open it animates the panel in, subscribes to the game's clock, monster-death
 * and score events, and draws the score bar and goal once. Each event redraws its part from Game
 * state. The goal icon and count depend on the stage's win type, the slider and up to three stars
 * follow the score, and the time text follows the clock value. The return button opens the pause
 * window unless a guide is running.
 */
using System.Collections.Generic;
using UnityEngine;


public class GameingWindow : UIWindowBase
{
    public override void OnOpen()
    {
        GameObject goo = GetGameObject("lay_ani");
        // Stops any running animation on the panel first, so the fade and slide start from a known
        // state.
        AnimSystem.StopAnim(goo, false);

        AnimSystem.UguiAlpha(goo, 0, 1, 0.2f);
        AnimSystem.UguiMove(goo,Vector3.up*200,Vector3.zero,0.3f);

        AddOnClickListener("btn_return", new InputEventHandle<InputUIOnClickEvent>(Return), null);
        GlobalEvent.AddEvent(LorvaLor.Event4Game.Clock, Clock);
        GlobalEvent.AddEvent(LorvaLor.Event4Game.monsterdie, NowLiveMonster);
        GlobalEvent.AddEvent(LorvaLor.Event4Game.AddScore, AddScore);

        AddScore();

        NowLiveMonster();
    }
    private void NowLiveMonster(object[] args = null) {

        SingleData single = null;

        string iconid = string.Empty;
        int num = 0;
        string icon_str = string.Empty;
        string num_str = string.Empty;

        List<string> p_key = Game.GetInstence().p_key;
        // Monster goals show the living-monster count. Condition and Boxdienum goals take the
        // first key in p_key, read its count from the matching dictionary, and load the icon from
        // the item or scene-object table. If that dictionary is null, the icon and text stay
        // empty.
        switch (Game.GetInstence().StageWintype) {
            case Game.WinType.Monster :
                icon_str = "UI_zhandou_guaiwu";
                num_str = "X"+Game.GetInstence().NowLiveMonster.ToString();
                break;
            case Game.WinType.Condition:
                iconid = p_key[0];
                if (Game.GetInstence().victorycondition!=null) {
                    Game.GetInstence().victorycondition.TryGetValue(iconid, out num);

                    single = PlayerModel.GetInstence().ItemData().GetLineFromKey(iconid);

                    icon_str = single.GetString("icon");
                    num_str = "X" + num.ToString();
                }
                
                break;
            case Game.WinType.Boxdienum:
                iconid = p_key[0];
                if (Game.GetInstence().boxdienumwin!=null) {
                    Game.GetInstence().boxdienumwin.TryGetValue(iconid, out num);

                    single = PlayerModel.GetInstence().SceneObjectData().GetLineFromKey(iconid);

                    icon_str = single.GetString("pic");
                    num_str = "X" + num.ToString();
                }
                

                break;
        }


        //刷新图标

        UGUITool.set_icon(GetImage("img_icon"), icon_str);
        SetText("txt_num", num_str);
    }

    private void AddScore(object[] args = null) {
        GetSlider("sl_info").value = Game.GetInstence().now_score_per;
        for (int i = 0; i < 3; i++) {
            GetGameObject("img_info_star_0" + i).SetActive(false);
        }
        // Example: Star 2 gives star 1, so star images 0 and 1 are shown; Star 0 leaves all three
        // hidden.
        int star = Game.GetInstence().Star-1;
        if (star > -1) {
            for (int i = 0; i <= star; i++) {
                GetGameObject("img_info_star_0" + i).SetActive(true);
            }
        }

    }

    public override void OnClose()
    {
        GlobalEvent.RemoveEvent(LorvaLor.Event4Game.Clock, Clock);
        GlobalEvent.RemoveEvent(LorvaLor.Event4Game.monsterdie, NowLiveMonster);
        GlobalEvent.RemoveEvent(LorvaLor.Event4Game.AddScore, AddScore);
    }

    private void Clock(object[] args) {
        float tt = (float)args[0];
        // The seconds are truncated to an integer first: 125.7 becomes 125, which is shown as
        // "02:05".
        float mm = ((int)tt)/60;
        float ss = ((int)tt)%60;

        SetText("txt_info_time", string.Format("{0:00}:{1:00}", mm, ss));
    }

    private void Return(InputUIOnClickEvent inputEvent)
    {
        if (!GuideSyetem.Instance.IsStart)
        {
            ApplicationStatusManager.GetStatus<GameingStatus>().OpenPauseWindow();
            Game.GetInstence().joy_need_init = true;
        }
    }
}
