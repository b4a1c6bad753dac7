/*
 * Runs the level-complete screen as a timed sequence. OnOpen resets the layout and calls DoEff,
 * which shows an intro effect and, 3.2 seconds later, calls DoWin. DoWin fills in the stars,
 * score, gold and up to two reward slots, moves the panels into place, and spawns the hero model.
 * The ad button depends on isclick, which a successful click sets so the reward can be doubled
 * only once per opening. OnClose releases the model that DoWin stored in model_go.
 */
using UnityEngine;
using UnityEngine.UI;

public class WinWindow : UIWindowBase
{
    /// <summary>
    /// Model created in DoWin; it must be cleared in OnClose, so it stays null until the intro
    /// delay ends.
    /// </summary>
    private SceneObject model_go;
    /// <summary>
    /// Set before the ad plays and cleared only in OnOpen, so UpdateAdBtn shows the gray button for
    /// the rest of this opening.
    /// </summary>
    private bool isclick;
    /// <summary>
    /// Ad slot id passed to both ADCanPlay and TryAdPlay.
    /// </summary>
    private int adid = 300;

    public override void OnClose()
    {
        PlayerModel.GetInstence().ClearUIModel(model_go);
        model_go = null;
    }

    public override void OnOpen()
    {
        InitLanguage();
        // Hides the result panel and every intro part so that a reopened window starts the same
        // way each time.
        SetActive("lay_win", false);
        SetActive("lay_happy", true);
        SetActive("img_ani_clean_around_bg", false);
        SetActive("img_ani_clean_around_txt", false);
        SetActive("lay_clean_around_eff", false);
        SetActive("EFX_res_hezi", false);
        isclick = false;
        DoEff();
    }

    

    private void DoEff()
    {
        float eff_time = 0.2f;
        SetActive("lay_clean_around_eff", true);
        SetActive("EFX_res_hezi", true);
        // Both delayed calls share eff_time, so the background fade and the text fade-and-rise
        // start together 0.2 seconds after the box effect.
        Timer.DelayCallBack(eff_time, (t) =>
        {
            SetActive("img_ani_clean_around_bg", true);
            AnimSystem.AlphaTo(GetGameObject("img_ani_clean_around_bg"), 0f, 1f, 0.3f);
        });
        Timer.DelayCallBack(eff_time, (t) =>
        {
            SetActive("img_ani_clean_around_txt", true);
            AnimSystem.AlphaTo(GetGameObject("img_ani_clean_around_txt"), 0f, 1f, 0.3f);
            AnimSystem.Move(GetGameObject("img_ani_clean_around_txt"), Vector3.down * 500f, Vector3.up * 200f, 0, 0.5f, true, InterpType.OutBack);
        });

        // The result panel appears 3 seconds after the intro starts, which is 3.2 seconds after
        // opening.
        Timer.DelayCallBack(eff_time + 3f, (t) =>
        {
            DoWin();
        });
    }

    private void InitLanguage()
    {
        SetText("txt_skill_add_title", CfgData.GetLanString("Win_1"));
        SetText("continue_txt", CfgData.GetLanString("Win_4"));
        SetText("again_txt", CfgData.GetLanString("Win_3"));
        SetText("txt_bonus", CfgData.GetLanString("Win_5"));
        SetText("txt_gray_bonus", CfgData.GetLanString("Win_5"));
        SetText("txt_tip_1", CfgData.GetLanString("Win_6"));

        UGUITool.set_icon(GetImage("img_win_txt"),"UI_word_win",true);
        UGUITool.set_icon(GetImage("img_ani_clean_around_txt"), "UI_Clean around", true);

    }


