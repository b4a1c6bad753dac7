/*
 * Seven-day sign-in calendar, shown one page of seven rows at a time; the page and today's slot
 * come from the player's sign-day count. UpdateItems redraws every slot's claimed marks, claim
 * button, highlight effect and backgrounds. Btn_Sign records the sign-in, redraws, and shows the
 * award popup for the claimed row. The top ShopBar is created on open and closed on close.
 */
using System.Collections.Generic;
using UnityEngine;

public class DailyRewardWindow : UIWindowBase
{
    private ShopBar shopbar;

    /// <summary>
    /// Index in daylist of the first row on the current page; always a multiple of seven.
    /// </summary>
    private int nowpage;
    /// <summary>
    /// Slot 0 to 6 within the page that is due today.
    /// </summary>
    private int signindex;

    private List<SingleData> daylist;


    /// <summary>
    /// Highlight effect on the claimable slot. At most one exists, and it is returned to the pool
    /// before every redraw.
    /// </summary>
    private GameObject signefx;



    public override void OnClose()
    {
        shopbar.Close();
        shopbar = null;

    }

    public override void OnOpen()
    {
        Game.GetInstence().UIAnimMain(gameObject);

        AddOnClickListener("btn_return", new InputEventHandle<InputUIOnClickEvent>(Return), null);
        AddOnClickListener("btn_get", new InputEventHandle<InputUIOnClickEvent>(Btn_Sign), "-1");
        AddOnClickListener("btn_double", new InputEventHandle<InputUIOnClickEvent>(Btn_Sign), "-2");

        SetContent();

        shopbar = CreateItem("lay_top", "lay_top")as ShopBar;
        shopbar.Init();
    }

    

    private void SetContent() {
        daylist = PlayerModel.GetInstence().GetSingleFilter((id) => {
            return true;
        }, "id");
        UpdateItems(true);

    }

    private void UpdateItems(bool isinit = false) {

        int signday = PlayerModel.GetInstence().GetSignDay();
        bool cansign = PlayerModel.GetInstence().GetCanSign();

        // Example: signday 9 gives nowpage 7 and signindex 2, so rows 7 to 13 are shown, slots 0
        // and 1 are marked claimed, and slot 2 is claimable when cansign is true. daylist needs at
        // least nowpage plus 7 rows.
        nowpage = (signday / 7) * 7;
        signindex = signday % 7;

        if (signefx!=null) {
            GameObjectManager.DestroyGameObjectByPool(signefx);
            signefx = null;
        }

        for (int i = 0; i < 7; i++) {

            string item_str = string.Format("item_0{0}", i);
            string bg_str = string.Format("img_bg_day_0{0}", i);
            string img_str = string.Format("img_icon_day_0{0}", i);
            string day_str = string.Format("txt_day_0{0}", i);
            string name_str = string.Format("txt_name_day_0{0}", i);
            string btn_str = string.Format("btn_day_0{0}", i);

            string black_str = string.Format("img_black_day_0{0}", i);
            string hock_str = string.Format("img_hock_day_0{0}", i);
            

            SingleData data = daylist[nowpage + i];

            int listday = data.GetInt("id");
            string itemid = data.GetString("item_id");

            if (isinit) {
                SetText(day_str, "Day"+(i+1).ToString() );
            }
            
            // A slot counts as claimed when it lies before today's slot on the current page.
            bool isget = signindex>i&&listday>=nowpage;
            bool cansignday = listday >= nowpage && signindex==i&&cansign;
            SetButtonInteractable("btn_get", cansign);
            SetButtonInteractable("btn_double", cansign);

            SetActive(black_str, isget);
            SetActive(hock_str, isget);
            SetActive(btn_str, cansignday);

            if (cansignday) {
                signefx = GameObjectManager.CreateGameObjectByPool("EFX_ui_day", GetGameObject(item_str));

                signefx.transform.localPosition = Vector3.zero;
                signefx.transform.localScale = Vector3.one;

               
            }

            // Picks the background sprite: one for unclaimed slots and one for claimed or
            // claimable slots, with the seventh slot using its own pair.
            string bg_sic = "UI_jiangli_di";
            if (isget || cansignday)
                bg_sic = "UI_jiangli_di01";
            if (i == 6)
                bg_sic = "UI_jiangli_di03";
            if (isget || cansignday)
                if (i==6)
                    bg_sic = "UI_jiangli_di02";

            //设置item图片名字和数量


            SingleData itemdata = PlayerModel.GetInstence().ItemData().GetLineFromKey(itemid);

            SetText(name_str, data.GetString("item_num"));
            UGUITool.set_icon(GetImage(img_str), itemdata.GetString("icon") ,i==6);
            UGUITool.set_icon(GetImage(bg_str), bg_sic,true);
            
            

        }

    }

    private void Btn_Sign(InputUIOnClickEvent e) {


        bool cansign = PlayerModel.GetInstence().GetCanSign();

        // If signing is no longer allowed, only redraws so the buttons reflect that.
        if (!cansign) {
            UpdateItems();
            return;
        } 

        // Both buttons pass a negative parameter, so the claimed row is always today's slot; a
        // non-negative value would select that slot on the page.
        int pram = int.Parse(e.m_pram);
        if (pram < 0) {
            pram = signindex;
        }
            
        // The row is read before SetSign and UpdateItems, because UpdateItems recomputes nowpage
        // and signindex from GetSignDay.
        SingleData data = daylist[nowpage + pram];

        PlayerModel.GetInstence().SetSign();

        UpdateItems();

        string[] items;
        string[] nums;

        PlayerModel.GetInstence().GetAwardListNum(PlayerModel.DataType.sign, data.GetString("id"),out items,out nums);

        AlterManager.GetInstence().AwardAlter(items,nums);

    }

    private void Return(InputUIOnClickEvent inputEvent)
    {
        ApplicationStatusManager.GetStatus<MainMenuStatus>().CloseDailyRewardWindow();
    }
}
