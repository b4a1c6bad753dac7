/*
 * Monster registry. Monsters and Monster_key list the active monsters that Game_100MS updates,
 * while Check_Monster_key holds those counted for waves and the monster win.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class Game
{
    public Dictionary<int, Boxdata> Monsters = new Dictionary<int, Boxdata>();
    public List<int> Monster_key = new List<int>();
    public List<int> Check_Monster_key = new List<int>();

    public int NowMonsterGroup;
    public float MonsterGroupStartTime;

    public int NowLiveMonster;

    public class MonsterInfo
    {
        public int id;
        public float last_run_time;
        public float rest_time;
        public int hp;
        public Monster script;
    }
}
