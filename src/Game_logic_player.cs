using System.Collections.Generic;
using UnityEngine;

public partial class Game
{
    private string player_skill_id = string.Empty;
    public Vector3 last_player_side = Vector3.down;
    private Vector3 last_shake_side = Vector3.zero;
    // 凶手记录
    private System.Collections.Generic.Dictionary<int, List<int>> BoxKiller = new Dictionary<int, List<int>>();
    private Dictionary<int, List<string>> BoxHitList = new Dictionary<int, List<string>>();
    // 掉落物记录
    List<int> AllLootInfoKeys = new List<int>();
    Dictionary<int, float> AllLootInfo_Rev = new Dictionary<int, float>();

    private Dictionary<int, Vector2Int> box_last_move_to = new Dictionary<int, Vector2Int>();
    private Vector3 last_autoside = Vector3.zero;
    private Vector2Int last_v2 = new Vector2Int(0, 0);

    private float start_auto_time_check = 0.1f;

}
