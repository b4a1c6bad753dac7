/*
 * Player-side state shared by the input, push and hit code, plus AutoControl, which
 * Every100MS_Auto_GO calls on every tick to bring the player to rest on a tile centre once input
 * stops.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class Game
{
    private string player_skill_id = string.Empty;
    public Vector3 last_player_side = Vector3.down;
    private Vector3 last_shake_side = Vector3.zero;
    // 凶手记录
    private System.Collections.Generic.Dictionary<int, List<int>> BoxKiller = new Dictionary<int, List<int>>();
    /// <summary>
    /// Per sliding box, the "x_y" keys of neighbour cells it has already struck during the current
    /// slide.
    /// </summary>
    private Dictionary<int, List<string>> BoxHitList = new Dictionary<int, List<string>>();
    // 掉落物记录
    List<int> AllLootInfoKeys = new List<int>();
    Dictionary<int, float> AllLootInfo_Rev = new Dictionary<int, float>();

    private Dictionary<int, Vector2Int> box_last_move_to = new Dictionary<int, Vector2Int>();
    private Vector3 last_autoside = Vector3.zero;
    private Vector2Int last_v2 = new Vector2Int(0, 0);

    /// <summary>
    /// Seconds AutoControl waits after its last reset before choosing a stop cell.
    /// </summary>
    private float start_auto_time_check = 0.1f;

    // 方向键/方向盘松开后（start_auto_time_check 秒内没有 PressDown）：走到正在进入的格子中心停下，
    // 还没过本格中心就停在本格；前方是箱子、水或边界也停在本格
    private void AutoControl()
    {
        // A click-walk target takes priority: AutoControl switches itself off while one is set.
        if (!start_auto_control || click_save_move.x != -1)
        {
            do_start_auto_control(false);
            return;
        }
        // The first call after a press only starts the wait timer.
        if (auto_control_init)
        {
            auto_control_init = false;
            start_auto_time = game_time;
            return;
        }
        Vector3 pos = player_obj_save.transform.position;
        // last_player_side is in x/y; its y becomes world z here.
        Vector3 side = new Vector3(last_player_side.x, 0, last_player_side.y);
        if (!auto_control_tar_is_set)
        {
            if (game_time - start_auto_time < start_auto_time_check)
            {
                return;
            }
            auto_control_Next_tar = LorvaLor.GetInstence().GetLogicPos(pos);
            Vector2Int next = new Vector2Int(auto_control_Next_tar.x + (int)side.x, auto_control_Next_tar.y + (int)side.z);
            // GetLogicPos gives the cell the player occupies. The dot product of the offset from
            // its centre with side turns positive once the player is past that centre, and only
            // then is the next walkable, box-free cell chosen.
            if (Vector3.Dot(pos - LorvaLor.GetInstence().GetPos(auto_control_Next_tar.x, auto_control_Next_tar.y), side) > 0 && CheckPointNullWalk(next) && !CheckBoxActive(next))
            {
                auto_control_Next_tar = next;
            }
            auto_control_tar = LorvaLor.GetInstence().GetPos(auto_control_Next_tar.x, auto_control_Next_tar.y);
            auto_control_tar_is_set = true;
        }
        // Arrival is detected once the target is no longer ahead along side, so overshooting
        // within one tick still stops. The transform is then set exactly onto the centre.
        if (Vector3.Dot(auto_control_tar - pos, side) <= 0)
        {
            player_obj_save.transform.position = auto_control_tar;
            PlayerStop();
            do_start_auto_control(false);
            auto_control_tar_is_set = false;
        }
    }
}
