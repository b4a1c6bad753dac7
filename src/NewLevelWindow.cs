/*
 * Level-select screen made of pages, each a NewLevel_item prefab holding pagenum buttons. OnOpen
 * creates the shop bar, subscribes to level-click, video-click and player events, builds
 * ceil(maps/8) pages, scrolls to the next playable level and refreshes the red points. OnClose
 * removes those subscriptions and destroys the items. Level clicks arrive as global events from
 * the page buttons. Only levels up to cleared+1 open the info window.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using BW_Event;

public class NewLevelWindow : UIWindowBase
{
    /// <summary>
    /// Levels per page. NewLevel_item also uses 8, and GetLvItem and Set_ScrollTo divide by this
    /// value, so the two must agree.
    /// </summary>
    int pagenum = 8;
    List<NewLevel_item> all_items;
    float pagewidth = 1;

    ShopBar shopbar;

    private ScrollRect sr;

    /// <summary>
    /// Guards UpdateRedPoint against player events that arrive after the window has closed.
    /// </summary>
    bool isopen;
    void Update()
    {
    }

    public override void OnClose()
    {
        isopen = false;
        GlobalEvent.RemoveEvent(MainMenuStatus.Event4UI.levelclick, Btn_lv);
        GlobalEvent.RemoveEvent(MainMenuStatus.Event4UI.videoclick, Btn_video);
        GlobalEvent.RemoveEvent(PlayerModel.ModelEvents.Sign, UpdateRedPoint);
        GlobalEvent.RemoveEvent(PlayerModel.ModelEvents.levelup, UpdateRedPoint);

        CleanItem();
        shopbar.Close();
        shopbar = null;
    }

    // Use this for initialization
    public override void OnOpen()
    {
        isopen = true;
        shopbar = CreateItem("lay_top", "lay_top") as ShopBar;
        shopbar.Init();

        InitLanguage();

        GlobalEvent.AddEvent(MainMenuStatus.Event4UI.levelclick, Btn_lv);
        GlobalEvent.AddEvent(MainMenuStatus.Event4UI.videoclick, Btn_video);
        GlobalEvent.AddEvent(PlayerModel.ModelEvents.Sign, UpdateRedPoint);
        GlobalEvent.AddEvent(PlayerModel.ModelEvents.levelup, UpdateRedPoint);
        AddOnClickListener("btn_storage", Btn_storage);
        AddOnClickListener("btn_shop", Btn_shop);
        AddOnClickListener("btn_news", Btn_news);
        AddOnClickListener("btn_ad", Btn_ad);

        int all_item_num = LevelInfo.GetAllMapNum();
        // For example, 20 maps / 8 = 2.5, rounded up to 3 pages. Zero maps creates no pages.
        int page_t = Mathf.CeilToInt((float)all_item_num / (float)pagenum);


        sr = GetScrollRect("rsr_rect");
        all_items = new List<NewLevel_item>();
        string showitemname = string.Empty;

        for (int i = 0; i != page_t; i++)
        {
            // Pages 0 to 6 use prefabs NewLevel_item_00 to _06. Every later page reuses _06.
            if(i > 6)
            {
                showitemname = "NewLevel_item_06";
            }else
            {
                showitemname = string.Format("NewLevel_item_0{0}", i);
            }
            
            NewLevel_item item = CreateItem(showitemname, "rsr_content") as NewLevel_item;
            item.transform.localPosition = Vector3.zero;
            item.Init(i);
            item.SetContent(i);
            all_items.Add(item);

            pagewidth += item.Size.x;

        }
        Set_ScrollTo();
        UpdateRedPoint();

        // The guide starts only when the openguide row's valBool is true.
        if (PlayerModel.GetInstence().SetData().GetLineFromKey("openguide").GetBool("valBool"))
        {
            GuideSyetem.Instance.Start();
        }
    }

    private void InitLanguage()
    {
        GetImage("btn_shop").set_icon("UI_Shop");
        GetImage("btn_storage").set_icon("UI_Storage");
        GetImage("sine_icon").set_icon("UI_Sign");
        GetImage("img_ad").set_icon("UI_Sign");

        SetText("txt_ad_num",CfgData.GetLanString("13"));
    }
    /// <summary>
    /// 取得关卡ui
    /// </summary>
    /// <param name="lv">关卡等级</param>
    /// <returns></returns>
    public GameObject GetLvItem(int lv)
    {
        // Example: lv 10 gives page 1 and idx 1, i.e. "btn_item_01" on the second page. lv must be
        // at least 1 and lie within the built pages, otherwise the name is malformed or all_items
        // throws.
        int page = (lv - 1) / pagenum;
        int idx = (lv - 1) % pagenum;

        NewLevel_item item = all_items[page];


        // The name is "btn_item_0" plus idx, which works only for single-digit indices; pagenum 8
        // guarantees that.
        return item.GetGameObject("btn_item_0" + idx);
    }
    
    List<GameObject> redpoint;
    List<UIBase> uis;
    
    void ClearRedPoint()
    {
        // Returns pooled effects to the pool and destroys the created UI items, then replaces both
        // lists. The ?? handles the first call, when the lists are still null.
        redpoint = redpoint ?? new List<GameObject>();
        int c = redpoint.Count;
        for (int i = 0;i < c;i++ )
        {
            if(redpoint[i] == null)
            {
                continue;
            }else
            {
                GameObjectManager.DestroyGameObjectByPool(redpoint[i]);
                redpoint[i] = null;
            }
        }
        redpoint = new List<GameObject>();

        uis = uis ?? new List<UIBase>();
        c = uis.Count;
        for (int i = 0; i < c; i++)
        {
            if (uis[i] == null)
            {
                continue;
            }
            else
            {
                DestroyItem(uis[i]);
                uis[i] = null;
            }
        }
        uis =new List<UIBase>();
    }

    /// <summary>
    /// Rebuilds from scratch on every call. It adds the sign effect if signing is possible and the
    /// storage label if try_attrup is true, then toggles the ad effects.
    /// </summary>
    void UpdateRedPoint(object[] args=null)
    {
        if(!isopen)
        {
            return;
        }

        ClearRedPoint();
        bool show = PlayerModel.GetInstence().GetCanSign();

        if(show)
        {
            GameObject eff = GameObjectManager.CreateGameObjectByPool("EFX_ui_news", GetGameObject("lay_news_fx"));

            eff.transform.localPosition = Vector3.zero;
            eff.transform.localScale = Vector3.one;
            redpoint.Add(eff);
        }

        bool lvup = PlayerModel.GetInstence().try_attrup();

        if(lvup)
        {
            UIBase item = CreateItem("EFX_ui_head_worlds", "lay_storage_fx");
            item.Init(0);
            item.SetText("txt_ad_num", CfgData.GetLanString("Bag_13"));
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;
            uis.Add(item);
        }

        bool adshow = AD.GetInstence().ADCanSign();
        SetActive("EFX_ui_sign", adshow);
        SetActive("EFX_ui_award", adshow);
        SetActive("img_ad", !adshow);
    }

    void Btn_news(InputUIOnClickEvent inputEvent)
    {
        ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenDailyRewardWindow();
    }

    //引导指向的关卡按钮：保持显示
    public void SetGuideMode(GameObject item, int mode)
    {
        item.SetActive(true);
    }


    void Btn_ad(InputUIOnClickEvent inputEvent)
    {
        ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenAdWindow();
    }
    void Btn_shop(InputUIOnClickEvent inputEvent)
    {
        ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenShopWindow();
    }
    void Btn_storage(InputUIOnClickEvent inputEvent)
    {
        ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenBagWindow();

    }
    void Btn_video(object[] args)
    {
        if(AD.GetInstence().ADCanSign_BORAD())
        {
            AD.GetInstence().ADPLAY_BROAD();
        }
    }

    float locktime;
    void Btn_lv(object[] args)
    {

        // Debounce: a click within 0.5 s of the last accepted click is ignored. locktime starts at
        // 0.
        if(Time.time - locktime <0.5f)
        {
            return;
        }
        locktime = Time.time;

        int lv = int.Parse(args[0].ToString());
        int curr_lv = PlayerModel.GetInstence().GetClearStage();
        int all_item_num = LevelInfo.GetAllMapNum();

        // Highest unlocked level, i.e. cleared+1 capped at the map count. Cleared 5 of 40 gives 6;
        // cleared 40 gives 40.
        int cont = curr_lv + 1;

        if(cont >=all_item_num)
        {
            cont = all_item_num;
        }

        if(lv > cont)
        {
            return;
        }
        // The chosen level is stored in the static GameingStatus.curr_lv before the info window
        // opens.
        GameingStatus.curr_lv = lv;
        ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenLevelInfoWindow();

    }


    /// <summary>
    /// Adds up the sizes of all earlier pages, then the button's anchored position within its own
    /// page. On page 0, indices below 5 add nothing.
    /// </summary>
    Vector2 GetLvPos(int page,int idx = -1)
    {

        Vector2 pos = Vector2.zero;

        for (int i = 0; i != page; i++)
        {            
            pos += all_items[i].Size;
                 
        }

        if(idx !=-1)
        {
            if(page==0 && idx < 5)
            {

            }else
            {
                pos += all_items[page].all_item_pos[idx];
            }
            
        }

        return pos;
    }


    /// <summary>
    /// The target defaults to the highest unlocked level. Levels 1 to 5 leave the scroll position
    /// untouched.
    /// </summary>
    void Set_ScrollTo(int lv = -1)
    {

        int curr_lv = PlayerModel.GetInstence().GetClearStage();

        int all_item_num = LevelInfo.GetAllMapNum();

        int cont = curr_lv + 1;

        if (cont >= all_item_num)
        {
            cont = all_item_num;
        }       
             

        lv = lv == -1 ? cont : lv;

        lv = Mathf.Min(all_item_num, lv);

        // Example: lv 13 gives page 1 and idx 4, so pos = size of page 0 + position of button 4.
        int page = (lv - 1) / pagenum;

        int idx = (lv - 1) % pagenum;

        if(lv <=5)
        {
            return;
        }

        Vector2 pos = GetLvPos(page,idx);

        // The content is shifted left by pos.x. A negative x is clamped to 0.
        pos.x = pos.x < 0 ? 0 : -pos.x;

        SetPosition("rsr_content", pos.x, 0);
    }
}
