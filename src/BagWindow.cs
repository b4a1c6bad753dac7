/*
 * Runs a two-page window. The role page lists each role id from the role table, shows the selected
 * role's stats, sets the fighting role, unlocks locked roles with pieces and spends one upgrade
 * item on six growth attributes. The bag page pages owned, displayable items through a reusing
 * scroll rect and can open box items. OnOpen wires the listeners and the bagclick event, builds
 * the item list and then simulates a click on page 0. ChooseIdx switches layouts and hands off to
 * ChooseLogic, which rebuilds the role icons and picks the current hero through SelectCharactor.
 * The use, buy and upgrade handlers read the selection fields (hls, AllCharactor,
 * curridx_SelectCharactor, select_player_id, up_grade_sd), so they depend on ChooseLogic having
 * run first, and they redraw from PlayerModel after changing its items or levels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Text;
using LitJson;

/// <summary>
/// Window class whose lifecycle hooks are OnOpen and OnClose; every other member is either a
/// listener registered in OnOpen or a helper those listeners call.
/// </summary>
public class BagWindow : UIWindowBase
{
    /// <summary>
    /// Scroll view for the bag page, created from the bag_rsr_item template in OnOpen and disposed
    /// in OnClose.
    /// </summary>
    private ReusingScrollRect rsr;                  //滚动类
    /// <summary>
    /// Public and static, so any reader of this field sees the snapshot from the last OnOpen or
    /// Refresh: only ids whose item table row has display 1 and whose count is above zero.
    /// </summary>
    public static Dictionary<string, int> items = null;	//背包
    /// <summary>
    /// Item ids copied from items in its key order; OnOpen derives the page count from its size and
    /// Show_bag selects its first entry.
    /// </summary>
    private List<string> keys;                      //忽略
    /// <summary>
    /// Model currently shown under lay_model; change_model and OnClose hand it back to PlayerModel
    /// before replacing or dropping it, so at most one model from this window is alive.
    /// </summary>
    private SceneObject model_go;                   //模型

    /// <summary>
    /// Top shop bar; only OnOpen creates it, and OnClose closes and drops it so a reopened window
    /// gets a fresh one.
    /// </summary>
    private ShopBar shopbar;                        //商城栏
    /// <summary>
    /// -1 means no page is chosen, so the ChooseIdx call at the end of OnOpen passes its same-page
    /// check; OnClose sets it back to -1 for the next open.
    /// </summary>
    private int curridx = -1;                       //当前页面坐标
    /// <summary>
    /// Id of the item last shown by BagItemClick; Btn_open passes it to Game.BoxOpen, so the open
    /// button acts on whatever item the detail panel shows.
    /// </summary>
    private string open_box_id = string.Empty;      //打开的箱子ID

    /// <summary>
    /// Icon UI per role, keyed by role id from hls; ChooseLogic destroys and rebuilds all entries
    /// each time the role page logic runs.
    /// </summary>
    private Dictionary<string, UIBase> AllCharactor = new Dictionary<string, UIBase>();     //存放我的人物UI
    /// <summary>
    /// Role ids in role table key order; icon click listeners and curridx_SelectCharactor carry an
    /// index into this list rather than the id itself.
    /// </summary>
    private List<string> hls = new List<string>();                              //存放人物数据
    /// <summary>
    /// Item id that every attribute upgrade in lay_attrup_button costs, and whose icon the upgrade
    /// buttons display.
    /// </summary>
    private string up_grade_id = "3596";       //人物升级用的碎片

    /// <summary>
    /// Created lazily from the IMAGE/GrayColor shader on the first icon ChooseLogic builds, and put
    /// on the icons of locked roles.
    /// </summary>
    private Material gray_material;
    /// <summary>
    /// Default material of the first built icon, kept so an icon unlocked in Btn_attr_buy can drop
    /// the gray material again.
    /// </summary>
    private Material none_material;
    /// <summary>
    /// Index into hls of the selected role; Btn_attr_use and Btn_attr_buy read it to know which
    /// role to act on.
    /// </summary>
    private int curridx_SelectCharactor = -1;   //当前页面选中人物坐标
    private Color SelectColor = new Color(1f, 1f, 1f, 1f);     //选中时人物的颜色
    /// <summary>
    /// SelectCharactor dims every icon with this color before setting the selected one back to
    /// SelectColor.
    /// </summary>
    private Color NotSelectColor = new Color(0.65f, 0.65f, 0.65f, 1f);      //未选中时人物的颜色
    private Color FightColor = new Color(1f, 0.35f, 0.35f, 1f);      //使用中时人物的颜色

    /// <summary>
    /// Role id whose model, stats and growth levels the panels show; SelectCharactor sets it from
    /// hls.
    /// </summary>
    private string select_player_id = "100";    //当前选中角色id
    /// <summary>
    /// Kept as an int but matched against role ids through ToString and filled with int.Parse, so
    /// role ids must be plain integer strings; saved under the key fight_id.
    /// </summary>
    private int fight_id;       //出战角色
    /// <summary>
    /// Item row for up_grade_id, loaded in ChooseLogic; the upgrade panels read its icon, so they
    /// need the role page logic to have run first.
    /// </summary>
    private SingleData up_grade_sd;   //人物升级道具数据
    /// <summary>
    /// Set by SelectCharactor when the selected locked role has enough pieces, and cleared by
    /// Btn_attr_buy as soon as a purchase starts.
    /// </summary>
    private bool can_buy_charactor = false;   //能否购买角色
    /// <summary>
    /// SelectCharactor stores the selected locked role's piece id here; Btn_attr_buy copies it into
    /// a local before its delay so a later selection cannot change what gets deducted.
    /// </summary>
    private string need_piece_id;   //需求碎片id
    /// <summary>
    /// Piece count the selected locked role needs, written in SelectCharactor and copied by
    /// Btn_attr_buy before its delayed deduction.
    /// </summary>
    private int need_piece_num;     //需求碎片数量
    /// <summary>
    /// Attribute key of the last upgrade button pressed, one of the strings registered in OnOpen.
    /// </summary>
    private string up_type;

    /// <summary>
    /// Undoes OnOpen: releases the model, disposes the scroll view, removes the bagclick listener
    /// so BagItemClick stops firing, and resets curridx so the next open redraws page 0.
    /// </summary>
    public override void OnClose()
    {
        PlayerModel.GetInstence().ClearUIModel(model_go);
        model_go = null;
        if (rsr != null)
            rsr.Dispose();

        // Must pair with the AddEvent in OnOpen; without it a closed window would still receive
        // bagclick events.
        GlobalEvent.RemoveEvent(MainMenuStatus.Event4UI.bagclick, BagItemClick);
        curridx = -1;
        CleanItem();

        // shopbar is only assigned in OnOpen, so this path expects OnOpen to have run before
        // OnClose.
        this.shopbar.Close();
        this.shopbar = null;
    }

    public override void OnOpen()
    {
        Game.GetInstence().UIAnimMain(this.gameObject);
        // Registered before any item is shown, because Show_bag reaches BagItemClick only through
        // this event.
        GlobalEvent.AddEvent(MainMenuStatus.Event4UI.bagclick, BagItemClick);

        //多语言
        InitLanguage();


        AddOnClickListener("btn_return", Return);               // 返回

        // The parameter is the page index that ChooseIdx and ChooseLogic parse: "0" is the role
        // page and "1" is the bag page.
        AddOnClickListener("btn_role", ChooseIdx, "0");         // 选择角色页面
        AddOnClickListener("btn_bag", ChooseIdx, "1");          // 选择背包页面


        AddOnClickListener("btn_attr_use", Btn_attr_use, null);      //使用角色
        AddOnClickListener("btn_attr_lvup", Btn_attr_lvup, null);    //角色升级
        AddOnClickListener("btn_attr_buy", Btn_attr_buy, null);      //购买角色
        AddOnClickListener("btn_attr_info", Btn_attr_info, null);    //角色属性

        // Opens the item whose id BagItemClick last stored in open_box_id.
        AddOnClickListener("btn_open", Btn_open, null);     // 打开箱子

        //人物升级按钮
        AddOnClickListener("lay_attrup_button_0", lay_attrup_button, "blood");
        AddOnClickListener("lay_attrup_button_1", lay_attrup_button, "power");
        AddOnClickListener("lay_attrup_button_2", lay_attrup_button, "speed");
        AddOnClickListener("lay_attrup_button_3", lay_attrup_button, "gain_score");
        AddOnClickListener("lay_attrup_button_4", lay_attrup_button, "gain_gold");
        AddOnClickListener("lay_attrup_button_5", lay_attrup_button, "skill_cd");


        //商城栏
        this.shopbar = CreateItem("lay_top", "lay_top") as ShopBar;
        // Init is called right after creation, before anything else uses the bar.
        this.shopbar.Init();

        //长按提示
        AddLongPressListener("player_info_button1", player_info_button);
        AddLongPressListener("player_info_button2", player_info_button);


        // Shows the current hero's model with lay_ani_model hidden; ChooseIdx for page 0 replaces
        // it at the end of OnOpen.
        change_model(false, PlayerModel.GetInstence().hero.cfgid);

        //滚动初始化
        rsr = GetReusingScrollRect("rsr_content");
        // Rows are built from the bag_rsr_item template, and UIEventKey ties their events to this
        // window.
        rsr.Init(UIEventKey, "bag_rsr_item");       //模板创建item

        // The model upgrade effect starts hidden and is only turned on by a completed purchase in
        // Btn_attr_buy.
        GetGameObject("EFX_ui_shengji_model").SetActive(false);         //模型升级

        // Holds one empty dictionary per page of 12 items; only the number of entries is filled in
        // here.
        List<Dictionary<string, object>> ls = new List<Dictionary<string, object>>();
		
		// Keeps an item only if its item row exists with display 1 and its count is positive. For
		// example, a row with display 1 and count 0 is dropped, as is a count of 5 with display 0
		// or with no row at all.
		items = PlayerModel.GetInstence().GetItems((string id, int num) => {
            bool isdisplay = false;

            SingleData sd = PlayerModel.GetInstence().ItemData().GetLineFromKey(id);
            if (sd != null)
            {
                int display = sd.GetInt("display");
                if(display == 1)
                {
                    isdisplay = true;
                }
            }

            // This check comes after the display test, so a non-positive count hides the item even
            // when its row is displayable.
            if (num <= 0)
                isdisplay = false;

            return isdisplay;
        }
        );

        keys = new List<string>(items.Keys);
        // Rounds up to whole pages of 12: 25 ids give 25/12 = 2.08, so 3 pages; 12 ids give
        // exactly 1; no ids give 0 pages.
        int len = Mathf.CeilToInt(keys.Count / 12f);
        for (int i = 0; i < len; i++)
        {
            ls.Add(new Dictionary<string, object>());
        }

        rsr.SetData(ls);

        // Simulated click on the role page; curridx is still -1 here, so ChooseIdx goes through
        // and ChooseLogic builds the role icons and selects the current hero.
        ChooseIdx(new InputUIOnClickEvent { m_pram = "0" });
    }

    //多语言
    private void InitLanguage()
    {
        //属性标题
        SetText("txt_item_title_00", CfgData.GetLanString("Bag_Tip_1"));        //血量
        // The same Bag_Tip_1 to Bag_Tip_5 keys label three groups: the info panel titles here, the
        // upgrade panel titles, and the long-press tip titles below.
        SetText("txt_item_title_01", CfgData.GetLanString("Bag_Tip_2"));        //火力
        SetText("txt_item_title_02", CfgData.GetLanString("Bag_Tip_3"));        //推力
        SetText("txt_item_title_03", CfgData.GetLanString("Bag_Tip_4"));        //得分能力
        SetText("txt_item_title_04", CfgData.GetLanString("Bag_Tip_5"));        //获取金币能力


        //升级属性标题
        SetText("txt_item_title_000", CfgData.GetLanString("Bag_Tip_1"));       //血量
        SetText("txt_item_title_001", CfgData.GetLanString("Bag_Tip_2"));       //火力
        SetText("txt_item_title_002", CfgData.GetLanString("Bag_Tip_3"));       //推力
        SetText("txt_item_title_003", CfgData.GetLanString("Bag_Tip_4"));       //得分能力
        SetText("txt_item_title_004", CfgData.GetLanString("Bag_Tip_5"));       //获取金币能力
        // The sixth upgrade row is the skill cooldown and uses Bag_10, the same key Show_attr puts
        // in front of the cooldown number.
        SetText("txt_item_title_skill_005", CfgData.GetLanString("Bag_10"));     //香菇技能cd属性条


        //升级属性说明详情 角色升级
        SetText("gameob_title00", CfgData.GetLanString("Bag_Tip_1"));       //血量
        SetText("gameob_title01", CfgData.GetLanString("Bag_Tip_2"));       //火力
        SetText("gameob_title02", CfgData.GetLanString("Bag_Tip_3"));       //推力
        SetText("gameob_title03", CfgData.GetLanString("Bag_Tip_4"));       //得分能力
        SetText("gameob_title04", CfgData.GetLanString("Bag_Tip_5"));       //获取金币能力
        // Content labels use even suffixes 00 to 08, one per attribute title above.
        SetText("gameob_content00", CfgData.GetLanString("Bag_Tip_6"));     //增加角色血量
        SetText("gameob_content02", CfgData.GetLanString("Bag_Tip_7"));     //增加角色火力
        SetText("gameob_content04", CfgData.GetLanString("Bag_Tip_8"));     //增加角色推力
        SetText("gameob_content06", CfgData.GetLanString("Bag_Tip_9"));     //增加角色得分
        SetText("gameob_content08", CfgData.GetLanString("Bag_Tip_10"));    //增加角色获取金币


        //购买角色
        SetText("txt_attr_buy", CfgData.GetLanString("Bag_15"));


        //升级属性按钮tips文字
        SetText("txt_arrt_lvup00", CfgData.GetLanString("Bag_12"));       //升级
        SetText("txt_arrt_lvup01", CfgData.GetLanString("Bag_14"));

        //升级属性按钮中显示的 满级 文字
        SetText("lay_attrup_button_max_0", CfgData.GetLanString("Bag_16"));       //满级
        // Each of the six upgrade buttons carries both a max label and an upgrade label; the
        // upgrade panels show exactly one of them per attribute.
        SetText("lay_attrup_button_max_1", CfgData.GetLanString("Bag_16"));       //满级
        SetText("lay_attrup_button_max_2", CfgData.GetLanString("Bag_16"));       //满级
        SetText("lay_attrup_button_max_3", CfgData.GetLanString("Bag_16"));       //满级
        SetText("lay_attrup_button_max_4", CfgData.GetLanString("Bag_16"));       //满级
        SetText("lay_attrup_button_max_5", CfgData.GetLanString("Bag_16"));       //满级
        SetText("lay_attrup_button_up_txt_0", CfgData.GetLanString("Bag_13"));       //升级
        SetText("lay_attrup_button_up_txt_1", CfgData.GetLanString("Bag_13"));       //升级
        SetText("lay_attrup_button_up_txt_2", CfgData.GetLanString("Bag_13"));       //升级
        SetText("lay_attrup_button_up_txt_3", CfgData.GetLanString("Bag_13"));       //升级
        SetText("lay_attrup_button_up_txt_4", CfgData.GetLanString("Bag_13"));       //升级
        SetText("lay_attrup_button_up_txt_5", CfgData.GetLanString("Bag_13"));       //升级

        //页面主tips图片
        UGUITool.set_icon(GetImage("img_txt_in40"), "UI_information", true);        //角色信息
        UGUITool.set_icon(GetImage("img_txt_in41"), "UI_level up", true);            //角色升级

        //页面下标
        UGUITool.set_icon(GetImage("txt_role"), "UI_Role", true);      //角色图标
        UGUITool.set_icon(GetImage("txt_bag"), "UI_Box", true);        //背包图标



    }

    // 显示物品详情
    private void BagItemClick(params object[] args)
    {
        // The first event argument is the item id, as Show_bag dispatches it.
        string key = (string)args[0];
        SingleData sd = PlayerModel.GetInstence().ItemData().GetLineFromKey(key);

        // Updated on every shown item, so Btn_open acts on whichever item the detail panel
        // displays.
        open_box_id = key;  //打开箱子时 获取对应id

        int itemtype = sd.GetInt("itemtype");
        // The open button shows only for items whose itemtype is 4.
        SetActive("btn_open", itemtype == 4);

        // Shows the detail panel whenever the item row was found.
        SetActive("lay_detail_info", sd != null);
        SetText("txt_detail_name", CfgData.GetLanString(sd.GetString("language_name")));
        UGUITool.set_icon(GetImage("img_detail_icon"), sd.GetString("icon"));
        string desc = CfgData.GetLanString(sd.GetString("language_des"));
        // Table text stores line breaks as a backslash followed by n; this turns each such pair
        // into a real newline before display.
        desc = desc.Replace("\\n", "\n");
        SetText("txt_detail_4item", desc);
    }


    /// <summary>
    /// Shows the first bag item by dispatching bagclick for keys[0], which BagItemClick handles;
    /// Refresh calls this so the detail panel follows the first item after the list changes.
    /// </summary>
    private void Show_bag(bool foce = false)
    {
        if (keys.Count > 0 || foce)
            GlobalEvent.DispatchEvent(MainMenuStatus.Event4UI.bagclick, keys[0]);
    }

    // 选择按钮
    private void ChooseIdx(InputUIOnClickEvent e)
    {
        // "0" selects the role page and "1" the bag page, as set by the tab buttons and the call
        // in OnOpen.
        int idx = int.Parse(e.m_pram);      //按钮坐标
        // Clicking the page that is already open does nothing, and ChooseLogic is skipped too, so
        // role icons are not rebuilt.
        if (curridx == idx)
            return;

        curridx = idx;

        SetActive("lay_attr", idx == 0);            //角色属性
        SetActive("lay_select_player", idx == 0);   //选择角色
        SetActive("img_btn_role_down", idx == 0);   //角色选中状态
        // The upgrade panel and unlock area start hidden on every page switch; SelectCharactor
        // shows the unlock area again for locked roles.
        SetActive("lay_attrup", false);             //角色属性
        SetActive("buy_charactor", false);         //购买按钮

        SetActive("img_btn_bag_down", idx == 1);    //背包选中状态
        SetActive("lay_bag", idx == 1);            //背包界面
        SetActive("lay_detail_info", false);      //详细信息

        // The bag banner is first slid out; on the bag page it is then slid back in, so leaving
        // the bag page leaves it off to the right.
        ui_ani_show_hide(this.GetGameObject("img_ani_bag"), false);     //背包横条
        if (idx == 1)
        {
            // A value of 1 scrolls the list back to the top before the items are reloaded.
            rsr.verticalNormalizedPosition = 1;
            // Reloads items and keys from PlayerModel so counts changed elsewhere show up, then
            // selects the first item.
            Refresh();
            ui_ani_show_hide(this.GetGameObject("img_ani_bag"), true);  //背包横条
        }

        // Runs the page-specific logic with the same event, so ChooseLogic sees the same index.
        ChooseLogic(e);
    }

    //角色状态属性
    private void Show_attr()
    {
        // Fills the info panel for select_player_id. Life, power and speed come from the role row,
        // while the growth columns and both gain rows come from GetGrowUp_ATTR. Gain rows use the
        // format #0.##%, so a value of 0.125 shows as 12.5%.
        SingleData playerData = PlayerModel.GetInstence().RoelData().GetLineFromKey(select_player_id);
        //属性现有值
        SetText("txt_item_attr_00", playerData.GetInt("life").ToString());                                                                     //血量
        SetText("txt_item_up_num_00", PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.BLOOD, select_player_id).ToString());
        SetText("txt_item_attr_01", playerData.GetInt("power").ToString());                                                                    //火力
        SetText("txt_item_up_num_01", PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.POWER, select_player_id).ToString());
        SetText("txt_item_attr_02", playerData.GetFloat("speed").ToString());                                                                     //推力
        SetText("txt_item_up_num_02", PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.SPEED, select_player_id).ToString());
        SetText("txt_item_attr_03", PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.GAIN_SCORE, select_player_id).ToString("#0.##%"));      //得分能力
        // The current and increase columns for gain_score both show the same growth value; the
        // gain_gold row below does the same.
        SetText("txt_item_up_num_03", PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.GAIN_SCORE, select_player_id).ToString("#0.##%"));
        SetText("txt_item_attr_04", PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.GAIN_GOLD, select_player_id).ToString("#0.##%"));     //获取金币能力
        SetText("txt_item_up_num_04", PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.GAIN_GOLD, select_player_id).ToString("#0.##%"));

        // The skill text is found through the role's skill key in the skill table, then its
        // language_des key is translated.
        string skill_text = CfgData.GetLanString(PlayerModel.GetInstence().SkillData().GetLineFromKey(playerData.GetString("skill")).GetString("language_des"));
        SetText("txt_item_attr_05", skill_text.Replace("\\n", "\n"));                                                               //香菇技能
        // The title shows the base skillcd minus the cooldown growth: skillcd 10 with growth 2
        // displays the Bag_10 text followed by 8.
        SetText("txt_item_title_05", CfgData.GetLanString("Bag_10") + (playerData.GetInt("skillcd") - PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.SKILL_CD, select_player_id)).ToString()); //"技能cd:"
        // Shows the cooldown growth as a reduction, for example -2.
        SetText("txt_item_up_num_05", "-" + PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.SKILL_CD, select_player_id).ToString());                              //-1
        UGUITool.set_icon(GetImage("img_item_icon_05"), playerData.GetString("skillicon"));                                        //技能图标更换
    }

    // 横条图片动画
    private void ui_ani_show_hide(GameObject go, bool s_or_h)
    {
        // Slides the object between its rest position and an offset of one rect width to the
        // right. Showing moves it in from that offset to zero, and hiding moves it from zero out
        // to the offset, so a 600-wide panel ends 600 units to the right when hidden.
        if (s_or_h)
            AnimSystem.Move(go, Vector3.right * go.GetComponent<RectTransform>().rect.size.x, Vector3.zero, 0f, 0.3f, true);
        else
            AnimSystem.Move(go, Vector3.zero, Vector3.right * go.GetComponent<RectTransform>().rect.size.x, 0f, 0.3f, true);
    }


    // 按钮逻辑
    private void ChooseLogic(InputUIOnClickEvent e)
    {
        // Same page index ChooseIdx parsed: 0 builds the role page, and anything else just
        // restores the current hero's model.
        int idx = int.Parse(e.m_pram);

        if (idx == 0)       //点击 角色 按钮时
        {
            // Role 100's model is shown first with lay_ani_model visible; SelectCharactor below
            // swaps in the selected role's model.
            change_model(true, "100");  //重置模型 和 位置

            // Loaded here because both upgrade panels read its icon and have no other place that
            // loads it.
            up_grade_sd = PlayerModel.GetInstence().ItemData().GetLineFromKey(up_grade_id);  //角色升级用的碎片信息

            // Resets the role page to the info panel, with the upgrade panel slid out.
            ui_ani_show_hide(this.GetGameObject("lay_attrup"), false);  //角色升级
            ui_ani_show_hide(this.GetGameObject("lay_attr"), true); //角色属性

            // Old icons are destroyed before rebuilding, so repeated visits do not stack
            // duplicates. The dictionary is replaced because Dictionary.Add throws on a key that
            // is already present.
            if (hls.Count > 0)
            {
                for (int i = 0; i < hls.Count; i++)
                {
                    DestroyItem(AllCharactor[hls[i]]);      //更换页面时 清空人物UI
                }
                AllCharactor = new Dictionary<string, UIBase>();
            }

            // Rebuilt from the role table on each visit, so icon indices match the current key
            // order.
            hls = new List<string>(PlayerModel.GetInstence().RoelData().Keys);
            for (int i = 0; i < hls.Count; i++)
            {
                SingleData player_sd = PlayerModel.GetInstence().RoelData().GetLineFromKey(hls[i]);

                UIBase ui = CreateItem("one_player", "lay_select_player_inside", true);  //创建可选角色背景
                ui.GetImage("one_player_icon").sprite = ResourceManager.Load<Sprite>(player_sd.GetString("icon"));     //角色头像
                ui.GetImage("one_player_bg").sprite = ResourceManager.Load<Sprite>("UI_touxiangkuang02");              //角色头像背景

                // Every icon gets the fight marker image, but SelectCharactor turns it on only for
                // fight_id.
                UGUITool.set_icon(ui.GetImage("one_player_use"), "UI_chuzhan", true);             //出战图标
                ui.GetGameObject("EFX_ui_shengji").SetActive(false);                //升级te效

                // Runs only for the first icon ever built in this window: its default material is
                // saved for restoring, and the gray material is made once and shared.
                if (none_material == null)
                {
                    none_material = ui.GetImage("one_player_icon").material;
                    gray_material = new Material(Shader.Find("IMAGE/GrayColor"));
                }

                // The piece progress group is hidden by default and shown only for locked roles
                // below.
                ui.GetGameObject("one_player_sl_group").SetActive(false);

                // A saved unlock value of 0 marks the role as locked, so it gets the gray icon and
                // a piece progress bar.
                if (PlayerModel.GetInstence().LoadInfo("unlock_" + hls[i]) == 0)    //没解锁++
                {
                    ui.GetImage("one_player_icon").material = gray_material;
                    ui.GetGameObject("one_player_sl_group").SetActive(true);

                    SingleData csd = PlayerModel.GetInstence().RoelData().GetLineFromKey(hls[i]);    //当前人物数据
                    need_piece_id = csd.GetString("pieces");        //人物需消耗的碎片id
                    int need_piece_num = csd.GetInt("piecesnum");   //需消耗的碎片数量
                    int curr_piece_num = PlayerModel.GetInstence().GetItem(csd.GetString("pieces")); //当前碎片数量
                    // Shows owned over needed pieces, for example 3/10.
                    ui.GetText("one_player_txt").text = curr_piece_num + "/" + need_piece_num;      //需求浪潮点
                    float piece_rate = 0;
                    // Owning 0 pieces gives 0, and a need of 0 gives 1. Otherwise the rate is the
                    // ratio capped at 1: 3 of 10 gives 0.3 and 12 of 10 gives 1.
                    if (curr_piece_num == 0)
                        piece_rate = 0;                //显示图：无碎片
                    else if (need_piece_num == 0)
                        piece_rate = 1;
                    else if (curr_piece_num >= need_piece_num)
                        piece_rate = 1;
                    else
                        piece_rate = (float)curr_piece_num / need_piece_num;
                    ui.GetSlider("one_player_sl").value = piece_rate;
                }
                ui.GetImage("one_player_bg").color = SelectColor;
                // The listener carries the index i as a string; SelectCharactor parses it back to
                // look up hls.
                ui.AddOnClickListener("one_player_icon", SelectCharactor, i.ToString());    //头像可被选中
                AllCharactor.Add(hls[i], ui);
            }


            // A saved value of 0 means no fighting role has been stored yet, so role 100 becomes
            // the default and is saved at once.
            fight_id = PlayerModel.GetInstence().LoadInfo("fight_id");      //当前出战人物id

            if (fight_id == 0)
            {
                fight_id = 100;
                PlayerModel.GetInstence().SaveInfo("fight_id", fight_id);
            }

            // Chooses the start index from the hero id by fixed ids, so it matches hls only while
            // the role table lists 100, 101 and 102 first in that order.
            InputUIOnClickEvent new_e = new InputUIOnClickEvent();
            if (PlayerModel.GetInstence().hero.cfgid == "100")
            {
                new_e.m_pram = "0";
            }
            else if (PlayerModel.GetInstence().hero.cfgid == "101")
            {
                new_e.m_pram = "1";
            }
            else if (PlayerModel.GetInstence().hero.cfgid == "102")
            {
                new_e.m_pram = "2";
            }

            // Goes through the click overload, so opening the role page plays the switch sound and
            // the hero's voice.
            SelectCharactor(new_e);
        }
        else
        {
            change_model(false, PlayerModel.GetInstence().hero.cfgid);  //显示当前角色
        }

    }

    //选择角色
    private void SelectCharactor(InputUIOnClickEvent e)
    {
        // Click entry point for role icons; it plays both the switch sound and the role voice.
        SelectCharactor(e, false);
    }
    /// <summary>
    /// do_not_sound only suppresses the role voice chosen below; the switch sound Snd_0001 plays on
    /// every call.
    /// </summary>
    private void SelectCharactor(InputUIOnClickEvent e, bool do_not_sound = false)
    {
        AudioManager.PlaySound2D("Snd_0001");   //角色切换声音

        int idx = int.Parse(e.m_pram);
        // Any selection returns to the info panel, with the upgrade panel slid out.
        SetActive("lay_attrup", false);
        SetActive("lay_attr", true);
        ui_ani_show_hide(this.GetGameObject("lay_attrup"), false);
        ui_ani_show_hide(this.GetGameObject("lay_attr"), true);

        curridx_SelectCharactor = idx;
        // select_player_id must be set before change_model and Show_attr, which both read it.
        select_player_id = hls[idx];    //当前选中人物

        if (!do_not_sound)
        {
            // Only roles 100, 101 and 102 have a voice here; any other id selects silently apart
            // from the switch sound.
            if (select_player_id == "100")
            {
                AudioManager.PlaySound2D("Snd_0035");
            }
            else if (select_player_id == "101")
            {
                AudioManager.PlaySound2D("Snd_0034");
            }
            else if (select_player_id == "102")
            {
                AudioManager.PlaySound2D("Snd_0033");
            }
        }

        change_model(true, select_player_id);           //更改选中人物的模型

        Show_attr();

        // Buttons for unlocked roles are the default; the locked branch below hides them again and
        // shows the unlock area.
        GetGameObject("btn_attr_use").SetActive(true);      //使用按钮
        GetGameObject("btn_attr_lvup").SetActive(true);     //升级按钮
        GetGameObject("buy_charactor").SetActive(false);    //购买按钮

        // Every icon is first reset to the unselected frame and dim color with its fight marker
        // off, then the selected and fighting icons are set again.
        for (int i = 0; i < hls.Count; i++)
        {
            AllCharactor[hls[i]].GetImage("one_player_bg").sprite = ResourceManager.Load<Sprite>("UI_touxiangkuang02");    //选中时人物背景图样变化
            AllCharactor[hls[i]].GetImage("one_player_icon").color = NotSelectColor;        //选中时人物的颜色
            AllCharactor[hls[i]].GetGameObject("one_player_use").SetActive(false);          //出战图标  当前使用中 图标为激活状态
        }

        // The fight marker goes on the icon of fight_id, which must be a key in AllCharactor or
        // the lookup throws.
        AllCharactor[fight_id.ToString()].GetGameObject("one_player_use").SetActive(true);

        AllCharactor[hls[idx]].GetImage("one_player_bg").sprite = ResourceManager.Load<Sprite>("UI_touxiangkuang01");  //选中时人物背景图样变化
        AllCharactor[hls[idx]].GetImage("one_player_icon").color = SelectColor;             //选中时人物的颜色

        // Same unlock test as in ChooseLogic: a saved value of 0 means the role is still locked.
        if (PlayerModel.GetInstence().LoadInfo("unlock_" + hls[idx]) == 0)
        {
            //购买角色按钮 显示进度条 碎片数量 购买按钮 操作按钮 隐藏 
            GetGameObject("btn_attr_use").SetActive(false);      //使用按钮
            GetGameObject("btn_attr_lvup").SetActive(false);     //升级按钮
            GetGameObject("buy_charactor").SetActive(true);    //购买按钮

            SingleData csd = PlayerModel.GetInstence().RoelData().GetLineFromKey(hls[idx]);    //当前人物数据
            need_piece_id = csd.GetString("pieces");        //人物需消耗的碎片id

            SingleData piece_sd = PlayerModel.GetInstence().ItemData().GetLineFromKey(need_piece_id);

            int need_piece_num = csd.GetInt("piecesnum");   //需消耗的碎片数量
            // The local above shadows the field, so the count is copied into the field explicitly
            // for Btn_attr_buy.
            this.need_piece_num = need_piece_num;
            int curr_piece_num = PlayerModel.GetInstence().GetItem(csd.GetString("pieces")); //当前碎片数量
            GetText("buy_charactor_txt").text = curr_piece_num + "/" + need_piece_num;      //需求浪潮点

            // Buying is allowed once owned pieces reach the need, so owning 10 of 10 is enough.
            if (curr_piece_num >= need_piece_num)
            {
                can_buy_charactor = true;
            }
            else
            {
                can_buy_charactor = false;
            }

            float piece_rate = 0;
            // A need of 0 fills the bar. Otherwise the ratio is capped at 1: 4 of 8 gives 0.5 and
            // 15 of 10 gives 1.
            if (need_piece_num == 0)        //默认满值
                piece_rate = 1;
            else
            {
                piece_rate = (float)curr_piece_num / (float)need_piece_num;
                if (piece_rate > 1)
                    piece_rate = 1;
            }
            GetSlider("sl_countdown").value = piece_rate;
            GetImage("buy_charactor_icon").sprite = ResourceManager.Load<Sprite>(piece_sd.GetString("icon"));

        }
        else
        {
            // Unlocked roles never show the piece progress on their icon.
            AllCharactor[hls[idx]].GetGameObject("one_player_sl_group").SetActive(false);
            // For the fighting role the use button is disabled and reads Bag_11; any other
            // unlocked role gets an enabled button with Bag_4.
            if (hls[idx] == fight_id.ToString())
            {
                GetImage("btn_attr_use").sprite = ResourceManager.Load<Sprite>("anniu01_0");
                GetText("txt_arrt_use").text = CfgData.GetLanString("Bag_11");      //使用中
                GetButton("btn_attr_use").enabled = false;
            }
            else
            {
                GetImage("btn_attr_use").sprite = ResourceManager.Load<Sprite>("anniu01");
                GetText("txt_arrt_use").text = CfgData.GetLanString("Bag_4");
                GetButton("btn_attr_use").enabled = true;
            }
        }
    }
    //使用角色
    private void Btn_attr_use(InputUIOnClickEvent inputEvent)
    {
        // Saves the selected role as the fighting role; the role id is parsed as an int to match
        // how fight_id is stored.
        fight_id = int.Parse(hls[curridx_SelectCharactor]);
        PlayerModel.GetInstence().SaveInfo("fight_id", fight_id);    //保存出战角色
        // Clears every fight marker before marking the new role, so only one icon carries it.
        for (int i = 0; i < hls.Count; i++)
        {
            AllCharactor[hls[i]].GetGameObject("one_player_use").SetActive(false);          //出战图标  当前使用中 图标为激活状态
        }

        // Switching the hero id and calling InitHero makes PlayerModel reload the hero data for
        // the new role.
        PlayerModel.GetInstence().hero.cfgid = hls[curridx_SelectCharactor];
        PlayerModel.GetInstence().InitHero();                       //角色数据重新加载

        GetImage("btn_attr_use").sprite = ResourceManager.Load<Sprite>("anniu01_0");
        GetText("txt_arrt_use").text = CfgData.GetLanString("Bag_11");      //使用中
        GetButton("btn_attr_use").enabled = false;

        AllCharactor[hls[curridx_SelectCharactor]].GetGameObject("one_player_use").SetActive(true);
        // Reselecting through the click overload redraws the icons and panels, and plays the
        // switch sound and voice again.
        InputUIOnClickEvent new_inputEvent = new InputUIOnClickEvent();
        new_inputEvent.m_pram = curridx_SelectCharactor.ToString();
        SelectCharactor(new_inputEvent);
        Show_attr();
    }

    //角色升级面板
    private void no_shake_Btn_attr_lvup(InputUIOnClickEvent inputEvent)
    {
        // Redraws the upgrade panel in place after a successful upgrade: unlike Btn_attr_lvup it
        // slides nothing, and it plays the panel sound.
        AudioManager.PlaySound2D("Snd_0025");   //角色升级面板打开声音

        SingleData playerData = PlayerModel.GetInstence().RoelData().GetLineFromKey(select_player_id);
        UGUITool.set_icon(GetImage("img_item_icon_skill_05"), playerData.GetString("skillicon"));        //更换技能图标

        SetActive("lay_attrup", true);
        SetActive("lay_attr", false);
        Show_attr();
        // For each attribute, a level equal to the role's limit column counts as maxed. The slider
        // shows level divided by limit, so level 3 of limit 5 gives 0.6.
        bool blood_max_lv = PlayerModel.GetInstence().RoelData().GetLineFromKey(select_player_id).GetInt("lifelvlimit") == PlayerModel.GetInstence().GetGrowUp_LV(PlayerModel.PlayerGrowUp.BLOOD, select_player_id);
        GetSlider("lay_attrup_sl_0").value = (float)PlayerModel.GetInstence().GetGrowUp_LV(PlayerModel.PlayerGrowUp.BLOOD, select_player_id) / (float)PlayerModel.GetInstence().RoelData().GetLineFromKey(select_player_id).GetInt("lifelvlimit");
        SetActive("lay_attrup_button_max_0", blood_max_lv == true);
        SetActive("lay_attrup_button_up_0", blood_max_lv != true);
        string str_0 = string.Empty;
        // All six buttons are enabled first so an earlier maxed state does not carry over; maxed
        // attributes disable theirs again below.
        GetButton("lay_attrup_button_0").enabled = true;
        GetButton("lay_attrup_button_1").enabled = true;
        GetButton("lay_attrup_button_2").enabled = true;
        GetButton("lay_attrup_button_3").enabled = true;
        GetButton("lay_attrup_button_4").enabled = true;
        GetButton("lay_attrup_button_5").enabled = true;
        if (blood_max_lv)
        {
            // A maxed attribute shows the disabled background and only its current value, with no
            // arrow.
            GetImage("lay_attrup_button_0").sprite = ResourceManager.Load<Sprite>("UI_shengji_anniu02");		//升级不可用按钮 背景
            GetButton("lay_attrup_button_0").enabled = false;
            str_0 = PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.BLOOD, select_player_id).ToString();        //达到上限
        }
        else
        {
            GetImage("lay_attrup_button_up_icon_0").sprite = ResourceManager.Load<Sprite>(up_grade_sd.GetString("icon"));     //升级道具图标
            // The cost label reads the growth row keyed by the next level, in the attribute's own
            // column: blood at level 2 reads column blood of row 3.
            GetText("lay_attrup_button_up_num_0").text = PlayerModel.GetInstence().GrowUpData().GetLineFromKey((PlayerModel.GetInstence().PlayerGrowUp_blood[select_player_id] + 1).ToString()).GetString("blood");
            GetImage("lay_attrup_button_0").sprite = ResourceManager.Load<Sprite>("UI_shengji_anniu01");        //升级可用按钮 背景
            // Shows the current value, an arrow, then the next level's value from
            // GetGrowUp_ATTR_NEXT.
            str_0 = PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.BLOOD, select_player_id) + " → " + PlayerModel.GetInstence().GetGrowUp_ATTR_NEXT(PlayerModel.PlayerGrowUp.BLOOD, select_player_id);
        }
        SetText("lay_attrup_val_0", str_0);

        bool power_max_lv = PlayerModel.GetInstence().RoelData().GetLineFromKey(select_player_id).GetInt("powerlvlimit") == PlayerModel.GetInstence().GetGrowUp_LV(PlayerModel.PlayerGrowUp.POWER, select_player_id);
        GetSlider("lay_attrup_sl_1").value = (float)PlayerModel.GetInstence().GetGrowUp_LV(PlayerModel.PlayerGrowUp.POWER, select_player_id) / (float)PlayerModel.GetInstence().RoelData().GetLineFromKey(select_player_id).GetInt("powerlvlimit");
        SetActive("lay_attrup_button_max_1", power_max_lv == true);
        SetActive("lay_attrup_button_up_1", power_max_lv != true);
        string str_1 = string.Empty;
        if (power_max_lv)
        {
            GetImage("lay_attrup_button_1").sprite = ResourceManager.Load<Sprite>("UI_shengji_anniu02");		//升级不可用按钮 背景
            GetButton("lay_attrup_button_1").enabled = false;
            str_1 = PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.POWER, select_player_id).ToString();        //达到上限
        }
        else
        {
            GetImage("lay_attrup_button_up_icon_1").sprite = ResourceManager.Load<Sprite>(up_grade_sd.GetString("icon"));     //升级道具图标
            // Power's cost comes from the same next-level row, in its power column.
            GetText("lay_attrup_button_up_num_1").text = PlayerModel.GetInstence().GrowUpData().GetLineFromKey((PlayerModel.GetInstence().PlayerGrowUp_power[select_player_id] + 1).ToString()).GetString("power");
            GetImage("lay_attrup_button_1").sprite = ResourceManager.Load<Sprite>("UI_shengji_anniu01");        //升级可用按钮 背景
            str_1 = PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.POWER, select_player_id) + " → " + PlayerModel.GetInstence().GetGrowUp_ATTR_NEXT(PlayerModel.PlayerGrowUp.POWER, select_player_id);
        }
        SetText("lay_attrup_val_1", str_1);

        bool speed_max_lv = PlayerModel.GetInstence().RoelData().GetLineFromKey(select_player_id).GetInt("speedlvlimit") == PlayerModel.GetInstence().GetGrowUp_LV(PlayerModel.PlayerGrowUp.SPEED, select_player_id);
        GetSlider("lay_attrup_sl_2").value = (float)PlayerModel.GetInstence().GetGrowUp_LV(PlayerModel.PlayerGrowUp.SPEED, select_player_id) / (float)PlayerModel.GetInstence().RoelData().GetLineFromKey(select_player_id).GetInt("speedlvlimit");
        SetActive("lay_attrup_button_max_2", speed_max_lv == true);
        SetActive("lay_attrup_button_up_2", speed_max_lv != true);
        string str_2 = string.Empty;
        if (speed_max_lv)
        {
            GetImage("lay_attrup_button_2").sprite = ResourceManager.Load<Sprite>("UI_shengji_anniu02");		//升级不可用按钮 背景
            GetButton("lay_attrup_button_2").enabled = false;
            str_2 = PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.SPEED, select_player_id).ToString();      //达到上限
            
        }
        else
        {
            GetImage("lay_attrup_button_up_icon_2").sprite = ResourceManager.Load<Sprite>(up_grade_sd.GetString("icon"));     //升级道具图标
            // Speed's cost comes from the same next-level row, in its speed column.
            GetText("lay_attrup_button_up_num_2").text = PlayerModel.GetInstence().GrowUpData().GetLineFromKey((PlayerModel.GetInstence().PlayerGrowUp_speed[select_player_id] + 1).ToString()).GetString("speed");
            GetImage("lay_attrup_button_2").sprite = ResourceManager.Load<Sprite>("UI_shengji_anniu01");        //升级可用按钮 背景
            str_2 = PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.SPEED, select_player_id) + " → " + PlayerModel.GetInstence().GetGrowUp_ATTR_NEXT(PlayerModel.PlayerGrowUp.SPEED, select_player_id);
        }
        SetText("lay_attrup_val_2", str_2);

        bool gain_score_max_lv = PlayerModel.GetInstence().RoelData().GetLineFromKey(select_player_id).GetInt("scorgainlvlimit") == PlayerModel.GetInstence().GetGrowUp_LV(PlayerModel.PlayerGrowUp.GAIN_SCORE, select_player_id);
        GetSlider("lay_attrup_sl_3").value = (float)PlayerModel.GetInstence().GetGrowUp_LV(PlayerModel.PlayerGrowUp.GAIN_SCORE, select_player_id) / (float)PlayerModel.GetInstence().RoelData().GetLineFromKey(select_player_id).GetInt("scorgainlvlimit");
        SetActive("lay_attrup_button_max_3", gain_score_max_lv == true);
        SetActive("lay_attrup_button_up_3", gain_score_max_lv != true);
        string str_3 = string.Empty;
        if (gain_score_max_lv)
        {
            GetImage("lay_attrup_button_3").sprite = ResourceManager.Load<Sprite>("UI_shengji_anniu02");		//升级不可用按钮 背景
            GetButton("lay_attrup_button_3").enabled = false;
            // Gain values are shown times 100 with a percent sign, so 0.5 displays as 50%.
            str_3 = PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.GAIN_SCORE, select_player_id) * 100 + "%";      //达到上限
        }
        else
        {
            GetImage("lay_attrup_button_up_icon_3").sprite = ResourceManager.Load<Sprite>(up_grade_sd.GetString("icon"));     //升级道具图标
            // Score gain costs come from the gain column of the next-level row.
            GetText("lay_attrup_button_up_num_3").text = PlayerModel.GetInstence().GrowUpData().GetLineFromKey((PlayerModel.GetInstence().PlayerGrowUp_gain_score[select_player_id] + 1).ToString()).GetString("gain");
            GetImage("lay_attrup_button_3").sprite = ResourceManager.Load<Sprite>("UI_shengji_anniu01");        //升级可用按钮 背景
            str_3 = PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.GAIN_SCORE, select_player_id) * 100 + "% → " + PlayerModel.GetInstence().GetGrowUp_ATTR_NEXT(PlayerModel.PlayerGrowUp.GAIN_SCORE, select_player_id) * 100 + "%";
        }
        SetText("lay_attrup_val_3", str_3);

        bool gain_gold_max_lv = PlayerModel.GetInstence().RoelData().GetLineFromKey(select_player_id).GetInt("goldgainlvlimit") == PlayerModel.GetInstence().GetGrowUp_LV(PlayerModel.PlayerGrowUp.GAIN_GOLD, select_player_id);
        GetSlider("lay_attrup_sl_4").value = (float)PlayerModel.GetInstence().GetGrowUp_LV(PlayerModel.PlayerGrowUp.GAIN_GOLD, select_player_id) / (float)PlayerModel.GetInstence().RoelData().GetLineFromKey(select_player_id).GetInt("goldgainlvlimit");
        SetActive("lay_attrup_button_max_4", gain_gold_max_lv == true);
        SetActive("lay_attrup_button_up_4", gain_gold_max_lv != true);
        string str_4 = string.Empty;
        if (gain_gold_max_lv)
        {
            GetImage("lay_attrup_button_4").sprite = ResourceManager.Load<Sprite>("UI_shengji_anniu02");		//升级不可用按钮 背景
            GetButton("lay_attrup_button_4").enabled = false;
            str_4 = PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.GAIN_GOLD, select_player_id) * 100 + "%";
        }
        else
        {
            GetImage("lay_attrup_button_up_icon_4").sprite = ResourceManager.Load<Sprite>(up_grade_sd.GetString("icon"));     //升级道具图标
            // Gold gain costs come from the gaincoin column of the next-level row.
            GetText("lay_attrup_button_up_num_4").text = PlayerModel.GetInstence().GrowUpData().GetLineFromKey((PlayerModel.GetInstence().PlayerGrowUp_gain_gold[select_player_id] + 1).ToString()).GetString("gaincoin");
            GetImage("lay_attrup_button_4").sprite = ResourceManager.Load<Sprite>("UI_shengji_anniu01");        //升级可用按钮 背景
            str_4 = PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.GAIN_GOLD, select_player_id) * 100 + "% → " + PlayerModel.GetInstence().GetGrowUp_ATTR_NEXT(PlayerModel.PlayerGrowUp.GAIN_GOLD, select_player_id) * 100 + "%";
        }
        SetText("lay_attrup_val_4", str_4);

        bool skill_cd_max_lv = PlayerModel.GetInstence().RoelData().GetLineFromKey(select_player_id).GetInt("cdlvlimit") == PlayerModel.GetInstence().GetGrowUp_LV(PlayerModel.PlayerGrowUp.SKILL_CD, select_player_id);
        GetSlider("lay_attrup_sl_5").value = (float)PlayerModel.GetInstence().GetGrowUp_LV(PlayerModel.PlayerGrowUp.SKILL_CD, select_player_id) / (float)PlayerModel.GetInstence().RoelData().GetLineFromKey(select_player_id).GetInt("cdlvlimit");
        SetActive("lay_attrup_button_max_5", skill_cd_max_lv == true);
        SetActive("lay_attrup_button_up_5", skill_cd_max_lv != true);
        string str_5 = string.Empty;
        if (skill_cd_max_lv)
        {
            GetImage("lay_attrup_button_5").sprite = ResourceManager.Load<Sprite>("UI_shengji_anniu02");		//升级不可用按钮 背景
            GetButton("lay_attrup_button_5").enabled = false;
            str_5 = PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.SKILL_CD, select_player_id).ToString();      //达到上限
        }
        else
        {
            GetImage("lay_attrup_button_up_icon_5").sprite = ResourceManager.Load<Sprite>(up_grade_sd.GetString("icon"));     //升级道具图标
            GetText("lay_attrup_button_up_num_5").text = PlayerModel.GetInstence().GrowUpData().GetLineFromKey((PlayerModel.GetInstence().PlayerGrowUp_skill_cd[select_player_id] + 1).ToString()).GetString("cd");
            GetImage("lay_attrup_button_5").sprite = ResourceManager.Load<Sprite>("UI_shengji_anniu01");        //升级可用按钮 背景
            // Cooldown rows show base skillcd minus growth, now and next: skillcd 10 with growth 2
            // and next growth 3 shows 8 → 7.
            str_5 = (playerData.GetInt("skillcd") - PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.SKILL_CD, select_player_id)).ToString() + " → " + (playerData.GetInt("skillcd") - PlayerModel.GetInstence().GetGrowUp_ATTR_NEXT(PlayerModel.PlayerGrowUp.SKILL_CD, select_player_id)).ToString();
        }
        SetText("lay_attrup_val_5", str_5);
    }
    /// <summary>
    /// Opens the upgrade panel from the use area with slide animations, then fills the same six
    /// rows no_shake_Btn_attr_lvup fills.
    /// </summary>
    private void Btn_attr_lvup(InputUIOnClickEvent inputEvent)
    {
        SingleData playerData = PlayerModel.GetInstence().RoelData().GetLineFromKey(select_player_id);
        UGUITool.set_icon(GetImage("img_item_icon_skill_05"), playerData.GetString("skillicon"));        //更换技能图标

        SetActive("lay_attrup", true);
        SetActive("lay_attr", false);

        ui_ani_show_hide(this.GetGameObject("lay_attrup"), true);
        ui_ani_show_hide(this.GetGameObject("lay_attr"), false);

        Show_attr();
        // Blood counts as maxed once its level reaches or passes lifelvlimit; the other five
        // attributes here compare with equality.
        bool blood_max_lv = PlayerModel.GetInstence().RoelData().GetLineFromKey(select_player_id).GetInt("lifelvlimit") <= PlayerModel.GetInstence().GetGrowUp_LV(PlayerModel.PlayerGrowUp.BLOOD, select_player_id);
        GetSlider("lay_attrup_sl_0").value = (float)PlayerModel.GetInstence().GetGrowUp_LV(PlayerModel.PlayerGrowUp.BLOOD, select_player_id) / (float)PlayerModel.GetInstence().RoelData().GetLineFromKey(select_player_id).GetInt("lifelvlimit");
        SetActive("lay_attrup_button_max_0", blood_max_lv == true);
        SetActive("lay_attrup_button_up_0", blood_max_lv != true);
        string str_0 = string.Empty;
        GetButton("lay_attrup_button_0").enabled = true;
        GetButton("lay_attrup_button_1").enabled = true;
        GetButton("lay_attrup_button_2").enabled = true;
        GetButton("lay_attrup_button_3").enabled = true;
        GetButton("lay_attrup_button_4").enabled = true;
        GetButton("lay_attrup_button_5").enabled = true;
        if (blood_max_lv)
        {
            GetImage("lay_attrup_button_0").sprite = ResourceManager.Load<Sprite>("UI_shengji_anniu02");		//升级不可用按钮 背景
            GetButton("lay_attrup_button_0").enabled = false;
            str_0 = PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.BLOOD, select_player_id).ToString();        //达到上限
        }
        else
        {
            GetImage("lay_attrup_button_up_icon_0").sprite = ResourceManager.Load<Sprite>(up_grade_sd.GetString("icon"));     //升级道具图标
            // Cost of the next blood level, from the blood column of the growth row keyed by level
            // plus one.
            GetText("lay_attrup_button_up_num_0").text = PlayerModel.GetInstence().GrowUpData().GetLineFromKey((PlayerModel.GetInstence().PlayerGrowUp_blood[select_player_id] + 1).ToString()).GetString("blood");
            GetImage("lay_attrup_button_0").sprite = ResourceManager.Load<Sprite>("UI_shengji_anniu01");        //升级可用按钮 背景
            str_0 = PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.BLOOD, select_player_id) + " → " + PlayerModel.GetInstence().GetGrowUp_ATTR_NEXT(PlayerModel.PlayerGrowUp.BLOOD, select_player_id);
        }
        SetText("lay_attrup_val_0", str_0);

        bool power_max_lv = PlayerModel.GetInstence().RoelData().GetLineFromKey(select_player_id).GetInt("powerlvlimit") == PlayerModel.GetInstence().GetGrowUp_LV(PlayerModel.PlayerGrowUp.POWER, select_player_id);
        GetSlider("lay_attrup_sl_1").value = (float)PlayerModel.GetInstence().GetGrowUp_LV(PlayerModel.PlayerGrowUp.POWER, select_player_id) / (float)PlayerModel.GetInstence().RoelData().GetLineFromKey(select_player_id).GetInt("powerlvlimit");
        SetActive("lay_attrup_button_max_1", power_max_lv == true);
        SetActive("lay_attrup_button_up_1", power_max_lv != true);
        string str_1 = string.Empty;
        if (power_max_lv)
        {
            GetImage("lay_attrup_button_1").sprite = ResourceManager.Load<Sprite>("UI_shengji_anniu02");		//升级不可用按钮 背景
            GetButton("lay_attrup_button_1").enabled = false;
            str_1 = PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.POWER, select_player_id).ToString();        //达到上限
        }
        else
        {
            GetImage("lay_attrup_button_up_icon_1").sprite = ResourceManager.Load<Sprite>(up_grade_sd.GetString("icon"));     //升级道具图标
            GetText("lay_attrup_button_up_num_1").text = PlayerModel.GetInstence().GrowUpData().GetLineFromKey((PlayerModel.GetInstence().PlayerGrowUp_power[select_player_id] + 1).ToString()).GetString("power");
            GetImage("lay_attrup_button_1").sprite = ResourceManager.Load<Sprite>("UI_shengji_anniu01");        //升级可用按钮 背景
            str_1 = PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.POWER, select_player_id) + " → " + PlayerModel.GetInstence().GetGrowUp_ATTR_NEXT(PlayerModel.PlayerGrowUp.POWER, select_player_id);
        }
        SetText("lay_attrup_val_1", str_1);

        bool speed_max_lv = PlayerModel.GetInstence().RoelData().GetLineFromKey(select_player_id).GetInt("speedlvlimit") == PlayerModel.GetInstence().GetGrowUp_LV(PlayerModel.PlayerGrowUp.SPEED, select_player_id);
        GetSlider("lay_attrup_sl_2").value = (float)PlayerModel.GetInstence().GetGrowUp_LV(PlayerModel.PlayerGrowUp.SPEED, select_player_id) / (float)PlayerModel.GetInstence().RoelData().GetLineFromKey(select_player_id).GetInt("speedlvlimit");
        SetActive("lay_attrup_button_max_2", speed_max_lv == true);
        SetActive("lay_attrup_button_up_2", speed_max_lv != true);
        string str_2 = string.Empty;
        if (speed_max_lv)
        {
            GetImage("lay_attrup_button_2").sprite = ResourceManager.Load<Sprite>("UI_shengji_anniu02");		//升级不可用按钮 背景
            GetButton("lay_attrup_button_2").enabled = false;
            str_2 = PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.SPEED, select_player_id).ToString();      //达到上限
        }
        else
        {
            GetImage("lay_attrup_button_up_icon_2").sprite = ResourceManager.Load<Sprite>(up_grade_sd.GetString("icon"));     //升级道具图标
            GetText("lay_attrup_button_up_num_2").text = PlayerModel.GetInstence().GrowUpData().GetLineFromKey((PlayerModel.GetInstence().PlayerGrowUp_speed[select_player_id] + 1).ToString()).GetString("speed");
            GetImage("lay_attrup_button_2").sprite = ResourceManager.Load<Sprite>("UI_shengji_anniu01");        //升级可用按钮 背景
            str_2 = PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.SPEED, select_player_id) + " → " + PlayerModel.GetInstence().GetGrowUp_ATTR_NEXT(PlayerModel.PlayerGrowUp.SPEED, select_player_id);
        }
        SetText("lay_attrup_val_2", str_2);


        // Score gain row: maxed when the level equals scorgainlvlimit, and shown as a percentage.
        bool gain_score_max_lv = PlayerModel.GetInstence().RoelData().GetLineFromKey(select_player_id).GetInt("scorgainlvlimit") == PlayerModel.GetInstence().GetGrowUp_LV(PlayerModel.PlayerGrowUp.GAIN_SCORE, select_player_id);
        GetSlider("lay_attrup_sl_3").value = (float)PlayerModel.GetInstence().GetGrowUp_LV(PlayerModel.PlayerGrowUp.GAIN_SCORE, select_player_id) / (float)PlayerModel.GetInstence().RoelData().GetLineFromKey(select_player_id).GetInt("scorgainlvlimit");
        SetActive("lay_attrup_button_max_3", gain_score_max_lv == true);
        SetActive("lay_attrup_button_up_3", gain_score_max_lv != true);
        string str_3 = string.Empty;
        if (gain_score_max_lv)
        {
            GetImage("lay_attrup_button_3").sprite = ResourceManager.Load<Sprite>("UI_shengji_anniu02");		//升级不可用按钮 背景
            GetButton("lay_attrup_button_3").enabled = false;
            str_3 = PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.GAIN_SCORE, select_player_id) * 100 + "%";      //达到上限
        }
        else
        {
            GetImage("lay_attrup_button_up_icon_3").sprite = ResourceManager.Load<Sprite>(up_grade_sd.GetString("icon"));     //升级道具图标
            GetText("lay_attrup_button_up_num_3").text = PlayerModel.GetInstence().GrowUpData().GetLineFromKey((PlayerModel.GetInstence().PlayerGrowUp_gain_score[select_player_id] + 1).ToString()).GetString("gain");
            GetImage("lay_attrup_button_3").sprite = ResourceManager.Load<Sprite>("UI_shengji_anniu01");        //升级可用按钮 背景
            str_3 = PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.GAIN_SCORE, select_player_id) * 100 + "% → " + PlayerModel.GetInstence().GetGrowUp_ATTR_NEXT(PlayerModel.PlayerGrowUp.GAIN_SCORE, select_player_id) * 100 + "%";
        }
        SetText("lay_attrup_val_3", str_3);


        // Gold gain row: maxed when the level equals goldgainlvlimit, and shown as a percentage.
        bool gain_gold_max_lv = PlayerModel.GetInstence().RoelData().GetLineFromKey(select_player_id).GetInt("goldgainlvlimit") == PlayerModel.GetInstence().GetGrowUp_LV(PlayerModel.PlayerGrowUp.GAIN_GOLD, select_player_id);
        GetSlider("lay_attrup_sl_4").value = (float)PlayerModel.GetInstence().GetGrowUp_LV(PlayerModel.PlayerGrowUp.GAIN_GOLD, select_player_id) / (float)PlayerModel.GetInstence().RoelData().GetLineFromKey(select_player_id).GetInt("goldgainlvlimit");
        SetActive("lay_attrup_button_max_4", gain_gold_max_lv == true);
        SetActive("lay_attrup_button_up_4", gain_gold_max_lv != true);
        string str_4 = string.Empty;
        if (gain_gold_max_lv)
        {
            GetImage("lay_attrup_button_4").sprite = ResourceManager.Load<Sprite>("UI_shengji_anniu02");		//升级不可用按钮 背景
            GetButton("lay_attrup_button_4").enabled = false;
            str_4 = PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.GAIN_GOLD, select_player_id) * 100 + "%";
        }
        else
        {
            GetImage("lay_attrup_button_up_icon_4").sprite = ResourceManager.Load<Sprite>(up_grade_sd.GetString("icon"));     //升级道具图标
            GetText("lay_attrup_button_up_num_4").text = PlayerModel.GetInstence().GrowUpData().GetLineFromKey((PlayerModel.GetInstence().PlayerGrowUp_gain_gold[select_player_id] + 1).ToString()).GetString("gaincoin");
            GetImage("lay_attrup_button_4").sprite = ResourceManager.Load<Sprite>("UI_shengji_anniu01");        //升级可用按钮 背景
            str_4 = PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.GAIN_GOLD, select_player_id) * 100 + "% → " + PlayerModel.GetInstence().GetGrowUp_ATTR_NEXT(PlayerModel.PlayerGrowUp.GAIN_GOLD, select_player_id) * 100 + "%";
        }
        SetText("lay_attrup_val_4", str_4);

        // Cooldown row: maxed when the level equals cdlvlimit; its text is base skillcd minus
        // growth.
        bool skill_cd_max_lv = PlayerModel.GetInstence().RoelData().GetLineFromKey(select_player_id).GetInt("cdlvlimit") == PlayerModel.GetInstence().GetGrowUp_LV(PlayerModel.PlayerGrowUp.SKILL_CD, select_player_id);
        GetSlider("lay_attrup_sl_5").value = (float)PlayerModel.GetInstence().GetGrowUp_LV(PlayerModel.PlayerGrowUp.SKILL_CD, select_player_id) / (float)PlayerModel.GetInstence().RoelData().GetLineFromKey(select_player_id).GetInt("cdlvlimit");
        SetActive("lay_attrup_button_max_5", skill_cd_max_lv == true);
        SetActive("lay_attrup_button_up_5", skill_cd_max_lv != true);
        string str_5 = string.Empty;
        if (skill_cd_max_lv)
        {
            GetImage("lay_attrup_button_5").sprite = ResourceManager.Load<Sprite>("UI_shengji_anniu02");		//升级不可用按钮 背景
            GetButton("lay_attrup_button_5").enabled = false;
            str_5 = PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.SKILL_CD, select_player_id).ToString();      //达到上限
        }
        else
        {
            GetImage("lay_attrup_button_up_icon_5").sprite = ResourceManager.Load<Sprite>(up_grade_sd.GetString("icon"));     //升级道具图标
            GetText("lay_attrup_button_up_num_5").text = PlayerModel.GetInstence().GrowUpData().GetLineFromKey((PlayerModel.GetInstence().PlayerGrowUp_skill_cd[select_player_id] + 1).ToString()).GetString("cd");
            GetImage("lay_attrup_button_5").sprite = ResourceManager.Load<Sprite>("UI_shengji_anniu01");        //升级可用按钮 背景
            str_5 = (playerData.GetInt("skillcd") - PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.SKILL_CD, select_player_id)).ToString() + " → " + (playerData.GetInt("skillcd") - PlayerModel.GetInstence().GetGrowUp_ATTR_NEXT(PlayerModel.PlayerGrowUp.SKILL_CD, select_player_id)).ToString();
        }
        SetText("lay_attrup_val_5", str_5);
    }

    //角色-属性 按钮-信息
    private void Btn_attr_info(InputUIOnClickEvent inputEvent)
    {
        // Returns from the upgrade panel to the info panel without changing the selection.
        SetActive("lay_attrup", false);
        SetActive("lay_attr", true);

        ui_ani_show_hide(this.GetGameObject("lay_attrup"), false);
        ui_ani_show_hide(this.GetGameObject("lay_attr"), true);
    }

    //角色未解锁-操作 解锁按钮
    private void Btn_attr_buy(InputUIOnClickEvent inputEvent)
    {
        // The flag was set by SelectCharactor for the selected locked role, so the buy acts on
        // that role's stored piece cost.
        if (can_buy_charactor)//满足购买条件
        {
            AudioManager.PlaySound2D("Snd_0036");   //角色购买成功声音

            AllCharactor[hls[curridx_SelectCharactor]].GetGameObject("EFX_ui_shengji").SetActive(true);  //图标发光
            // Cleared at once so a second press during the delay goes to the refusal branch
            // instead of starting another purchase.
            can_buy_charactor = false;
            // Index and cost are copied into locals so the delayed callback uses the values from
            // this press even if another role is selected meanwhile.
            int buy_idx = curridx_SelectCharactor;
            string buy_piece_id = need_piece_id;
            int buy_piece_num = need_piece_num;
            // After 1.7 s the callback deducts the pieces, saves the unlock flag as 1, restores
            // the icon's normal material, plays the model effect and reselects the role without
            // its voice, which now takes the unlocked branch.
            Timer.DelayCallBack(1.7f, (object[] t) =>
            {
                PlayerModel.GetInstence().SetItem(buy_piece_id, -buy_piece_num);               //扣除碎片
                Debug.Log("Btn_attr_buyA " + hls[buy_idx]);
                PlayerModel.GetInstence().SaveInfo("unlock_" + hls[buy_idx],1);  //解锁
                AllCharactor[hls[buy_idx]].GetImage("one_player_icon").material = none_material;    //头像颜色复原
                InputUIOnClickEvent inputNew = new InputUIOnClickEvent ();
                inputNew.m_pram = buy_idx.ToString();
                GetGameObject("EFX_ui_shengji_model").SetActive(true);      //升级正面特效
                SelectCharactor(inputNew,true);
            });
        }
        else
        {
            // Not enough pieces: plays Snd_0020 and shows the alert text with key 5.
            AudioManager.PlaySound2D("Snd_0020");
            AlterManager.GetInstence().Alter(CfgData.GetLanString("5"), 2);  //购买时提示
        }
    }

    //角色升级按钮
    private void lay_attrup_button(InputUIOnClickEvent inputEvent)
    {
        // The parameter is one of the six attribute keys registered in OnOpen; an unknown key
        // matches no branch.
        up_type = inputEvent.m_pram;
        if (up_type == "blood") //血量
        {
            // The cost is read from the growth row for the next level, e.g. blood level 2 reads
            // column blood of row 3, and is compared with the owned count of up_grade_id.
            int need_item_num = PlayerModel.GetInstence().GrowUpData().GetLineFromKey((PlayerModel.GetInstence().PlayerGrowUp_blood[select_player_id] + 1).ToString()).GetInt("blood"); //需求升级道具数量
            int curr_item_num = PlayerModel.GetInstence().GetItem(up_grade_id);     //当前道具数量
            if (curr_item_num >= need_item_num)//满足升级条件
            {
                // Turning each effect off and on again re-enables it, so it replays even if it was
                // still active from the last upgrade.
                GetGameObject("EFX_ui_item_00").SetActive(false);       //升级用的图标发光
                GetGameObject("EFX_ui_item_00").SetActive(true);
                GetGameObject("EFX_ui_Levelup_01").SetActive(false);    //升级成功爆炸特效
                GetGameObject("EFX_ui_Levelup_01").SetActive(true);

                // The item is deducted before the level rises, and the panel is then redrawn from
                // PlayerModel so the new level and next cost show.
                PlayerModel.GetInstence().SetItem(up_grade_id, -need_item_num);                      //扣除碎片
                PlayerModel.GetInstence().PlayerGrowUpLV(PlayerModel.PlayerGrowUp.BLOOD,select_player_id);   //角色升级
                InputUIOnClickEvent new_inputEvent = new InputUIOnClickEvent();
                no_shake_Btn_attr_lvup(new_inputEvent);
            }
            else
            {
                // Not enough items: only an alert with key 7 is shown, and nothing is deducted.
                AlterManager.GetInstence().Alter(CfgData.GetLanString("7"), 2);  //提示道具不足
            }       
        }
        else if (up_type == "power")    //火力
        {
            // Power uses the power column of the next-level growth row as its cost.
            int need_item_num = PlayerModel.GetInstence().GrowUpData().GetLineFromKey((PlayerModel.GetInstence().PlayerGrowUp_power[select_player_id] + 1).ToString()).GetInt("power");     //需求升级道具数量
            int curr_item_num = PlayerModel.GetInstence().GetItem(up_grade_id);
            if (curr_item_num >= need_item_num)//满足升级条件
            {
                GetGameObject("EFX_ui_item_01").SetActive(false);
                GetGameObject("EFX_ui_item_01").SetActive(true);
                GetGameObject("EFX_ui_Levelup_01").SetActive(false);
                GetGameObject("EFX_ui_Levelup_01").SetActive(true);

                PlayerModel.GetInstence().SetItem(up_grade_id, -need_item_num);
                PlayerModel.GetInstence().PlayerGrowUpLV(PlayerModel.PlayerGrowUp.POWER,select_player_id);
                InputUIOnClickEvent new_inputEvent = new InputUIOnClickEvent();
                no_shake_Btn_attr_lvup(new_inputEvent);
            }
            else
            {
                AlterManager.GetInstence().Alter(CfgData.GetLanString("7"), 2);  //提示道具不足
            }
            
        }
        else if (up_type == "speed")    //推力
        {
            // Speed uses the speed column of the next-level growth row as its cost.
            int need_item_num = PlayerModel.GetInstence().GrowUpData().GetLineFromKey((PlayerModel.GetInstence().PlayerGrowUp_speed[select_player_id] + 1).ToString()).GetInt("speed");     //需求升级道具数量
            int curr_item_num = PlayerModel.GetInstence().GetItem(up_grade_id);
            if (curr_item_num >= need_item_num)//满足升级条件
            {
                GetGameObject("EFX_ui_item_02").SetActive(false);
                GetGameObject("EFX_ui_item_02").SetActive(true);
                GetGameObject("EFX_ui_Levelup_01").SetActive(false);
                GetGameObject("EFX_ui_Levelup_01").SetActive(true);

                PlayerModel.GetInstence().SetItem(up_grade_id, -need_item_num);
                PlayerModel.GetInstence().PlayerGrowUpLV(PlayerModel.PlayerGrowUp.SPEED,select_player_id);
                InputUIOnClickEvent new_inputEvent = new InputUIOnClickEvent();
                no_shake_Btn_attr_lvup(new_inputEvent);
            }
            else
            {
                AlterManager.GetInstence().Alter(CfgData.GetLanString("7"), 2);  //提示道具不足
            }
            
        }
        else if (up_type == "gain_score")    //得分
        {
            // Score gain uses the gain column of the next-level growth row as its cost.
            int need_item_num = PlayerModel.GetInstence().GrowUpData().GetLineFromKey((PlayerModel.GetInstence().PlayerGrowUp_gain_score[select_player_id] + 1).ToString()).GetInt("gain");     //需求升级道具数量
            int curr_item_num = PlayerModel.GetInstence().GetItem(up_grade_id);
            if (curr_item_num >= need_item_num)//满足升级条件
            {
                GetGameObject("EFX_ui_item_03").SetActive(false);
                GetGameObject("EFX_ui_item_03").SetActive(true);
                GetGameObject("EFX_ui_Levelup_01").SetActive(false);
                GetGameObject("EFX_ui_Levelup_01").SetActive(true);

                PlayerModel.GetInstence().SetItem(up_grade_id, -need_item_num);
                PlayerModel.GetInstence().PlayerGrowUpLV(PlayerModel.PlayerGrowUp.GAIN_SCORE,select_player_id);
                InputUIOnClickEvent new_inputEvent = new InputUIOnClickEvent();
                no_shake_Btn_attr_lvup(new_inputEvent);
            }
            else
            {
                AlterManager.GetInstence().Alter(CfgData.GetLanString("7"), 2);  //提示道具不足
            }
            
        }
        else if (up_type == "gain_gold")    //获取金币
        {
            // Gold gain uses the gaincoin column of the next-level growth row as its cost.
            int need_item_num = PlayerModel.GetInstence().GrowUpData().GetLineFromKey((PlayerModel.GetInstence().PlayerGrowUp_gain_gold[select_player_id] + 1).ToString()).GetInt("gaincoin");     //需求升级道具数量
            int curr_item_num = PlayerModel.GetInstence().GetItem(up_grade_id);
            if (curr_item_num >= need_item_num)//满足升级条件
            {
                GetGameObject("EFX_ui_item_04").SetActive(false);
                GetGameObject("EFX_ui_item_04").SetActive(true);
                GetGameObject("EFX_ui_Levelup_01").SetActive(false);
                GetGameObject("EFX_ui_Levelup_01").SetActive(true);

                PlayerModel.GetInstence().SetItem(up_grade_id, -need_item_num);
                PlayerModel.GetInstence().PlayerGrowUpLV(PlayerModel.PlayerGrowUp.GAIN_GOLD,select_player_id);
                InputUIOnClickEvent new_inputEvent = new InputUIOnClickEvent();
                no_shake_Btn_attr_lvup(new_inputEvent);
            }
            else
            {
                AlterManager.GetInstence().Alter(CfgData.GetLanString("7"), 2);  //提示道具不足
            }           
        }
        else if (up_type == "skill_cd")     //技能cd
        {
            // Cooldown uses the cd column of the next-level growth row as its cost.
            int need_item_num = PlayerModel.GetInstence().GrowUpData().GetLineFromKey((PlayerModel.GetInstence().PlayerGrowUp_skill_cd[select_player_id] + 1).ToString()).GetInt("cd");     //需求升级道具数量
            int curr_item_num = PlayerModel.GetInstence().GetItem(up_grade_id);
            if (curr_item_num >= need_item_num)//满足升级条件
            {
                GetGameObject("EFX_ui_item_05").SetActive(false);
                GetGameObject("EFX_ui_item_05").SetActive(true);
                GetGameObject("EFX_ui_Levelup_01").SetActive(false);
                GetGameObject("EFX_ui_Levelup_01").SetActive(true);

                PlayerModel.GetInstence().SetItem(up_grade_id, -need_item_num);
                PlayerModel.GetInstence().PlayerGrowUpLV(PlayerModel.PlayerGrowUp.SKILL_CD,select_player_id);
                InputUIOnClickEvent new_inputEvent = new InputUIOnClickEvent();
                no_shake_Btn_attr_lvup(new_inputEvent);
            }
            else
            {
                AlterManager.GetInstence().Alter(CfgData.GetLanString("7"), 2);  //提示道具不足
            }
            
        }
        // Dispatched after every press, including refused upgrades and unknown keys, because it
        // sits outside all branches.
        GlobalEvent.DispatchEvent(PlayerModel.ModelEvents.levelup);
    }

    //角色属性说明
    private void player_info_button(InputUILongPressEvent e)
    {
        // Long press shows the tips panel and releasing hides it; other event types leave it
        // unchanged.
        if (e.m_LongPressType == InputUIEventType.LongPress)
        {
            GetGameObject("lay_info_tips").SetActive(true);
        }
        else if (e.m_LongPressType == InputUIEventType.PressUp)
        {
            GetGameObject("lay_info_tips").SetActive(false);
        }
    }


    //打开箱子
    private void Btn_open(InputUIOnClickEvent inputEvent)
    {
        Debug.Log("开箱子  A " + open_box_id);
        // BoxOpenOK is passed as the completion callback, so the bag reloads after the box is
        // opened.
        Game.GetInstence().BoxOpen(open_box_id, BoxOpenOK);
    }

    /// <summary>
    /// Reloads items and keys with the same filter as OnOpen, hides the detail panel, refreshes the
    /// visible rows and then selects the first item.
    /// </summary>
    public void Refresh()
    {
        // Same filter as OnOpen: display 1 in the item row and a count above zero.
        items = PlayerModel.GetInstence().GetItems((string id, int num) => {
            bool isdisplay = false;

            SingleData sd = PlayerModel.GetInstence().ItemData().GetLineFromKey(id);
            if (sd != null)
            {
                int display = sd.GetInt("display");
                if(display == 1)
                {
                    isdisplay = true;
                }
            }

            if (num <= 0)
                isdisplay = false;

            return isdisplay;
        }
        );
        keys = new List<string>(items.Keys);
        // Hidden first so a stale detail stays hidden when the list is empty and Show_bag selects
        // nothing.
        SetActive("lay_detail_info", false);

        // Redraws the rows from the updated data; the page count set in OnOpen is not rebuilt
        // here.
        rsr.Refresh();

        Show_bag();
    }

    // 开箱子后的接口
    public void BoxOpenOK()
    {
        // Completion callback for Game.BoxOpen; Refresh makes items gained or spent by the box
        // show up.
        Debug.Log("开箱子 OK1 ");
        Refresh();
    }
    //替换模型和模型位置
    private void change_model(bool show, string cfg_id)
    {
        // The previous model is released first, so each call leaves at most one model from this
        // window.
        PlayerModel.GetInstence().ClearUIModel(model_go);
        model_go = null;

        // show only toggles lay_ani_model; a model is created under lay_model either way.
        GetGameObject("lay_ani_model").SetActive(show);

        model_go = PlayerModel.GetInstence().SetUIModel(cfg_id, this.GetGameObject("lay_model"), 20f, 180f, 0f, 400f, true, -20f, 0f, 8, 0.05f);
    }

    #region UI BTN

    private void Return(InputUIOnClickEvent inputEvent)
    {
        // Closing goes through MainMenuStatus rather than closing the window directly, so OnClose
        // runs as part of that status's close path.
        ApplicationStatusManager.GetStatus<MainMenuStatus>().CloseBagWindow();
    }

    #endregion
}
