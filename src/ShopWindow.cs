/*
 * Builds a tabbed shop. OnOpen creates a currency bar with its add buttons hidden, then one tab
 * button per comma-separated entry in the "page" field of shop row "0", and then shows the tab in
 * the static defindx, or tab 0. ShowIdex rebuilds the grid for a tab: it destroys the previous
 * item views, sets the layout for that tab, keeps the shop rows whose page equals the tab, sorts
 * them by id and creates one view per row, stored in ouils by shop id. A buy click runs Btn_shop,
 * which checks the daily limit and then either plays an ad or calls PlayerModel.Buy with three
 * callbacks.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class ShopWindow : UIWindowBase
{

    /// <summary>
    /// Tab buttons in creation order, so a button's list index equals the tab number passed to
    /// ShowIdex.
    /// </summary>
    List<UIBase> lsidex;
    /// <summary>
    /// Tab currently shown; -1 means none, so the next ShowIdex call always rebuilds.
    /// </summary>
    public int curridx = -1;

    GridLayoutGroup gl;
    ScrollRect sr;

    /// <summary>
    /// Views of the current tab keyed by shop id; Dictionary.Add throws if two rows of one tab
    /// share an id.
    /// </summary>
    Dictionary<string, UIBase> ouils = new Dictionary<string, UIBase>();

    /// <summary>
    /// Fields shared across ShowShopBox calls, so a corner text set for one big item stays in place
    /// for the items built after it.
    /// </summary>
    string itemtxt1 = string.Empty;
    string itemtxt2 = string.Empty;
    string itemtxt3 = string.Empty;


    ShopBar shopbar;
    public override void OnClose()
    {
        // Clearing the static tab makes a later open with no preset start on tab 0.
        defindx = -1;
        curridx = -1;
        RemoveAllListener();
        CleanItem();
        lsidex = null;
        shopbar.showshopaddbtn = true;
        // Drops the property-change subscription that the bar's Init registered.
        shopbar.Close();
        shopbar = null;
    }

    public override void OnOpen()
    {
        // showshopaddbtn is cleared before Init, so inside the shop the bar's "+" buttons are
        // neither wired nor shown.
        shopbar = CreateItem("lay_top", "lay_top") as ShopBar;
        shopbar.showshopaddbtn = false;
        shopbar.Init();
        Game.GetInstence().UIAnimMain(gameObject);
        AddOnClickListener("btn_return", Btn_return);
        gl = GetGameObject("content").GetComponent<GridLayoutGroup>();
        sr = GetScrollRect("sr_msk");
        // Row "0" holds the tab list; for example, a page value of "0,1,2" gives max 3, so three
        // buttons labelled Shop_1 to Shop_3.
        SingleData op1 = PlayerModel.GetInstence().ShopData().GetLineFromKey("0");
        string stridx = op1.GetString("page");
        string[] lsstridx = stridx.Split(',');
        int max = lsstridx.Length;
        lsidex = new List<UIBase>();
        for (int i = 0; i < max; i++)
        {
            UIBase item = CreateItem("btn_shop_idx", "lay_ani_btns");
            item.SetPosition("btn_shop_idx", 0f, 0f);
            item.SetScale("btn_shop_idx", 1.0f, 1.0f, 1.0f);
            item.RemoveAllListener();
            // The loop index is the click parameter, which Btn_indx parses back into the tab
            // number.
            item.AddOnClickListener("btn_shop_idx", Btn_indx, i.ToString());
            item.SetText("txt_idx", CfgData.GetLanString("Shop_" + (i + 1)));
            int idx = i + 1;
            // Staggered entry: button i fades in over 0.1*(i+1) s while sliding down from 60*(i+1)
            // units, so the third button takes 0.3 s and starts 180 units up.
            AnimSystem.UguiAlpha(item.GetGameObject("lay_ani"),0f,1f, 0.1f * idx);
            AnimSystem.UguiMove(item.GetGameObject("lay_ani"), Vector3.up * 60f * idx, Vector3.zero, 0.1f * idx);
            lsidex.Add(item);
        }
        // ShopBar's add buttons set defindx before opening; -1 means no preset, so tab 0 opens.
        if (defindx != -1)
        {
            ShowIdex(defindx);
        }
        else
        {
            ShowIdex();
        }
    }

    #region event
    void Btn_return(InputUIOnClickEvent inputEvent)
    {

        ApplicationStatusManager.GetStatus<MainMenuStatus>().CloseShopWindow();
    }
    void Btn_indx(InputUIOnClickEvent e)
    {
        // m_pram carries the index string given when the tab button was created.
        int id = int.Parse(e.m_pram);
        ShowIdex(id);
    }
    #endregion
    #region update
    /// <summary>
    /// Destroys every view of the current tab and starts an empty dictionary for the next one.
    /// </summary>
    void RemoveItem()
    {
        foreach (KeyValuePair<string ,UIBase> item in ouils)
        {
            DestroyItem(item.Value);
        }
        ouils = new Dictionary<string, UIBase>();
    }
    //显示的index//刷新标志
    void ShowIdex(int idx = 0, bool foceupdate = false)
    {
        // A click on the tab already shown does nothing unless foceupdate forces a rebuild.
        if (curridx == idx && !foceupdate)
        {
            return;
        }
        curridx = idx;
        // Scrolls to the top before the content is replaced.
        sr.normalizedPosition = Vector3.up;
        RemoveItem();
        // Tab 0 uses tall big cells, tab 1 uses smaller cells with negative horizontal spacing,
        // and every other tab shares one size.
        if (idx == 0)
        {
            gl.padding = new RectOffset(0, 0, -120, 100);
            gl.cellSize = new Vector3(511, 680f);
            gl.spacing = new Vector2(1f, 100f);
        }
        else if (idx == 1)
        {
            gl.padding = new RectOffset(45, 0, -56, 100);
            gl.cellSize = new Vector3(406, 448f);
            gl.spacing = new Vector2(-11f, 29f);
        }
        else
        {
            gl.padding = new RectOffset(0, 0, 0, 100);
            gl.cellSize = new Vector3(511, 370f);
            gl.spacing = new Vector2(1f, 100f);
        }

        int max = lsidex.Count;
        for (int i = 0; i < max; i++)
        {
            UIBase item = lsidex[i];
            // Only the button whose index equals the shown tab shows its pressed image.
            item.SetActive("img_btn_idx_down", idx == i);
        }
        List<SingleData> ls =  PlayerModel.GetInstence().GetShopFilter(delegate(int page)
        {
            return page == idx;
        }, "page");

        // Sorts in ascending numeric id order, so ids 12, 3, 7 come out as 3, 7, 12 rather than in
        // string order.
        ls.Sort(delegate(SingleData a, SingleData b) {
            int ida = a.GetInt("id");
            int idb = b.GetInt("id");

            if (ida > idb)
            {
                return 1;
            }
            else if (ida ==idb)
            {
                return 0;
            }
            return -1;
        });
        max = ls.Count;
        for (int i = 0; i < max; i++)
        {
            SingleData shopsd = ls[i];
            // Both lookups use the item table; the pay row supplies the icon of the currency shown
            // on the buy button.
            SingleData itemsd = PlayerModel.GetInstence().ItemData().GetLineFromKey(shopsd.GetString("item_id"));
            SingleData paysd = PlayerModel.GetInstence().ItemData().GetLineFromKey(shopsd.GetString("pay"));

            // Tab 0 uses item_shop_big, tab 1 uses item_shop_pops (the second if overrides the
            // first) and any other tab uses item_shop_sm.
            string itemidx = "item_shop_big";
            if (idx != 0)
            {
                itemidx = "item_shop_sm";
            }
            if (idx == 1)
            {
                itemidx = "item_shop_pops";
            }
            UIBase item = CreateItem(itemidx, "content");
            
            item.SetPosition(itemidx, 0f, 0f);
            item.SetScale(itemidx, 1f, 1f, 1f);
            item.RemoveAllListener();
            if (idx == 0)
            {
                string name = CfgData.GetLanString(itemsd.GetString("language_name"));
                item.SetText("txt_title",name);
                string icon = itemsd.GetString("icon");
                UGUITool.set_icon(item.GetImage("img_shop_icon"), icon);
                ShowShopBox(itemsd,item);

            }
            else
            {

                // Items that are not big show their quantity, for example an item_num of 50 as
                // "X50".
                int num = shopsd.GetInt("item_num");
                item.SetText("txt_own_num", "X"+num.ToString());
                string icon = itemsd.GetString("icon");
                UGUITool.set_icon(item.GetImage("img_shop_icon"), icon);
            }
            string costnum = shopsd.GetString("cost");
            // A cost of exactly "0" is shown as Free; any other text is shown unchanged.
            costnum = costnum == "0" ? "Free" : costnum;
            item.SetText("txt_btn_shop", costnum);//价格
            // The shop id is the click parameter, so Btn_shop can reload the row.
            item.AddOnClickListener("btn_shop", Btn_shop, shopsd.GetString("id"));

            string pay = paysd.GetString("icon");
            UGUITool.set_icon(item.GetImage("img_shop_own_icon"), pay,false);
            if (idx != 0)
            {
                int limitnum = shopsd.GetInt("limitnum");
                // A limitnum of -1 hides the badge; its text is still formatted with the number.
                item.SetActive("img_head",!(limitnum == -1));
                item.SetText("txt_head",string.Format(CfgData.GetLanString("Shop_6"),limitnum));
            }
            ouils.Add(shopsd.GetString("id"),item);
            // A forced rebuild shows the items with no entry animation.
            if (foceupdate)
            {
                continue;
            }
            else {
                // Only the first eight items animate: item i fades in over 0.1*(i+1) s and slides
                // from 80*(i+1) units to the right in 0.06*(i+1) s, so the eighth starts 640 units
                // away and takes 0.48 s.
                if (i < 8)
                {
                    int orderidx = i + 1;
                    AnimSystem.UguiAlpha(item.GetGameObject("lay_ani"), 0f, 1f, 0.1f * orderidx);
                    AnimSystem.UguiMove(item.GetGameObject("lay_ani"), Vector3.right * 80f * orderidx, Vector3.zero, 0.06f * orderidx);
                }
            }
        }

    }
    #endregion
    /// <summary>
    /// Three fixed "ID" values each choose which corner labels are visible and which shared text
    /// fields get new values; any other id leaves the visibility and the fields as they are.
    /// </summary>
    void ShowShopBox(SingleData itemsd, UIBase item)
    {
        string itemid=  itemsd.GetString("ID");

        if (itemid == "3402")
        {
            itemtxt1 = CfgData.GetLanString("Shop_7");
            itemtxt2 = CfgData.GetLanString("Shop_8").Replace("\\n", "\n");
            item.GetGameObject("txt_corner1").SetActive(true);
            item.GetGameObject("txt_corner2").SetActive(true);
            item.GetGameObject("txt_corner3").SetActive(false);
        }
        else if (itemid == "3400")
        {
            itemtxt1 = CfgData.GetLanString("Shop_9");
            item.GetGameObject("txt_corner1").SetActive(true);
            item.GetGameObject("txt_corner2").SetActive(false);
            item.GetGameObject("txt_corner3").SetActive(false);
        }
        else if (itemid == "3401")
        {
            itemtxt3 = CfgData.GetLanString("Shop_10");
            item.GetGameObject("txt_corner1").SetActive(false);
            item.GetGameObject("txt_corner2").SetActive(false);
            item.GetGameObject("txt_corner3").SetActive(true);
        }
        // All three labels are written on every call, hidden ones included, from the shared
        // fields.
        item.SetText("txt_corner1", itemtxt1);
        item.SetText("txt_corner2", itemtxt2);
        item.SetText("txt_corner3", itemtxt3);

    }

    #region 购买相关的 点击成功时的 三个功能
    /// <summary>
    /// Static so that ShopBar can choose the tab before the window exists; OnOpen reads it and
    /// OnClose resets it.
    /// </summary>
    public static int defindx = -1;
    void Btn_shop(InputUIOnClickEvent e)
    {
        string id = e.m_pram;
        SingleData shopsd =  PlayerModel.GetInstence().ShopData().GetLineFromKey(id);
        //限购逻辑

        int limitnum = shopsd.GetInt("limitnum");
        // Daily limit: with a limitnum of 3 and 3 buys recorded today, the click stops with a
        // message; a limitnum of -1 skips the check.
        int buynum = ShopModel.GetBuyItemCountFromDay(id);
        if (limitnum != -1 && buynum >= limitnum)
        {
            AlterManager.GetInstence().Alter(CfgData.GetLanString("8"));
            return;
        }
        string[] itemids;
        string[] itemnums;
        // The rewards are fetched before buying so the success delegate can display them.
        PlayerModel.GetInstence().GetAwardListNum(PlayerModel.DataType.shop, id, out itemids, out itemnums);


        string mt =  shopsd.GetString("pay");
        // The pay text must name a MoneyType member; Enum.Parse throws on any other text.
        PlayerModel.MoneyType types = (PlayerModel.MoneyType)Enum.Parse(typeof(PlayerModel.MoneyType), mt);
        // The ad branch only starts the ad; it records no purchase count and shows no rewards
        // here.
        if (types == PlayerModel.MoneyType.Ad)
        {
            Debug.Log(string.Format("===click Ad"));
            bool canplay = AD.GetInstence().ADCanPlay(shopsd.GetInt("ad"));
            if (canplay == false)
            {
                AD.CanPlayInfo info = AD.GetInstence().ADCanPlayInfo(shopsd.GetInt("ad"));
                // When the ad can't play, a count limit puts info.Count into [time] and a time
                // limit passes info.Time to the alert; either way the click ends.
                if (info != null)
                {
                    if (info.ADCanNotPlayType == AD.ADCanNotPlayType.Count)
                    {
                        AlterManager.GetInstence().Alter(CfgData.GetLanString("9").Replace("[time]", info.Count.ToString()));
                    }
                    else if (info.ADCanNotPlayType == AD.ADCanNotPlayType.Time)
                    {
                        AlterManager.GetInstence().Alter(CfgData.GetLanString("9"), 0f, null, info.Time);
                    }
                }
                return;
            }
            AD.GetInstence().TryAdPlay(shopsd.GetInt("ad"));
        }
        else
        {
            // The three delegates, in order, record the buy and show rewards, show a shortage
            // message, and start an in-app purchase for the shop id.
            PlayerModel.GetInstence().Buy(id, delegate (string _shopid, PlayerModel.MoneyType _mt)
            {
                // Counts this buy toward the daily limit checked above.
                ShopModel.SetBuyItemCountFromDay(_shopid);
                AlterManager.GetInstence().GoodsAlter(itemids, itemnums);
                int dx = int.Parse(id);
                // Shop ids below 4 also open their item through BoxOpenSilent.
                if (dx < 4)
                {
                    SingleData sd = PlayerModel.GetInstence().ShopData().GetLineFromKey(id);
                    Game.GetInstence().BoxOpenSilent(sd.GetString("item_id"));
                }
            },
            delegate (string _shopid, PlayerModel.MoneyType _mt)
            {
                //gem 不足
                PlayerModel.MoneyTips tips = (PlayerModel.MoneyTips)Enum.Parse(typeof(PlayerModel.MoneyTips),_mt.ToString()) ;
                // The money type's name must also exist in MoneyTips; that member's integer value
                // is the language key of the message.
                AlterManager.GetInstence().Alter(CfgData.GetLanString(((int)tips).ToString()));
            },
            delegate (string _shopid, PlayerModel.MoneyType _mt)
            {
                Debug.Log(string.Format("==>Btn_Buy Cash:{0}", _shopid));
                IOSPurchasing.GetInstence().Pay(_shopid);
            }, null);
        }
    }
    #endregion
}
