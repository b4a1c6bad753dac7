/*
 * Runs one stage of a grid game through a single shared instance. StartGame loads the level,
 * pre-creates every monster wave, hooks the hit events and registers three named Timer callbacks,
 * which DestroyWorld removes. Game_100MS rebuilds the AllBox_Save and AllMonster_Save grids from
 * LorvaLor's objects on each call, so grid checks see positions up to one call old. Input arrives
 * through PlayerControl, PlayerControl_CVT, mouse_click_move, Player_push and Player_skill. A push
 * slides a box and records where it will stop, and BoxHit and MonsterHitOK then resolve what it
 * strikes. Kills, box deaths and pickups feed score, loot and the win checks, and StageWin or
 * StageLose set GameEnd.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public partial class Game
{
    /// <summary>
    /// Returns the one instance held in _inst. RoadFind and FindNullPoint also reach stage state
    /// through it, so every part of the class shares the same fields.
    /// </summary>
    public static Game GetInstence()
    {
        return _inst;
    }

    /// <summary>
    /// Timer callback registered under "player_sound". While PlayerMoveSound_play is set it plays
    /// one random footstep from step_sound on each call. isplaywalkeff records whether the walk
    /// effect is already attached, so that effect is started once per walk rather than once per
    /// step.
    /// </summary>
    private void PlayerMoveSound(object[] l_objs)
    {
        if (PlayerMoveSound_play)
        {
            // The random result indexes step_sound directly, so the role's movesound list must not
            // be empty.
            int ss = RandomService.GetRand(0, step_sound.Length);
            AudioManager.PlaySound2D(step_sound[ss]);

            if (isplaywalkeff == false)
            {
                // 开始行走
                if (stage_player_shuihua != null)
                {
                    // Any effect already on the player is deleted before the environment's walkfx
                    // effect is attached, so two effects do not pile up. When stage_player_shuihua
                    // is null the effect is skipped, but the flag below is still set.
                    LorvaLor.GetInstence().DelEff(LorvaLor.GetInstence().player.id);
                    LorvaLor.GetInstence().PlayEff(LorvaLor.GetInstence().player.id, stage_player_shuihua, 9999f, true, false);
                }
                isplaywalkeff = true;
            }
        }
        else
        {
            // 停止行走
            if (isplaywalkeff)
            {
                // 做延时
                isplaywalkeff = false;
                // The flag is cleared at once, but the effect is removed 0.65 s later, so it stays
                // visible briefly after stopping. When the callback fires it deletes whatever
                // effect the player has at that moment.
                Timer.DelayCallBack(0.65f, (o) =>
                {
                    LorvaLor.GetInstence().DelEff(LorvaLor.GetInstence().player.id);
                });
            }
        }
    }

    /// <summary>
    /// Stops the footstep loop and the player's motion in LorvaLor together. PlayerMoveSound
    /// notices the cleared flag on its next call and schedules removal of the walk effect.
    /// </summary>
    public void PlayerStop()
    {
        PlayerMoveSound_play = false;
        LorvaLor.GetInstence().PlayerStop();

    }

    /// <summary>
    /// Fast timer callback ("game_time2"). It advances game_time, runs AutoControl, and then, while
    /// click_save_move holds a target, steers the player one tile along a path toward it. The path
    /// is recomputed from save_player_pos on every call, so the route follows whatever is currently
    /// free.
    /// </summary>
    private void Every100MS_Auto_GO(object[] l_objs)
    {
        if (!start_is_ok) { return; }
        // game_time leaves out paused time. For example, pausing at game_time 30 and resuming at
        // realtime 100 makes set_pause store an offset of 70, so game_time restarts from 30. It
        // freezes whenever start_is_ok is false, because of the return above.
        game_time = Time.realtimeSinceStartup - off_set_game_time;
        AutoControl();
        // An x of -1 means there is no click target. Every exit below that reaches the goal or
        // finds no route resets x to -1 and stops the player.
        if (click_save_move.x != -1)
        {
            Point sa = new Point();
            sa.x = save_player_pos.x;
            sa.y = save_player_pos.y;
            Point sb = new Point();
            sb.x = click_save_move.x;
            sb.y = click_save_move.y;
            if (sa.x == sb.x && sa.y == sb.y)
            {
                click_save_move.x = -1;
                PlayerStop();
            }
            else
            {
                // The predicate flags box-layer objects and back-layer tiles whose AllCanWalk
                // entry is false. It flags no other layer, so monsters are not treated as
                // obstacles here.
                RoadFind roadf = LorvaLor.GetInstence().FindWay(
                    (obj) =>
                    {
                        bool outbool = false;
                        if (obj.type == LorvaLor.Layer.box || (obj.type == LorvaLor.Layer.back && !GetCanWalkSpace(obj.x, obj.y)))
                        {
                            outbool = true;
                        }
                        return outbool;
                    }
                );
                // The search runs from the click target to the player, and do_FindWay lists the
                // route back from its end point, so ways[0] is the tile next to the player. For
                // example, with the player at (2,2) and the target at (2,4), ways = [(2,3),(2,4)]
                // and the player heads for (2,3).
                roadf.FindWay(sb, sa);
                if (roadf.ways.Count == 0)
                {
                    click_save_move.x = -1;
                    PlayerStop();
                    return;
                }

                var tar_v2 = roadf.ways[0];  // 线路反着输出.

                // A next tile equal to the player's own tile would give a zero direction, so the
                // walk ends instead.
                if (tar_v2.x == save_player_pos.x && tar_v2.y == save_player_pos.y)
                {
                    click_save_move.x = -1;
                    PlayerStop();
                }
                else
                {
                    // Grid y maps to world z for this call. For example, a next tile (3,5) seen
                    // from (3,4) gives the direction (0,0,1).
                    Vector3 v3side = new Vector3(tar_v2.x - save_player_pos.x, 0, tar_v2.y - save_player_pos.y).normalized;
                    LorvaLor.GetInstence().PlayerMove(v3side);
                }
            }
        }
    }

    /// <summary>
    /// This is the only place that sets start_auto_control. AutoControl acts only while it is true,
    /// and it clears the flag itself when it finishes or steps aside for a click target.
    /// </summary>
    private void do_start_auto_control(bool tf)
    {
        start_auto_control = tf;
    }

    /// <summary>
    /// Handles four-way button events. Each PressDown sets auto_control_init and clears the stop
    /// target, and the call at the end then switches AutoControl on. As a result, AutoControl only
    /// stops the player once start_auto_time_check seconds pass without another PressDown. A
    /// release does not stop the player directly unless push_down_count drops below zero.
    /// </summary>
    public void PlayerControl(Vector3 side, InputUILongPressEvent push_type)
    {
        if (!start_is_ok) { return; }
        if (push_type.m_LongPressType == InputUIEventType.PressDown)
        {
            auto_control_init = true;

            do_start_auto_control(false);
            auto_control_tar_is_set = false;
        }

        // Vibration fires only when a press comes in a new direction. A release clears
        // last_shake_side, so pressing the same direction again after letting go vibrates again.
        if (push_type.m_LongPressType == InputUIEventType.PressDown && last_shake_side != side)
        {
            VibrateTool.Play(10);
            last_shake_side = side;
        }
        if (push_type.m_LongPressType == InputUIEventType.PressUp)
        {
            last_shake_side = Vector3.zero;
        }
        // GameEnd is checked after the vibration and auto-control reset, so those still run on a
        // finished stage while movement does not.
        if (GameEnd)
        {
            return;
        }
        if (push_type.m_LongPressType == InputUIEventType.PressDown)
        {
            if (PlayerModel.GetInstence().hero.BUFF_operation_reverse > 0)
            {
                side = reverse_side(side);
            }
            // A press at right angles to the last direction (vertical after horizontal, or the
            // reverse) counts as a turn. It is refused unless the player's transform is within 0.4
            // units of its tile centre. When accepted, the transform snaps to that centre so the
            // new movement starts on the grid line.
            if (check_shake_move(side))
            {
                if (check_shake_pos() == false)
                {
                    return;
                }

                player_obj_save.transform.position = LorvaLor.GetInstence().GetPos(save_player_pos.x, save_player_pos.y);
            }

            // push_down_count goes up on each press and down on each release. It is clamped at
            // zero by the release branch, which also stops the player when the count would go
            // negative.
            push_down_count += 1;
            last_player_side = side;
            PlayerMoveSound_play = true;
            do_start_auto_control(false);
            auto_control_tar_is_set = false;
            LorvaLor.GetInstence().PlayerMove(last_player_side);
        }
        else if (push_type.m_LongPressType == InputUIEventType.PressUp)
        {
            // On release the footsteps end and AutoControl takes over, gliding the player to a
            // tile centre instead of stopping it where it is.
            PlayerMoveSound_play = false;
            do_start_auto_control(true);

            push_down_count -= 1;
            if (push_down_count < 0)
            {
                push_down_count = 0;
                PlayerStop();
            }
        }
        else
        {
            // Any other event type only silences the footsteps.
            PlayerMoveSound_play = false;
        }
        // This runs for PressDown too, so AutoControl is always armed after a handled event. It is
        // held off only by the auto_control_init wait that a PressDown restarts.
        do_start_auto_control(true);
    }

    /// <summary>
    /// Handler for free-direction input. side is the movement vector passed straight to PlayerMove.
    /// side_4 is stored as last_player_side so pushes, skills and GetPushXY still pick a grid
    /// neighbour. Under the reverse buff the movement vector is negated. Release stops the player
    /// at once instead of handing off to AutoControl.
    /// </summary>
    public void PlayerControl_CVT(Vector3 side, Vector3 side_4, InputUILongPressEvent push_type)
    {
        if (!start_is_ok) { return; }
        if (GameEnd)
        {
            return;
        }
        if (push_type.m_LongPressType == InputUIEventType.PressDown)
        {
            if (PlayerModel.GetInstence().hero.BUFF_operation_reverse > 0)
            {
                side = reverse_side_CVT(side);
            }
            last_player_side = side_4;
            PlayerMoveSound_play = true;
            do_start_auto_control(false);
            LorvaLor.GetInstence().PlayerMove(side);
        }
        else if (push_type.m_LongPressType == InputUIEventType.PressUp)
        {
            PlayerMoveSound_play = false;
            PlayerStop();
        }
        else
        {
            PlayerMoveSound_play = false;
        }
    }

    /// <summary>
    /// Click handling in grid coordinates, where an x of -1 means the click hit nothing. A floor
    /// tile with no box becomes the walk target for Every100MS_Auto_GO. A box exactly one
    /// orthogonal step from the player is pushed immediately. Farther boxes and clicks with no
    /// floor under them are ignored.
    /// </summary>
    public void mouse_click_move(Vector2Int logic_point)
    {
        if (logic_point.x == -1)
        {
            return;
        }
        SceneObject push_a = get_obj_from_xy(logic_point);
        SceneObject push_b = get_obj_from_xy_back(logic_point);

        // get_obj_from_xy and get_obj_from_xy_back return a SceneObject with x = -1 when nothing
        // matches, so these tests read as "no box here" and "a floor tile exists here".
        if (push_a.x == -1 && push_b.x != -1)
        {
            click_save_move = logic_point;
        }
        else if (push_a.x != -1)
        {
            if (
                (
            push_a.x == save_player_pos.x && (Mathf.Abs(push_a.y - save_player_pos.y) == 1)
                ) ||
                (
            push_a.y == save_player_pos.y && (Mathf.Abs(push_a.x - save_player_pos.x) == 1)
                )
            )
            {
                // The direction is built in x/y. For example, a box at (4,6) with the player at
                // (4,5) gives (0,1,0), which equals Vector3.up, the form GetPushXY and Player_push
                // compare against.
                last_player_side = new Vector3(push_a.x - save_player_pos.x, push_a.y - save_player_pos.y, 0);
                save_last_player_side = last_player_side;

                // PlayerMove is followed at once by PlayerStop, so LorvaLor is given the box
                // direction without the player being left in motion. Player_push then reads that
                // direction back from save_last_player_side.
                LorvaLor.GetInstence().PlayerMove(save_last_player_side);
                LorvaLor.GetInstence().PlayerStop();
                LorvaLor.GetInstence().GetPlayer().PlayerPush();
                Player_push();
            }
        }
    }

    /// <summary>
    /// Applies the same turn test as check_shake_move. It snaps the player's transform to the tile
    /// centre itself and leaves the result in do_shake_move instead of returning it.
    /// </summary>
    private void try_shake_move(Vector3 side)
    {
        do_shake_move = false;
        if (last_player_side == Vector3.up || last_player_side == Vector3.down)
        {
            if (side == Vector3.left || side == Vector3.right)
            {
                do_shake_move = true;
            }
        }
        else if (last_player_side == Vector3.left || last_player_side == Vector3.right)
        {
            if (side == Vector3.up || side == Vector3.down)
            {
                do_shake_move = true;
            }
        }

        if (do_shake_move)
        {
            player_obj_save.transform.position = LorvaLor.GetInstence().GetPos(save_player_pos.x, save_player_pos.y);
        }
    }

    /// <summary>
    /// True when the player's transform is within 0.4 world units of the centre of save_player_pos.
    /// That cell is refreshed only by Game_100MS, so it can lag the transform by one call.
    /// </summary>
    private bool check_shake_pos()
    {
        return Vector3.Distance(LorvaLor.GetInstence().GetPos(save_player_pos.x, save_player_pos.y), player_obj_save.transform.position) < 0.4f;
    }

    /// <summary>
    /// A turn is a switch between the vertical pair (up/down) and the horizontal pair (left/right).
    /// Repeating a direction, reversing within a pair, or a last direction that is not one of the
    /// four unit vectors all return false.
    /// </summary>
    private bool check_shake_move(Vector3 side)
    {
        do_shake_move = false;
        if (last_player_side == Vector3.up || last_player_side == Vector3.down)
        {
            if (side == Vector3.left || side == Vector3.right)
            {
                do_shake_move = true;
            }
        }
        else if (last_player_side == Vector3.left || last_player_side == Vector3.right)
        {
            if (side == Vector3.up || side == Vector3.down)
            {
                do_shake_move = true;
            }
        }
        return do_shake_move;
    }

    /// <summary>
    /// True when the AllBox_Save snapshot holds a non-zero object id at check_xy. Cells off the map
    /// count as empty. The cell under a box lifted by skill 503 is zeroed in the snapshot, so that
    /// box does not count.
    /// </summary>
    public bool CheckBoxActive(Vector2Int check_xy)
    {
        if (check_xy.x >= 0 && check_xy.y >= 0 && check_xy.x < LvInfo.m_x_pos && check_xy.y < LvInfo.m_y_pos)
        {
            if (AllBox_Save[check_xy.x, check_xy.y] == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Returns the cell of point t_index on patrol route group_index, or (-1,-1) when the route has
    /// no such point. group_index itself is not range-checked.
    /// </summary>
    public Vector2Int GetProRoad(int group_index, int t_index)
    {
        var road_pos = new Vector2Int(-1, -1);
        if (all_patrol_road[group_index].ContainsKey(t_index))
        {
            road_pos = all_patrol_road[group_index][t_index];
        }
        return road_pos;
    }

    /// <summary>
    /// Monster counterpart of CheckBoxActive over AllMonster_Save. Monsters parked with a
    /// coordinate above 500 never enter that grid, so they never count here.
    /// </summary>
    private bool CheckBoxActiveMonster(Vector2Int check_xy)
    {
        if (check_xy.x >= 0 && check_xy.y >= 0 && check_xy.x < LvInfo.m_x_pos && check_xy.y < LvInfo.m_y_pos)
        {
            if (AllMonster_Save[check_xy.x, check_xy.y] == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Returns the back-layer tile at (x, y) and caches it under the key "x|y" in all_back_info,
    /// which GameInit resets. On a miss it scans every object. If nothing matches it logs and
    /// returns a new, uncached SceneObject, so the next call for that cell scans again.
    /// </summary>
    private SceneObject FindBackInfo(int x, int y)
    {
        var key = x.ToString() + "|" + y.ToString();
        if (all_back_info.ContainsKey(key))
        {
            return all_back_info[key];
        }
        var GetSceneInfo_all_obj = LorvaLor.GetInstence().GetAllObjectID();
        for (int i = 0; i < GetSceneInfo_all_obj.Count; i++)
        {
            SceneObject a = LorvaLor.GetInstence().GetObjectID(GetSceneInfo_all_obj[i]);
            if (a.type == LorvaLor.Layer.back && a.x == x && a.y == y)
            {
                all_back_info[key] = a;
                return a;
            }
        }
        Debug.Log("错误,地板没找到...");
        return new SceneObject();
    }

    /// <summary>
    /// Bounds check in front of GetCanWalkSpace, whose raw array access would throw for a cell off
    /// the map.
    /// </summary>
    private bool CheckPointNullWalk(Vector2Int check_xy)
    {
        if (check_xy.x >= 0 && check_xy.y >= 0 && check_xy.x < LvInfo.m_x_pos && check_xy.y < LvInfo.m_y_pos)
        {
            return GetCanWalkSpace(check_xy.x, check_xy.y);
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Bounds check in front of GetCanMoveSpace. Cells off the map count as not box-movable, which
    /// Player_push uses to treat the map edge like a wall.
    /// </summary>
    public bool CheckPointNullBoxMove(Vector2Int check_xy)
    {
        if (check_xy.x >= 0 && check_xy.y >= 0 && check_xy.x < LvInfo.m_x_pos && check_xy.y < LvInfo.m_y_pos)
        {
            return GetCanMoveSpace(check_xy.x, check_xy.y);
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Same test as CheckPointNullBoxMove: jump targets use the box-movable flag, not the walkable
    /// one.
    /// </summary>
    public bool CheckPointCanJum(Vector2Int check_xy)
    {
        if (check_xy.x >= 0 && check_xy.y >= 0 && check_xy.x < LvInfo.m_x_pos && check_xy.y < LvInfo.m_y_pos)
        {
            return GetCanMoveSpace(check_xy.x, check_xy.y);
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// true resumes the game (timeScale 1, start_is_ok true) and false pauses it. game_time is
    /// built from Time.realtimeSinceStartup, which timeScale does not affect, so the offset
    /// recomputed here is what lets stage time carry on from its current value after a pause.
    /// </summary>
    public void set_pause(bool tf)
    {
        if (tf == true)
        {
            Time.timeScale = 1;
        }
        else
        {
            Time.timeScale = 0;
        }
        off_set_game_time = Time.realtimeSinceStartup - game_time;
        start_is_ok = tf;

    }

    /// <summary>
    /// Game_100MS calls this with the guide system's state, and it acts only on a change. Entering
    /// the guide records the stage time. Leaving it pushes StageEndTime back by the time spent; for
    /// example, a guide from 20 s to 27 s moves the deadline 7 s later.
    /// </summary>
    public void set_pause_guide(bool tf)
    {
        if (guide_pause != tf)
        {
            guide_pause = tf;
            if (guide_pause)
            {
                off_set_game_time_stop = GetTime();
            }
            else
            {
                StageEndTime += (GetTime() - off_set_game_time_stop);
            }
        }
    }

    /// <summary>
    /// Cooldown gate for the active skill. It returns true whenever the cooldown has elapsed, even
    /// if the skill then fails, but restarts the cooldown only when Player_skill_use succeeds. For
    /// example, with a 5 s cooldown used at 12 s, the next use is allowed from 17 s. Because the
    /// 503 pickup reports false, only the throw starts the cooldown.
    /// </summary>
    public bool Player_skill()
    {
        if (!start_is_ok)
        {
            return false;
        }
        if (GetTime() >= player_skill_cd_next)
        {
            if (Player_skill_use() == true)
            {
                player_skill_cd_next = player_skill_cd + GetTime();
            }
            return true;
        }
        else
        {
            AudioManager.PlaySound2D("Snd_0020");
            return false;
        }
    }

    /// <summary>
    /// Runs the skill in player_skill_id against the cell ahead (push_xy) and the cell beyond it
    /// (check_xy). 501 swaps a tagged box for a random cfgid from the skill's area list. 502 jumps
    /// over a box onto a free cell. 503 lifts a tagged box on one use and throws it on the next. It
    /// returns true only for the 501 swap, the 502 jump and the 503 throw.
    /// </summary>
    private bool Player_skill_use()
    {
        logic_xy = LorvaLor.GetInstence().GetLogicPos(LorvaLor.GetInstence().GetPlayerPos());

        // GetPushXY overwrites its first argument and works from the player's current position.
        // For example, facing left at (5,3) gives push_xy (4,3) and check_xy (3,3). Both are
        // shared fields, which Skill503Tips also writes.
        push_xy = GetPushXY(push_xy, 1);
        check_xy = GetPushXY(push_xy, 2);
        if (player_skill_id == "501")
        {
            // The cell must be on the map and box-movable, hold a box, and that box's scene-object
            // row must carry skill_501_target. A cell that fails this first test falls through to
            // the final return false without any sound.
            if (CheckPointNullBoxMove(push_xy))
            {
                SceneObject o = get_obj_from_xy(push_xy);
                if (o.x == -1)
                {
                    AudioManager.PlaySound2D("Snd_0020");
                    return false;
                }
                SingleData box_sd = PlayerModel.GetInstence().SceneObjectData().GetLineFromKey(o.cfg_id);
                if (box_sd.GetBool("skill_501_target"))
                {
                    // The swap removes the old box with LorvaLor.MonsterDie and creates the new
                    // one on the same cell. It does not go through BoxDie, so no loot, box win
                    // count or box_count change happens here.
                    LorvaLor.GetInstence().MonsterDie(o.id);
                    int Rand_index = RandomService.GetRand(0, player_skill_sd_arr.Length);
                    var new_box_data = new Boxdata()
                    {
                        cfgid = player_skill_sd_arr[Rand_index],
                        X = push_xy.x,
                        Y = push_xy.y
                    };
                    var new_box = LorvaLor.GetInstence().CreateBox(new_box_data, LorvaLor.Layer.box);
                    LorvaLor.GetInstence().PlayEff(new_box.id, "EFX_res_genghuan", 3.0f, false, false);
                    // Every one-shot player animation in this class sets oldaction to doskill
                    // before PlayAction, and this follows the same pattern.
                    Player player_obj_save_0 = LorvaLor.GetInstence().GetObjectID(LorvaLor.GetInstence().GetPlayer().id) as Player;
                    player_obj_save_0.oldaction = SceneObject.Actions.doskill;
                    player_obj_save_0.PlayAction(SceneObject.Actions.yeah_00, 1f);
                    return true;
                }
                else
                {
                    LorvaLor.GetInstence().PlayEff(o.id, "EFX_res_bukegenghuan", 3.0f, false, false);
                    AudioManager.PlaySound2D("Snd_0020");
                    return false;
                }
            }
        }
        else if (player_skill_id == "502")
        {
            // Needs a box directly ahead, no box beyond it, and a box-movable cell beyond it. For
            // example, facing right from (2,2) with a box at (3,2), the player lands on (4,2).
            if (CheckBoxActive(push_xy) && !CheckBoxActive(check_xy) && CheckPointNullBoxMove(check_xy))
            {
                Boxdata tar = new Boxdata();
                do_start_auto_control(false);
                tar.to_X = check_xy.x;
                tar.to_Y = check_xy.y;
                // start_is_ok is cleared for the length of the jump. Until the Jump callback sets
                // it again, this blocks input, Every100MS_Auto_GO, monster updates in Game_100MS
                // and further skills.
                start_is_ok = false;
                LorvaLor.GetInstence().GetPlayer().Jump(tar, () =>
                {
                    start_is_ok = true;
                });
                return true;
            }
            else
            {
                AudioManager.PlaySound2D("Snd_0020");
                return false;
            }
        }
        else if (player_skill_id == "503")
        {
            // Pickup branch. The box id and cell are stored in skill503_id and push_xy503.
            // Every100MS_GetSceneInfo then zeroes that cell in AllBox_Save so the held box no
            // longer blocks, and Player_push does nothing while skill503 is set.
            if (!skill503)
            {
                if (CheckPointNullBoxMove(push_xy))
                {
                    SceneObject b = get_obj_from_xy(push_xy);
                    if (b.x == -1)
                    {
                        AudioManager.PlaySound2D("Snd_0020");
                        return false;
                    }
                    SingleData box_sd = PlayerModel.GetInstence().SceneObjectData().GetLineFromKey(b.cfg_id);
                    if (box_sd.GetBool("skill_503_target"))
                    {
                        Debug.Log("HoldUpBox  ====");
                        skill503 = true;
                        this.skill503_id = b.id;

                        push_xy503.x = push_xy.x;
                        push_xy503.y = push_xy.y;
                        player_obj_save.oldaction = SceneObject.Actions.doskill;
                        player_obj_save.PlayAction(SceneObject.Actions.skill_lift_up, 0.6f);
                        LorvaLor.GetInstence().GetPlayer().HoldUpBox(b.id);
                        // Returns false even though the pickup succeeded, so Player_skill starts
                        // the cooldown only after the throw.
                        return false;
                    }
                    else
                    {

                        LorvaLor.GetInstence().PlayEff(b.id, "EFX_res_bukegenghuan", 3.0f, false, false);
                        AudioManager.PlaySound2D("Snd_0020"); return false;
                    }
                }
            }
            else
            {
                // Throw branch: the cell ahead must pass skill503check. AllBox_Save is marked
                // right away with 1 rather than the box id, so the cell reads as occupied before
                // the next snapshot.
                if (skill503check(push_xy))
                {
                    Debug.Log("ThrowBox  ====");
                    skill503 = false;


                    AllBox_Save[push_xy.x, push_xy.y] = 1;
                    player_obj_save.oldaction = SceneObject.Actions.doskill;
                    player_obj_save.PlayAction(SceneObject.Actions.skill_lift_down, 0.6f);
                    LorvaLor.GetInstence().GetPlayer().ThrowBox(skill503_id, push_xy.x, push_xy.y, null);
                    // A monster on the landing cell goes through MonsterHitOK and takes one point
                    // of damage. The thrown box is then passed to MonsterHitOK as a box, which
                    // plays its kick sound and applies its dieway rules only if the box has a
                    // recorded push direction. A throw onto an empty cell plays a sound and still
                    // returns true.
                    SceneObject bb = LorvaLor.GetInstence().GetSceneObjectByXY(push_xy.x, push_xy.y, LorvaLor.Layer.monster);
                    if (bb != null)
                    {
                        object[] objs = new object[] { bb.id };
                        MonsterHitOK(objs);
                        object[] objs_2 = new object[] { skill503_id };
                        MonsterHitOK(objs_2);
                    }
                    else
                    {
                        AudioManager.PlaySound2D("Snd_0020");
                    }
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// True for an on-map, box-movable cell with no box in the snapshot; monsters do not block it.
    /// Skill503Tips uses the same test to choose its marker.
    /// </summary>
    private bool skill503check(Vector2Int push_xy)
    {
        if (!CheckBoxActive(push_xy) && CheckPointNullBoxMove(push_xy))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Realtime moment from which the next push is allowed. It is measured with
    /// realtimeSinceStartup rather than game_time, limiting pushes to one per 0.5 s.
    /// </summary>
    private float push_cd = 0.0f;
    /// <summary>
    /// Holds the id under examination during Player_push's object scan.
    /// </summary>
    int push_cp_id;

    /// <summary>
    /// Pushes the box in front of the player. It first scans outward along last_player_side to find
    /// where the box would stop, then finds that box among LorvaLor's objects. It then either
    /// slides the box to new_box_pos or, when the cell right behind the box is blocked (dieway2),
    /// applies break rules instead. Nothing happens while skill 503 holds a box or within 0.5 s of
    /// the previous push.
    /// </summary>
    public void Player_push()
    {
        if (!start_is_ok)
        {
            return;
        }
        if (skill503)
        {
            return;
        }
        // The cooldown is taken before any validity check, so a push that finds no box still
        // blocks the next push for 0.5 s.
        if (Time.realtimeSinceStartup > push_cd)
        {
            push_cd = Time.realtimeSinceStartup + 0.5f;
        }
        else
        {
            return;
        }

        // save_last_player_side is public and is written in mouse_click_move. This copy makes
        // GetPushXY and the branches below use that direction.
        last_player_side = save_last_player_side;
        LorvaLor.GetInstence().PlayEff(LorvaLor.GetInstence().GetPlayer().id, "EFX_res_push", 3f, true, false);
        BoxKillerIndex = 0;
        Vector2Int logic_xy = LorvaLor.GetInstence().GetLogicPos(LorvaLor.GetInstence().GetPlayerPos());

        // push_xy is the box cell one step ahead and check_xy the cell right behind it, both
        // rebuilt inside GetPushXY.
        Vector2Int push_xy = GetPushXY(new Vector2Int(-1, -1), 1);
        Vector2Int check_xy = GetPushXY(new Vector2Int(-1, -1), 2);

        Vector2Int new_box_pos = new Vector2Int(-1, -1);
        // dieway2 marks a box that cannot move even one cell because of a box, a non-movable tile
        // or the map edge directly behind it. It selects the break rules instead of a slide.
        bool dieway2 = false;

        // Slide target when pushing up: i walks from the row past the box toward the top edge. The
        // first row holding a box, or a row that is not box-movable, stops the box one row short
        // of it. For example, a box at (3,4) with a non-movable tile at (3,8) stops at (3,7). With
        // nothing in the way the box reaches m_y_pos - 1.
        if (last_player_side == Vector3.up)
        {
            if (CheckBoxActive(check_xy))
            {
                dieway2 = true;
            }
            else
            {
                if (CheckPointNullBoxMove(check_xy) == false)
                {
                    dieway2 = true;
                }
            }
            // GetBoxFromX returns objects of every layer in the column. The inner loop keeps only
            // boxes, so monsters never stop a slide.
            var key_obj = GetBoxFromX(push_xy.x);
            for (int i = push_xy.y + 1; i < LvInfo.m_y_pos; i++)
            {
                if (new_box_pos.x != -1 || new_box_pos.y != -1)
                {
                    break;
                }
                for (int j = 0; j < key_obj.Count; j++)
                {
                    var bb = LorvaLor.GetInstence().GetObjectID(key_obj[j]);
                    if (bb.type == LorvaLor.Layer.box)
                    {
                        if (bb.x == push_xy.x && bb.y == i)
                        {
                            new_box_pos.x = push_xy.x;
                            new_box_pos.y = i - 1;
                            break;
                        }
                    }
                }
                if (!CheckPointNullBoxMove(new Vector2Int(push_xy.x, i)))
                {
                    {
                        new_box_pos.x = push_xy.x;
                        new_box_pos.y = i - 1;
                        break;
                    }
                }
            }
            if (new_box_pos.x == -1 && new_box_pos.y == -1)
            {
                new_box_pos.x = push_xy.x;
                new_box_pos.y = LvInfo.m_y_pos - 1;
            }
        }
        else if (last_player_side == Vector3.down)
        {
            // Mirror of the up case, scanning rows toward y = 0; an unobstructed box stops on row
            // 0.
            if (CheckBoxActive(check_xy))
            {
                dieway2 = true;
            }
            else
            {
                if (CheckPointNullBoxMove(check_xy) == false)
                {
                    dieway2 = true;
                }
            }
            var key_obj = GetBoxFromX(push_xy.x);
            for (int i = push_xy.y - 1; i >= 0; i--)
            {
                if (new_box_pos.x != -1 || new_box_pos.y != -1)
                {
                    break;
                }
                for (int j = 0; j < key_obj.Count; j++)
                {
                    var bb = LorvaLor.GetInstence().GetObjectID(key_obj[j]);
                    if (bb.type == LorvaLor.Layer.box)
                    {
                        if (bb.x == push_xy.x && bb.y == i)
                        {
                            new_box_pos.x = push_xy.x;
                            new_box_pos.y = i + 1;
                            break;
                        }
                    }
                }
                if (!CheckPointNullBoxMove(new Vector2Int(push_xy.x, i)))
                {
                    {
                        new_box_pos.x = push_xy.x;
                        new_box_pos.y = i + 1;
                        break;
                    }
                }
            }
            if (new_box_pos.x == -1 && new_box_pos.y == -1)
            {
                new_box_pos.x = push_xy.x;
                new_box_pos.y = 0;
            }
        }
        else if (last_player_side == Vector3.left)
        {
            // Mirror scan along the row toward x = 0, using GetBoxFromY; an unobstructed box stops
            // in column 0.
            if (CheckBoxActive(check_xy))
            {
                dieway2 = true;
            }
            else
            {
                if (CheckPointNullBoxMove(check_xy) == false)
                {
                    dieway2 = true;
                }
            }
            var key_obj = GetBoxFromY(push_xy.y);
            for (int i = push_xy.x - 1; i >= 0; i--)
            {
                if (new_box_pos.x != -1 || new_box_pos.y != -1)
                {
                    break;
                }
                for (int j = 0; j < key_obj.Count; j++)
                {
                    var bb = LorvaLor.GetInstence().GetObjectID(key_obj[j]);
                    if (bb.type == LorvaLor.Layer.box)
                    {
                        if (bb.x == i && bb.y == push_xy.y)
                        {
                            new_box_pos.x = i + 1;
                            new_box_pos.y = push_xy.y;
                            break;
                        }
                    }
                }
                if (!CheckPointNullBoxMove(new Vector2Int(i, push_xy.y)))
                {
                    {
                        new_box_pos.x = i + 1;
                        new_box_pos.y = push_xy.y;
                        break;
                    }
                }
            }
            if (new_box_pos.x == -1 && new_box_pos.y == -1)
            {
                new_box_pos.x = 0;
                new_box_pos.y = push_xy.y;
            }
        }
        else if (last_player_side == Vector3.right)
        {
            // Mirror scan toward the right edge; an unobstructed box stops at m_x_pos - 1.
            if (CheckBoxActive(check_xy))
            {
                dieway2 = true;
            }
            else
            {
                if (CheckPointNullBoxMove(check_xy) == false)
                {
                    dieway2 = true;
                }
            }
            var key_obj = GetBoxFromY(push_xy.y);
            for (int i = push_xy.x + 1; i < LvInfo.m_x_pos; i++)
            {
                if (new_box_pos.x != -1 || new_box_pos.y != -1)
                {
                    break;
                }
                for (int j = 0; j < key_obj.Count; j++)
                {
                    var bb = LorvaLor.GetInstence().GetObjectID(key_obj[j]);
                    if (bb.type == LorvaLor.Layer.box)
                    {
                        if (bb.x == i && bb.y == push_xy.y)
                        {
                            new_box_pos.x = i - 1;
                            new_box_pos.y = push_xy.y;
                            break;
                        }
                    }
                }
                if (!CheckPointNullBoxMove(new Vector2Int(i, push_xy.y)))
                {
                    {
                        new_box_pos.x = i - 1;
                        new_box_pos.y = push_xy.y;
                        break;
                    }
                }
            }
            if (new_box_pos.x == -1 && new_box_pos.y == -1)
            {
                new_box_pos.x = LvInfo.m_x_pos - 1;
                new_box_pos.y = push_xy.y;
            }
        }
        // This bounds check comes after the scans. When the box cell is off the map the method
        // returns here, with the push effect and cooldown already applied.
        if (push_xy.x >= LvInfo.m_x_pos || push_xy.x < 0 || push_xy.y >= LvInfo.m_y_pos || push_xy.y < 0)
        {
            return;
        }

        // Scans every object for a box on push_xy. Only the first match is handled, because of the
        // break at the end, and nothing happens when the cell holds no box.
        var key_obj__ = LorvaLor.GetInstence().GetAllObjectID();
        for (int i = 0; i < key_obj__.Count; i++)
        {
            push_cp_id = key_obj__[i];
            var obj = LorvaLor.GetInstence().GetObjectID(push_cp_id);
            if (obj.type == LorvaLor.Layer.box && obj.x == push_xy.x && obj.y == push_xy.y)
            {
                // Records the push direction for this box. MonsterHitOK reads it to find the cell
                // beyond the box when it strikes something.
                box_side[push_cp_id] = last_player_side;
                SingleData box_sd = PlayerModel.GetInstence().SceneObjectData().GetLineFromKey(obj.cfg_id);
                // A box whose configured speed is below 0.01 never moves or breaks from a push. It
                // only plays a sound and ends the push.
                if (box_sd.GetFloat("speed") < 0.01f)
                {
                    AudioManager.PlaySound2D("Snd_0019");
                    return;
                }
                else
                {
                    AudioManager.PlaySound2D("Snd_0005");
                }
                // Blocked push. dieway "1" breaks the pushed box itself. Otherwise, with a box
                // behind it, dieway "6" on that rear box breaks the rear box when its diebox list
                // contains the pushed box's ID. dieway "7" on the pushed box breaks the pushed box
                // when its hurtbox list contains the rear box's ID.
                if (dieway2)
                {
                    if (box_sd.GetStringArray("dieway").Contains("1"))
                    {
                        BoxDie(push_cp_id);
                    }
                    else
                    {
                        var c_box = get_obj_from_xy(check_xy);
                        if (c_box.x != -1)
                        {
                            SingleData check_box_sd = PlayerModel.GetInstence().SceneObjectData().GetLineFromKey(c_box.cfg_id);
                            if (check_box_sd.GetStringArray("dieway").Contains("6"))
                            {
                                if (check_box_sd.GetStringArray("diebox").Contains(box_sd.GetString("ID")))
                                {
                                    Debug.Log("MonsterHitOK  DIE 6 ===== " + check_box_sd.GetStringArray("diebox")[0] + " " + c_box.id);
                                    BoxDie(c_box.id);
                                }
                            }
                            if (box_sd.GetStringArray("dieway").Contains("7"))
                            {
                                if (box_sd.GetStringArray("hurtbox").Contains(check_box_sd.GetString("ID")))
                                {
                                    Debug.Log("MonsterHitOK  DIE 7 ===== " + box_sd.GetStringArray("hurtbox")[0] + " " + push_cp_id);
                                    BoxDie(push_cp_id);
                                }
                            }
                        }
                    }
                    // Checked separately from the rules above: a rear box present in the snapshot
                    // that has dieway "5" is broken by any blocked push into it.
                    if (CheckBoxActive(check_xy))
                    {

                        var c_box2 = get_obj_from_xy(check_xy);
                        if (c_box2)
                        {
                            SingleData check_box_sd = PlayerModel.GetInstence().SceneObjectData().GetLineFromKey(c_box2.cfg_id);
                            if (check_box_sd.GetStringArray("dieway").Contains("5"))
                            {
                                BoxDie(c_box2.id);
                            }
                        }
                    }
                }
                else
                {
                    // Free push. The box's slidesound plays and, unless the scan left the box on
                    // its own cell, the slide is sent to LorvaLor.MonsterMove.
                    AudioManager.PlaySound2D(box_sd.GetString("slidesound"));
                    if (push_xy.x == new_box_pos.x && push_xy.y == new_box_pos.y)
                    {
                    }
                    else
                    {
                        Boxdata tar = new Boxdata();
                        tar.id = key_obj__[i];
                        tar.to_X = new_box_pos.x;
                        tar.to_Y = new_box_pos.y;
                        // speed = (1 + (power - weight) / weight) * configured speed, where power
                        // = ATTR_power + BUFF_power. Power equal to the weight gives the
                        // configured speed, and power of twice the weight doubles it.
                        tar.ATTR_speed = (1f + ((PlayerModel.GetInstence().hero.ATTR_power + PlayerModel.GetInstence().hero.BUFF_power) - box_sd.GetInt("weight")) / box_sd.GetInt("weight")) * box_sd.GetInt("speed");

                        // Stores the stop cell per box id. BoxHit uses it to carry a struck one-hp
                        // monster to where the box will end up.
                        if (box_last_move_to.ContainsKey(key_obj__[i]))
                        {
                            box_last_move_to[key_obj__[i]] = new_box_pos;
                        }
                        else
                        {
                            box_last_move_to.Add(key_obj__[i], new_box_pos);
                        }


                        // Attaches the environment's pushfx effect to the sliding box when the
                        // environment defines one.
                        if (stage_box_shuihua != null)
                        {
                            LorvaLor.GetInstence().PlayEff(key_obj__[i], stage_box_shuihua, 9999f, true, false);
                        }

                        // BoxHitList is emptied for each new slide, so MonsterHitOK strikes each
                        // neighbour cell at most once per slide.
                        if (BoxHitList.ContainsKey(key_obj__[i]))
                        {
                            BoxHitList[key_obj__[i]].Clear();
                        }
                        else
                        {
                            BoxHitList.Add(key_obj__[i], new List<string>());
                        }

                        LorvaLor.GetInstence().MonsterMove(tar, null, null);
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// Linear scan over every object for a monster-layer object on pos. Unlike
    /// CheckBoxActiveMonster, it reads live positions rather than the snapshot.
    /// </summary>
    public bool have_monster(Vector2Int pos)
    {
        var key_obj = LorvaLor.GetInstence().GetAllObjectID();
        for (int i = 0; i < key_obj.Count; i++)
        {
            var obj = LorvaLor.GetInstence().GetObjectID(key_obj[i]);
            if (obj.type == LorvaLor.Layer.monster && obj.x == pos.x && obj.y == pos.y)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Rebuilds the occupancy snapshot. Both grids are zeroed, then each box and monster writes its
    /// object id into its cell, so a cell shared by two objects keeps the last one listed. The cell
    /// under a held 503 box is then zeroed again. last_safe_x/y follow the player while it stands
    /// on a walkable tile, and RoadFind.FindWay falls back to them.
    /// </summary>
    private void Every100MS_GetSceneInfo()
    {
        if (LvInfo != null)
        {
            for (int x = 0; x < LvInfo.m_x_pos; x++)
            {
                for (int y = 0; y < LvInfo.m_y_pos; y++)
                {
                    AllBox_Save[x, y] = 0;
                    AllMonster_Save[x, y] = 0;
                }
            }
        }
        GetSceneInfo_all_obj = LorvaLor.GetInstence().GetAllObjectID();
        for (int mi = 0; mi < GetSceneInfo_all_obj.Count; mi++)
        {
            SceneObject o = LorvaLor.GetInstence().GetObjectID(GetSceneInfo_all_obj[mi]);
            if (o.type == LorvaLor.Layer.box)
            {
                AllBox_Save[o.x, o.y] = GetSceneInfo_all_obj[mi];
            }
            else if (o.type == LorvaLor.Layer.monster)
            {
                // Monsters waiting to spawn are parked at (1000,1000) by
                // do_pre_create_monster_group. This skip keeps them out of the grid and out of its
                // array bounds.
                if (o.x > 500 || o.y > 500)
                {
                    continue;
                }
                AllMonster_Save[o.x, o.y] = GetSceneInfo_all_obj[mi];
            }
        }
        if (skill503)
        {
            AllBox_Save[push_xy503.x, push_xy503.y] = 0;
        }
        if (GetCanWalkSpace(LorvaLor.GetInstence().GetPlayer().x, LorvaLor.GetInstence().GetPlayer().y))
        {
            last_safe_x = LorvaLor.GetInstence().GetPlayer().x;
            last_safe_y = LorvaLor.GetInstence().GetPlayer().y;
        }
    }

    /// <summary>
    /// Broadcasts the remaining time, clamped at 0, on the Clock event. It is held while the guide
    /// pauses the stage, matching the deadline shift in set_pause_guide.
    /// </summary>
    private void DisStageTime()
    {
        if (guide_pause)
        {
            return;
        }
        rem_time = StageEndTime - GetTime();
        if (rem_time < 0)
        {
            rem_time = 0;
        }
        GlobalEvent.DispatchEvent(LorvaLor.Event4Game.Clock, rem_time);
    }

    /// <summary>
    /// Stage clock in seconds, maintained by Every100MS_Auto_GO. It does not advance while
    /// start_is_ok is false.
    /// </summary>
    public float GetTime()
    {
        return game_time;
    }

    /// <summary>
    /// Returns the cell offset steps ahead of the player along last_player_side. The push_xy
    /// parameter is overwritten and has no effect. When last_player_side is not one of the four
    /// unit vectors, the result is (-1,-1). It also updates the shared logic_xy field.
    /// </summary>
    public Vector2Int GetPushXY(Vector2Int push_xy, int offset)
    {
        logic_xy = LorvaLor.GetInstence().GetLogicPos(LorvaLor.GetInstence().GetPlayerPos());
        push_xy = new Vector2Int(-1, -1);
        if (last_player_side == Vector3.up)
        {
            push_xy.x = logic_xy.x;
            push_xy.y = logic_xy.y + offset;
        }
        else if (last_player_side == Vector3.down)
        {
            push_xy.x = logic_xy.x;
            push_xy.y = logic_xy.y - offset;
        }
        else if (last_player_side == Vector3.left)
        {
            push_xy.x = logic_xy.x - offset;
            push_xy.y = logic_xy.y;
        }
        else if (last_player_side == Vector3.right)
        {
            push_xy.x = logic_xy.x + offset;
            push_xy.y = logic_xy.y;
        }
        return push_xy;
    }

    /// <summary>
    /// While a box is held, redraws a marker on the cell ahead on every Game_100MS call. The
    /// previous marker is deleted, then the floor tile there gets EFX_res_lv when a throw would
    /// succeed and EFX_res_hong otherwise. Skill503Tips_last_id keeps the tile id so the marker can
    /// be removed once the box is thrown.
    /// </summary>
    private void Skill503Tips()
    {
        if (!skill503)
        {
            if (Skill503Tips_last_id != 0)
            {
                LorvaLor.GetInstence().DelEff(Skill503Tips_last_id);
                Skill503Tips_last_id = 0;
            }

        }
        if (skill503)
        {
            logic_xy = LorvaLor.GetInstence().GetLogicPos(LorvaLor.GetInstence().GetPlayerPos());
            push_xy = GetPushXY(push_xy, 1);
            if (Skill503Tips_last_id != 0)
            {
                LorvaLor.GetInstence().DelEff(Skill503Tips_last_id);
                Skill503Tips_last_id = 0;
            }
            var bb = LorvaLor.GetInstence().GetSceneObjectByXY(push_xy.x, push_xy.y, LorvaLor.Layer.back);
            // The EFX_res_lv branch only runs for on-map cells, since skill503check rejects the
            // rest. The other branch checks bb for null because it also runs off the map.
            if (skill503check(push_xy))
            {
                Skill503Tips_last_id = bb.id;
                LorvaLor.GetInstence().PlayEff(bb.id, "EFX_res_lv", 9999f, true, false);
            }
            else
            {
                if (bb != null)
                {
                    Skill503Tips_last_id = bb.id;
                    LorvaLor.GetInstence().PlayEff(bb.id, "EFX_res_hong", 9999f, true, false);
                }
            }
        }
    }

    private int Skill503Tips_last_id = 0;

    /// <summary>
    /// Logs a fixed ScreenShot.png path but saves the capture under streamingAssetsPath with a
    /// random number as its file name.
    /// </summary>
    public void CapruerScreen()
    {
        Debug.Log("CapruerScreen sc ......");
        Debug.Log(Application.streamingAssetsPath + "/ScreenShot.png");
        ScreenCapture.CaptureScreenshot(Application.streamingAssetsPath + "/" + RandomService.Range(1, 100000000).ToString() + ".png", 0);
    }

    /// <summary>
    /// The player's scene object, refreshed on each Game_100MS call. AutoControl, AutoGoto, the
    /// turn snap in PlayerControl and skill 503 work on its transform or actions directly.
    /// </summary>
    SceneObject player_obj_save;
    /// <summary>
    /// Main timer callback ("game_time"). It is skipped until GameInit sets StageIsInit, and again
    /// once the stage ends. The order matters: the 503 marker and the snapshot come first, so later
    /// checks see fresh grids. Then come streak loot, guide pause, the clock, the timeout loss,
    /// buff countdown, time-triggered waves, the player cell and floor marker, and finally the
    /// monster and skill-object updates.
    /// </summary>
    public void Game_100MS(object[] l_objs)
    {
        if (!StageIsInit) { return; }
        if (GameEnd)
        {
            return;
        }
        Skill503Tips();
        Every100MS_GetSceneInfo();
        MonsterKillScoreAutoLoot();
        set_pause_guide(GuideSyetem.Instance.IsStart);
        DisStageTime();
        // The timeout loss records FaildType.TIME before StageLose, so StageContine knows to add
        // time rather than life.
        if (guide_pause == false && GetTime() > StageEndTime)
        {
            StageFaildType = FaildType.TIME;
            StageLose();
        }

        PlayerModel.GetInstence().PlayerBuffTimeDec();
        // A further wave exists while monsterCondition has an entry past NowMonsterGroup. A
        // SurplusTime wave spawns once MonsterGroupStartTime is monsterCondition_num seconds old;
        // for example, num 30 with the group started at 12 s spawns at 42 s.
        if (LvInfo.monsterCondition.Length > NowMonsterGroup + 1)
        {
            if (LvInfo.monsterCondition[NowMonsterGroup + 1] == MonsterGroupCondition.SurplusTime)
            {
                if (GetTime() - MonsterGroupStartTime >= LvInfo.monsterCondition_num[NowMonsterGroup + 1])
                {
                    Debug.Log("时间刷怪..111.");
                    NewMonsterGroup();
                }
            }
        }
        // save_player_pos is copied from the player's object here, and most grid logic, including
        // auto-walk, the turn check and the camera, reads this copy.
        player_obj_save = LorvaLor.GetInstence().GetObjectID(LorvaLor.GetInstence().GetPlayer().id);
        if (player_obj_save)
        {
            save_player_pos.x = player_obj_save.x;
            save_player_pos.y = player_obj_save.y;
            // When the player's cell differs from the stored marker position, the previous
            // EFX_res_lan marker is deleted and the floor tile under the player gets a new one.
            if (show_walk_tips_x == save_player_pos.x && show_walk_tips_y == save_player_pos.y)
            {
            }
            else
            {
                if (show_walk_tips_id != -1)
                {
                    LorvaLor.GetInstence().DelEff(show_walk_tips_id);
                }
                var bb = LorvaLor.GetInstence().GetSceneObjectByXY(save_player_pos.x, save_player_pos.y, LorvaLor.Layer.back);
                if (bb)
                {
                    show_walk_tips_id = bb.id;
                    LorvaLor.GetInstence().PlayEff(bb.id, "EFX_res_lan", 9999f, true, false);
                }
            }
        }
        // Monster behaviour ticks only while start_is_ok is true, so the start delay, pauses and
        // 502 jumps also freeze monsters. Skill objects are updated regardless.
        if (start_is_ok)
        {
            for (int i = 0; i < Monster_key.Count; i++)
            {
                Monsters[Monster_key[i]].script.Monster_100MS();
            }
        }
        for (int i = 0; i < skill_obj_key.Count; i++)
        {
            all_skill_obj[skill_obj_key[i]].SkillObject_100MS();
        }
    }

    /// <summary>
    /// Returns the monster's neighbour in side. When that neighbour holds a monster or box in the
    /// snapshot, is not walkable, or is off the map, it returns the monster's own cell instead.
    /// Callers detect a blocked direction by comparing the result with the monster's position.
    /// </summary>
    private Vector2Int GetNearPos(int monster_id, Vector3 side)
    {
        Vector2Int tar_v2 = new Vector2Int();
        SceneObject monster_obj = LorvaLor.GetInstence().GetObjectID(monster_id);
        if (side == Vector3.up)
        {
            tar_v2.x = monster_obj.x;
            tar_v2.y = monster_obj.y + 1;
        }
        else if (side == Vector3.down)
        {
            tar_v2.x = monster_obj.x;
            tar_v2.y = monster_obj.y - 1;
        }
        else if (side == Vector3.left)
        {
            tar_v2.x = monster_obj.x - 1;
            tar_v2.y = monster_obj.y;
        }
        else if (side == Vector3.right)
        {
            tar_v2.x = monster_obj.x + 1;
            tar_v2.y = monster_obj.y;
        }
        bool CheckBoxActiveMonster_b = CheckBoxActiveMonster(tar_v2);
        bool CheckBoxActive_b = CheckBoxActive(tar_v2);
        bool CheckPointNullWalk_b = CheckPointNullWalk(tar_v2);
        if (CheckBoxActiveMonster_b || CheckBoxActive_b || !CheckPointNullWalk_b)
        {
            tar_v2.x = monster_obj.x;
            tar_v2.y = monster_obj.y;
        }
        return tar_v2;
    }

    /// <summary>
    /// Picks a monster's next cell. The cell it came from (LastXianguangPoint) is handled apart
    /// from the other open neighbours. If that cell is open, a roll from GetRand(0, 10000) below
    /// RoadChose[1 + number of other open cells] sends the monster back; otherwise the monster
    /// picks uniformly among the others. With no open cell it stays put.
    /// </summary>
    public Vector2Int GetMonsterGOTO(int monster_id)
    {
        Vector2Int ret_tar_v2 = new Vector2Int();
        var v_up = GetNearPos(monster_id, Vector3.up);
        var v_down = GetNearPos(monster_id, Vector3.down);
        var v_left = GetNearPos(monster_id, Vector3.left);
        var v_right = GetNearPos(monster_id, Vector3.right);
        var monster_obj = LorvaLor.GetInstence().GetObjectID(monster_id);
        List<Vector2Int> v2ls = new List<Vector2Int>();
        var last_pos = Monsters[monster_id].script.LastXianguangPoint;
        bool has_monster_near = false;
        // A neighbour equal to the monster's own cell means GetNearPos found it blocked, so it is
        // left out of both lists.
        if (v_up.x != monster_obj.x || v_up.y != monster_obj.y)
        {
            if (last_pos.x == v_up.x && last_pos.y == v_up.y)
            {
                has_monster_near = true;
            }
            else
            {
                v2ls.Add(v_up);
            }
        }
        if (v_down.x != monster_obj.x || v_down.y != monster_obj.y)
        {
            if (last_pos.x == v_down.x && last_pos.y == v_down.y)
            {
                has_monster_near = true;
            }
            else
            {
                v2ls.Add(v_down);
            }
        }
        if (v_left.x != monster_obj.x || v_left.y != monster_obj.y)
        {
            if (last_pos.x == v_left.x && last_pos.y == v_left.y)
            {
                has_monster_near = true;
            }
            else
            {
                v2ls.Add(v_left);
            }
        }
        if (v_right.x != monster_obj.x || v_right.y != monster_obj.y)
        {
            if (last_pos.x == v_right.x && last_pos.y == v_right.y)
            {
                has_monster_near = true;
            }
            else
            {
                v2ls.Add(v_right);
            }
        }
        if (v2ls.Count == 0 && (!has_monster_near))
        {
            ret_tar_v2.x = monster_obj.x;
            ret_tar_v2.y = monster_obj.y;
        }
        else if (has_monster_near)
        {
            // The index 1 + v2ls.Count stays within RoadChose's five entries because, when the
            // previous cell is open, at most three other neighbours remain. For example, two other
            // exits and RoadChose[3] = 2000 send the monster back on rolls below 2000.
            int weight = RandomService.GetRand(0, 10000);
            if (weight < RoadChose[1 + v2ls.Count])
            {

                ret_tar_v2.x = last_pos.x;
                ret_tar_v2.y = last_pos.y;
            }
            else
            {
                int index = RandomService.GetRand(0, v2ls.Count);
                ret_tar_v2.x = v2ls[index].x;
                ret_tar_v2.y = v2ls[index].y;
            }
        }
        else
        {
            int index = RandomService.GetRand(0, v2ls.Count);
            ret_tar_v2.x = v2ls[index].x;
            ret_tar_v2.y = v2ls[index].y;
        }
        return ret_tar_v2;
    }

    /// <summary>
    /// Created by a static initializer. During that construction, field initializers such as
    /// GetSceneInfo_all_obj already call LorvaLor.GetInstence().
    /// </summary>
    private static readonly Game _inst = new Game();

    /// <summary>
    /// Last push direction per box id. Player_push writes it and MonsterHitOK reads it; entries are
    /// overwritten on later pushes and never removed.
    /// </summary>
    private Dictionary<int, Vector3> box_side = new Dictionary<int, Vector3>();

    /// <summary>
    /// Resets per-stage state, loads LvInfo for StageLv and picks the win type. It pre-creates all
    /// monster groups off the map, then schedules the first wave 0.1 s later and enables input 0.5
    /// s later. It also deducts health power, builds patrol routes, hooks the hit events, registers
    /// the timers, scatters carried items as loot, scales the light and opens the start window.
    /// GameInit runs midway and needs LvInfo already loaded.
    /// </summary>
    public void StartGame(int StageLv)
    {
        MonsterKillInit = false;
        MonsterKillEndTime = 0;
        MonsterKillCount = 0;
        LootPos = new List<string>();
        click_save_move = new Vector2Int(-1, -1);
        isplaywalkeff = false;
        guide_eff_arrow_id = -1;
        guide_pause = false;
        skill503 = false;
        player_skill_id = PlayerModel.GetInstence().GetPlayerSkillID();
        player_skill_cd = PlayerModel.GetInstence().GetPlayerSkillCD();
        player_skill_sd = PlayerModel.GetInstence().SkillData().GetLineFromKey(player_skill_id);
        player_skill_sd_arr = player_skill_sd.GetStringArray("area");
        player_skill_cd_next = 0;
        FlyObjKey = new List<int>();
        FlyObjs = new Dictionary<int, string>();
        dead_box = new List<int>();
        dead_skill = new List<int>();
        game_time_is_init = true;
        game_time = Time.realtimeSinceStartup;
        off_set_game_time = 0;
        monster_count = new List<int>();
        monster_id_save = new List<List<int>>();
        NowMonsterGroup = -1;

        LvInfo = LevelInfo.GetInstence().GetMapInfo(StageLv);

        // Win type precedence: the collect condition first, then the destroy-count condition, else
        // kill all monsters. The counts are copied into fresh dictionaries, so WinCheckDecColl and
        // WinCheckDecBox count down these copies while LvInfo keeps its own values. p_key holds
        // the keys of whichever condition applies.
        if (LvInfo.victorycondition != null && LvInfo.victorycondition.Count > 0) //胜利条件为搜集目标物品
        {
            StageWintype = WinType.Condition;
            p_key = new List<string>(LvInfo.victorycondition.Keys);
            victorycondition = new Dictionary<string, int>();
            for (int i = 0; i < p_key.Count; i++)
            {
                victorycondition.Add(p_key[i], LvInfo.victorycondition[p_key[i]]);
            }
        }
        else if (LvInfo.boxdienumwin != null && LvInfo.boxdienumwin.Count > 0)//胜利条件为摧毁一定数量箱子
        {
            StageWintype = WinType.Boxdienum;
            p_key = new List<string>(LvInfo.boxdienumwin.Keys);
            boxdienumwin = new Dictionary<string, int>();
            for (int i = 0; i < p_key.Count; i++)
            {
                boxdienumwin.Add(p_key[i], LvInfo.boxdienumwin[p_key[i]]);
            }
        }
        else//胜利条件为消灭所有敌人
        {
            StageWintype = WinType.Monster;
        }

        // The walkfx and pushfx effect names come from the level's environment row and are played
        // by PlayerMoveSound and Player_push.
        stage_player_shuihua = PlayerModel.GetInstence().StyleData().GetLineFromKey(LvInfo.environmentID).GetString("walkfx");
        stage_box_shuihua = PlayerModel.GetInstence().StyleData().GetLineFromKey(LvInfo.environmentID).GetString("pushfx");
        pre_create_monster_group();
        // pre_create_monster_group leaves NowMonsterGroup at the last group index, so it is reset
        // here for do_NewMonsterGroup to start from group 0.
        NowMonsterGroup = -1;
        // The first wave comes from a 0.1 s delayed callback rather than an inline call, so it
        // runs after GameInit below has set up Monsters, Check_Monster_key and the snapshot grids.
        Timer.DelayCallBack(0.1f, (o) =>
        {
            do_NewMonsterGroup();
        });
        start_is_ok = false;
        // Costs one health-power point for entering the stage, through PlayerModel.
        PlayerModel.GetInstence().ChangeHealthPower(-1);

        patrol_road_key_max = new List<int>();
        patrol_road_key = new List<List<int>>();
        all_patrol_road = new List<Dictionary<int, Vector2Int>>();
        // Each patrol layer is a grid of strings in which "-1" means no point and any other value
        // is an integer point index. Rows are read from the top (y = m_y_pos - 1) down, and each
        // index is mapped to its cell. A duplicate index within one layer makes Dictionary.Add
        // throw.
        for (int i = 0; i < LvInfo.all_patrol_data.Count; i++)
        {
            patrol_road_key.Add(new List<int>());
            all_patrol_road.Add(new Dictionary<int, Vector2Int>());
            for (int y = LvInfo.m_y_pos - 1; y >= 0; y--)
            {
                for (int x = 0; x < LvInfo.m_x_pos; x++)
                {
                    if (LvInfo.all_patrol_data[i][x, y] != "-1")
                    {
                        patrol_road_key[i].Add(int.Parse(LvInfo.all_patrol_data[i][x, y]));
                        all_patrol_road[i].Add(int.Parse(LvInfo.all_patrol_data[i][x, y]), new Vector2Int(x, y));
                    }
                }
            }
            // patrol_road_key_max keeps each route's highest point index, or 0 for a route with no
            // points.
            if (patrol_road_key[i].Count > 0)
            {
                patrol_road_key_max.Add(patrol_road_key[i].Max());
            }
            else
            {
                patrol_road_key_max.Add(0);
            }
        }
        // These subscriptions are paired with the RemoveEvent calls in DestroyWorld.
        GlobalEvent.AddEvent(LorvaLor.Event4Game.hit, BoxHit);
        GlobalEvent.AddEvent(LorvaLor.Event4Game.hitmove, MonsterHitOK);
        GameInit();
        Timer.DelayCallBack(0.5f, (o) =>
        {
            start_is_ok = true;
        });
        // The names "game_time", "game_time2" and "player_sound" are what DestroyWorld removes and
        // StageContine registers again.
        Timer.AddTimer(0.1f, false, 999999, "game_time", Game_100MS);
        Timer.AddTimer(0.01f, false, 999999, "game_time2", Every100MS_Auto_GO); //自动行走	
        Timer.AddTimer(step_per_time, false, 999999, "player_sound", PlayerMoveSound);

        // Items the player brings into the level are deducted from the inventory and laid out as
        // floor loot.
        GameCompDropSceneLoot(PlayerModel.GetInstence().GetWithLevelItems());
        GameObject light_obj = GameObject.Find("light_plus");
        // The light scale grows with maps larger than 16 by 11 cells: each extra column adds 0.06
        // to x and each extra row 0.05 to z. For example, a 20 by 11 map gives (2.86, 1, 1.8).
        int help_x = LvInfo.m_x_pos - 16; int help_y = LvInfo.m_y_pos - 11;
        if (help_x <= 0)
        { help_x = 0; }
        if (help_y <= 0)
        { help_y = 0; }
        if (light_obj)
        {
            light_obj.transform.localScale = new Vector3(2.62f + 0.06f * help_x, 1, 1.8f + 0.05f * help_y);
        }

        ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenStageGoWindow();
        // Player speed is ATTR_speed multiplied by BUFF_speed, so BUFF_speed acts as a factor
        // rather than a bonus.
        LorvaLor.GetInstence().ChangePlayerSpeed(PlayerModel.GetInstence().hero.ATTR_speed * PlayerModel.GetInstence().hero.BUFF_speed);
    }

    /// <summary>
    /// Places carried items as floor loot on random free cells. A free cell has a back tile whose
    /// cfg_id lies strictly between 1000 and 1021, and no box, player or monster. With at least as
    /// many items as cells, each cell takes one item in list order and the remaining items, already
    /// deducted, are not placed.
    /// </summary>
    private void GameCompDropSceneLoot(List<string> items)
    {
        List<string> open_items = items;
        List<Boxdata> blanks = new List<Boxdata>();
        for (int i = 0; i < open_items.Count; i++)
        {
            // Every listed item loses one unit before placement, whether or not it ends up on the
            // floor.
            PlayerModel.GetInstence().SetItem(open_items[i], -1);
        }
        for (int x = 0; x < LvInfo.m_x_pos; x++)
        {
            for (int y = 0; y < LvInfo.m_y_pos; y++)
            {
                SceneObject box = LorvaLor.GetInstence().GetSceneObjectByXY(x, y, LorvaLor.Layer.box);
                SceneObject player = LorvaLor.GetInstence().GetSceneObjectByXY(x, y, LorvaLor.Layer.player);
                SceneObject monster = LorvaLor.GetInstence().GetSceneObjectByXY(x, y, LorvaLor.Layer.monster);
                SceneObject back = LorvaLor.GetInstence().GetSceneObjectByXY(x, y, LorvaLor.Layer.back);
                r_cgf_id = 0;
                // back.cfg_id must parse as an integer; cells without a back tile keep r_cgf_id at
                // 0 and are never chosen.
                if (back != null)
                {
                    r_cgf_id = int.Parse(back.cfg_id);
                }
                if (box == null && player == null && monster == null && (r_cgf_id > 1000 && r_cgf_id < 1021))
                {
                    Boxdata bd = new Boxdata();
                    bd.X = x;
                    bd.Y = y;
                    blanks.Add(bd);
                }
            }
        }
        List<int> choose = new List<int>();
        if (open_items.Count >= blanks.Count)
        {
            for (int i = 0; i < blanks.Count; i++)
            {
                choose.Add(i);
            }
        }
        else
        {
            // Distinct random cell indices are drawn until there is one per item. The loop ends
            // because this branch runs only when items are fewer than cells.
            while (choose.Count < open_items.Count)
            {
                int c = RandomService.GetRand(0, blanks.Count);
                if (!choose.Contains(c))
                {
                    choose.Add(c);
                }
            }
        }
        for (int i = 0; i < choose.Count; i++)
        {
            Boxdata info = new Boxdata();
            info.cfgid = open_items[i];
            info.X = blanks[choose[i]].X;
            info.Y = blanks[choose[i]].Y;
            SceneLoot(info);
        }
    }

    /// <summary>
    /// Second half of stage setup. It resets per-stage containers and score, and sets the deadline
    /// to now plus levelMaxTime. It builds the walk and move grids before the first snapshot,
    /// because the snapshot reads AllCanWalk for the player. It counts the boxes used for the BOX
    /// loss and sets starting hp and monster counts before StageIsInit lets Game_100MS run.
    /// </summary>
    private void GameInit()
    {
        last_player_side = Vector3.up;
        do_start_auto_control(false);
        auto_control_init = false;
        // HITDIS and MonsterAlarmTime come from the valFloat column of the hitdis and
        // MonsterAlarmTime setting rows. Footsteps use the hero role's movesound list.
        LorvaLor.GetInstence().HITDIS = PlayerModel.GetInstence().SetData().GetLineFromKey("hitdis").GetFloat("valFloat");
        step_sound = PlayerModel.GetInstence().RoelData().GetLineFromKey(PlayerModel.GetInstence().hero.cfgid).GetStringArray("movesound");
        SingleData MonsterAlarmTimeSg = PlayerModel.GetInstence().SetData().GetLineFromKey("MonsterAlarmTime");
        MonsterAlarmTime = MonsterAlarmTimeSg.GetFloat("valFloat");

        gain_Score = 0;
        gain_Gold = 0;
        tg = null;
        StageWinItems = new List<Vector2Int>();

        AllLootInfoKeys = new List<int>();
        AllLootInfo_Rev = new Dictionary<int, float>();

        box_last_move_to = new Dictionary<int, Vector2Int>();

        BoxKillerIndex = 0;
        PlayerModel.GetInstence().InitHero();
        BoxKiller = new Dictionary<int, List<int>>();


        // Stage time is measured from the clock reset in StartGame, so the deadline is
        // levelMaxTime seconds of unpaused play.
        StageEndTime = GetTime() + LvInfo.levelMaxTime;
        GameEnd = false;
        Score = 0;
        Star = 0;
        now_score_per = 0;
        GlobalEvent.DispatchEvent(LorvaLor.Event4Game.AddScore);

        var all_obj = LorvaLor.GetInstence().GetAllObjectID();

        Monsters = new Dictionary<int, Boxdata>();
        Monster_key = new List<int>();
        Check_Monster_key = new List<int>();
        skill_obj_key = new List<int>();
        all_skill_obj = new Dictionary<int, SkillObject>();
        all_back_info = new Dictionary<string, SceneObject>();
        // Must run before Every100MS_GetSceneInfo below, which calls GetCanWalkSpace for the
        // player's cell.
        SetCanWalkSpace();
        AllBox_Save = new int[LvInfo.m_x_pos, LvInfo.m_y_pos];
        AllMonster_Save = new int[LvInfo.m_x_pos, LvInfo.m_y_pos];
        Every100MS_GetSceneInfo();
        InitRoadChose();
        // Counts boxes whose dieway lacks "3". BoxDie decrements the count for each destroyed box
        // that has no boxchange replacement, and reaching 0 loses the stage with FaildType.BOX.
        box_count = 0;
        {
            for (int i = 0; i < all_obj.Count; i++)
            {
                var o = LorvaLor.GetInstence().GetObjectID(all_obj[i]);
                var o_sd = PlayerModel.GetInstence().SceneObjectData().GetLineFromKey(o.cfg_id);
                if (o.type == LorvaLor.Layer.box && !o_sd.GetStringArray("dieway").Contains("3"))
                {
                    box_count += 1;
                }
            }
        }
        MonsterGroupStartTime = GetTime();
        // Player hp is shown through SetLive from ATTR_hp, which InitHero above prepared.
        // NowLiveMonster starts from the level's n_monsterNum and is broadcast on monsterdie.
        LorvaLor.GetInstence().SetLive(LorvaLor.GetInstence().GetPlayer().id, PlayerModel.GetInstence().hero.ATTR_hp);
        NowLiveMonster = LvInfo.n_monsterNum;
        GlobalEvent.DispatchEvent(LorvaLor.Event4Game.monsterdie, NowLiveMonster);
        StageIsInit = true;
    }

    /// <summary>
    /// RoadChose[0] is fixed at 0, and entries 1 to 4 come from the rat column of RoadChoose rows
    /// "1" to "4". GetMonsterGOTO indexes it by 1 plus the number of other open exits.
    /// </summary>
    private void InitRoadChose()
    {
        RoadChose = new int[5];
        for (int i = 0; i < 5; i++)
        {
            if (i == 0)
            {
                RoadChose[i] = 0;
            }
            else
            {
                SingleData RoadChose_sg = PlayerModel.GetInstence().RoadChoose().GetLineFromKey(i.ToString());
                RoadChose[i] = RoadChose_sg.GetInt("rat");
            }
        }
    }

    /// <summary>
    /// Every cell starts walkable and box-movable. Each back-layer object clears the flags its
    /// scene-object row lacks (playerCanWalk, boxCanMove), and cells without a floor object stay
    /// true.
    /// </summary>
    private void SetCanWalkSpace()
    {
        AllCanWalk = new bool[LvInfo.m_x_pos, LvInfo.m_y_pos];
        for (int x = 0; x < LvInfo.m_x_pos; x++)
        {
            for (int y = 0; y < LvInfo.m_y_pos; y++)
            {
                AllCanWalk[x, y] = true;
            }
        }
        AllCanMove = new bool[LvInfo.m_x_pos, LvInfo.m_y_pos];
        for (int x = 0; x < LvInfo.m_x_pos; x++)
        {
            for (int y = 0; y < LvInfo.m_y_pos; y++)
            {
                AllCanMove[x, y] = true;
            }
        }
        var all_obj = LorvaLor.GetInstence().GetAllObjectID();
        for (int i = 0; i < all_obj.Count; i++)
        {
            SceneObject obj = LorvaLor.GetInstence().GetObjectID(all_obj[i]);
            if (obj.type == LorvaLor.Layer.back)
            {
                var o_sd = PlayerModel.GetInstence().SceneObjectData().GetLineFromKey(obj.cfg_id);
                if (!o_sd.GetBool("playerCanWalk"))
                {
                    AllCanWalk[obj.x, obj.y] = false;
                }
                if (!o_sd.GetBool("boxCanMove"))
                {
                    AllCanMove[obj.x, obj.y] = false;
                }
            }
        }
    }

    /// <summary>
    /// Camera target in world x/z. Inside cam_x_off and cam_y_off cells of margin from each edge,
    /// the camera follows the player. Outside them it holds at the near clamp, and on maps narrower
    /// than twice the margin it stays centred. For example, with m_x_pos 20 and cam_x_off 6, it
    /// follows for x from 6 to 14.
    /// </summary>
    public Vector3 CamMovePos()
    {
        Vector3 tar_v3 = new Vector3(0, 0, 0);
        if (LvInfo == null)
        {
            return tar_v3;
        }
        // Runs on the first call of a stage, since DestroyWorld resets tg. It caches the player
        // object and the clamp positions, each pushed 0.5 units outward from its cell centre.
        if (tg == null)
        {
            tg = LorvaLor.GetInstence().GetObjectID(LorvaLor.GetInstence().GetPlayer().id);
            x_min_pos = (LorvaLor.GetInstence().GetPos(cam_x_off, 1).x - 0.5f);
            x_max_pos = (LorvaLor.GetInstence().GetPos(LvInfo.m_x_pos - cam_x_off, 1).x + 0.5f);
            x_mid_pos = LorvaLor.GetInstence().GetPos(Mathf.FloorToInt(LvInfo.m_x_pos / 2), 1).x;
            y_min_pos = (LorvaLor.GetInstence().GetPos(1, cam_y_off).z - 0.5f);
            y_max_pos = (LorvaLor.GetInstence().GetPos(1, LvInfo.m_y_pos - cam_y_off).z + 0.5f);
            y_mid_pos = LorvaLor.GetInstence().GetPos(1, Mathf.FloorToInt(LvInfo.m_y_pos / 2)).z;
        }
        if (save_player_pos.x >= cam_x_off && save_player_pos.x <= (LvInfo.m_x_pos - cam_x_off))
        {
            tar_v3.x = tg.transform.position.x;
        }
        else
        {
            tar_v3.x = x_max_pos;
            if (save_player_pos.x < cam_x_off)
            {
                tar_v3.x = x_min_pos;
            }
            if ((cam_x_off * 2) > LvInfo.m_x_pos)
            {
                tar_v3.x = x_mid_pos;
            }
        }
        if (save_player_pos.y >= cam_y_off && save_player_pos.y <= (LvInfo.m_y_pos - cam_y_off))
        {
            tar_v3.z = tg.transform.position.z;
        }
        else
        {
            tar_v3.z = y_max_pos;
            if (save_player_pos.y < cam_y_off)
            {
                tar_v3.z = y_min_pos;
            }
            if ((cam_y_off * 2) > LvInfo.m_y_pos)
            {
                tar_v3.z = y_mid_pos;
            }
        }
        return tar_v3;
    }

    /// <summary>
    /// Raw lookup with no bounds check; coordinates off the map throw, which CheckPointNullWalk
    /// guards against.
    /// </summary>
    public bool GetCanWalkSpace(int logic_x, int logic_y)
    {
        return AllCanWalk[logic_x, logic_y];
    }

    /// <summary>
    /// Raw lookup of AllCanMove; CheckPointNullBoxMove and CheckPointCanJum add the bounds check.
    /// </summary>
    public bool GetCanMoveSpace(int logic_x, int logic_y)
    {
        return AllCanMove[logic_x, logic_y];
    }

    /// <summary>
    /// Tears down the stage: it removes the three named timers, unhooks the hit events, drops
    /// LvInfo and the camera cache, and sets GameEnd, which the input and tick handlers check.
    /// </summary>
    public void DestroyWorld()
    {
        Timer.DestroyTimer("game_time");
        Timer.DestroyTimer("game_time2");
        Timer.DestroyTimer("player_sound");
        GlobalEvent.RemoveEvent(LorvaLor.Event4Game.hit, BoxHit);
        GlobalEvent.RemoveEvent(LorvaLor.Event4Game.hitmove, MonsterHitOK);
        LvInfo = null;
        tg = null;
        GameEnd = true;
    }

    /// <summary>
    /// Initialises the Monster component of a monster-layer object and registers it in Monsters and
    /// Monster_key. InitMonster runs even for an id already registered, but the entry is added only
    /// once.
    /// </summary>
    private void GameCreateMonster(int monster_id)
    {

        var obj = LorvaLor.GetInstence().GetObjectID(monster_id);
        if (obj.type == LorvaLor.Layer.monster)
        {
            var monster = new Boxdata();
            monster.id = monster_id;
            monster.script = obj.gameObject.GetComponent<Monster>();
            monster.script.InitMonster(monster_id);
            if (!Monster_key.Contains(monster.id))
            {
                Monsters.Add(monster.id, monster);
                Monster_key.Add(monster.id);
            }
        }
    }

    /// <summary>
    /// Each hit costs one hp unless BUFF_Invincible is non-zero. Surviving adds buff 3512 and calls
    /// MonsterHit. Reaching 0 adds buff 3519, clamps hp at 0 and loses with FaildType.LIFE.
    /// </summary>
    public void player_be_hit(int player_id)
    {
        if (GameEnd)
        {
            return;
        }
        if (PlayerModel.GetInstence().hero.BUFF_Invincible == 0)//怪物对角色造成伤害
        {
            PlayerModel.GetInstence().hero.ATTR_hp -= 1;
            LorvaLor.GetInstence().SetLive(player_id, PlayerModel.GetInstence().hero.ATTR_hp);

            var o = LorvaLor.GetInstence().GetObjectID(LorvaLor.GetInstence().GetPlayer().id) as Player;
            o.oldaction = SceneObject.Actions.doskill;
            o.PlayAction(SceneObject.Actions.hurt_00, 0.6f);
            if (PlayerModel.GetInstence().hero.ATTR_hp <= 0)
            {
                PlayerModel.GetInstence().HeroAddBuff(3519);
                PlayerModel.GetInstence().hero.ATTR_hp = 0;

                StageFaildType = FaildType.LIFE;
                StageLose();
            }
            else
            {
                PlayerModel.GetInstence().HeroAddBuff(3512);
                LorvaLor.GetInstence().MonsterHit(player_id);
            }
        }
        else
        {
        }
    }

    //弹继续界面的跳转   成功继续游戏
    public bool StageContine()
    {
        // Costs the fuhuo_zuanshi amount of item 3597; with fewer on hand it returns false and
        // changes nothing. A LIFE loss restores fuhuo_add_life hp, a TIME loss sets the deadline
        // fuhuo_add_time seconds from now, and a BOX loss gets neither. It then clears GameEnd,
        // sets StageIsInit again and registers the three timers again.
        SingleData FUHUO_zuanshi_sd = PlayerModel.GetInstence().SetData().GetLineFromKey("fuhuo_zuanshi");
        if (PlayerModel.GetInstence().GetItem("3597") >= FUHUO_zuanshi_sd.GetInt("val"))
        {
            PlayerModel.GetInstence().SetItem("3597", -FUHUO_zuanshi_sd.GetInt("val"));
            if (StageFaildType == FaildType.LIFE)
            {
                SingleData FUHUO_add_life_sd = PlayerModel.GetInstence().SetData().GetLineFromKey("fuhuo_add_life");
                PlayerModel.GetInstence().HeroAddHp(FUHUO_add_life_sd.GetInt("val"));
            }
            else if (StageFaildType == FaildType.TIME)
            {
                SingleData FUHUO_add_time_sd = PlayerModel.GetInstence().SetData().GetLineFromKey("fuhuo_add_time");
                StageEndTime = GetTime() + FUHUO_add_time_sd.GetInt("val");
            }

            GameEnd = false;
            StageIsInit = true;
            Player o = LorvaLor.GetInstence().GetObjectID(LorvaLor.GetInstence().GetPlayer().id) as Player;
            PlayerModel.GetInstence().HeroAddBuff(3512);

            Timer.AddTimer(0.1f, false, 999999, "game_time", Game_100MS);
            Timer.AddTimer(0.01f, false, 999999, "game_time2", Every100MS_Auto_GO); //自动行走	
            Timer.AddTimer(step_per_time, false, 999999, "player_sound", PlayerMoveSound);
            o.oldaction = SceneObject.Actions.doskill;
            o.PlayAction(SceneObject.Actions.ide, 0.1f);
            // StageWin returns early while GameEnd is set, so a monster win reached during the
            // loss screen is completed here.
            if (StageWintype == WinType.Monster && Check_Monster_key.Count <= 0)
            {
                StageWin();
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Reverse lookup from a cell to (route index, point index), first match in route order. A cell
    /// on no route returns (0,0), the same value as point 0 of route 0.
    /// </summary>
    public Vector2Int Vec2ToPratrolIndex(Vector2Int v2)
    {
        Vector2Int out_v2 = new Vector2Int(0, 0);
        for (int i = 0; i < patrol_road_key.Count; i++)
        {
            for (int j = 0; j < patrol_road_key[i].Count; j++)
            {
                if (all_patrol_road[i][patrol_road_key[i][j]].x == v2.x)
                {
                    if (all_patrol_road[i][patrol_road_key[i][j]].y == v2.y)
                    {
                        out_v2.x = i;
                        out_v2.y = patrol_road_key[i][j];
                        return out_v2;
                    }
                }
            }
        }
        return out_v2;
    }

    /// <summary>
    /// guide_eff_arrow_id is -1 while no arrow is shown. add_guide_eff_arrow removes the old arrow
    /// first, so at most one exists.
    /// </summary>
    public void del_guide_eff_arrow()
    {
        if (guide_eff_arrow_id != -1)
        {
            LorvaLor.GetInstence().DelEff(guide_eff_arrow_id);
            guide_eff_arrow_id = -1;
        }
    }

    public void add_guide_eff_arrow(int x, int y)
    {
        del_guide_eff_arrow();
        guide_eff_arrow_id = LorvaLor.GetInstence().PlayEff(x, y, "EFX_res_yindao");
    }
    /// <summary>
    /// Direction Player_push uses; written by mouse_click_move.
    /// </summary>
    public Vector3 save_last_player_side = Vector3.down;

    /// <summary>
    /// Cell and effect id of the floor marker under the player; an id of -1 means no marker has
    /// been placed.
    /// </summary>
    int show_walk_tips_x = -1;
    int show_walk_tips_y = -1;
    int show_walk_tips_id = -1;

    /// <summary>
    /// The player's logical cell, copied from its scene object on each Game_100MS call.
    /// </summary>
    public Vector2Int save_player_pos = new Vector2Int(0, 0);
    /// <summary>
    /// Applies an item as a buff. The target column picks the recipients: 1 is the user, 2 is every
    /// registered monster except patrol monsters, and 3 is the player. Each recipient shows FXbuff
    /// for effecttime seconds, and the buff id is the item's cfg id parsed as an integer.
    /// </summary>
    public void UseItem(int who_use, string item_cfg_id)
    {
        if (item_cfg_id == "3520")
        {
            AudioManager.PlaySound2D("Snd_0032"); //火力加强
        }
        AudioManager.PlaySound2D("gem");//拾取宝石


        SingleData item_sd = PlayerModel.GetInstence().ItemData().GetLineFromKey(item_cfg_id);
        List<int> use_to_objs = new List<int>();
        if (item_sd.GetInt("target") == 1)
        {
            use_to_objs.Add(who_use);
        }
        else if (item_sd.GetInt("target") == 2)
        {
            for (int i = 0; i < Monster_key.Count; i++)
            {
                if (Monsters[Monster_key[i]].script.monster_sd.GetString("behavior") == "Behavior_patrol_monster") //巡逻怪不吃buff
                {
                    continue;
                }
                use_to_objs.Add(Monster_key[i]);
            }
        }
        else if (item_sd.GetInt("target") == 3)
        {
            use_to_objs.Add(LorvaLor.GetInstence().GetPlayer().id);
        }
        if (item_sd.GetString("FXbuff") != null)
        {
            for (int i = 0; i < use_to_objs.Count; i++)
            {
                LorvaLor.GetInstence().PlayEff(use_to_objs[i], item_sd.GetString("FXbuff"), item_sd.GetFloat("effecttime"), true, false);
            }
        }

        // The recipient's layer decides where the buff goes: the player's buffs live in
        // PlayerModel and a monster's in its Monster script.
        for (int i = 0; i < use_to_objs.Count; i++)
        {
            SceneObject obj = LorvaLor.GetInstence().GetObjectID(use_to_objs[i]);
            if (obj.type == LorvaLor.Layer.player)
            {
                PlayerModel.GetInstence().HeroAddBuff(int.Parse(item_cfg_id));
            }
            else if (obj.type == LorvaLor.Layer.monster)
            {
                Monsters[use_to_objs[i]].script.AddBuff(int.Parse(item_cfg_id));
            }
        }
    }

    /// <summary>
    /// Handler for LorvaLor's hit event. Hits from boxes or skill objects already in dead_box or
    /// dead_skill are ignored. Otherwise the case is chosen by what was hit: loot touched by the
    /// player, the player struck by a monster or by a skill with target 2, a monster struck by the
    /// player, a sliding box or a flying skill, or a box struck by a charging monster.
    /// </summary>
    private void BoxHit(object[] args)
    {
        LorvaLor.HitData obj = args[0] as LorvaLor.HitData;

        if (obj.fromtype == LorvaLor.Layer.box && dead_box.Contains(obj.fromid))
        {
            return;
        }
        if (obj.fromtype == LorvaLor.Layer.skill && dead_skill.Contains(obj.fromid))
        {
            return;
        }
        if (obj.totype == LorvaLor.Layer.drop && obj.fromtype == LorvaLor.Layer.player)
        {
            // Loot can be collected only after the 0.5 s delay set in SceneLoot. Removing the id
            // from AllLootInfoKeys first stops a repeated hit from collecting it twice. fromtype
            // is already player here, so user values 1 and 2 allow the pickup and 3 does not.
            if (AllLootInfoKeys.Contains(obj.toid) && AllLootInfo_Rev[obj.toid] < GetTime())
            {
                SceneObject itembox = LorvaLor.GetInstence().GetObjectID(obj.toid);
                SingleData item_sd = PlayerModel.GetInstence().ItemData().GetLineFromKey(itembox.cfg_id);
                bool use_flag = false;
                if (item_sd.GetInt("user") == 1)
                {
                    use_flag = true;
                }
                else if (item_sd.GetInt("user") == 2 && obj.fromtype == LorvaLor.Layer.player)
                {
                    use_flag = true;
                }
                else if (item_sd.GetInt("user") == 3 && obj.fromtype == LorvaLor.Layer.monster)
                {
                    use_flag = true;
                }
                if (use_flag)
                {
                    AllLootInfoKeys.Remove(obj.toid);
                    UseItem(obj.fromid, itembox.cfg_id);
                    LorvaLor.GetInstence().MonsterDie(obj.toid);
                    WinCheckDecColl(item_sd.GetString("ID"));
                }
            }
        }
        else if (obj.toid == LorvaLor.GetInstence().GetPlayer().id)//怪物攻击碰撞到玩家
        {
            if (obj.fromtype == LorvaLor.Layer.monster)
            {
                player_be_hit(obj.toid);
            }
            else if (obj.fromtype == LorvaLor.Layer.skill && FlyObjKey.Contains(obj.fromid))
            {
                SingleData skill_sd = PlayerModel.GetInstence().SkillData().GetLineFromKey(FlyObjs[obj.fromid]);
                if (skill_sd.GetInt("target") == 2)
                {
                    player_be_hit(obj.toid);
                }
            }
        }
        else if (obj.totype == LorvaLor.Layer.monster)//推东西撞到怪物
        {
            // The player touching a monster hurts the player.
            if (obj.fromid == LorvaLor.GetInstence().GetPlayer().id)
            {
                player_be_hit(obj.fromid);
            }
            else if (box_last_move_to.ContainsKey(obj.fromid))
            {
                // A box with a recorded slide hits a monster that is not already being carried. A
                // monster with more than 1 hp stops the box: every monster in this box's BoxKiller
                // list takes one hit and the box breaks. A monster with 1 hp is carried instead,
                // moved by HitMove to the box's stop cell at the box's speed, or 8 when the box
                // object is gone.
                if (Monsters[obj.toid].script.is_be_hit == false)
                {
                    if (Monsters[obj.toid].script.ATTR_hp > 1)
                    {
                        if (!BoxKiller.ContainsKey(obj.fromid))
                        {
                            BoxKiller[obj.fromid] = new List<int>();
                            BoxKiller[obj.fromid].Add(obj.toid);
                        }
                        else
                        {
                            if (!BoxKiller[obj.fromid].Contains(obj.toid))
                            {
                                BoxKiller[obj.fromid].Add(obj.toid);
                            }
                        }
                        for (int i = 0; i < BoxKiller[obj.fromid].Count; i++)
                        {
                            MonsterBeHit(BoxKiller[obj.fromid][i]);
                        }
                        BoxDie(obj.fromid);
                    }
                    else
                    {
                        Monsters[obj.toid].script.hit_box_id = obj.fromid;
                        if (BoxKiller.ContainsKey(obj.fromid))
                        {
                            if (!BoxKiller[obj.fromid].Contains(obj.toid))
                            {
                                BoxKiller[obj.fromid].Add(obj.toid);
                            }
                        }
                        else
                        {
                            BoxKiller[obj.fromid] = new List<int>();
                            BoxKiller[obj.fromid].Add(obj.toid);
                        }
                        var tar = new Boxdata();
                        tar.id = obj.toid;
                        tar.to_X = box_last_move_to[obj.fromid].x;
                        tar.to_Y = box_last_move_to[obj.fromid].y;
                        var from_box = LorvaLor.GetInstence().GetObjectID(obj.fromid);
                        if (from_box != null)
                        {
                            tar.ATTR_speed = from_box.speed;
                        }
                        else
                        {
                            tar.ATTR_speed = 8;
                        }
                        // is_be_hit is set before HitMove, so later contacts from any box leave
                        // this monster alone while it is carried.
                        Monsters[obj.toid].script.is_be_hit = true;
                        LorvaLor.GetInstence().HitMove(new List<Boxdata> { tar });
                    }
                }
            }
            else if (obj.fromtype == LorvaLor.Layer.skill && FlyObjKey.Contains(obj.fromid))
            {
                SingleData skill_sd = PlayerModel.GetInstence().SkillData().GetLineFromKey(FlyObjs[obj.fromid]);
                if (FlyObjs[obj.fromid] == "5" || FlyObjs[obj.fromid] == "8")
                {
                    AudioManager.PlaySound2D("Snd_0022");
                }
                // Only skills with target 1 or 4 hurt monsters. The skill object goes into
                // dead_skill so its later hits are ignored, and flydie is broadcast with its id.
                if (skill_sd.GetInt("target") == 4 || skill_sd.GetInt("target") == 1)
                {
                    Debug.Log("skill hit monster  A====");
                    if (Monsters[obj.toid].script.ATTR_hp > 1)
                    {
                        MonsterBeHit(obj.toid);
                    }
                    else
                    {
                        MonsterDie(obj.toid);
                    }
                    if (!dead_skill.Contains(obj.fromid))
                    {
                        dead_skill.Add(obj.fromid);
                    }
                    Debug.Log("game flydie ==");
                    GlobalEvent.DispatchEvent(LorvaLor.Event4Game.flydie, obj.fromid);
                }
            }
        }
        else if (obj.fromtype == LorvaLor.Layer.monster && obj.totype == LorvaLor.Layer.box)
        {
            // A charging monster hitting a box is resolved by that monster's script.
            Monsters[obj.fromid].script.ChongfengHit(obj.toid);
        }
    }
    /// <summary>
    /// Scratch values shared by WinCheckDecBox and WinCheckDecColl.
    /// </summary>
    private int win_left_num;
    private bool win_temp_bool;
    /// <summary>
    /// Counts down a destroyed box's ID in boxdienumwin, never below 0, and wins once every tracked
    /// ID is at 0. IDs outside the condition are ignored. For example, {A:2, B:1}: breaking B and
    /// then A leaves {A:1, B:0}, and one more A wins. monsterdie is dispatched with no argument
    /// after each counted box.
    /// </summary>
    private void WinCheckDecBox(string ID)
    {
        if (StageWintype != WinType.Boxdienum)
        {
            return;
        }
        win_temp_bool = true;
        if (boxdienumwin.ContainsKey(ID))
        {
            win_left_num = boxdienumwin[ID] - 1;
            if (win_left_num < 0)
            {
                win_left_num = 0;
            }
            boxdienumwin[ID] = win_left_num;
            for (int i = 0; i < p_key.Count; i++)
            {
                if (boxdienumwin[p_key[i]] > 0)
                {
                    win_temp_bool = false; break;
                }
            }
            GlobalEvent.DispatchEvent(LorvaLor.Event4Game.monsterdie);
            if (win_temp_bool)
            {
                StageWin();

            }
        }
    }

    /// <summary>
    /// Same countdown over victorycondition for collected item IDs. Item 3450 also plays an extra
    /// sound in every win mode.
    /// </summary>
    private void WinCheckDecColl(string ID)
    {
        if (ID == "3450")
        {
            AudioManager.PlaySound2D("Snd_0028");//拾取日用品
        }
        if (StageWintype != WinType.Condition)
        {
            return;
        }
        win_temp_bool = true;
        if (victorycondition.ContainsKey(ID))
        {
            win_left_num = victorycondition[ID] - 1;
            if (win_left_num < 0)
            {
                win_left_num = 0;
            }
            victorycondition[ID] = win_left_num;
            for (int i = 0; i < p_key.Count; i++)
            {
                if (victorycondition[p_key[i]] > 0)
                {
                    win_temp_bool = false; break;
                }
            }
            GlobalEvent.DispatchEvent(LorvaLor.Event4Game.monsterdie);
            if (win_temp_bool)
            {
                StageWin();

            }
        }
    }

    /// <summary>
    /// Opens a chest item. It rolls one GetLoot result per entry of the chest's package, removes
    /// one chest, adds each result to the inventory, and opens the chest window, which can read
    /// BoxOpen_res and BoxOpen_CallBack. An entry that rolls nothing yields cfgid "0" with num 0,
    /// and SetItem is still called with it.
    /// </summary>
    public void BoxOpen(string box_id, CallBack callBack = null)
    {
        BoxOpen_res = new List<Boxdata>();
        BoxOpen_CallBack = callBack;
        string[] ItemInBox = PlayerModel.GetInstence().ItemData().GetLineFromKey(box_id).GetStringArray("package");
        for (int i = 0; i < ItemInBox.Length; i++)
        {
            BoxOpen_res.Add(GetLoot(ItemInBox[i]));
        }

        PlayerModel.GetInstence().SetItem(box_id, -1);
        for (int i = 0; i < BoxOpen_res.Count; i++)
        {
            PlayerModel.GetInstence().SetItem(BoxOpen_res[i].cfgid.ToString(), BoxOpen_res[i].num);
        }
        ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenChestOpenWindowWindow();

    }


    /// <summary>
    /// Same roll and inventory change as BoxOpen, without the window or the callback; BoxOpen_res
    /// still holds the results.
    /// </summary>
    public void BoxOpenSilent(string box_id)
    {
        BoxOpen_res = new List<Boxdata>();
        string[] ItemInBox = PlayerModel.GetInstence().ItemData().GetLineFromKey(box_id).GetStringArray("package");
        for (int i = 0; i < ItemInBox.Length; i++)
        {
            BoxOpen_res.Add(GetLoot(ItemInBox[i]));
        }
        PlayerModel.GetInstence().SetItem(box_id, -1);
        for (int i = 0; i < BoxOpen_res.Count; i++)
        { PlayerModel.GetInstence().SetItem(BoxOpen_res[i].cfgid.ToString(), BoxOpen_res[i].num); }
    }

    public List<Boxdata> BoxOpen_res;
    public CallBack BoxOpen_CallBack;

    /// <summary>
    /// Weighted roll over one drop-table row whose rate, item and num columns are parallel arrays.
    /// It picks the first entry whose running rate total exceeds the roll. For example, with rates
    /// 5000 and 3000, rolls below 5000 give item 0, 5000 to 7999 give item 1, and higher rolls give
    /// nothing. loot_id "0" always yields nothing.
    /// </summary>
    public Boxdata GetLoot(string loot_id)
    {
        Boxdata info = new Boxdata();
        info.cfgid = "0";
        info.num = 0;
        if (loot_id != "0")
        {
            SingleData drop_data = PlayerModel.GetInstence().DropData().GetLineFromKey(loot_id);
            int seed = RandomService.GetRand(0, 10000);
            string[] monster_rate_save = drop_data.GetStringArray("rate");
            string[] monster_bao_id = drop_data.GetStringArray("item");
            string[] monster_bao_num = drop_data.GetStringArray("num");
            int now_rate = 0;
            for (int i = 0; i < monster_rate_save.Length; i++)
            {
                now_rate += int.Parse(monster_rate_save[i]);
                if (seed < now_rate)
                {
                    info.cfgid = monster_bao_id[i];
                    info.num = int.Parse(monster_bao_num[i]);
                    break;
                }
            }
        }
        return info;
    }

    /// <summary>
    /// Adds points and sets Star to the highest threshold in scoreList that the score has reached.
    /// It maps the score to a fraction with one third per star, interpolated within each band. For
    /// example, with thresholds 100, 200, 300 and score 150: Star 1, fraction 0.3333 + 0.3333 * 50
    /// / 100 = 0.5. The formulas index scoreList[0] to [2], so scoreList needs three ascending
    /// thresholds.
    /// </summary>
    public void StageAddScore(int add_score)
    {
        Score += add_score;
        for (int i = 0; i < LvInfo.scoreList.Length; i++)
        {
            if (Score >= LvInfo.scoreList[i])
            {
                Star = i + 1;
            }
        }

        if (Star == 3)
        {
            now_score_per = 1;
        }
        else if (Star == 2)
        {
            now_score_per = 0.6666f + 0.3333f * ((float)Score - LvInfo.scoreList[1]) / (LvInfo.scoreList[2] - LvInfo.scoreList[1]);
        }
        else if (Star == 1)
        {
            now_score_per = 0.3333f + 0.3333f * ((float)Score - LvInfo.scoreList[0]) / (LvInfo.scoreList[1] - LvInfo.scoreList[0]);
        }
        else
        {
            now_score_per = 0.3333f * Score / LvInfo.scoreList[0];
        }
        GlobalEvent.DispatchEvent(LorvaLor.Event4Game.AddScore);
    }

    /// <summary>
    /// Removes one hp from a Monster object and shows it through SetLive; at 0 it clamps and runs
    /// MonsterDie. It does nothing when the id is not a Monster.
    /// </summary>
    public void MonsterBeHit(int monster_id)
    {
        Monster monster = LorvaLor.GetInstence().GetObjectID(monster_id) as Monster;
        if (monster)
        {
            monster.ATTR_hp -= 1;
            LorvaLor.GetInstence().SetLive(monster_id, monster.ATTR_hp);
            if (monster.ATTR_hp <= 0)
            {
                monster.ATTR_hp = 0;
                MonsterDie(monster_id);
            }
        }
    }

    /// <summary>
    /// Death sequence for a registered monster: the live count and event, kill score, death effect
    /// and sound, the monster's death skill, stopping its AI, unregistering it, removing the
    /// object, and the lonely check. If a further wave waits on SurplusMonsterNum, it spawns once
    /// the remaining checked monsters fall to monsterCondition_num. With no further wave, a
    /// monster-type stage is won when none remain.
    /// </summary>
    public void MonsterDie(int monster_id)
    {
        NowLiveMonster -= 1;
        GlobalEvent.DispatchEvent(LorvaLor.Event4Game.monsterdie, NowLiveMonster);
        MonsterKillScore(monster_id);
        LorvaLor.GetInstence().PlayEff(monster_id, Monsters[monster_id].script.monster_sd.GetString("dieFX"), 3f, false, false);
        AudioManager.PlaySound2D(Monsters[monster_id].script.monster_sd.GetString("diesound"));
        Monsters[monster_id].script.DieSkillCheck();
        Monsters[monster_id].script.Monster_STOP();
        LorvaLor.GetInstence().MonsterStop(monster_id);
        Monsters[monster_id].script.DesBehaviorTree();
        Monsters[monster_id].script.is_die = true;
        Monster_key.Remove(monster_id);
        // The count is taken from the group that is current now, whichever group the monster was
        // spawned with.
        monster_count[NowMonsterGroup] -= 1;
        DecCheck_Monster_key(monster_id);
        LorvaLor.GetInstence().MonsterDie(monster_id);
        MonsterLonelyCheck();
        if (LvInfo.monsterCondition.Length > NowMonsterGroup + 1)
        {
            if (LvInfo.monsterCondition[NowMonsterGroup + 1] == MonsterGroupCondition.SurplusMonsterNum)
            {
                if (Check_Monster_key.Count <= LvInfo.monsterCondition_num[NowMonsterGroup + 1])
                {
                    NewMonsterGroup();
                }
            }

        }
        else
        {
            if (StageWintype == WinType.Monster && Check_Monster_key.Count <= 0)
            {
                StageWin();
            }
        }
    }

    /// <summary>
    /// Kill-streak state. Kills inside a 0.5 s window count together, and the last dead monster's
    /// cell is where the streak's drop is placed.
    /// </summary>
    private float MonsterKillEndTime;
    private int MonsterKillCount;
    private bool MonsterKillInit;
    int MonsterKillScoreLastID_x;
    int MonsterKillScoreLastID_y;
    /// <summary>
    /// Each kill adds the monster's diescore plus the bonus in KillScoreData row MonsterKillCount.
    /// The window is fixed at 0.5 s from its first kill and is not extended by later kills. For
    /// example, kills at 10.0, 10.3 and 10.7 s give counts 1, 2 and then 1 again.
    /// </summary>
    private void MonsterKillScore(int monster_id)
    {
        MonsterKillScoreLastID_x = Monsters[monster_id].script.x;
        MonsterKillScoreLastID_y = Monsters[monster_id].script.y;
        if (MonsterKillInit == false)
        {
            MonsterKillInit = true;
            MonsterKillEndTime = GetTime() + 0.5f;
            MonsterKillCount = 0;
        }
        if (GetTime() > MonsterKillEndTime)
        {
            MonsterKillEndTime = GetTime() + 0.5f;
            MonsterKillCount = 0;
        }
        MonsterKillCount += 1;
        int add_score = PlayerModel.GetInstence().MonsterData().GetLineFromKey(Monsters[monster_id].script.cfg_id).GetInt("diescore");
        // The KillScoreData table needs a row for every count a streak can reach.
        Kill_sd = PlayerModel.GetInstence().KillScoreData().GetLineFromKey(MonsterKillCount.ToString());
        int out_score = add_score + Kill_sd.GetInt("score");
        LorvaLor.GetInstence().PopBlood(LorvaLor.GetInstence().GetPlayer().id, out_score.ToString(), "#FF800000");
        StageAddScore(out_score);
    }

    /// <summary>
    /// Once a streak window closes, rolls once for its final count. The KillScoreData row for that
    /// count gives a chance out of 10000 (rate), a drop id and an icon. A successful roll pops the
    /// icon and places the loot on the free cell nearest the last kill, unless no cell is free or
    /// the roll gave nothing. The count then resets, so each streak is rolled once.
    /// </summary>
    private void MonsterKillScoreAutoLoot()
    {
        if (MonsterKillCount > 0)
        {
            if (GetTime() > MonsterKillEndTime)
            {
                MonsterKillScoreAutoLoot_sd = PlayerModel.GetInstence().KillScoreData().GetLineFromKey(MonsterKillCount.ToString());
                kill_seed = RandomService.GetRand(0, 10000);
                if (kill_seed < MonsterKillScoreAutoLoot_sd.GetInt("rate"))
                {
                    kill_drop = GetLoot(MonsterKillScoreAutoLoot_sd.GetString("drop"));
                    kill_drop_point = FindNullPoint(MonsterKillScoreLastID_x, MonsterKillScoreLastID_y, "drop");
                    kill_drop.X = kill_drop_point.x;
                    kill_drop.Y = kill_drop_point.y;
                    LorvaLor.GetInstence().PopSp(1, MonsterKillScoreAutoLoot_sd.GetString("icon"), 0.5f);
                    if (kill_drop.X != -1)
                    {
                        if (kill_drop.num != 0)
                        {
                            SceneLoot(kill_drop);
                        }
                    }
                }
                MonsterKillCount = 0;
            }
        }
    }
    /// <summary>
    /// Scratch fields for the streak roll and kill score.
    /// </summary>
    private SingleData MonsterKillScoreAutoLoot_sd;
    private int kill_seed;
    private Boxdata kill_drop;
    private Vector2Int kill_drop_point;
    private SingleData Kill_sd;

    /// <summary>
    /// Returns the cell nearest (p_x, p_y) by straight-line distance that has no box, passes the
    /// filter and has a walkable floor. "drop" also skips cells already used by loot, "monster"
    /// skips cells with a monster, and "none" adds nothing; any other filter finds nothing. The
    /// origin itself qualifies at distance 0. Returns (-1,-1) when no cell qualifies.
    /// </summary>
    public Vector2Int FindNullPoint(int p_x, int p_y, string fiter)
    {
        List<Vector2Int> SearchMain = new List<Vector2Int>();
        for (int x = 0; x < LvInfo.m_x_pos; x++)
        {
            for (int y = 0; y < LvInfo.m_y_pos; y++)
            {
                FindNullPoint_tem = LorvaLor.GetInstence().GetSceneObjectByXY(x, y, LorvaLor.Layer.box);
                if (FindNullPoint_tem == null)
                {
                    if (fiter == "drop")
                    {
                        if (!LootPos.Contains(x.ToString() + "_" + y.ToString()))
                        {
                            SearchMain.Add(new Vector2Int(x, y));
                        }
                    }
                    else if (fiter == "monster")
                    {
                        FindNullPoint_tem = LorvaLor.GetInstence().GetSceneObjectByXY(x, y, LorvaLor.Layer.monster);
                        if (FindNullPoint_tem == null)
                        {
                            SearchMain.Add(new Vector2Int(x, y));
                        }
                    }
                    else if (fiter == "none")
                    {
                        SearchMain.Add(new Vector2Int(x, y));
                    }
                }
            }
        }

        // Candidates are ordered by repeated minimum search, which costs time proportional to the
        // square of the map area on every call. Ties go to the cell found first in x-major order.
        List<Vector2Int> SearchOut = new List<Vector2Int>();
        Vector2Int SearchTo = new Vector2Int(p_x, p_y);
        while (SearchMain.Count > 0)
        {
            float mindis = 99999;
            Vector2Int tem = new Vector2Int();
            for (int i = 0; i < SearchMain.Count; i++)
            {
                float now_dis = Vector2Int.Distance(SearchMain[i], SearchTo);
                if (now_dis < mindis)
                {
                    mindis = now_dis;
                    tem = SearchMain[i];
                }
            }
            SearchOut.Add(tem);
            SearchMain.Remove(tem);
        }
        // The floor check reads the back tile at each candidate cell, so every cell on the map
        // needs a back-layer object.
        for (int i = 0; i < SearchOut.Count; i++)
        {
            var bb = LorvaLor.GetInstence().GetSceneObjectByXY(SearchOut[i].x, SearchOut[i].y,LorvaLor.Layer.back);
            if(GetInstence().GetCanWalkSpace(bb.x, bb.y))
            {
                return new Vector2Int(SearchOut[i].x, SearchOut[i].y);
            }
        }
        return new Vector2Int(-1, -1);
    }
    private SceneObject FindNullPoint_tem;

    /// <summary>
    /// Check_Monster_key holds the monsters counted by the wave and monster-win checks.
    /// Behavior_monster monsters and monsters summoned with create_monster_LIVE are added, without
    /// duplicates.
    /// </summary>
    private void AddCheck_Monster_key(int monster_id)
    {
        if (!Check_Monster_key.Contains(monster_id))
        {
            Check_Monster_key.Add(monster_id);
        }
    }

    private void DecCheck_Monster_key(int monster_id)
    {
        if (Check_Monster_key.Contains(monster_id))
        {
            Check_Monster_key.Remove(monster_id);
        }
    }

    /// <summary>
    /// After a death: if at least one living Behavior_monster monster has specil 1 and none without
    /// it remain, every living monster with specil 1 gets LonelyLock. Monsters with other
    /// behaviours do not affect the decision.
    /// </summary>
    private void MonsterLonelyCheck()
    {
        bool S_lonely = false;
        bool B_no_lonely = false;
        for (int i = 0; i < Monster_key.Count; i++)
        {
            if (Monsters[Monster_key[i]].script.is_die == false)
            {
                if (Monsters[Monster_key[i]].script.monster_sd.GetString("behavior") == "Behavior_monster")
                {
                    if (Monsters[Monster_key[i]].script.monster_sd.GetInt("specil") == 1)
                    {
                        S_lonely = true;
                    }
                    else
                    {
                        B_no_lonely = true;
                        break;
                    }
                }
            }


        }
        if (S_lonely && !B_no_lonely)
        {
            Debug.Log(" do  HaveLonely  comp !!!!! ");
            for (int i = 0; i < Monster_key.Count; i++)
            {
                if (Monsters[Monster_key[i]].script.is_die == false)
                {
                    if (Monsters[Monster_key[i]].script.monster_sd.GetInt("specil") == 1)
                    {
                        Monsters[Monster_key[i]].script.LonelyLock = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Set in do_StageWin when this win is the level's first three-star clear.
    /// </summary>
    public bool send_3_Stat = false;
    /// <summary>
    /// Bonus score and coin from the hero's growth attributes, computed when the stage is won.
    /// </summary>
    public int gain_Score = 0;
    public int gain_Gold = 0;

    /// <summary>
    /// Ends a won stage once, guarded by GameEnd. It disables input, records the clear, plays the
    /// win pose facing the camera, closes the game windows and pans the camera. It adds a bonus of
    /// the GAIN_SCORE attribute times the score, for example 0.2 with score 500 adds 100. Rewards
    /// and the Win event follow 1 s later in do_StageWin.
    /// </summary>
    public void StageWin()
    {
        if (GameEnd) { return; }
        {
            PlayerMoveSound_play = false;
            PlayerModel.GetInstence().HeroAddBuff(3519);
            PlayerModel.GetInstence().SetClearStage(LvInfo.m_levelID);
            gain_Score = 0;
            start_is_ok = false;
            var o = LorvaLor.GetInstence().GetObjectID(LorvaLor.GetInstence().GetPlayer().id) as Player;
            o.iswin = true;
            o.oldaction = SceneObject.Actions.doskill;
            o.PlayAction(SceneObject.Actions.yeah_00, 9999f);
            o.transform.localEulerAngles = new Vector3(0f, -180f, 0);
            ApplicationStatusManager.GetStatus<GameingStatus>().CloseGameingWindow();
            ApplicationStatusManager.GetStatus<GameingStatus>().ClosePlayerControlWindow();
            LorvaLor.GetInstence().GetCameras().SetLerp(Vector3.zero, o.transform.position + new Vector3(0f, -10, 6.3f), 0.05f);
            float r_score = PlayerModel.GetInstence().GetGrowUp_ATTR(
                PlayerModel.PlayerGrowUp.GAIN_SCORE,
                PlayerModel.GetInstence().hero.cfgid) * 100;
            float auto_add_score = r_score * Score / 100f;
            gain_Score = (int)auto_add_score;
            Score += gain_Score;
            GameEnd = true;
            Timer.DelayCallBack(1f, (o1) =>
            {
                do_StageWin();
            });
        }
    }

    /// <summary>
    /// Filled by do_StageWin and reset in GameInit; ADDoubleAward replays it.
    /// </summary>
    public List<Vector2Int> StageWinItems = new List<Vector2Int>();//过关获得道具总和

    /// <summary>
    /// Grants each entry of StageWinItems again, where x is the item id and y the count.
    /// </summary>
    public void ADDoubleAward()
    {
        for (int i = 0; i < StageWinItems.Count; i++)
        {
            PlayerModel.GetInstence().SetItem(StageWinItems[i].x.ToString(), StageWinItems[i].y);
        }

    }

    /// <summary>
    /// Grants the level's pass award and, on a first three-star clear, the three-star award,
    /// recording each grant in StageWinItems. Then comes the win music, the Win event and
    /// StageEndComp.
    /// </summary>
    private void do_StageWin()
    {
        StageIsInit = false;
        int gain_add_temp = 0;
        foreach (System.Collections.Generic.KeyValuePair<string, int> kvp in LvInfo.award_pass)
        {
            PlayerModel.GetInstence().SetItem(kvp.Key, kvp.Value);
            if (kvp.Key == "3599")
            { gain_add_temp += kvp.Value; }
            StageWinItems.Add(new Vector2Int(int.Parse(kvp.Key), kvp.Value));
        }
        send_3_Stat = false;
        // GetStart reads the stored stars before SetStageStar below overwrites them, so a repeat
        // three-star clear does not pay the three-star award again.
        if (PlayerModel.GetInstence().GetStart(LvInfo.m_levelID) != 3 && Star == 3)
        {
            send_3_Stat = true;
        }
        PlayerModel.GetInstence().SetStageStar(LvInfo.m_levelID, Star);
        if (send_3_Stat)
        {
            foreach (System.Collections.Generic.KeyValuePair<string, int> kvp in LvInfo.award_star3)
            {
                PlayerModel.GetInstence().SetItem(kvp.Key, kvp.Value);
                if (kvp.Key == "3599")
                { gain_add_temp += kvp.Value; }
                StageWinItems.Add(new Vector2Int(int.Parse(kvp.Key), kvp.Value));

            }
        }
        float r_coin = PlayerModel.GetInstence().GetGrowUp_ATTR(
PlayerModel.PlayerGrowUp.GAIN_GOLD,
PlayerModel.GetInstence().hero.cfgid) * 100;

        // The coin bonus is the GAIN_GOLD attribute times the amount of item 3599 awarded; for
        // example, 0.1 with 50 gives 5.
        float add_coin = ((r_coin * gain_add_temp) / 100f);
        gain_Gold = (int)add_coin;
        AudioManager.PlayMusic2D("GameWin", false, 1);
        GlobalEvent.DispatchEvent(GameingStatus.GameEvent.Win);
        StageEndComp();
    }

    /// <summary>
    /// Ends a lost stage. StageIsInit is cleared even when GameEnd is already set, so a second loss
    /// cause still stops Game_100MS. The first loss dispatches Lose, sets GameEnd and plays a 5.3 s
    /// fall; the final pose follows only if the stage is still ended, since StageContine clears
    /// GameEnd.
    /// </summary>
    private void StageLose()
    {
        joy_need_init = true;
        StageIsInit = false;
        if (GameEnd) { return; }
        {
            PlayerMoveSound_play = false;

            GlobalEvent.DispatchEvent(GameingStatus.GameEvent.Lose);
            GameEnd = true;
            Player player_obj = LorvaLor.GetInstence().GetObjectID(LorvaLor.GetInstence().GetPlayer().id) as Player;
            player_obj.oldaction = SceneObject.Actions.doskill;
            player_obj.PlayAction(SceneObject.Actions.hurt_01, 5.3f);
            Timer.DelayCallBack(5.3f, (o) =>
            {
                if (GameEnd)
                {
                    player_obj.oldaction = SceneObject.Actions.doskill;
                    player_obj.PlayAction(SceneObject.Actions.hurt_02, 9999f);
                }
            });
        }
    }

    /// <summary>
    /// Closes a final loss with the fail music and StageEndComp.
    /// </summary>
    public void StageLoseReal()
    {
        AudioManager.PlayMusic2D("GameFail", false, 1);
        StageEndComp();
    }

    /// <summary>
    /// Only destroys the behaviour trees of registered monsters; timers and events stay until
    /// DestroyWorld.
    /// </summary>
    private void StageEndComp()//谁赢了  在此做收尾工作
    {
        for (int i = 0; i < Monster_key.Count; i++)
        {
            Monsters[Monster_key[i]].script.DesBehaviorTree();
        }
    }




    private void NewMonsterGroup()//刷出新一波怪物
    {
        do_NewMonsterGroup();
    }
    /// <summary>
    /// Scratch value for the back tile cfg_id in GameCompDropSceneLoot.
    /// </summary>
    int r_cgf_id;
    /// <summary>
    /// Delay in seconds between a spawn marker and the monster appearing, read in GameInit.
    /// </summary>
    float MonsterAlarmTime = 0.0f;

    /// <summary>
    /// Activates the next pre-created group. Each cell not holding "2000" or "3000" gets a landing
    /// marker now and smoke after MonsterAlarmTime. Behavior_monster monsters join
    /// Check_Monster_key at once, so the wave and win checks already count them. After the same
    /// delay do_delay_create_monster places the parked monsters.
    /// </summary>
    public void do_NewMonsterGroup()
    {
        NowMonsterGroup += 1;
        // The wave clock restarts only for groups whose own condition is SurplusTime; Game_100MS
        // measures the next SurplusTime wave from it.
        if (LvInfo.monsterCondition[NowMonsterGroup] == MonsterGroupCondition.SurplusTime)
        {
            MonsterGroupStartTime = GetTime();
        }
        string[,] nowInfo = LvInfo.all_monster_data[NowMonsterGroup];
        for (int x = 0; x < LvInfo.m_x_pos; x++)
        {
            for (int y = 0; y < LvInfo.m_y_pos; y++)
            {
                string monster_cfgid = nowInfo[x, y];
                if (monster_cfgid != "2000" && monster_cfgid != "3000")
                {
                    LorvaLor.GetInstence().PlayEff(x, y, "EFX_res_landing", MonsterAlarmTime);
                    object[] monster_create_save = new object[] { x, y, monster_cfgid };
                    Timer.DelayCallBack(MonsterAlarmTime, EffCreateMonster, monster_create_save);
                }
            }
        }
        object[] para2 = new object[] { };
        for (int i = 0; i < monster_id_save[NowMonsterGroup].Count; i++)
        {
            var mm = (Monster)LorvaLor.GetInstence().GetObjectID(monster_id_save[NowMonsterGroup][i]);
            if (PlayerModel.GetInstence().MonsterData().GetLineFromKey(mm.cfg_id).GetString("behavior") == "Behavior_monster")
            {
                AddCheck_Monster_key(mm.id);
            }
        }
        Timer.DelayCallBack(MonsterAlarmTime, do_delay_create_monster, para2);
    }

    /// <summary>
    /// Moves each monster of the current group from its parking spot to its stored cell, raised 1.1
    /// units when a box is on that cell. It then sets the monster's grid position and registers it
    /// through GameCreateMonster. It reads NowMonsterGroup when the delay ends, so no other wave
    /// may start within MonsterAlarmTime.
    /// </summary>
    private void do_delay_create_monster(object[] obj)
    {
        for (int i = 0; i < monster_id_save[NowMonsterGroup].Count; i++)
        {
            var mm = (Monster)LorvaLor.GetInstence().GetObjectID(monster_id_save[NowMonsterGroup][i]);
            var tar_v3 = LorvaLor.GetInstence().GetPos(mm.pre_save_x, mm.pre_save_y);
            if (CheckBoxActive(new Vector2Int(mm.pre_save_x, mm.pre_save_y)))
            {
                mm.gameObject.transform.position = tar_v3 + Vector3.up * 1.1f;
            }
            else
            {
                mm.gameObject.transform.position = tar_v3;
            }
            mm.x = mm.pre_save_x;
            mm.y = mm.pre_save_y;
            mm.can_init = true;
            GameCreateMonster(mm.id);
            mm.can_init = true;
            mm.can_behaver = true;
        }
    }

    /// <summary>
    /// Calls do_pre_create_monster_group once per monsterCondition entry, adding an id list and a
    /// count for each group. The loop ends because each call advances NowMonsterGroup.
    /// </summary>
    public void pre_create_monster_group()
    {
        while (true)
        {
            if (LvInfo.monsterCondition.Length > NowMonsterGroup + 1)
            {
                monster_id_save.Add(new List<int>());
                monster_count.Add(0);
                do_pre_create_monster_group();
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Remembers which skill a flying object belongs to so BoxHit can look up its target type; a
    /// repeated id keeps its first skill.
    /// </summary>
    public void SaveFlyObjSkill(int fly_id, string skill_id)
    {
        if (!FlyObjKey.Contains(fly_id))
        {
            FlyObjKey.Add(fly_id);
            FlyObjs.Add(fly_id, skill_id);
        }
    }

    /// <summary>
    /// Monsters per group, set at pre-creation and reduced by MonsterDie.
    /// </summary>
    public List<int> monster_count = new List<int>();

    /// <summary>
    /// Creates every monster of the next group at (1000,1000), so it exists but stays out of the
    /// snapshot. Its real cell goes into pre_save_x/y, and its data, skill and behaviour tree are
    /// attached before its id is listed for the group. Cells holding "2000" or "3000" are skipped.
    /// </summary>
    public void do_pre_create_monster_group()
    {
        NowMonsterGroup += 1;
        string[,] nowInfo = LvInfo.all_monster_data[NowMonsterGroup];
        int num_count = 0;
        for (int x = 0; x < LvInfo.m_x_pos; x++)
        {
            for (int y = 0; y < LvInfo.m_y_pos; y++)
            {
                string monster_cfgid = nowInfo[x, y];
                if (monster_cfgid != "2000" && monster_cfgid != "3000")
                {
                    num_count += 1;
                    Boxdata bd = new Boxdata();
                    bd.cfgid = monster_cfgid;
                    bd.X = 1000;
                    bd.Y = 1000;
                    Monster sko = (Monster)LorvaLor.GetInstence().CreateBox(bd, LorvaLor.Layer.monster);
                    sko.pre_save_x = x;
                    sko.pre_save_y = y;
                    sko.monster_sd = PlayerModel.GetInstence().MonsterData().GetLineFromKey(sko.cfg_id);
                    sko.skill_id = sko.monster_sd.GetString("skill");
                    sko.skill_sd = PlayerModel.GetInstence().SkillData().GetLineFromKey(sko.skill_id);
                    sko.AddBehaviorTree();
                    monster_id_save[NowMonsterGroup].Add(sko.id);
                }
            }
        }
        monster_count[NowMonsterGroup] = num_count;
    }

    /// <summary>
    /// Spawns a monster during play directly at (x, y); BoxDie calls it for diecall entries. The
    /// monster joins Check_Monster_key immediately, and after MonsterAlarmTime it is registered and
    /// allowed to act.
    /// </summary>
    public void create_monster_LIVE(string monster_cgfid, int x, int y)
    {
        Debug.Log("create_monster_LIVE " + monster_cgfid + " " + x + " " + y);
        Boxdata new_bd = new Boxdata();
        new_bd.cfgid = monster_cgfid;
        new_bd.X = x;
        new_bd.Y = y;

        Monster sko = (Monster)LorvaLor.GetInstence().CreateBox(new_bd, LorvaLor.Layer.monster);
        sko.monster_sd = PlayerModel.GetInstence().MonsterData().GetLineFromKey(sko.cfg_id);
        sko.skill_id = sko.monster_sd.GetString("skill");
        sko.skill_sd = PlayerModel.GetInstence().SkillData().GetLineFromKey(sko.skill_id);

        LorvaLor.GetInstence().PlayEff(x, y, "EFX_res_landing", MonsterAlarmTime);
        object[] monster_create_save = new object[] { x, y, monster_cgfid };
        Timer.DelayCallBack(MonsterAlarmTime, EffCreateMonster, monster_create_save);
        AddCheck_Monster_key(sko.id);
        Timer.DelayCallBack(MonsterAlarmTime, (obj) =>
        {
            sko.can_init = true;
            GameCreateMonster(sko.id);
            sko.can_init = true;
            sko.can_behaver = true;
        });
    }

    /// <summary>
    /// Delayed half of a spawn: plays the landing smoke at (x, y). The arguments are packed as {x,
    /// y, cfgid}.
    /// </summary>
    private void EffCreateMonster(object[] obj)
    {
        int x = (int)obj[0];
        int y = (int)obj[1];
        string monster_cfgid = (string)obj[2];//cfgid
        LorvaLor.GetInstence().PlayEff(x, y, "EFX_res_landingsmoke", 3f);
    }

    //箱子被推动后撞击到对象的响应
    private void MonsterHitOK(object[] args)
    {
        // args[0] is the id of the struck object; the hitmove event and skill 503 pass it. A
        // monster loses one hp. A box plays its kick sound and loses its effect 0.5 s later. If
        // the box has a recorded push direction, it also applies dieway "2" to itself and tests
        // the box beyond it.
        SceneObject hit_to = LorvaLor.GetInstence().GetObjectID((int)args[0]);
        if (hit_to == null)
        {
            return;
        }
        if (hit_to.type == LorvaLor.Layer.monster)
        {
            MonsterBeHit((int)args[0]);
        }
        else if (hit_to.type == LorvaLor.Layer.box)
        {
            Timer.DelayCallBack(0.5f, (o) =>
            {
                LorvaLor.GetInstence().DelEff(hit_to.id);
            });
            var box_sgs = PlayerModel.GetInstence().SceneObjectData().GetLineFromKey(hit_to.cfg_id);
            AudioManager.PlaySound2D(box_sgs.GetString("kicksound"));
            Vector2Int help = new Vector2Int();
            // help is the cell past the box in its last push direction. A box that was never
            // pushed has no entry, so the neighbour rules are skipped.
            if (box_side.ContainsKey((int)args[0]))
            {
                if (box_side[(int)args[0]] == Vector3.up)
                {
                    help.x = hit_to.x;
                    help.y = hit_to.y + 1;
                }
                else if (box_side[(int)args[0]] == Vector3.down)
                {
                    help.x = hit_to.x;
                    help.y = hit_to.y - 1;
                }
                else if (box_side[(int)args[0]] == Vector3.left)
                {
                    help.x = hit_to.x - 1;
                    help.y = hit_to.y;
                }
                else if (box_side[(int)args[0]] == Vector3.right)
                {
                    help.x = hit_to.x + 1;
                    help.y = hit_to.y;
                }
                // dieway "2" breaks the box whenever it strikes something, before the neighbour
                // test below.
                if (box_sgs.GetStringArray("dieway").Contains("2"))
                {
                    BoxDie((int)args[0]);
                }

                var tafrBox = get_obj_from_xy(help);
                if (tafrBox.x != -1)
                {
                    MonsterHitOK_dohit = false;
                    // A box with no BoxHitList entry, because it never slid, cannot hit a
                    // neighbour. One that slid hits each neighbour cell at most once per slide.
                    if (BoxHitList.ContainsKey((int)args[0]) &&
                        !BoxHitList[(int)args[0]].Contains(tafrBox.x + "_" + tafrBox.y))
                    {
                        BoxHitList[(int)args[0]].Add(tafrBox.x + "_" + tafrBox.y);
                        MonsterHitOK_dohit = true;
                    }
                    if (MonsterHitOK_dohit)
                    {
                        var tarbox_sgs = PlayerModel.GetInstence().SceneObjectData().GetLineFromKey(tafrBox.cfg_id);
                        AudioManager.PlaySound2D(tarbox_sgs.GetString("kicksound"));
                        // dieway "5" on the neighbour breaks it outright; otherwise "6" breaks it
                        // when its diebox list names this box's ID.
                        if (tarbox_sgs.GetStringArray("dieway").Contains("5"))
                        {
                            BoxDie(tafrBox.id);
                        }
                        else if (tarbox_sgs.GetStringArray("dieway").Contains("6"))
                        {
                            if (tarbox_sgs.GetStringArray("diebox").Contains(box_sgs.GetString("ID")))
                            {
                                BoxDie(tafrBox.id);
                            }
                        }
                        // Independently, "7" on this box breaks this box when its hurtbox list
                        // names the neighbour's ID.
                        if (box_sgs.GetStringArray("dieway").Contains("7"))
                        {
                            if (box_sgs.GetStringArray("hurtbox").Contains(tarbox_sgs.GetString("ID")))
                            {
                                BoxDie((int)args[0]);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Config row for an object instance: "box" reads the scene-object table and any other value
    /// the monster table, keyed by the object's cfg_id.
    /// </summary>
    public SingleData InsIdToSingle(int Ins_id, string obj_type)
    {
        DataTable use_table;
        if (obj_type == "box")
        {
            use_table = PlayerModel.GetInstence().SceneObjectData();
        }
        else
        {
            use_table = PlayerModel.GetInstence().MonsterData();
        }
        SceneObject so = LorvaLor.GetInstence().GetObjectID(Ins_id);
        return use_table.GetLineFromKey(so.cfg_id);
    }

    /// <summary>
    /// Deals one hit to a box. At 0 hp it scatters dieitem loot, summons diecall monsters nearby,
    /// plays its death effect and sound, and runs its death skill and removal. It then either
    /// creates the boxchange replacement or counts toward the box win and box_count; box_count
    /// reaching 0 loses with FaildType.BOX. Above 0 hp only the death effect plays.
    /// </summary>
    public void BoxDie(int box_id)
    {
        // The id goes into dead_box even when the box survives this hit, so BoxHit ignores every
        // later hit coming from this box.
        if (!dead_box.Contains(box_id))
        {
            dead_box.Add(box_id);
        }
        VibrateTool.Play(50);
        var box_Sg = InsIdToSingle(box_id, "box");
        SceneObject obj = LorvaLor.GetInstence().GetObjectID(box_id);
        if (obj != null)
        {
            obj.hp -= 1;
            if (obj.hp <= 0)
            {
                BoxDieLootInfoStingList = box_Sg.GetStringArray("dieitem");
                // "0" in dieitem or diecall means none. Each drop id is rolled with GetLoot, and
                // only results with a non-zero count are placed.
                if (!BoxDieLootInfoStingList.Contains("0"))
                {
                    BoxDieLootInfo = new List<string>();
                    for (int i = 0; i < BoxDieLootInfoStingList.Length; i++)
                    {
                        BoxDieLoot = GetLoot(BoxDieLootInfoStingList[i]);
                        if (BoxDieLoot.num != 0)
                        {
                            BoxDieLootInfo.Add(BoxDieLoot.cfgid);
                        }
                    }
                    BoxLootRand(box_Sg, BoxDieLootInfo, obj.x, obj.y);
                }

                BoxDieMonsterInfoStingList = box_Sg.GetStringArray("diecall");
                // Each summon takes the free cell nearest the box, and summoning stops at the
                // first entry that finds no free cell.
                if (!BoxDieMonsterInfoStingList.Contains("0"))
                {
                    for (int i = 0; i < BoxDieMonsterInfoStingList.Length; i++)
                    {
                        BoxDieMonsterPoint = FindNullPoint(obj.x, obj.y, "monster");
                        if (BoxDieMonsterPoint.x == -1)
                        {
                            break;
                        }
                        create_monster_LIVE(BoxDieMonsterInfoStingList[i], BoxDieMonsterPoint.x,
                            BoxDieMonsterPoint.y);
                    }
                }
                LorvaLor.GetInstence().PlayEff(box_id, box_Sg.GetString("dieFX"), 3f, false, false);
                // A sounddelay above 0 defers the death sound by that many seconds.
                if(PlayerModel.GetInstence().SceneObjectData().GetLineFromKey(obj.cfg_id).GetString("sound")!=null)
                {
                    if (PlayerModel.GetInstence().SceneObjectData().GetLineFromKey(obj.cfg_id).GetFloat("sounddelay") > 0)
                    {
                        Timer.DelayCallBack(PlayerModel.GetInstence().SceneObjectData().GetLineFromKey(obj.cfg_id).GetFloat("sounddelay"), (aa) =>
                        {
                            AudioManager.PlaySound2D(PlayerModel.GetInstence().SceneObjectData().GetLineFromKey(obj.cfg_id).GetString("sound"));
                        });
                    }
                    else
                    {
                        AudioManager.PlaySound2D(PlayerModel.GetInstence().SceneObjectData().GetLineFromKey(obj.cfg_id).GetString("sound"));
                    }
                }

                // The cell is saved before box_destroy removes the object, so the boxchange box
                // appears where the old one stood.
                Boxdata infos2 = new Boxdata();
                infos2.X = obj.x;
                infos2.Y = obj.y;
                box_destroy(box_id);
                if (box_Sg.GetString("boxchange") != null)
                {
                    infos2.cfgid = box_Sg.GetString("boxchange");
                    LorvaLor.GetInstence().CreateBox(infos2, LorvaLor.Layer.box);
                }
                else
                {
                    WinCheckDecBox(box_Sg.GetString("ID"));
                    box_count -= 1;
                }
                // box_count is checked after every destroyed box, so a replaced box never triggers
                // the loss, since replacement skips the decrement.
                if (box_count == 0)
                {
                    StageFaildType = FaildType.BOX;
                    StageLose();
                }
            }
            else
            {
                LorvaLor.GetInstence().PlayEff(box_id, box_Sg.GetString("dieFX"), 3f,false,false);
            }
        }
    }
    private List<string> BoxDieLootInfo;

    private string[] BoxDieLootInfoStingList;
    private string[] BoxDieMonsterInfoStingList;
    private Boxdata BoxDieLoot;
    private Vector2Int BoxDieMonsterPoint;
    private Boxdata BoxDie_obj_box_data;
    /// <summary>
    /// With itemarea set, every item drops on the box's own cell. Otherwise each item takes the
    /// nearest cell without loot and placement stops when none is left. SceneLoot adds each used
    /// cell to LootPos, which keeps successive items apart.
    /// </summary>
    private void BoxLootRand(SingleData box_Sg, List<string> item_list, int p_x, int p_y)
    {
        for (int i = 0; i < item_list.Count; i++)
        {
            if (box_Sg.GetBool("itemarea"))
            {
                Boxdata infos = new Boxdata();
                infos.cfgid = item_list[i];
                infos.X = p_x;
                infos.Y = p_y;
                SceneLoot(infos);
            }
            else
            {
                BoxDieMonsterPoint = FindNullPoint(p_x, p_y, "drop");
                if (BoxDieMonsterPoint.x == -1)
                {
                    break;
                }
                Boxdata infos = new Boxdata();
                infos.cfgid = item_list[i];
                infos.X = BoxDieMonsterPoint.x;
                infos.Y = BoxDieMonsterPoint.y;
                SceneLoot(infos);
            }
        }
    }

    //箱子死亡
    private void box_destroy(int box_id)
    {
        // Runs the box's dieskill, if any, before removing the object. A skill with target 4 is
        // cast from the box at the nearest non-patrol monster by squared grid distance, and is
        // skipped when none exists. Any other target spawns a skill object on the box's cell.
        SceneObject obj = LorvaLor.GetInstence().GetObjectID(box_id);
        SingleData sgle = PlayerModel.GetInstence().SceneObjectData().GetLineFromKey(obj.cfg_id);
        if (sgle.GetInt("dieskill") != 0)
        {
            SingleData tar_skill = PlayerModel.GetInstence().SkillData().GetLineFromKey(sgle.GetString("dieskill"));
            if (tar_skill.GetInt("target") == 4)
            {
                int now_dis = 99999;
                int tar_id = 0;
                for (int i = 0; i < Monster_key.Count; i++)
                {
                    if (Monsters[Monster_key[i]].script.monster_sd.GetString("behavior") != "Behavior_patrol_monster")
                    {
                        // For example, a box at (2,2) with monsters at (5,2) and (3,4) gives
                        // distances 9 and 5, so the second monster is targeted.
                        int d_dis = (obj.x - Monsters[Monster_key[i]].script.x) * (obj.x - Monsters[Monster_key[i]].script.x) +
                        (obj.y - Monsters[Monster_key[i]].script.y) * (obj.y - Monsters[Monster_key[i]].script.y);
                        if (d_dis < now_dis)
                        {
                            now_dis = d_dis;
                            tar_id = Monsters[Monster_key[i]].script.id;
                        }
                    }
                }
                if (tar_id != 0)
                {
                    LorvaLor.GetInstence().PlaySkill(obj.id, sgle.GetInt("dieskill"), tar_id);
                }
            }
            else
            {
                CreateSkillObj(box_id, sgle.GetInt("dieskill"), obj.x, obj.y);
            }
        }
        LorvaLor.GetInstence().MonsterDie(box_id);
    }

    /// <summary>
    /// Creates a skill object with cfgid "2099" on the cell and initialises it with skill_id. Its
    /// id goes into skill_obj_key, which Game_100MS iterates, and into all_skill_obj.
    /// </summary>
    public void CreateSkillObj(int father_id, int skill_id, int pos_x, int pos_y)
    {
        Boxdata infos = new Boxdata();
        infos.cfgid = "2099";
        infos.X = pos_x;
        infos.Y = pos_y;
        var ss = LorvaLor.GetInstence().CreateBox(infos, LorvaLor.Layer.skillobject);
        skill_obj_key.Add(ss.id);

        SkillObject sko = LorvaLor.GetInstence().GetObjectID(ss.id) as SkillObject;
        sko.InitSkillObject(skill_id);
        if (!all_skill_obj.ContainsKey(ss.id))
        {
            all_skill_obj.Add(ss.id, sko);
        }
    }

    /// <summary>
    /// Stops the object's updates by dropping it from skill_obj_key; its all_skill_obj entry stays.
    /// </summary>
    public void RemoveSkillObj(int sko_id)
    {
        skill_obj_key.Remove(sko_id);
    }

    /// <summary>
    /// Ticked skill object ids and the objects they map to.
    /// </summary>
    private List<int> skill_obj_key = new List<int>();
    private Dictionary<int, SkillObject> all_skill_obj = new Dictionary<int, SkillObject>();

    /// <summary>
    /// Drops a loot object through LorvaLor and gives it a 0.5 s pickup delay in AllLootInfo_Rev.
    /// The cell's "x_y" key goes into LootPos, so FindNullPoint's drop filter avoids it.
    /// </summary>
    private void SceneLoot(Boxdata infos)
    {
        var ss = LorvaLor.GetInstence().DropSceneObjcet(infos);
        if (!AllLootInfoKeys.Contains(ss.id))
        {
            AllLootInfoKeys.Add(ss.id);
            AllLootInfo_Rev.Add(ss.id, GetTime() + 0.5f);
        }
        SceneLoot_tem = infos.X.ToString() + "_" + infos.Y.ToString();
        if (!LootPos.Contains(SceneLoot_tem))
        {
            LootPos.Add(SceneLoot_tem);
        }
    }
    private string SceneLoot_tem = string.Empty;
    /// <summary>
    /// Live scan for a box-layer object on xy. It returns a new SceneObject with x = -1 when none
    /// is found, and callers test x rather than null.
    /// </summary>
    public SceneObject get_obj_from_xy(Vector2Int xy)
    {
        var keys = LorvaLor.GetInstence().GetAllObjectID();
        for (int i = 0; i < keys.Count; i++)
        {
            var obj = LorvaLor.GetInstence().GetObjectID(keys[i]);
            if (obj.type == LorvaLor.Layer.box && obj.x == xy.x && obj.y == xy.y)
            {
                return obj;
            }
        }
        return new SceneObject() { x = -1, y = -1 };
    }

    /// <summary>
    /// Same scan for the back-layer floor tile on xy, with the same x = -1 result for no match.
    /// </summary>
    public SceneObject get_obj_from_xy_back(Vector2Int xy)
    {
        var keys = LorvaLor.GetInstence().GetAllObjectID();
        for (int i = 0; i < keys.Count; i++)
        {
            var obj = LorvaLor.GetInstence().GetObjectID(keys[i]);
            if (obj.type == LorvaLor.Layer.back && obj.x == xy.x && obj.y == xy.y)
            {
                return obj;
            }
        }
        return new SceneObject() { x = -1, y = -1 };
    }

    /// <summary>
    /// Ids of every object in column x, of any layer; Player_push keeps only the boxes.
    /// </summary>
    private List<int> GetBoxFromX(int x)
    {
        List<int> out_key_ls = new List<int>();
        var key_obj = LorvaLor.GetInstence().GetAllObjectID();
        for (int i = 0; i < key_obj.Count; i++)
        {
            var bb = LorvaLor.GetInstence().GetObjectID(key_obj[i]);
            if (bb.x == x)
            {
                out_key_ls.Add(key_obj[i]);
            }
        }
        return out_key_ls;
    }
    /// <summary>
    /// Rotates relative skill offsets by facing and adds them to main_pos. Offsets are written for
    /// facing +x: facing -x mirrors x, facing +z maps (a, b) to (-b, a), and facing -z maps it to
    /// (b, -a). For example, offset (1,0) from (5,5) gives (6,5), (4,5), (5,6) and (5,4) in that
    /// order.
    /// </summary>
    public List<UnityEngine.Vector2Int> GetSkillRange(List<UnityEngine.Vector2Int> skill_range, UnityEngine.Vector2Int main_pos, UnityEngine.Vector3 forward)
    {
        List<UnityEngine.Vector2Int> ret = new List<UnityEngine.Vector2Int>();
        // Components are truncated to int, so only an exact ±1 matches; a forward vector such as
        // 0.99 on x falls through and yields an empty list.
        if ((int)forward.x == 1)
        {
            for (int i = 0; i < skill_range.Count; i++)
            {
                Vector2Int use_v2 = new Vector2Int();
                use_v2.x = main_pos.x + skill_range[i].x;
                use_v2.y = main_pos.y + skill_range[i].y;
                ret.Add(use_v2);
            }
        }
        else if ((int)forward.x == -1)
        {
            for (int i = 0; i < skill_range.Count; i++)
            {
                Vector2Int use_v2 = new Vector2Int();
                use_v2.x = main_pos.x - skill_range[i].x;
                use_v2.y = main_pos.y + skill_range[i].y;
                ret.Add(use_v2);
            }
        }
        else if ((int)forward.z == 1)
        {
            for (int i = 0; i < skill_range.Count; i++)
            {
                Vector2Int use_v2 = new Vector2Int();
                use_v2.x = main_pos.x - skill_range[i].y;
                use_v2.y = main_pos.y + skill_range[i].x;
                ret.Add(use_v2);
            }
        }
        else if ((int)forward.z == -1)
        {
            for (int i = 0; i < skill_range.Count; i++)
            {
                Vector2Int use_v2 = new Vector2Int();
                use_v2.x = main_pos.x + skill_range[i].y;
                use_v2.y = main_pos.y - skill_range[i].x;
                ret.Add(use_v2);
            }
        }
        return ret;
    }

    /// <summary>
    /// Ids of every object in row y, of any layer.
    /// </summary>
    private List<int> GetBoxFromY(int y)
    {
        List<int> out_key_ls = new List<int>();
        var key_obj = LorvaLor.GetInstence().GetAllObjectID();
        for (int i = 0; i < key_obj.Count; i++)
        {
            var bb = LorvaLor.GetInstence().GetObjectID(key_obj[i]);
            if (bb.y == y)
            {
                out_key_ls.Add(key_obj[i]);
            }
        }
        return out_key_ls;
    }


    /// <summary>
    /// Swaps each of the four unit directions with its opposite; any other vector is returned
    /// unchanged.
    /// </summary>
    private Vector3 reverse_side(Vector3 side)
    {
        if (side == Vector3.up)
        {
            side = Vector3.down;
        }
        else if (side == Vector3.down)
        {
            side = Vector3.up;
        }
        else if (side == Vector3.left)
        {
            side = Vector3.right;
        }
        else if (side == Vector3.right)
        {
            side = Vector3.left;
        }
        return side;
    }

    /// <summary>
    /// Negates every component, so any free direction is reversed.
    /// </summary>
    private Vector3 reverse_side_CVT(Vector3 side)
    {
        return new Vector3(side.x * -1, side.y * -1, side.z * -1);
    }

    /// <summary>
    /// Moves the element from one rect width to the right toward Vector3.zero with OutQuad
    /// interpolation over 0.13, once.
    /// </summary>
    public void UIAnimMain(GameObject go)
    {
        AnimSystem.Move(go, Vector3.right * go.GetComponent<RectTransform>().rect.size.x,
            Vector3.zero, 0f, 0.13f, true, InterpType.OutQuad,
            false, RepeatType.Once, -1, null, null, null);
    }

    /// <summary>
    /// Corner-slip helper. When a box blocks the cell straight ahead (Box2), it looks at the two
    /// diagonal cells ahead (Box1, Box3) and the two side cells (Box4, Box5). If one side is open,
    /// it nudges the player's transform 0.075 units toward that diagonal. For example, facing up at
    /// (4,4) with boxes at (4,5) and (5,5) and none at (3,5) or (3,4), the player drifts toward
    /// (3,5).
    /// </summary>
    private void AutoGoto(Vector3 side)
    {
        if (side == Vector3.up)
        {
            AutoGoto_Box1.x = save_player_pos.x - 1;
            AutoGoto_Box1.y = save_player_pos.y + 1;
            AutoGoto_Box2.x = save_player_pos.x;
            AutoGoto_Box2.y = save_player_pos.y + 1;
            AutoGoto_Box3.x = save_player_pos.x + 1;
            AutoGoto_Box3.y = save_player_pos.y + 1;
            AutoGoto_Box4.x = save_player_pos.x - 1;
            AutoGoto_Box4.y = save_player_pos.y;
            AutoGoto_Box5.x = save_player_pos.x + 1;
            AutoGoto_Box5.y = save_player_pos.y;
        }
        else if (side == Vector3.down)
        {
            AutoGoto_Box1.x = save_player_pos.x - 1;
            AutoGoto_Box1.y = save_player_pos.y - 1;
            AutoGoto_Box2.x = save_player_pos.x;
            AutoGoto_Box2.y = save_player_pos.y - 1;
            AutoGoto_Box3.x = save_player_pos.x + 1;
            AutoGoto_Box3.y = save_player_pos.y - 1;
            AutoGoto_Box4.x = save_player_pos.x - 1;
            AutoGoto_Box4.y = save_player_pos.y;
            AutoGoto_Box5.x = save_player_pos.x + 1;
            AutoGoto_Box5.y = save_player_pos.y;
        }
        else if (side == Vector3.left)
        {
            AutoGoto_Box1.x = save_player_pos.x - 1;
            AutoGoto_Box1.y = save_player_pos.y - 1;
            AutoGoto_Box2.x = save_player_pos.x - 1;
            AutoGoto_Box2.y = save_player_pos.y;
            AutoGoto_Box3.x = save_player_pos.x - 1;
            AutoGoto_Box3.y = save_player_pos.y + 1;
            AutoGoto_Box4.x = save_player_pos.x;
            AutoGoto_Box4.y = save_player_pos.y - 1;
            AutoGoto_Box5.x = save_player_pos.x;
            AutoGoto_Box5.y = save_player_pos.y + 1;
        }
        else if (side == Vector3.right)
        {
            AutoGoto_Box1.x = save_player_pos.x + 1;
            AutoGoto_Box1.y = save_player_pos.y + 1;
            AutoGoto_Box2.x = save_player_pos.x + 1;
            AutoGoto_Box2.y = save_player_pos.y;
            AutoGoto_Box3.x = save_player_pos.x + 1;
            AutoGoto_Box3.y = save_player_pos.y - 1;
            AutoGoto_Box4.x = save_player_pos.x;
            AutoGoto_Box4.y = save_player_pos.y + 1;
            AutoGoto_Box5.x = save_player_pos.x;
            AutoGoto_Box5.y = save_player_pos.y - 1;
        }
        SceneObject b1 = LorvaLor.GetInstence().GetSceneObjectByXY(AutoGoto_Box1.x, AutoGoto_Box1.y, LorvaLor.Layer.box);
        SceneObject b2 = LorvaLor.GetInstence().GetSceneObjectByXY(AutoGoto_Box2.x, AutoGoto_Box2.y, LorvaLor.Layer.box);
        SceneObject b3 = LorvaLor.GetInstence().GetSceneObjectByXY(AutoGoto_Box3.x, AutoGoto_Box3.y, LorvaLor.Layer.box);
        SceneObject b4 = LorvaLor.GetInstence().GetSceneObjectByXY(AutoGoto_Box4.x, AutoGoto_Box4.y, LorvaLor.Layer.box);
        SceneObject b5 = LorvaLor.GetInstence().GetSceneObjectByXY(AutoGoto_Box5.x, AutoGoto_Box5.y, LorvaLor.Layer.box);
        bool hasStar = false;
        // With no box straight ahead there is nothing to slip around.
        if (b2 == null)
        {
            return;
        }
        // A diagonal is chosen when it is free, the opposite diagonal is blocked, and the side
        // cell on the chosen side is free.
        if (b1 == null && b3 != null && b4 == null)
        {
            hasStar = true;
            AutoGoto_Tar = AutoGoto_Box1;
        }
        else if (b1 != null && b3 == null && b5 == null)
        {
            hasStar = true;
            AutoGoto_Tar = AutoGoto_Box3;
        }
        else if (b1 == null && b3 == null)
        {
            if (b4 == null && b5 != null)
            {
                hasStar = true;
                AutoGoto_Tar = AutoGoto_Box1;
            }
            else if (b4 != null && b5 == null)
            {
                hasStar = true;
                AutoGoto_Tar = AutoGoto_Box3;
            }
            else if (b4 == null && b5 == null)
            {
                hasStar = true;
                // When both sides are fully open, the diagonal nearer the player's world position
                // wins.
                var p1 = LorvaLor.GetInstence().GetPos(AutoGoto_Box1.x, AutoGoto_Box1.y);
                var p2 = LorvaLor.GetInstence().GetPos(AutoGoto_Box3.x, AutoGoto_Box3.y);
                if (Vector3.Distance(LorvaLor.GetInstence().GetPlayerPos(), p1) < Vector3.Distance(LorvaLor.GetInstence().GetPlayerPos(), p2))
                {
                    AutoGoto_Tar = AutoGoto_Box1;
                }
                else
                {
                    AutoGoto_Tar = AutoGoto_Box3;
                }
            }
        }
        if (hasStar)
        {
            Vector3 to_tar = Vector3.Normalize(LorvaLor.GetInstence().GetPos(AutoGoto_Tar.x, AutoGoto_Tar.y) - LorvaLor.GetInstence().GetPlayerPos());
            player_obj_save.transform.position = player_obj_save.transform.position + to_tar * 0.075f;
        }
    }

    /// <summary>
    /// Cells examined by AutoGoto in the current facing; Box2 is straight ahead.
    /// </summary>
    private Vector2Int AutoGoto_Box1;
    private Vector2Int AutoGoto_Box2;
    private Vector2Int AutoGoto_Box3;
    private Vector2Int AutoGoto_Box4;
    private Vector2Int AutoGoto_Box5;
    private SceneObject sbox1;
    private SceneObject sbox2;
    private SceneObject sbox3;
    private Vector2Int AutoGoto_Tar;

    /// <summary>
    /// Stage time when the guide paused; set_pause_guide adds the elapsed span to StageEndTime when
    /// the guide ends.
    /// </summary>
    private float off_set_game_time_stop = 0;

    /// <summary>
    /// Gate for input, auto-walk, skills and monster updates. It is false during the first 0.5 s,
    /// during 502 jumps and pauses, and after StageWin.
    /// </summary>
    private bool start_is_ok;
    /// <summary>
    /// Skill cooldown length and the stage time from which the skill may be used again.
    /// </summary>
    public float player_skill_cd;
    public float player_skill_cd_next;
    private SingleData player_skill_sd;
    private string[] player_skill_sd_arr;
    /// <summary>
    /// True while the guide system runs; it stops the clock display and the timeout check.
    /// </summary>
    private bool guide_pause;
    private int guide_eff_arrow_id;
    /// <summary>
    /// "x_y" keys of cells that have received loot this stage.
    /// </summary>
    private List<string> LootPos;
    private string[] step_sound;
    private bool auto_control_init;
    private SceneObject tg;
    private float x_min_pos;
    private float x_max_pos;
    private float x_mid_pos;
    private float y_min_pos;
    private float y_max_pos;
    private float y_mid_pos;
    private bool MonsterHitOK_dohit;
    /// <summary>
    /// AutoControl's stop target as a world position and as a cell. auto_control_tar_is_set stays
    /// true until the player reaches it.
    /// </summary>
    private Vector3 auto_control_tar;
    private bool auto_control_tar_is_set;
    private Vector2Int auto_control_Next_tar;
    /// <summary>
    /// Count of overlapping direction presses, never below 0.
    /// </summary>
    private int push_down_count;
    private float start_auto_time;
    private bool start_auto_control;
    /// <summary>
    /// Click-walk target cell; an x of -1 means none.
    /// </summary>
    private Vector2Int click_save_move;
    private bool do_shake_move;
    /// <summary>
    /// Scratch player cell written by GetPushXY, Player_skill_use and Skill503Tips.
    /// </summary>
    private Vector2Int logic_xy;
    public bool skill503;
    private int skill503_id;
    private float rem_time;
    private float game_time;
    private float off_set_game_time;
    private bool game_time_is_init;
    private bool StageIsInit;
    /// <summary>
    /// Last walkable cell the player stood on, or -1 before any; RoadFind.FindWay falls back to it.
    /// </summary>
    public int last_safe_x = -1;
    public int last_safe_y = -1;
    private List<List<int>> monster_id_save = new List<List<int>>();
    /// <summary>
    /// Ids whose later hits BoxHit ignores: broken boxes and spent skill objects.
    /// </summary>
    private List<int> dead_box = new List<int>();
    private List<int> dead_skill = new List<int>();
    /// <summary>
    /// Flying skill objects and the skill id each belongs to, filled by SaveFlyObjSkill.
    /// </summary>
    private List<int> FlyObjKey = new List<int>();
    private Dictionary<int, string> FlyObjs = new Dictionary<int, string>();
    /// <summary>
    /// Cells ahead of the player shared by the skill code, and the cell a held 503 box was lifted
    /// from.
    /// </summary>
    private Vector2Int push_xy = new Vector2Int(-1, -1);
    private Vector2Int check_xy = new Vector2Int(-1, -1);
    private Vector2Int push_xy503 = new Vector2Int(-1, -1);
    /// <summary>
    /// First filled when _inst is constructed, then replaced by each Every100MS_GetSceneInfo call.
    /// </summary>
    private List<int> GetSceneInfo_all_obj = LorvaLor.GetInstence().GetAllObjectID();

    /// <summary>
    /// General record passed to LorvaLor and kept in the registries. Which fields matter depends on
    /// the use: X/Y for creation and drops, id with to_X/to_Y and ATTR_speed for moves, cfgid/num
    /// for loot, and id/script for Monsters entries.
    /// </summary>
    public class Boxdata
    {
        public int id;
        public string cfgid;
        public int num;
        public int ATTR_hp;
        public int X;
        public int Y;
        public int to_X;
        public int to_Y;
        public float ATTR_speed;
        public float jumpheight;
        public Monster script;

        public override string ToString()
        {
            return string.Format("id:{0},cfgid:{1},X:{2},Y:{3},to_X:{4},to_y:{5},speed:{6},jumpheight:{7}", id, cfgid, X, Y, to_X, to_Y, ATTR_speed, jumpheight);
        }
    }

    public class SkillData
    {
        public int skill_id;
    }
}
