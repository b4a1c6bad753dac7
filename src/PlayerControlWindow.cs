/*
 * Runs the in-battle control overlay: three item slots, a push button, a skill button with a
 * cooldown bar, and movement through either a joystick or a four-point pad, all feeding Game.
 * OnOpen loads item and shop keys from the player's settings, draws the slots and registers the
 * listeners, then starts a 0.1 s timer that OnClose destroys. Pressing the pad sets button_push,
 * after which Update re-picks the nearest direction point every frame until release. While
 * button_push is clear, Update reads WASD, J and Space instead. An empty item slot opens a
 * purchase flow rather than using an item.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerControlWindow : UIWindowBase 
{
    private bool button_push;
    private Sprite button_enable;
    private Sprite button_disable;
    private GameObject go_arrow;
    /// <summary>
    /// Item keys for slots 1 to 3 and the shop entries sold when a slot is empty; the lists keep
    /// them in slot order so the click parameter "0" to "2" indexes both.
    /// </summary>
    private string fight_item_1 = string.Empty;
    private string fight_item_2 = string.Empty;
    private string fight_item_3 = string.Empty;
    private string fight_item_shop_1 = string.Empty;
    private string fight_item_shop_2 = string.Empty;
    private string fight_item_shop_3 = string.Empty;
    private List<string> fight_item_list = new List<string>();
    private List<string> fight_item_shop_list = new List<string>();

    /// <summary>
    /// Remaining share of the skill cooldown, shown on the slider.
    /// </summary>
    private float skill_fl;
    /// <summary>
    /// Slot chosen by the latest ClickItem; comp_use_item reads it to pick the effect, including
    /// from purchase callbacks that run later.
    /// </summary>
    private int click_index;

    private Vector3 last_pos = Vector3.zero;
    /// <summary>
    /// Screen positions of the four pad points, captured on press and reused by UiButtonCheck each
    /// frame.
    /// </summary>
    private Vector3 pos_up;
    private Vector3 pos_down;
    private Vector3 pos_left;
    private Vector3 pos_right;
    private Vector3 min_pos = Vector3.zero;
    /// <summary>
    /// Squared screen distances from the nearest touch to each pad point.
    /// </summary>
    private float up_dis;
    private float down_dis;
    private float left_dis;
    private float right_dis;

    private Vector3 moveDir;
    private Vector3 v3_right_up = new Vector3(0.8f, 0, 0.5f);
    private Vector3 v3_right_down = new Vector3(0.8f, 0, -0.5f);
    private Vector3 v3_left_up = new Vector3(-0.8f, 0, 0.5f);
    private Vector3 v3_left_down = new Vector3(-0.8f, 0, -0.5f);

    

    private Vector3 n_dir;
    private Vector3 s_dir;

    public override void OnOpen()
    {
        go_arrow = GetGameObject("content_arrow_i");
        // Lists are recreated so reopening the window does not append a second set of keys.
        fight_item_list = new List<string>();
        fight_item_shop_list = new List<string>();

        fight_item_1 = PlayerModel.GetInstence().SetData().GetLineFromKey("fight_item_1").GetString("val");
        fight_item_2 = PlayerModel.GetInstence().SetData().GetLineFromKey("fight_item_2").GetString("val");
        fight_item_3 = PlayerModel.GetInstence().SetData().GetLineFromKey("fight_item_3").GetString("val");

        fight_item_shop_1 = PlayerModel.GetInstence().SetData().GetLineFromKey("fight_item_shop_1").GetString("val");
        fight_item_shop_2 = PlayerModel.GetInstence().SetData().GetLineFromKey("fight_item_shop_2").GetString("val");
        fight_item_shop_3 = PlayerModel.GetInstence().SetData().GetLineFromKey("fight_item_shop_3").GetString("val");

        fight_item_list.Add(fight_item_1);
        fight_item_list.Add(fight_item_2);
        fight_item_list.Add(fight_item_3);

        fight_item_shop_list.Add(fight_item_shop_1);
        fight_item_shop_list.Add(fight_item_shop_2);
        fight_item_shop_list.Add(fight_item_shop_3);

        ShowFightItem();

        AddOnClickListener("item_1", ClickItem, "0");
        AddOnClickListener("item_2", ClickItem, "1");
        AddOnClickListener("item_3", ClickItem, "2");

        // The guide starts only when the openguide setting's valBool is true.
        if (PlayerModel.GetInstence().SetData().GetLineFromKey("openguide").GetBool("valBool") == true)
            GuideSyetem.Instance.Start();

        // Skill button appears only after at least two cleared stages.
        GetGameObject("skill").SetActive(PlayerModel.GetInstence().hero.clear_stage >= 2);

        // The whole pad area is one long-press target; which direction was pressed is worked out
        // from touch distances, not from separate buttons.
        AddLongPressListener("real_ctrl", vice_buttion_push_right);
        

        AddLongPressListener("push", push_key);
        AddOnClickListener("push", click_push_key);
        AddLongPressListener("skill", skill_key);
        AddOnClickListener("skill", click_skill_key);

        button_enable = (Sprite)Resources.Load("UI/PlayerControlWindow/UI_caozuo_0",typeof(Sprite));
        button_disable = (Sprite)Resources.Load("UI/PlayerControlWindow/UI_caozuo_1", typeof(Sprite));
        // All four pad sprites start in the disabled look.
        ChangeButtonColor_Disable();

        GetGameObject("JoyClick").GetComponent<UGUIJoyStick_hide>().onJoyStick = JoyStitickMove;

        UGUITool.set_icon(GetImage("skill_icon"), PlayerModel.GetInstence().hero.player_sd.GetString("skillicon"));
        // Refreshes the cooldown slider every 0.1 s; the name "skill_icon" is what OnClose uses to
        // destroy it.
        Timer.AddTimer(0.1f, false, 999999, "skill_icon", Skill_cd_100MS );
    }

    public void Skill_cd_100MS(object[] l_objs)
    {
        // Fraction of the cooldown still to run: with a 10 s cooldown ending at time 25 and the
        // clock at 20, (25 - 20) / 10 = 0.5. After the end time has passed the value drops below
        // zero.
        skill_fl = ( Game.GetInstence().player_skill_cd_next - Game.GetInstence().GetTime() ) / Game.GetInstence().player_skill_cd;
        GetSlider("skill_cd_slider").value = skill_fl;
    }

    public override void OnClose()
    {
        Timer.DestroyTimer("skill_icon");
    }
    private void ClickItem(InputUIOnClickEvent e)
    {
        // The parameter is "0", "1" or "2" as registered in OnOpen and indexes both item and shop
        // lists.
        click_index = int.Parse(e.m_pram);
        string use_item = fight_item_list[click_index];

        // With stock: spend one, apply it, redraw the counts.
        if (PlayerModel.GetInstence().GetItem(use_item) > 0)
        {
            PlayerModel.GetInstence().SetItem(use_item, -1);
            comp_use_item(use_item);
            ShowFightItem();
        }
        else
        {
            // Without stock, false is passed to set_pause while the purchase runs; each of the
            // four Buy callbacks passes true back, so the state is restored however the purchase
            // ends.
            Game.GetInstence().set_pause(false);
            PlayerModel.GetInstence().Buy(fight_item_shop_list[click_index], (string _shopid, PlayerModel.MoneyType _mt) =>
            {
                // Purchase success: the bought item is spent at once with the same -1 step.
                Game.GetInstence().set_pause(true);
                PlayerModel.GetInstence().SetItem(use_item, -1);
                comp_use_item(use_item);
            }, (string _shopid, PlayerModel.MoneyType _mt) =>
            {
                Game.GetInstence().set_pause(true);
                // Converts the money type to the MoneyTips member of the same name and shows the
                // localized string keyed by that member's integer value; a name absent from
                // MoneyTips makes Enum.Parse throw.
                PlayerModel.MoneyTips _money_tip = (PlayerModel.MoneyTips)System.Enum.Parse(typeof(PlayerModel.MoneyTips), _mt.ToString());
                AlterManager.GetInstence().Alter(CfgData.GetLanString(((int)_money_tip).ToString()));
            }, (string _shopid, PlayerModel.MoneyType _mt) =>
            {
                Game.GetInstence().set_pause(true);
                Debug.Log(string.Format("==>Btn_Buy Cash:{0}", _shopid));
                // This branch hands the shop id to the store payment call.
                IOSPurchasing.GetInstence().Pay(_shopid);
            }, (string _shopid, PlayerModel.MoneyType _mt) =>
            {
                Game.GetInstence().set_pause(true);
            });
        }
    }

    private void comp_use_item(string use_item)
    {
        // Switching each effect object off and on restarts it even if still playing. Slots 0, 1
        // and 2 map to three effects; any other index plays none but the item is still applied
        // below.
        if (click_index == 0)
        {
            GetGameObject("EFX_ui_liliang").SetActive(false);
            GetGameObject("EFX_ui_liliang").SetActive(true);
        }
        else if (click_index == 1)
        {
            GetGameObject("EFX_ui_sudu").SetActive(false);
            GetGameObject("EFX_ui_sudu").SetActive(true);
        }
        else if (click_index == 2)
        {
            GetGameObject("EFX_res_bing").SetActive(false);
            GetGameObject("EFX_res_bing").SetActive(true);
        }
        // The item's effect is applied by Game for the current player's id.
        Game.GetInstence().UseItem(LorvaLor.GetInstence().GetPlayer().id, use_item);
    }

    private void ShowFightItem()
    {
        UGUITool.set_icon(GetImage("item_icon_1"), PlayerModel.GetInstence().ItemData().GetLineFromKey(fight_item_1).GetString("icon"));
        // Each slot shows its icon; a positive count hides the disabled overlay and prints the
        // count, while zero shows the overlay and "+" instead. Slots 2 and 3 repeat this.
        if (PlayerModel.GetInstence().GetItem(fight_item_1) > 0)
        {
            GetGameObject("item_disable_1").SetActive(false);
            GetText("item_num_1").text = PlayerModel.GetInstence().GetItem(fight_item_1).ToString();
        }
        else
        {
            GetGameObject("item_disable_1").SetActive(true);
            GetText("item_num_1").text = "+";
        }

        UGUITool.set_icon(GetImage("item_icon_2"), PlayerModel.GetInstence().ItemData().GetLineFromKey(fight_item_2).GetString("icon"));
        if (PlayerModel.GetInstence().GetItem(fight_item_2) > 0)
        {
            GetGameObject("item_disable_2").SetActive(false);
            GetText("item_num_2").text = PlayerModel.GetInstence().GetItem(fight_item_2).ToString();
        }
        else
        {
            GetGameObject("item_disable_2").SetActive(true);
            GetText("item_num_2").text = "+";
        }

        UGUITool.set_icon(GetImage("item_icon_3"), PlayerModel.GetInstence().ItemData().GetLineFromKey(fight_item_3).GetString("icon"));
        if (PlayerModel.GetInstence().GetItem(fight_item_3) > 0)
        {
            GetGameObject("item_disable_3").SetActive(false);
            GetText("item_num_3").text = PlayerModel.GetInstence().GetItem(fight_item_3).ToString();
        }
        else
        {
            GetGameObject("item_disable_3").SetActive(true);
            GetText("item_num_3").text = "+";
        }
    }

    

    public void ChangeButtonSide( int button_type )
    {
        // Type 1 resets the pad rotation to 0; type 2 turns it 315 degrees about z; other values
        // leave it unchanged.
        if(button_type == 1)
        {
            GetGameObject("all_button").transform.eulerAngles = new Vector3(0,0,0);
        }
        else if( button_type == 2 )
        {
            GetGameObject("all_button").transform.eulerAngles = new Vector3(0,0,315);
        }
    }


    private float GetUIPointDis_Editor(Vector3 pos)
    {
        // Squared distance in screen pixels from pos to the mouse; squared values avoid a square
        // root and match the squared limit in GetMinPos.
        return ( pos.x - Input.mousePosition.x ) * (pos.x - Input.mousePosition.x) + ( pos.y - Input.mousePosition.y ) * (pos.y - Input.mousePosition.y) * 1;
    }

    private float GetUIPointDis_Other(Vector3 pos)
    {
        // Starts from a huge sentinel so that with no touches the result is far above GetMinPos's
        // limit and no direction is picked; otherwise it returns the squared distance to the
        // closest touch.
        float distance = 100000000000;
        for (int i = 0; i < Input.touchCount; i++)
        {
            float dis = (pos.x - Input.touches[i].position.x) * (pos.x - Input.touches[i].position.x) + (pos.y - Input.touches[i].position.y) * (pos.y - Input.touches[i].position.y);
            if (dis < distance)
                distance = dis;
        }
        return distance;
    }

    private Vector3 GetMinPos()
    {
        // Strict comparisons in up, down, left, right order mean a tie keeps the earlier
        // direction.
        float min_dis = 9999999.0f;
        Vector3 result_pos = Vector3.zero;
        if( up_dis < min_dis )
        {
            min_dis = up_dis;
            result_pos = Vector3.up;
        }
        if( down_dis < min_dis )
        {
            min_dis = down_dis;
            result_pos = Vector3.down;
        }
        if( left_dis < min_dis )
        {
            min_dis = left_dis;
            result_pos = Vector3.left;
        }
        if( right_dis < min_dis )
        {
            min_dis = right_dis;
            result_pos = Vector3.right;
        }

        //限定按下距离
        if(min_dis > 40000)
        {
            // 40000 is 200 pixels squared: up at 150 px (22500) beats right at 180 px (32400), but
            // if the nearest point is 250 px away (62500) the result is Vector3.zero, meaning no
            // direction.
            result_pos = Vector3.zero;
        }

        return result_pos;
    }

    private void vice_buttion_push_right(InputUILongPressEvent e)
    {
        // Release: restore idle sprites, stop the per-frame check and send a release event; Game
        // receives Vector3.up here whatever direction was held.
        if (e.m_LongPressType == InputUIEventType.PressUp)
        {
            ChangeButtonColor_Disable();
            button_push = false;
            Game.GetInstence().PlayerControl(Vector3.up, e);
        }
        else
        {
            // Press: advance the guide, project the four anchors to screen space through the UI
            // camera, and enter held mode only if some touch lies within range.
            GuideSyetem.Instance.Next();
            pos_up = UIManager.s_UIcamera.WorldToScreenPoint(GetGameObject("up_point").transform.position);
            pos_down = UIManager.s_UIcamera.WorldToScreenPoint(GetGameObject("down_point").transform.position);
            pos_left = UIManager.s_UIcamera.WorldToScreenPoint(GetGameObject("left_point").transform.position);
            pos_right = UIManager.s_UIcamera.WorldToScreenPoint(GetGameObject("right_point").transform.position);
            up_dis = GetUIPointDis_Other(pos_up);
            down_dis = GetUIPointDis_Other(pos_down);
            left_dis = GetUIPointDis_Other(pos_left);
            right_dis = GetUIPointDis_Other(pos_right);

            min_pos = GetMinPos();
            if (min_pos != Vector3.zero)
            {
                button_push = true;
            }
        }
    }


    private void UiButtonCheck()
    {
        // Runs every frame while held, re-measuring against the cached anchors so sliding a finger
        // across the pad changes direction. If no touch is within range nothing is sent and the
        // highlight stays as it was.
        up_dis = GetUIPointDis_Other(pos_up);
        down_dis = GetUIPointDis_Other(pos_down);
        left_dis = GetUIPointDis_Other(pos_left);
        right_dis = GetUIPointDis_Other(pos_right);

        min_pos = GetMinPos();
        if (min_pos != Vector3.zero)
        {
            InputUILongPressEvent dir_ui_event = new InputUILongPressEvent();
            dir_ui_event.m_LongPressType = InputUIEventType.PressDown;

            // Clear all, then light the chosen one, so only one direction shows as active.
            ChangeButtonColor_Disable();
            ChangeButtonColor_Enable(min_pos);

            Game.GetInstence().PlayerControl(min_pos, dir_ui_event);
        }
    }

    private void ChangeButtonColor_Disable()
    {
        GetImage("up").sprite = button_disable;
        GetImage("down").sprite = button_disable;
        GetImage("left").sprite = button_disable;
        GetImage("right").sprite = button_disable;
    }

    private void ChangeButtonColor_Enable(Vector3 side)
    {
        if (side == Vector3.up)
        {
            GetImage("up").sprite = button_enable;
        }
        else if (side == Vector3.down)
        {
            GetImage("down").sprite = button_enable;
        }
        else if (side == Vector3.left)
        {
            GetImage("left").sprite = button_enable;
        }
        else if (side == Vector3.right)
        {
            GetImage("right").sprite = button_enable;
        }
    }

    public override void OnRefresh()
    {

    }

    private Vector3 JoyStitickMove_v3_1 = new Vector3(1, 0, 0);
    private Vector3 JoyStitickMove_v3_to = new Vector3(0, 0, 0);
    float angle_360(Vector3 from_, Vector3 to_)
    {
        // Vector3.Angle only spans 0 to 180; mirroring when to_.z is not positive stretches it to
        // a full turn. From (1,0,0): (0,0,1) gives 90, (0,0,-1) gives 360 - 90 = 270, (-1,0,0)
        // gives 180.
        if (to_.z > 0)
        {
            return Vector3.Angle(from_, to_);
        }
        else
        {
            return 360f - Vector3.Angle(from_, to_);
        }
    }




    void JoyStitickMove(Vector3 dir)
    {
        // The arrow's z rotation follows the joystick direction in the x/z plane.
        JoyStitickMove_v3_to.z = angle_360(JoyStitickMove_v3_1 , dir);
        GetGameObject("content_arrow").transform.eulerAngles = JoyStitickMove_v3_to;

        InputUILongPressEvent dir_ui_event = new InputUILongPressEvent();

        moveDir = Vector3.zero;
        // A zero vector means the stick was released.
        if (dir == Vector3.zero)
        {
            dir_ui_event.m_LongPressType = InputUIEventType.PressUp;
        }
        else
        {
            dir_ui_event.m_LongPressType = InputUIEventType.PressDown;
        }
              
        // The diagonals x = z and x = -z split the plane into quadrants: (0.9,0,0.3) has x > z and
        // x + z > 0, so right; (0,0,-1) gives down; (-1,0,0) gives left. A zero vector falls
        // through to left, sent as PressUp.
        if (dir.x > dir.z)
        {
            if (dir.x + dir.z > 0)
                moveDir = Vector3.right;
            else
                moveDir = Vector3.down;
        }
        else
        {
            if (dir.x + dir.z > 0)
                moveDir = Vector3.up;
            else
                moveDir = Vector3.left;
        }
        n_dir = dir.normalized;    
        // The same quadrant direction is passed for both direction arguments.
        Game.GetInstence().PlayerControl_CVT(moveDir, moveDir, dir_ui_event);
    }

    public void ChangeMoveWay()
    {
        // Flips the joystick and the button pad separately; they alternate only if exactly one is
        // visible beforehand.
        GameObject go_VirtualRocker = GetGameObject("Rocker");
        go_VirtualRocker.SetActive(!go_VirtualRocker.activeSelf);

        GameObject go_AllButton = GetGameObject("all_button");
        go_AllButton.SetActive(!go_AllButton.activeSelf);
    }

    private void push_up(InputUILongPressEvent e)
    {
        // These four handlers forward only press and release events, each with its fixed
        // direction; other event types are dropped.
        if (e.m_LongPressType == InputUIEventType.PressDown || e.m_LongPressType == InputUIEventType.PressUp)
        {
            Game.GetInstence().PlayerControl(Vector3.up, e);
        }
    }

    private void push_down(InputUILongPressEvent e)
    {
        if (e.m_LongPressType == InputUIEventType.PressDown || e.m_LongPressType == InputUIEventType.PressUp)
        {
            Game.GetInstence().PlayerControl(Vector3.down, e);
        }
    }

    private void push_left(InputUILongPressEvent e)
    {
        if (e.m_LongPressType == InputUIEventType.PressDown || e.m_LongPressType == InputUIEventType.PressUp)
        {
            Game.GetInstence().PlayerControl(Vector3.left, e);
        }
    }

    private void push_right(InputUILongPressEvent e)
    {
        if (e.m_LongPressType == InputUIEventType.PressDown || e.m_LongPressType == InputUIEventType.PressUp)
        {
            Game.GetInstence().PlayerControl(Vector3.right, e);
        }
    }

    private void push_key(InputUILongPressEvent e)
    {
        // On press: short vibration, remember the current facing in save_last_player_side, start
        // the player's push action, and 0.21 s later let Game resolve the push.
        if (e.m_LongPressType == InputUIEventType.PressDown)
        {
            VibrateTool.Play(10);
            Game.GetInstence().save_last_player_side = Game.GetInstence().last_player_side;
            LorvaLor.GetInstence().GetPlayer().PlayerPush();
            Timer.DelayCallBack(0.21f, (object[] t) => {
                Game.GetInstence().Player_push();
            });           
        }
        
    }
    private void click_push_key(InputUIOnClickEvent e)
    {
        
    }

    private void click_skill_key(InputUIOnClickEvent e)
    {
        
    }
 
    private void skill_key(InputUILongPressEvent e)
    {
        if (e.m_LongPressType == InputUIEventType.PressDown)
        {
            VibrateTool.Play(10);
            // Same facing snapshot as push_key, but the skill resolves at once.
            Game.GetInstence().save_last_player_side = Game.GetInstence().last_player_side;
            Game.GetInstence().Player_skill();
        }
    }

    private void touch_check()
    {
        if (go_arrow)
        {
            // The joystick arrow is visible only while the left mouse button is held or any touch
            // is down.
            if ( Input.GetMouseButton( 0 ) || Input.touchCount > 0  )
            {
                go_arrow.SetActive(true);
            }
            else
            {
                go_arrow.SetActive(false);
            }
        }
    }

    private void Update()
    {
        touch_check();

		// While the pad is held, keyboard input is ignored.
		if ( button_push )
        {
            UiButtonCheck();
        }
        else
		{
            // Holding G calls StageWin on every frame it is down.
            if( Input.GetKey(KeyCode.G) )
            {
                Game.GetInstence().StageWin();
            }


            // Counts WASD keys currently held to choose between the two modes below.
            int key_num = 0;
            if (Input.GetKey(KeyCode.W))
                key_num++;
            if (Input.GetKey(KeyCode.S))
                key_num++;
            if (Input.GetKey(KeyCode.A))
                key_num ++;
            if (Input.GetKey(KeyCode.D))
                key_num ++;

            // One event object is reused for every call this frame, its type set just before each
            // call.
            InputUILongPressEvent dir_ui_event = new InputUILongPressEvent();

            //多键控制
            if( key_num > 1 )
            {
                // With two or more keys held, only key edges are sent: a press sends PressDown and
                // a release sends PressUp, checked in W, A, S, D order.
                if (Input.GetKeyDown(KeyCode.W))
                {
                    dir_ui_event.m_LongPressType = InputUIEventType.PressDown;
                    push_up(dir_ui_event);
                }
                if (Input.GetKeyUp(KeyCode.W))
                {
                    dir_ui_event.m_LongPressType = InputUIEventType.PressUp;
                    push_up(dir_ui_event);
                }
                if (Input.GetKeyDown(KeyCode.A))
                {
                    dir_ui_event.m_LongPressType = InputUIEventType.PressDown;
                    push_left(dir_ui_event);
                }
                if (Input.GetKeyUp(KeyCode.A))
                {
                    dir_ui_event.m_LongPressType = InputUIEventType.PressUp;
                    push_left(dir_ui_event);
                }
                if (Input.GetKeyDown(KeyCode.S))
                {
                    dir_ui_event.m_LongPressType = InputUIEventType.PressDown;
                    push_down(dir_ui_event);
                }
                if (Input.GetKeyUp(KeyCode.S))
                {
                    dir_ui_event.m_LongPressType = InputUIEventType.PressUp;
                    push_down(dir_ui_event);
                }
                if (Input.GetKeyDown(KeyCode.D))
                {
                    dir_ui_event.m_LongPressType = InputUIEventType.PressDown;
                    push_right(dir_ui_event);
                }
                if (Input.GetKeyUp(KeyCode.D))
                {
                    dir_ui_event.m_LongPressType = InputUIEventType.PressUp;
                    push_right(dir_ui_event);
                }
            }
            //单键控制
            else if( key_num == 1 )
            {
                // With exactly one key, PressDown is sent every frame it is held; when the last
                // key is released the count is 0 and neither branch runs.
                if (Input.GetKey(KeyCode.W))
                {
                    dir_ui_event.m_LongPressType = InputUIEventType.PressDown;
                    push_up(dir_ui_event);
                }
                if (Input.GetKey(KeyCode.S))
                {
                    dir_ui_event.m_LongPressType = InputUIEventType.PressDown;
                    push_down(dir_ui_event);
                }
                if (Input.GetKey(KeyCode.A))
                {
                    dir_ui_event.m_LongPressType = InputUIEventType.PressDown;
                    push_left(dir_ui_event);
                }
                if (Input.GetKey(KeyCode.D))
                {
                    dir_ui_event.m_LongPressType = InputUIEventType.PressDown;
                    push_right(dir_ui_event);
                }
            }
            // J and Space both trigger push on the frame the key goes down.
            if (Input.GetKeyDown(KeyCode.J) )
            {
                dir_ui_event.m_LongPressType = InputUIEventType.PressDown;
                push_key(dir_ui_event);
            }

            if( Input.GetKeyDown(KeyCode.Space) )
            {
                // Stores a real-time mark 0.3 s ahead in space_cd.
                space_cd = Time.realtimeSinceStartup + 0.3f;
                dir_ui_event.m_LongPressType = InputUIEventType.PressDown;
                push_key(dir_ui_event);
            }

            
        }
    }
    private float space_cd = 0;
}
