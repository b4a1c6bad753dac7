/*
 * Stage-failure popup. OnOpen loads the config table dt and wires the buttons. DoAction then picks
 * a panel from Game's StageFaildType: TIME or LIFE shows a revive offer with a countdown slider,
 * and BOX goes straight to the end panel. CountDown re-arms a one-second timer, held in te, on
 * every tick and calls ShowEnd when time runs out. The flags isstop and is_revive_ad_play freeze
 * it during a paid continue or a revive ad. Btn_free registers AdClose so the countdown restarts
 * from full once the ad closes.
 */
using UnityEngine;
using BW_Sound;
using BW_Event;
using System;

public class LoseWindow : UIWindowBase
{
    /// <summary>
    /// Config table from PlayerModel.SetData(). Rows are read by key, and the value is always read
    /// from column "val".
    /// </summary>
    DataTable dt;
    /// <summary>
    /// Btn_continue sets this true, so the next CountDown tick returns without rescheduling. OnOpen
    /// and DoAction reset it to false.
    /// </summary>
    bool isstop;
    /// <summary>
    /// The currently pending one-second timer. It is kept so that a new CountDown call destroys it,
    /// leaving only one tick chain running.
    /// </summary>
    private TimerEvent te;
    /// <summary>
    /// True from Btn_free until AdClose. While it is set, CountDown returns at once, which ends the
    /// running chain.
    /// </summary>
    bool is_revive_ad_play;
    public override void OnOpen()
    {
        isstop = false;
        InitTxt();
        AddOnClickListener("btn_return", Btn_return);
        AddOnClickListener("btn_continue", Btn_continue);
        AddOnClickListener("btn_free", Btn_free);
        AddOnClickListener("btn_all_continue", Btn_all_continue);
        AddOnClickListener("btn_again", Btn_again);

        // dt must be loaded before any Show* method or CountDown runs, since all of them read rows
        // from it.
        dt = PlayerModel.GetInstence().SetData();
        Updateadbtn();
    }

    public void DoAction()
    {
        // Clearing isstop here lets a countdown that an earlier continue stopped run again.
        isstop = false;
        ClearWindow();
        switch (Game.GetInstence().StageFaildType)
        {
            case Game.FaildType.TIME:
                ShowGetTime();
                break;
            case Game.FaildType.LIFE:
                ShowGetLife();
                break;
            case Game.FaildType.BOX:
                ShowEnd();
                break;
            default:
                break;
        }


    }

    /// <summary>
    /// Hides every panel and both reward icons. Each Show* method calls it first so that only one
    /// panel is visible.
    /// </summary>
    private void ClearWindow()
    {
        SetActive("lay_gettime", false);
        SetActive("lay_pop_time", false);
        SetActive("lay_failure", false);
        SetActive("lay_again_failure", false);
        SetActive("img_gethard_icon", false);
        SetActive("img_get_icon", false);



    }
    private void ShowGetTime()
    {
        ClearWindow();
        SetActive("lay_gettime",true);
        SetActive("img_get_icon", true);
        // The label is "x" followed by the raw string from column val.
        SetText("txt_get_num","x"+ dt.GetLineFromKey("fuhuo_add_time").GetString("val"));
        SetText("txt_dim_num", "x" + dt.GetLineFromKey("fuhuo_zuanshi").GetString("val"));

        ShowSlider (true);

        // Countdown length in seconds. Passing it as both num and max makes the slider start full.
        float num = dt.GetLineFromKey("fuhuo_daojishi").GetFloat("val");
        CountDown(num, num);


    }

    private void ShowGetLife()
    {
        ClearWindow();
        SetActive("lay_gettime", true);
        SetActive("img_gethard_icon", true);
        SetText("txt_get_num", "x" + dt.GetLineFromKey("fuhuo_add_life").GetString("val"));
        SetText("txt_dim_num", "x" + dt.GetLineFromKey("fuhuo_zuanshi").GetString("val"));
       
        ShowSlider(true);
        float num = dt.GetLineFromKey("fuhuo_daojishi").GetFloat("val");
        CountDown(num, num);
    }
    /// <summary>
    /// num is the seconds left and max the total. Trace with max 5: calls at t=0..5 set the slider
    /// to 1, 0.8, 0.6, 0.4, 0.2 and 0. At the sixth call num drops to -1, so ShowEnd runs about
    /// five seconds after the start. If max is 0, the slider gets 0f/0f (NaN) and ShowEnd runs
    /// immediately.
    /// </summary>
    public void  CountDown(float num, float max)
    {
        if (is_revive_ad_play)
        {
            return;
        }
        if (isstop)
        {
            return;
        }

        // Destroys any earlier timer, so a restart from AdClose or DoAction does not leave two
        // chains ticking.
        if (te != null)
        {
            Timer.DestroyTimer(te, false);
            te = null;
        }
        
        SetSlider("sl_countdown", num / max);
        num -= 1f;

        if (num < 0)
        {
            ShowEnd();

            return;
        }

        te = Timer.DelayCallBack(1f, (a) => 
        {
            // te is nulled before recursing so the next call does not try to destroy the timer
            // that is currently firing.
            te = null;
            CountDown(num,max);
        }
        );

    }

