/*
 * Pre-level screen for the current level. It shows the earned stars, the hero's gold and score
 * bonuses, the hero model, and three booster slots fixed in the constructor. Each slot shows buy
 * when none are owned, otherwise use or selected. Every change is stored in useitem, redrawn by
 * UpdateItems and passed to PlayerModel.SetWithLevelItem. The go button plays an animation and
 * then starts the level after a delay; meanwhile clicklock, mirrored on the ShopBar, blocks every
 * other button.
 */
using System.Collections.Generic;
using UnityEngine;

public class Level_InfoWindow : UIWindowBase
{

    private SceneObject model_go;

    private ShopBar shopbar;
    /// <summary>
    /// Booster item ids by slot. The slot index picks the named UI elements, so the order matters
    /// and the count must stay at three.
    /// </summary>
    List<string> items;

    //ID 1=on 0off
    private Dictionary<string, int> useitem;

    /// <summary>
    /// Set while the go sequence runs; every button handler returns early while it is true.
    /// </summary>
    private bool clicklock;

    public Level_InfoWindow()
    {
        items = new List<string>();

        items.Add("3505");
        items.Add("3507");
        items.Add("3501");
    }
    public override void OnClose()
    {
        // Cleared so that the next open builds a fresh dictionary in which every slot is
        // unselected.
        useitem = null;
        PlayerModel.GetInstence().ClearUIModel(model_go);
        model_go = null;
        shopbar.Close();
        shopbar = null;
    }


    public override void OnOpen()
    {
        //默认道具栏
        useitem = new Dictionary<string, int>();


        Game.GetInstence().UIAnimMain(gameObject);

        AddOnClickListener("btn_return", new InputEventHandle<InputUIOnClickEvent>(Return), null);
        AddOnClickListener("btn_go", new InputEventHandle<InputUIOnClickEvent>(Btn_go), null);

        UGUITool.set_icon(GetImage("btn_go"), "UI_beizhan_GO", true);
        UGUITool.set_icon(GetImage("btn_go_down"), "UI_beizhan_GO01", true);


        SetText("txt_skill_add_title", CfgData.GetLanString("Level_Info3"));
        SetText("txt_start_lv_num", string.Format(CfgData.GetLanString("Level_Info1") + " " + GameingStatus.curr_lv));

        int star = PlayerModel.GetInstence().GetStart(GameingStatus.curr_lv);

        SetActive("img_start_01", star > 0);
        SetActive("img_start_02", star > 1);
        SetActive("img_start_03", star > 2);

        SetActive("img_go_bg", false);
        SetActive("btn_go_down",false);

        SetText("txt_num_gold",PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.GAIN_GOLD, PlayerModel.GetInstence().hero.cfgid).ToString("P0"));
        SetText("txt_num_power", PlayerModel.GetInstence().GetGrowUp_ATTR(PlayerModel.PlayerGrowUp.GAIN_SCORE, PlayerModel.GetInstence().hero.cfgid).ToString("P0"));

        //初始化按钮
        for (int i = items.Count, idx = 0; idx < i; idx++)
        {
            if (string.IsNullOrEmpty(items[idx]))
                continue;

            useitem.Add(items[idx], 0);

            string item_buy_str        = string.Format("btn_buy_0{0}"    , idx);
            string item_use_str        = string.Format("btn_use_0{0}"    , idx);
            string item_buyok_str      = string.Format("btn_buyok_0{0}"  , idx);

            AddOnClickListener(item_buy_str, new InputEventHandle<InputUIOnClickEvent>(Btn_Buy), items[idx]);
            AddOnClickListener(item_use_str, new InputEventHandle<InputUIOnClickEvent>(Btn_Use), items[idx]);
            AddOnClickListener(item_buyok_str, new InputEventHandle<InputUIOnClickEvent>(Btn_OK), items[idx]);

            SetText(string.Format("txt_free_0{0}", idx), CfgData.GetLanString("Level_Info2"));
        }

