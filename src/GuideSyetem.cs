/*
 * Tutorial rules built on GuideSystemBase, read from the current step's data fields. The start
 * check allows a step once an optional cleared-stage requirement is met. The display hook sets the
 * mask, finger pointer, level highlight and map arrow. A step counts as done when the player
 * reaches a map position, a monster count matches, or a stage is cleared. The shared click_lock
 * flag, set by these hooks, decides what GuideClickFilter lets through.
 */
using UnityEngine;
using FrameWork.GuideSystem;

public class GuideSyetem : GuideSystemBase
{
    private static GuideSyetem s_instance;
    /// <summary>
    /// Creates and initialises the singleton on first read; the setter can replace or reset it.
    /// </summary>
    public static GuideSyetem Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new GuideSyetem();
                s_instance.Init();
            }
            return s_instance;
        }
        set
        {
            s_instance = value;
        }
    }


    private string[] xys;
    //核心的判断-------------
    protected override bool GuideNextCondition()
    {
        // Completion is checked only while the step's window is open. Otherwise it unlocks clicks
        // and hides the mask.
        if (UIManager.GetUI(m_currentGuideData.GetString(c_GuideWindowNameKey)) != null)
        {
            click_lock = true;

            // Only the first present field among GotoXY, MonsterNum and Level is tested, in that
            // order.
            if (m_currentGuideData.GetString("GotoXY") != null)
            {
                xys = m_currentGuideData.GetString("GotoXY").Split(',');
                // The saved position is compared as text, so GotoXY "3,5" matches when x and y
                // print as 3 and 5.
                if (Game.GetInstence().save_player_pos.x.ToString() == xys[0] && Game.GetInstence().save_player_pos.y.ToString() == xys[1])
                {
                    return true;
                }
            }
            else if (m_currentGuideData.GetString("MonsterNum") != null)
            {
                if (Game.GetInstence().Check_Monster_key.Count == m_currentGuideData.GetInt("MonsterNum"))
                {
                    return true;
                }
            }
            else if (m_currentGuideData.GetString("Level") != null)
            {
                if (PlayerModel.GetInstence().hero.clear_stage >= m_currentGuideData.GetInt("Level"))
                {
                    return true;
                }
            }
        }
        else
        {
            click_lock = false;
            UIManager.GetUI<GuideWindow>().ShowMask(false);
            return false;
        }
        return false;
    }
    //做图片的处理
    protected override void GuideBehaveByUI(UIWindowBase ui)
    {
        base.GuideBehaveByUI(ui);
        UIManager.GetUI<GuideWindow>().ShowMask(m_currentGuideData.GetBool("ShowMask"));
        if (m_currentGuideData.GetString("GetLevel") != null)
        {
            // For GetLevel steps, the level item with that number in NewLevelWindow is put into
            // guide mode and also used as the finger target.
            UIManager.GetUI<NewLevelWindow>().SetGuideMode(UIManager.GetUI<NewLevelWindow>().GetLvItem(m_currentGuideData.GetInt("GetLevel")), 1);
        }
        click_lock = true;
        if (m_currentGuideData.GetBool("IsShowFinger"))
        {
            m_guideWindowBase.GetGameObject("finger").SetActive(true);
            if (m_currentGuideData.GetString("GetLevel") != null)
            {
                m_guideWindowBase.ShowGuideUI(m_guideWindowBase.GetRectTransform("finger"), UIManager.GetUI<NewLevelWindow>().GetLvItem(m_currentGuideData.GetInt("GetLevel")), m_currentGuideData.GetVector3("fingerOffsetPos"), true);
            }
            else if (m_currentGuideData.GetString(GuideSystemBase.c_GuideObjectNameKey) != null)
                m_guideWindowBase.ShowGuideUIByObject("finger", ui, m_currentGuideData.GetString(GuideSystemBase.c_GuideObjectNameKey), m_currentGuideData.GetVector3("fingerOffsetPos"), true);
            else
                m_guideWindowBase.ShowGuideUIByItem("finger", ui, m_currentGuideData.GetString(GuideSystemBase.c_GuideItemNameKey), m_currentGuideData.GetVector3("fingerOffsetPos"), true);
        }
        else
        {
            m_guideWindowBase.GetGameObject("finger").SetActive(false);
        }
    }

    //开始做引导的条件，有些引导需要检测关卡数
    protected override bool GuideStartCondition(SingleData data)
    {
        var b = base.GuideStartCondition(data);
        if (b)
        {
            // A step with Before_level needs clear_stage at least that value; for example,
            // Before_level 4 starts once stage 4 is cleared.
            if (data.GetString("Before_level") != null)
            {
                if (PlayerModel.GetInstence().hero.clear_stage >= data.GetInt("Before_level"))
                {
                    return true;
                }
                else return false;
            }
            else return true;
        }
        return false;
    }

    //引导执行时特殊的判断-（箭头显示，是否为点击引导）-----------------
    protected override void GuideBehave()
    {
        base.GuideBehave();
        // The click object is shown only when the step's window is the guide window itself.
        if (m_currentGuideData.GetString(GuideSystemBase.c_GuideWindowNameKey) != GuideSystemBase.c_guideWindowName)
        {
            m_guideWindowBase.GetGameObject("click").SetActive(false);
        }
        else
        {
            m_guideWindowBase.GetGameObject("click").SetActive(true);
        }
        if (m_currentGuideData.GetString("GotoXY") != null)
        {
            xys = m_currentGuideData.GetString("GotoXY").Split(',');
            // GotoXY is parsed as integers here to place the map arrow, which OnEndGuide removes.
            Game.GetInstence().add_guide_eff_arrow(int.Parse(xys[0]), int.Parse(xys[1]));
        }
        // Clicks are filtered exactly when the mask is shown.
        click_lock = m_currentGuideData.GetBool("ShowMask");
        UIManager.GetUI<GuideWindow>().ShowMask(m_currentGuideData.GetBool("ShowMask"));
    }

    protected override void OnEndGuide()
    {
        base.OnEndGuide();
        if (m_currentGuideData.GetString("GotoXY") != null)
        {
            Game.GetInstence().del_guide_eff_arrow();
        }
    }

    bool click_lock = false;
    protected override bool GuideClickFilter(InputUIOnClickEvent e)
    {
        if (click_lock)
        {
            if(m_currentGuideData.GetString("ClickToNextName")!=null)
            {
                //判断对应的按键事件的点对不对
                if(m_currentGuideData.GetString("ClickToNextName") == e.EventKey.Substring(e.EventKey.IndexOf(".") + 1, e.EventKey.Length - e.EventKey.IndexOf(".") - 1))
                {
                    return true;
                }
                return false;
            }
            //如果引导没有关于下一步的点击限制

            return true; 
        }
        // With click_lock off, every click returns false.
        return false;
    }
}