    /// <summary>
    /// Slides lay_gettime between x 1400 and x 960 while fading it in or out over 0.5 s, then runs
    /// callback. The layer is activated in both directions.
    /// </summary>
    private void ShowSlider(bool isshow = false,LorvaLor.AcFun callback=null)
    {
        SetActive("lay_gettime", true);

        GameObject go = GetGameObject("lay_gettime");

        // Stops any running animation on the layer so a show and a hide never run against each
        // other.
        AnimSystem.StopAnim(go);

        if (isshow == true)
        {
            AnimSystem.UguiAlpha(go, 0, 1, 0.5f, 0);
            AnimSystem.Move(go, Vector3.right * 1400, Vector3.right * 960, 0, 0.5f, true, InterpType.InOutBack, false, RepeatType.Once, -1, null, (a) => {
                if (callback != null)
                {
                    callback();
                }
            }, null);
        }
        else
        {

            AnimSystem.UguiAlpha(go, 1, 0, 0.5f, 0);
            AnimSystem.Move(go, Vector3.right * 960, Vector3.right * 1400, 0, 0.5f, true, InterpType.InOutBack, false, RepeatType.Once, -1, null, (a) => {
                if (callback != null)
                {
                    callback();
                }
            }, null);
        }
    }

    /// <summary>
    /// Hides the panels and slides the slider out. A "+N" label then rises from 200 units below
    /// while fading in, holds, fades out while moving 200 up, and finally calls fun.
    /// </summary>
    private void ShowAddTimeAni(LorvaLor.AcFun fun=null)
    {
        ClearWindow();

        ShowSlider(false);

        SetActive("lay_pop_time", true);

        SetText("txt_pop_num", "+" + dt.GetLineFromKey("fuhuo_add_time").GetString("val"));
       

        GameObject go = GetGameObject("lay_pop_time");

        AnimSystem.StopAnim(go);

        AnimSystem.Move(go,Vector3.down * 200,Vector3.zero,0,0.6f,true,InterpType.InOutBack);

        AnimSystem.UguiAlpha(go, 0, 1, 0.6f, 0);

        // The two-second delay counts from this call, so the 0.6 s entry animation has finished
        // before the exit starts.
        Timer.DelayCallBack(2, (a) => 
        {

            AnimSystem.UguiAlpha(go, 1, 0, 0.4f, 0);
            AnimSystem.Move(go, Vector3.zero, Vector3.up * 200, 0, 0.5f, true, InterpType.InOutBack, false, RepeatType.Once, -1, null, (b) => {
                if (fun != null)
                {
                    fun();
                }
            }, null);
        }

        );
    }

    /// <summary>
    /// Fades in the failure layer over 0.8 s. After 2 s it fades that layer out, and the fade's
    /// completion callback shows lay_again_failure with the background, fox and button row sliding
    /// in.
    /// </summary>
    private void ShowEnd()
    {
        ClearWindow();
        SetActive("lay_failure",true);

        // Reached from a countdown that hits zero, from the BOX case, and from ContinueGame's
        // failure callback.
        Game.GetInstence().StageLoseReal();

        GameObject go = GetGameObject("lay_failure");

        AnimSystem.StopAnim(go);

        AnimSystem.UguiAlpha(go, 0, 1, 0.8f, 0);

        Timer.DelayCallBack(2,(a) => 
        {
            AnimSystem.UguiAlpha(go, 1, 0, 0.5f, 0,InterpType.Default,true,false,RepeatType.Once,-1,(c)=> 
            {
                SetActive("lay_again_failure",true);

                AnimSystem.UguiAlpha(GetGameObject("img_agin_bg"), 0, 1, 0.3f, 0);
                AnimSystem.UguiAlpha(GetGameObject("img_fox"), 0, 1, 0.5f, 0);
                AnimSystem.Move(GetGameObject("img_fox"), Vector3.left *500, Vector3.zero, 0, 0.6f);
                AnimSystem.Move(GetGameObject("lay_btns"), Vector3.down * 500, Vector3.zero, 0, 0.5f);



            });
        });
    }