        shopbar = CreateItem("lay_top", "lay_top") as ShopBar;
        shopbar.Init();

        UpdateItems();
        PlayerModel.GetInstence().SetWithLevelItem(useitem);

        model_go = PlayerModel.GetInstence().SetUIModel(PlayerModel.GetInstence().hero.cfgid, GetGameObject("lay_model"), 20, 180, 0, 400, false,-20,0,8);
        model_go.PlayAction(SceneObject.Actions.ide, 9999);

    }

    private void UpdateItems() {
        for (int i = items.Count,idx = 0; idx < i; idx++) {
            //创建描述

            string img_str = string.Format("img_item_icon_0{0}", idx);
            string num_str = string.Format("txt_item_num_0{0}", idx);
            string imgbuy_str = string.Format("img_buy_icon_0{0}", idx);
            string numbuy_str = string.Format("txt_buy_num_0{0}", idx);
            string item_buy_str = string.Format("btn_buy_0{0}", idx);
            string item_use_str = string.Format("btn_use_0{0}", idx);
            string item_buyok_str = string.Format("btn_buyok_0{0}", idx);

            // All three buttons are hidden first, so exactly one is shown afterwards: buy when
            // none are owned, otherwise use or selected according to the stored state.
            SetActive(item_use_str, false);
            SetActive(item_buy_str, false);
            SetActive(item_buyok_str, false);

            string itemid = items[idx];

            int stats = useitem[itemid];


            if (string.IsNullOrEmpty(itemid))
                continue;

            int itemnum = PlayerModel.GetInstence().GetItem(itemid);


            SingleData singleData = PlayerModel.GetInstence().ItemData().GetLineFromKey(itemid);
            UGUITool.set_icon(GetImage(img_str), singleData.GetString("icon"));

            SetText(num_str, itemnum.ToString());
            //拥有数量

            if (idx == 0 || idx == 2)
            {
                string txt_info_str = string.Format("txt_item_info_0{0}", idx);
                string txt_str = CfgData.GetLanString("Des_" + itemid).Replace("\\n","\n");
                SetText(txt_info_str, txt_str);
            }
            else
            {
                string my_icon_str = string.Format("img_get_icon_0{0}", idx);
                UGUITool.set_icon(GetImage(my_icon_str), singleData.GetString("icon"));
                SetText("txt_get_01", CfgData.GetLanString("Level_Info4"));
            }

            if (itemnum <= 0)
            {

                // The price icon and cost come from the shop row that sells this item; the icon is
                // taken from that row's pay item.
                SingleData shopdata = PlayerModel.GetInstence().UseItemIDGetShopItem(itemid);

                string shopiconpay = shopdata.GetString("pay");
                SingleData ssdan = PlayerModel.GetInstence().ItemData().GetLineFromKey(shopiconpay);

                UGUITool.set_icon(GetImage(imgbuy_str), ssdan.GetString("icon"));

                SetText(numbuy_str, shopdata.GetString("cost"));

                SetActive(item_buy_str, true);

            }
            else
            {
                SetActive(item_use_str, stats == 0);
                SetActive(item_buyok_str, stats == 1);
            }

        }
    }

    /// <summary>
    /// The state is stored, the slots are redrawn, and then the whole map is handed to PlayerModel,
    /// so the model receives the state the screen shows.
    /// </summary>
    private void UpdateBtns(string id, int stats) {
        useitem[id] = stats;
        UpdateItems();
        PlayerModel.GetInstence().SetWithLevelItem(useitem);
    }

    /// <summary>
    /// Deselects a booster: state 0 brings back its use button.
    /// </summary>
    private void Btn_OK(InputUIOnClickEvent e)
    {
        if (clicklock) {
            return;
        }

        string id = e.m_pram;
        UpdateBtns(id, 0);
    }
    /// <summary>
    /// Selects an owned booster: state 1 shows its selected button.
    /// </summary>
    private void Btn_Use(InputUIOnClickEvent e)
    {
        if (clicklock)
        {
            return;
        }

        string id = e.m_pram;
        UpdateBtns(id, 1);
    } 

    private void Btn_Buy(InputUIOnClickEvent e)
    {
        if (clicklock)
        {
            return;
        }

        string id = e.m_pram;
        // Buys through the shop row that sells this item; on success the booster is selected at
        // once.
        SingleData data = PlayerModel.GetInstence().UseItemIDGetShopItem(id);

        string shopid = data.GetString("id");

        PlayerModel.GetInstence().Buy(shopid,
            (_shopid, _mt) => {
                Debug.Log(string.Format("===>buy id:{0},shopid:{1}", id, _shopid));
                UpdateBtns(id, 1);
            }, (_shopid, _mt) => {
                // On failure, the tip value is converted to its MoneyTips member by name, and that
                // member's integer value is the language key of the alert.
                PlayerModel.MoneyTips mt = (PlayerModel.MoneyTips)System.Enum.Parse(typeof(PlayerModel.MoneyTips), _mt.ToString());
                AlterManager.GetInstence().Alter(CfgData.GetLanString(((int)mt).ToString()));

            },
            (_shopid, _mt) => {
            Debug.Log(string.Format("==>Btn_Buy Cash:{0}", _shopid));
                // The third callback passes the shop id to the store payment.
                IOSPurchasing.GetInstence().Pay(_shopid);
            }
            );
    }

    private void Btn_go(InputUIOnClickEvent inputEvent)
    {
        if (clicklock) {
            return;
        }

        // Locks this window and the top bar for the whole go sequence; both the early return below
        // and the delayed start unlock them again.
        clicklock = true;
        shopbar.clicklock = true;
        SetActive("img_go_bg", true);
        //减少一张票
        int power = int.Parse(shopbar.GetText("txt_power_num").text);
        if (power <= 0)
            power = 1;
        shopbar.SetText("txt_power_num", (power - 1).ToString());



        // With less than one health power, the locks are released, the overlay and the power count
        // are put back, and an alert is shown instead of starting the level.
        if (PlayerModel.GetInstence().GetHealthPower()<1) {
            clicklock = false;
            shopbar.clicklock = false;
            SetActive("img_go_bg", false);
            shopbar.SetText("txt_power_num", PlayerModel.GetInstence().GetHealthPower().ToString());

            SetActive("btn_go_down", false);
            AlterManager.GetInstence().Alter(CfgData.GetLanString("3"));
            return;
        }
        // When the slide ends, the effect plays for one second and the pressed button is shown.
        // After another 0.8 seconds the locks are released and the level starts.
        AnimSystem.UguiMove(GetGameObject("img_go_bg"), new Vector3(-69, 627, 0), Vector3.zero, 0.5f, 0, InterpType.OutCubic, false, RepeatType.Once, -1, (o) => {

            GameObject efx = GameObjectManager.CreateGameObjectByPool("EFX_ui_GO", GetGameObject("lay_ani_go"),true);

            efx.SetActive(false);
            efx.SetActive(true);
            efx.transform.localPosition = new Vector3(43.19f,64.9f,0);
            efx.transform.localScale = Vector3.one;

            GameObjectManager.DestroyGameObjectByPool(efx, 1f);


            SetActive("btn_go_down", true);
            Timer.DelayCallBack(0.8f,(p) =>
            {
                clicklock = false;
                shopbar.clicklock = false;
                ApplicationStatusManager.GetStatus<MainMenuStatus>().StartGame(GameingStatus.curr_lv);
            });



        } );

    }



    private void Return(InputUIOnClickEvent inputEvent)
    {
        if (clicklock) {
            return;
        }
        ApplicationStatusManager.GetStatus<MainMenuStatus>().CloseLevelInfoWindow();
    }
}
