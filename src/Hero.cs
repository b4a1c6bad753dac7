/*
 * A plain data record for the player character holding growth, actual and buff stats, active buffs
 * with their end times, sign-in and stage progress, stamina counters, item counts and ad-viewing
 * counters. It has no logic, so other code reads and writes the fields directly.
 */
using System.Collections.Generic;
using UnityEngine;
public class Hero
{
    public int id;
    public string cfgid = "0";

    //成长属性
    public int GrowUp_power;
    public float GrowUp_speed;
    public int GrowUp_life;
    public float GrowUp_gain_money;
    public float GrowUp_gain_score;

    //实际属性       
    public int ATTR_power;
    public int ATTR_hp;
    public float ATTR_speed;

    //BUFF        
    public int BUFF_sight;
    public int BUFF_operation_reverse;
    public float BUFF_speed;
    public float BUFF_power;
    public int BUFF_Invincible;   // 无敌

    /// <summary>
    /// ALL_BUFF lists active buff ids, and ALL_BUFF_END_TIME maps a buff id to its end time as a
    /// float.
    /// </summary>
    public List<int> ALL_BUFF = new List<int>();
    public Dictionary<int, float> ALL_BUFF_END_TIME = new Dictionary<int, float>();   // BUFF 结束时间刷新

    public int last_signday;
    public string last_signday_string;
    public int max_normal_stage = 2000;
    /// <summary>
    /// Maps a stage number to the number of stars earned on it.
    /// </summary>
    public Dictionary<int, int> stage_star = new Dictionary<int, int>();



    // 饥饿相关
    public int maxhealthpower = 10;
    /// <summary>
    /// Stamina starts at 0 out of a maximum of 10, and the recovery interval is 20 * 60 = 1200.
    /// </summary>
    public int healthpower = 0;
    public int healthpower_rev_time = 20 * 60;
    public int heal_rev_time = 0;
    public int heal_rem_time = -1;
    public SingleData player_sd;

    /// <summary>
    /// Holds a count for each string key.
    /// </summary>
    public Dictionary<string, int> item = new Dictionary<string, int>();

    //记录通关过的关卡
    public int clear_stage = 0;

    public string ADResetDay;
    public int ADDayTime = 0;
    public int ADPlayCD = 0;
}