    private void DoWin()
    {
        SetActive("lay_happy", true);
        SetActive("lay_win", true);
        SetActive("img_ani_clean_around_txt", false);
        SetActive("img_ani_clean_around_bg", false);
        SetActive("EFX_res_hezi", false);

        // Listeners are added only here, so the buttons do nothing during the intro.
        AddOnClickListener("btn_return", Return);
        AddOnClickListener("btn_continue", Btn_continue);
        AddOnClickListener("btn_bouns", Btn_bouns);
        AddOnClickListener("btn_again", Btn_again);


        SetActive("lay_score", Game.GetInstence().Score > 0);
        SetText("txt_score", CfgData.GetLanString("Win_2") + "  " + Game.GetInstence().Score.ToString());

        int star = Game.GetInstence().Star;
        int i = 0;

        // Star images are numbered 01 to 03, so every one is hidden first and only the earned ones
        // are shown again.
        for (i = 1; i < 4; i++)
        {
            SetActive("img_start_0" + i, false);
        }
        for (i = 0; i < 3; i++)
        {
            // Shows no more than Star stars and at most three, so a Star of 0 shows none.
            if (i >= star) break;
            // The delay is i times 0.3 seconds and i is passed as the argument. For Star 2, image
            // 01 appears at once with sound Snd_0029, and image 02 appears 0.3 seconds later with
            // Snd_0030.
            Timer.DelayCallBack(i * 0.3f,(m)=>
            { 
                //需要拼接的数值
                int c =  (int) m[0];
                int showstar = c+1;

                AudioManager.PlaySound2D("Snd_00" + (29 + c));
                AnimSystem.Scale(GetGameObject("img_start_0" + showstar), Vector3.one * 6f, Vector3.one, 0.2f);
                SetActive("img_start_0" + showstar, true);
            },i);
             
        }

        SetActive("goods_icon_0", false);
        SetActive("goods_icon_1", false);
        SetText("txt_num_gold", Game.GetInstence().gain_Gold.ToString());
        SetText("txt_num_power", Game.GetInstence().gain_Score.ToString());


        AnimSystem.Move(GetGameObject("lay_model_drag"), Vector3.left * 500f, Vector3.zero, 0f, 0.3f, true, InterpType.OutBack);

        AnimSystem.AlphaTo(GetGameObject("img_star_score_bg"), 0f, 1f, 0.2f);
        AnimSystem.Move(GetGameObject("img_star_score_bg"), Vector3.up * 500f + Vector3.right * 500f, Vector3.zero, 0, 0.5f, true,
                    InterpType.OutBack);

        AnimSystem.Move(GetGameObject("img_win_bg"), new Vector3(48,-125 ), new Vector3( -452,-125,0), 0, 0.8f, true,
                    InterpType.OutBack);

        var all_items = Game.GetInstence().StageWinItems;
        int possible_get = PlayerModel.GetInstence().GetStart(GameingStatus.curr_lv);


        // The hint slot is added when send_3_Stat is set or the current level's stored stars are
        // below three. -999 marks it as an item key, and a count of 0 means it shows no number.
        SetActive("img_icon_tip_1", Game.GetInstence().send_3_Stat || possible_get < 3);
        if (Game.GetInstence().send_3_Stat || possible_get < 3)
        {
            //显示提示图标
            all_items.Add(new Vector2Int(-999, 0));
        }
        // count takes in the appended hint entry. Any index past 1 is skipped, so only the first two
        // entries fill goods_icon_0 and goods_icon_1, and a hint at index 2 or later never shows.
        int count = all_items.Count;
        for (i = 0; i < count; ++i)
        {
            if (i > 1) continue;

            Vector2Int item = all_items[i];
            string item_icon = string.Empty;
            if (item.x != -999)
            {
                var data = PlayerModel.GetInstence().ItemData().GetLineFromKey(item.x.ToString());
                item_icon = data.GetString("icon");
            }
            else
            {
                item_icon = "UI_jiesuan_wenhao01";

            }
            UGUITool.set_icon(GetImage("img_icon_" + i), item_icon, false);
            SetActive("goods_icon_" + i, true);
            // Each slot gets its plain count and its doubled count now, for example 5 and 10, so
            // the ad crossfade only has to swap which text is visible. A count of 0 leaves both
            // texts blank.
            string item_num_string = item.y == 0 ? string.Empty : item.y.ToString();
            string item_num_string_double = item.y == 0 ? string.Empty : (item.y * 2).ToString();
            SetText("txt_num_" + i, item_num_string);
            SetText("txt_num_down_" + i, item_num_string_double);
        }

        model_go = PlayerModel.GetInstence().SetUIModel(PlayerModel.GetInstence().hero.cfgid,
                GetGameObject("lay_model"), 20f, 180f, 0f, 400f, true, -20f, 0, 8f, 0.05f);
        model_go.PlayAction(SceneObject.Actions.yeah_00, 9999);


        UpdateAdBtn();
        // Starts each slot showing the plain count, which fades and slides in, with the doubled
        // text hidden.
        AdDoubleBackEfx();
    }

