/*
 * Drives the in-game pause panel. On open it reads the music and vibration settings, wires four
 * buttons and slides the lay_gettime panel in. On close or exit it slides the panel out and drops
 * all listeners. The two toggles keep local flags, swap the yes/not icons and write each change
 * straight back to PlayerModel. Opening passes false to Game.set_pause and closing passes true, so
 * the two calls stay paired. Continue asks GameingStatus to close the window, while exit switches
 * the application to the main menu status.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PauseWindow : UIWindowBase
{
    /// <summary>
    /// Local copies of the saved settings, reloaded in OnOpen so each opening reflects the stored
    /// values.
    /// </summary>
    bool isonmusic = true;
    bool vibration = true;
    public PauseWindow()
    {

    }

    public override void OnInit()
    {
        base.OnInit();
    }

    public override void OnClose()
    {
        base.OnClose();
        Game.GetInstence().set_pause(true);
        // Clears the click handlers added in OnOpen, so a reopened window does not hold two sets.
        RemoveAllListener();
    }

    public override IEnumerator ExitAnim(UIAnimCallBack l_animComplete, UICallBack l_callBack, params object[] objs)
    {
        // Starts the slide-out before the base exit animation runs, so both play during closing.
        ShowSlider(false);
        return base.ExitAnim(l_animComplete, l_callBack, objs);
    }

    public override void OnOpen()
    {

        isonmusic = PlayerModel.GetMusic();
        vibration = PlayerModel.GetVibrate();

        Game.GetInstence().set_pause(false);
        AudioManager.PlaySound2D("Snd_0003");

        AddOnClickListener("btn_continue", Btn_close);
        AddOnClickListener("btn_exit", Btn_exit);
        AddOnClickListener("btn_music", Btn_music);
        AddOnClickListener("btn_vibration", Btn_vibration);

        SetActive("img_btn_music_not", !isonmusic);
        SetActive("img_btn_music_yes", isonmusic);

        SetActive("img_btn_vibration_not", !vibration);
        SetActive("img_btn_vibration_yes", vibration);

        // Title is the localized Fight_2 text followed directly by the current level number, e.g.
        // level 7 appends "7".
        SetText("txt_gettime_title", string.Format(CfgData.GetLanString("Fight_2") + GameingStatus.curr_lv));
        SetText("txt_btn_exit", CfgData.GetLanString("Fight_6"));
        SetText("txt_continue", CfgData.GetLanString("Fight_5"));
        SetText("txt_music", CfgData.GetLanString("Fight_3"));
        SetText("txt_vibration", CfgData.GetLanString("Fight_4"));


        ShowSlider(true);
    }

    void ShowSlider(bool isshow = false, LorvaLor.AcFun callback = null)
    {
        // Forced active so the tween is visible even if the panel was hidden; StopAnim then
        // cancels any half-finished slide before the new one starts.
        SetActive("lay_gettime", true);
        GameObject go = GetGameObject("lay_gettime");

        AnimSystem.StopAnim(go, false);

        if (isshow == true)
        {
            // Showing fades alpha 0 to 1 and moves the panel from x 1400 to x 960 over 0.5 s;
            // hiding runs the same pair in reverse. The optional callback fires only when the move
            // ends.
            AnimSystem.UguiAlpha( go, 0, 1, 0.5f, 0.0f, InterpType.Default, true, true, RepeatType.Once, -1, null, null);

            AnimSystem.Move(
                    go,
                    Vector3.right * 1400,
                    Vector3.right * 960,
                    0, 0.5f, true, InterpType.InOutBack, true, RepeatType.Once, -1, null,
                    (object[] a) =>
                    {
                        if (callback != null)
                            callback.Invoke();
                    });
        }
        else
        {
            AnimSystem.UguiAlpha( go, 1, 0, 0.5f, 0.0f, InterpType.Default, true, true, RepeatType.Once, -1, null, null);

            AnimSystem.Move(
                    go,
                    Vector3.right * 960,
                    Vector3.right * 1400,
                    0, 0.5f, true, InterpType.InOutBack, true, RepeatType.Once, -1, null,
                    (object[] a) =>
                    {
                        if (callback != null)
                            callback.Invoke();
                    }
             );
        }
    }

    void Btn_vibration(InputUIOnClickEvent e)
    {
        // Flip, mirror to both icons, then persist; the music toggle follows the same order.
        vibration = !vibration;
        SetActive("img_btn_vibration_not", !vibration);
        SetActive("img_btn_vibration_yes", vibration);
        PlayerModel.SetVibrate(vibration);
    }

    void Btn_music(InputUIOnClickEvent e)
    {
        isonmusic = !isonmusic;
        SetActive("img_btn_music_not", !isonmusic);
        SetActive("img_btn_music_yes", isonmusic);
        PlayerModel.SetMusic(isonmusic);
    }

    void Btn_exit(InputUIOnClickEvent e)
    {
        ApplicationStatusManager.EnterStatus<MainMenuStatus>();
    }

    void Btn_palyeagin(InputUIOnClickEvent e)
    {
        if (PlayerModel.GetInstence().GetHealthPower() <= 0)
        {
            AlterManager.GetInstence().Alter(CfgData.GetLanString("3"));
            return;
        }

        Timer.DelayCallBack(0.3f,(object[] o) =>
        {
            GlobalEvent.DispatchEvent(GameingStatus.GameEvent.Retry);
        });
    }

    void Btn_close(InputUIOnClickEvent e)
    {
        ApplicationStatusManager.GetStatus<GameingStatus>().ClosePaushWindow();
    }

}
