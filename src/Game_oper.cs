/*
 * Camera margins, footstep timing and walk-effect settings read by CamMovePos, PlayerMoveSound and
 * StartGame.
 */
using UnityEngine;

public partial class Game
{
    // 摄影机偏移

    private int cam_x_off = 6;
    private int cam_y_off = 4;

    // 音效
    private bool PlayerMoveSound_play = false;

    // 脚步间隔
    private float step_per_time = 0.42f;
    private bool isplaywalkeff = false;
    string stage_player_shuihua;
    string stage_box_shuihua;
}
