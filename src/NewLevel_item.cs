/*
 * One page of level buttons. SetContent(idx) rebuilds it. It records the page size and each
 * button's anchored position, which NewLevelWindow uses for scrolling, and resets every widget.
 * Then, for levels idx*8+1 to idx*8+8, it shows the numbers, a lock beyond the highest unlocked
 * level, and stars plus click handlers for unlocked levels. Clicks are forwarded as global
 * levelclick or videoclick events carrying the level number string. The last cleared level gets a
 * star animation, and the next playable level gets a pooled arrow effect after a delay.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using BW_Event;

public class NewLevel_item : UIBase
{
    /// <summary>
    /// Read from RectTransform.sizeDelta in SetContent. The window sums these sizes to compute
    /// scroll offsets.
    /// </summary>
    public Vector2 Size = Vector2.one;
    /// <summary>
    /// Keyed by button index 0 to 7, and recreated on every SetContent call.
    /// </summary>
    public Dictionary<int, Vector2> all_item_pos;

    private int pagenum = 8;
    /// <summary>
    /// Pooled arrow effect on the next playable button. It is returned to the pool at the start of
    /// the next SetContent.
    /// </summary>
    private GameObject openeff;
    public void SetContent(int idx)
    {

        if(openeff !=null)
        {
            GameObjectManager.DestroyGameObjectByPool(openeff);
        }
        openeff = null;
        
        RectTransform rt = transform.GetComponent<RectTransform>();
        Size = rt.sizeDelta;

        // Removes the previously created items and listeners so repeated SetContent calls do not
        // stack handlers.
        CleanItem(false);

        RemoveAllListener();

        all_item_pos = new Dictionary<int,  Vector2>();

        int allnum = LevelInfo.GetAllMapNum();


        //设置当前 等级锁住位置

        int curr_lv = PlayerModel.GetInstence().GetClearStage();

        int cont = curr_lv + 1;

        // Capped at allnum, the same rule NewLevelWindow uses.
        cont = cont > allnum?allnum:cont;

        for (int i = 0; i != pagenum; i++)
        {
            //item控件            
            string item_go_name = string.Format("btn_item_0{0}",i);
            string img_bg = string.Format("img_bg_0{0}", i);
            string txt_lv_num = string.Format("txt_lv_num_0{0}", i);
            string img_lock = string.Format("img_lock_0{0}", i);
            string[] star_name = new string[3]  {
                string.Format("img_star_00_0{0}", i),
                 string.Format("img_star_01_0{0}",i),
                 string.Format("img_star_02_0{0}",i)
            };

            string eff_select = string.Format("eff_selecte_0{0}",i);
            string img_video = string.Format("img_video_0{0}", i);

            all_item_pos.Add(i, GetRectTransform(item_go_name).anchoredPosition);

            //初始化各控件
            SetActive(img_bg, false);
            SetActive(txt_lv_num, false);
            SetActive(img_lock, false);

            for (int j = 0; j != star_name.Length; j++)
            {
                SetActive(star_name[j], false);
            }
            SetActive(eff_select, false);
            SetEnabeled(item_go_name, false);

            //显示
            var idxitem = idx * pagenum + i+1;

            int star = PlayerModel.GetInstence().GetStart(idxitem);

            // The video listener is attached even to locked levels, because it comes before the
            // continue.
            if (HaveObject(img_video))
            {
                AddOnClickListener(img_video, Btn_video, idxitem.ToString());
            }

            SetText(txt_lv_num,idxitem.ToString());

            SetActive(img_bg, true);
            SetActive(txt_lv_num, true);
            // The lock shows for every level above cont, including numbers past the map count.
            SetActive(img_lock,idxitem > cont);

            // Locked or nonexistent levels keep their stars hidden and their button disabled.
            if (idxitem > allnum || idxitem > cont)
            {
                continue;
            }

            for (var j = 0;j < star_name.Length;j ++)
            {
                // A star count of 2 shows stars 0 and 1.
                SetActive(star_name[j], star > j);
            }

            SetEnabeled(item_go_name, true);

            AddOnClickListener(item_go_name, Btn_lv, idxitem.ToString());


            //动画
            
            if(  curr_lv == idxitem)
            {
                // 星星淡入
                AnimSystem.UguiAlpha(GetGameObject(star_name[0]), 0, 1, 0.3f, 0f);
                AnimSystem.UguiAlpha(GetGameObject(star_name[1]), 0, 1, 0.3f, 0.3f);
                AnimSystem.UguiAlpha(GetGameObject(star_name[2]), 0, 1, 0.3f, 0.6f);                

                // Offsets each shrink call by 0.2 from the matching grow call, which is also
                // staggered by 0.3.
                float mvstarts = 0.2f;

                //星星变大
                AnimSystem.Scale(GetGameObject(star_name[0]), new Vector3(1,1,1), new Vector3(2, 2, 2), 0.5f, InterpType.InOutBack, false, RepeatType.Once, -1, 0,null,null);
                AnimSystem.Scale(GetGameObject(star_name[1]), new Vector3(1, 1, 1), new Vector3(2, 2, 2), 0.5f, InterpType.InOutBack, false, RepeatType.Once, -1, 0.3f, null, null);
                AnimSystem.Scale(GetGameObject(star_name[2]), new Vector3(1, 1, 1), new Vector3(2, 2, 2), 0.5f, InterpType.InOutBack, false, RepeatType.Once, -1, 0.6f, null, null);

                //大变小
                AnimSystem.Scale(GetGameObject(star_name[0]), new Vector3(2, 2, 2), new Vector3(1, 1, 1), 0.5f, InterpType.InOutBack, false, RepeatType.Once, -1, mvstarts,null,null);
                AnimSystem.Scale(GetGameObject(star_name[1]), new Vector3(2, 2, 2), new Vector3(1, 1, 1), 0.5f, InterpType.InOutBack, false, RepeatType.Once, -1, mvstarts + 0.3f, null, null);
                AnimSystem.Scale(GetGameObject(star_name[2]), new Vector3(2, 2, 2), new Vector3(1, 1, 1), 0.5f, InterpType.InOutBack, false, RepeatType.Once, -1, mvstarts + 0.6f, null, null);

                //星星移动
                AnimSystem.Move(GetGameObject(star_name[0]), Vector3.down * 20, new Vector3(-45, 76, 0), 0, 0.5f,true,InterpType.InOutBack);
                AnimSystem.Move(GetGameObject(star_name[1]), Vector3.down * 20, new Vector3(10.5f, 147.82f,0), 0.3f, 0.5f, true,InterpType.InOutBack);
                AnimSystem.Move(GetGameObject(star_name[2]), Vector3.down * 20, new Vector3(63.00003f, 76, 0), 0.6f, 0.5f, true, InterpType.InOutBack);
               


            }
            



            //选关

            if(cont == idxitem)
            {

                openeff = GameObjectManager.CreateGameObjectByPool("EFX_ui_jiantou", GetGameObject(eff_select));
                openeff.transform.localScale = Vector3.one;
                openeff.GetComponent<RectTransform>().localPosition = Vector3.zero;
                openeff.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

                float at = 0.2f;

                // A 1.8 s delay for every level after the first, and 0.2 s for level 1.
                if (idxitem > 1)
                {

                    at = 1.8f;
                }else
                {
                    at = 0.2f;
                }


                Timer.DelayCallBack(at, (a) => 
                {
                    // A later SetContent may have returned openeff to the pool and nulled it
                    // before this timer fires.
                    if (openeff != null)
                    {
                        SetActive(eff_select, true);
                        AnimSystem.UguiAlpha(openeff, 0, 1, 0.2f, 0);
                    }
                });
            }

        }

    }

    void Btn_video(InputUIOnClickEvent e)
    {
        // m_pram is the level string passed when the listener was registered. The window reads it
        // with int.Parse.
        GlobalEvent.DispatchEvent(MainMenuStatus.Event4UI.videoclick, e.m_pram);
    }
    void Btn_lv(InputUIOnClickEvent e)
    {
        GlobalEvent.DispatchEvent(MainMenuStatus.Event4UI.levelclick, e.m_pram);

    }
}