    private void InitTxt()
    {
        // The stored text contains literal backslash-n pairs, which are turned into real newlines
        // here.
        SetText("txt_fox_talk", CfgData.GetLanString("Fail_1").Replace("\\n", "\n"));
        SetText("txt_all_continue", CfgData.GetLanString("Fail_2"));
        SetText("txt_again", CfgData.GetLanString("Fail_3"));
        SetText("txt_continue", CfgData.GetLanString("Fight_5"));

        SetText("txt_gettime_title", CfgData.GetLanString("Fight_7"));
        SetText("txt_get_words", CfgData.GetLanString("Fight_8"));
        SetText("txt_gettime_tip", CfgData.GetLanString("Fight_9"));
        SetText("txt_countdown", CfgData.GetLanString("Fight_10"));

        SetText("txt_free", CfgData.GetLanString("Fight_11"));
        
        GetImage("img_failure").set_icon("UI_jiesuan_shibai");
    }

    private void Btn_continue(InputUIOnClickEvent inputEvent = null)
    {
        // Set before ContinueGame so the countdown stops whether the continue succeeds or fails.
        isstop = true;
        // The first callback runs on success and the second on failure. On failure an alert is
        // shown and the window falls through to ShowEnd.
        ApplicationStatusManager.GetStatus<GameingStatus>().ContinueGame(
            () =>
            {
             
                // Every case slides the slider out. Only TIME also plays the "+time" popup.
                switch (Game.GetInstence().StageFaildType)
                {
                    case Game.FaildType.TIME:
                        ShowSlider(false);
                                             
                        ShowAddTimeAni(() =>
                        {
                           
                        });
                        break;
                    case Game.FaildType.LIFE:
                        ShowSlider(false);
                        break;
                    case Game.FaildType.BOX:
                        ShowSlider(false);
                        break;
                    default:
                        ShowSlider(false);
                        break;
                }
            }
            , () =>
            {
                AlterManager.GetInstence().Alter(CfgData.GetLanString("2"), 2, null);
                Debug.Log("======钱没有======");

                ShowEnd();
            }
     );
    }
    private void Btn_again(InputUIOnClickEvent inputEvent)
    {
        // Unlike Btn_return, this sets the static flag iscom4agin before entering the main-menu
        // status.
        MainMenuStatus.iscom4agin = true;
        ApplicationStatusManager.EnterStatus<MainMenuStatus>();
    }
    private void Btn_return(InputUIOnClickEvent inputEvent)
    {
        ApplicationStatusManager.EnterStatus<MainMenuStatus>();
    }
    private void Updateadbtn()
    {
        // ADCanRevive decides which of the two free-revive buttons is visible.
        bool isshow = AD.GetInstence().ADCanRevive();
        SetActive("btn_free", isshow);
        SetActive("btn_free_notuse", !isshow);

    }
    private void AdClose(object[] args=null)
    {
        // Unsubscribes itself first, so it runs once per Btn_free. It then restarts the countdown
        // from the full duration.
        GlobalEvent.RemoveEvent(LorvaLor.Event4Game.AdClose, AdClose);
        is_revive_ad_play = false;
        float num = dt.GetLineFromKey("fuhuo_daojishi").GetFloat("val");
        CountDown(num, num);
    }
    private void Btn_free(InputUIOnClickEvent e = null)
    {
        // Set before the ad starts, so the pending tick stops the countdown chain.
        is_revive_ad_play = true;
        GlobalEvent.AddEvent(LorvaLor.Event4Game.AdClose, AdClose);
        // On revive the buttons are refreshed and the Btn_continue path runs with a null event.
        AD.GetInstence().ADRevive(
            () =>
            {
                Updateadbtn();
                Btn_continue();
            } 
         );
    }
    private void Btn_all_continue(InputUIOnClickEvent inputEvent)
    {
        
        ApplicationStatusManager.EnterStatus<MainMenuStatus>();
    }
    

}