    private void AdDoubleBackEfx()
    {
        //播放恢复的动画
        for (int i = 0; i < 2; ++i)
        {
            string item_num_string = "txt_num_" + i;
            string item_num_string_double = "txt_num_down_" + i;
            SetActive(item_num_string_double, false);
            SetActive(item_num_string, true);
            AnimSystem.UguiAlpha(GetGameObject(item_num_string), 0f, 1f, 0.3f, 0.4f, InterpType.Default, true);
            AnimSystem.UguiMove(GetGameObject(item_num_string), Vector3.down * 10f, Vector3.zero, 0.3f, 0.4f, InterpType.Default, false);

        }
    }
    /// <summary>
    /// Plays after a rewarded ad. The plain counts fade out and drift up, the doubled counts fade
    /// in from below, and each icon shrinks from 1.2 scale back to 1.
    /// </summary>
    private void AdDoubleEfx()
    {
        for (int i = 0; i < 2; ++i)
        {
            string item_icon = "img_icon_" + i;

            string item_num_string = "txt_num_" + i;
            string item_num_string_double = "txt_num_down_" + i;
            // The doubled texts are made active first, because DoWin left them hidden.
            SetActive(item_num_string_double, true);

            AnimSystem.UguiAlpha(GetGameObject(item_num_string), 1f, 0f, 0.3f, 0.4f, InterpType.Default, true);
            AnimSystem.UguiMove(GetGameObject(item_num_string), Vector3.zero, Vector3.up * 10f, 0.3f, 0.4f, InterpType.Default, false);
            AnimSystem.UguiAlpha(GetGameObject(item_num_string_double), 0f, 1f, 0.3f, 0.4f, InterpType.Default, true);
            AnimSystem.UguiMove(GetGameObject(item_num_string_double), Vector3.down * 10f, Vector3.zero, 0.3f, 0.4f, InterpType.Default, false);
            AnimSystem.Scale(GetGameObject(item_icon), Vector3.one * 1.2f, Vector3.one, 0.3f, InterpType.Default, false, RepeatType.Once, -1, 0.3f);
        }
    }

    void UpdateAdBtn()
    {
        bool can = AD.GetInstence().ADCanPlay(adid) &&!isclick;
        SetActive("btn_bouns", can);
        SetActive("btn_gray_bouns", !can);
    }

    private void Btn_bouns(InputUIOnClickEvent inputEvent)
    {
        bool can = AD.GetInstence().ADCanPlay(adid);
        if (can)
        {
            isclick = true;
            // The callback refreshes the button, which is now gray because isclick is set, plays
            // the doubling effect, and calls ADDoubleAward.
            AD.GetInstence().TryAdPlay(adid, () =>
            {
                UpdateAdBtn();
                AdDoubleEfx();
                Game.GetInstence().ADDoubleAward();
            });
        }

    }


    private void Btn_again(InputUIOnClickEvent inputEvent)
    {
        // Sets this static flag so MainMenuStatus can tell a replay from a plain return;
        // Btn_continue and Return skip it.
        MainMenuStatus.iscom4agin = true;
        ApplicationStatusManager.EnterStatus<MainMenuStatus>();
    }

    private void Btn_continue(InputUIOnClickEvent inputEvent)
    {
        ApplicationStatusManager.EnterStatus<MainMenuStatus>();
    }

    private void Return(InputUIOnClickEvent inputEvent)
    {
        ApplicationStatusManager.EnterStatus<MainMenuStatus>();
    }
}
