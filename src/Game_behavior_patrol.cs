/*
 * Declares the floor-tile cache that FindBackInfo fills and the patrol-route tables that StartGame
 * builds from the level's patrol layers.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class Game
{
    private Dictionary<string, SceneObject> all_back_info = new Dictionary<string, SceneObject>();
    // 巡逻桩位置
    private List<List<int>> patrol_road_key = new List<List<int>>();
    // 真实线路
    private List<Dictionary<int, Vector2Int>> all_patrol_road = new List<Dictionary<int, Vector2Int>>();
    public List<int> patrol_road_key_max = new List<int>();
}
