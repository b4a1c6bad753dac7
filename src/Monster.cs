/*
 * A grid monster driven by an outside Monster_100MS call: unless it is hit or stopped, each call
 * advances a behaviour state machine (walk, stop, run, climb) fed by anger and climb counters that
 * grow per game second, refreshes its path and range flags, expires buffs and lets
 * monster_run_status_comp pick a step according to the MonsterStatus string. Moves tween the
 * object and hand its new tile to LorvaLor halfway through, while Timer callbacks end animations
 * and state pauses later. Patrol monsters skip the machine and cycle their route. Update only
 * checks hits and falls back to idle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq.Expressions;
using UnityEngine.UI;

public class Monster : SceneObject
{
    /// <summary>
    /// Game time after which MonsterCdCheck allows the next skill; SkillCDComp sets it to now plus
    /// skill_cd.
    /// </summary>
    public float next_skill_time;//技能CD过去
    public float skill_cd = 2;//技能cd
    public string skill_id = "1";//技能ID
    public SingleData skill_sd;
    public SingleData monster_sd;
    /// <summary>
    /// Drives monster_run_status_comp: birth_find_road, run, xianguang and crosswall each pick
    /// steps differently, while stop and xunluo start no move there.
    /// </summary>
    public string MonsterStatus = "xianguang";//怪物状态
    public bool player_in_range = false;//是否在范围内
    public bool player_in_trigger_range = false;//是否可以触发技能
    /// <summary>
    /// Offsets parsed from "x,y" pairs of the skill's area; a first entry with x = 1000 puts the
    /// player in range wherever they stand.
    /// </summary>
    public List<Vector2Int> skill_range = new List<Vector2Int>();//技能范围
    public List<Vector2Int> skill_trigger_range = new List<Vector2Int>();
    /// <summary>
    /// Grows by one per game second outside Run; reaching angry_power_max lets BehaviorAngryCheck
    /// roll for anger.
    /// </summary>
    public int angry_power = 0;//怒气值
    public float angry_range_cd = 0;//靠近进去CD


    public int angry_power_max = 0;
    public float angerzone = 0;
    public float angerzonecd = 0;
    public float last_angry_power_add_time = 0;
    public Vector2Int PatrolTarget = new Vector2Int(0, 0);//巡逻目标
    public int ins_id = 0;
    public float rest_time;//发呆时间
    public float last_run_time;
    public bool Astar_to_player = false;
    public int angry_rage;//狂暴值
    public int angry_rem_time;//狂暴时间
    public int angry_rem_time_max;//狂暴时间
    /// <summary>
    /// Climb meter: starts full at crosstime and gains 50 per game second; Clamp is chosen only
    /// while it is at least clamp_wall_power_max.
    /// </summary>
    public int clamp_wall_power;//越墙冲值
    public int clamp_wall_power_max;//越墙冲值
    float Behavior_last_clamp_dec;
    float Behavior_last_angry_dec;
    float Behavior_last_angry_add;
    public bool BirthTargetSet = false;
    public bool is_be_hit = false;
    public int hit_box_id = 0;
    public Vector2Int LastXianguangPoint = new Vector2Int(0, 0);

    /// <summary>
    /// Climbs left in the current crossing; CrossWall lowers it for each step that ends on a wall
    /// and refills it from max_clamp_wall_count when a crossing ends.
    /// </summary>
    public int max_clamp_wall_count;//最大穿墙数量
    public int curr_clamp_wall;//当前穿墙数量
    public bool clamp_complate;
    public Vector2Int BirthTarget = new Vector2Int(0, 0);
    float skill_beforetime;
    float skill_skilltime;
    float skill_effecttime;
    float skill_FXdelay;
    float skill_damagedaly;
    float skill_damagetime;
    bool skill_isflyskill;
    float monster_lookmovetime;
    float monster_angermovetime;
    /// <summary>
    /// Active timed buffs: item ids in ALL_BUFF and their end game times here, kept in step by
    /// AddBuff and BuffTimeDec.
    /// </summary>
    public Dictionary<int, float> ALL_BUFF_END_TIME = new Dictionary<int, float>();
    public List<int> ALL_BUFF = new List<int>();
    /// <summary>
    /// Speed factor from buffs, 1 when none applies; GetMonsterSpeed multiplies ATTR_speed by it.
    /// </summary>
    float BUFF_speed = 1;
    float TimeBehaviorSkill;
    /// <summary>
    /// BehaviorSkill runs its checks at most once per this many real seconds.
    /// </summary>
    float TimeBehaviorSkillPer = 0.5f;
    float dis_to_player;
    float emote_close_time;
    bool is_coma;
    bool can_next_xianguang;
    public int now_patrol_group;
    public int now_patrol;
    public float ATTR_speed;
    public int ATTR_hp = 1;
    public bool can_init;
    public bool can_behaver;
    public int pre_save_x;
    public int pre_save_y;
    /// <summary>
    /// monster_Astar_check replaces these on every call.
    /// </summary>
    Game.RoadFind monster_Astar_check_rd = new Game.RoadFind();
    List<SceneObject> monster_Astar_check_all_obj = new List<SceneObject>();
    Game.Point monster_Astar_check_pa = new Game.Point();
    Game.Point monster_Astar_check_pb = new Game.Point();
    SceneObject monster_Astar_check_obj;
    List<int> copy_buff_list = new List<int>();


    //动画真正在播放的
    string NowAniName = String.Empty;

    public bool IsStop = false;//打猎关停止AI


private void Update()
{
    // Runs every frame, even during a skill, so hits are caught between Monster_100MS calls.
    LorvaLor.GetInstence().CheckHit(this.gameObject, this.id, this.type);
    if (oldaction == SceneObject.Actions.skilling)
    {
        return;
    }



    // While standing and not in a win pose, idle is requested each frame.
    if ((!isgoing && !iswin))
    {
        PlayAction(Actions.ide);
    }
}

public override void R2Def()
{
    base.R2Def();
}

public void Monster_100MS()
{
    if (can_init)
    {
        // Order matters: the behaviour picks a state, then buffs expire, the path and range flags
        // refresh, monster_run_status_comp moves and doSkillCheck applies damage, so the behaviour
        // always reads the flags of the previous call.
        if (!is_be_hit && !IsStop)
        {
            Monster_behavior();
            LonelyComp();
            BuffTimeDec();
            monster_Astar_check();
            monster_skill_range_check();
            monster_skill_trigger_range_check();
            monster_run_status_comp();
            doSkillCheck();
        }
        
        // Runs even while hit or stopped, so the anger zone can still fill angry_power then.
        angry_range_check();
    }


}


void Monster_behavior()
{
    // A spawning monster is driven only by monster_run_status_comp until it reaches its birth
    // target.
    if (MonsterStatus == "birth_find_road")
    {
        return;
    }
    if (!can_behaver) { return; }

    // Patrol monsters skip the state machine and ask for the next patrol point whenever they are
    // not moving.
    if (monster_sd.GetString("behavior") == "Behavior_patrol_monster")
    {
        BehaviorInit();
        if (!isgoing)
        {
            NextPratrol();
        }
    }
    else
    {

        // BehaviorSkill first, then the per-second counters, then one action per state, with the
        // give-up checks and BehaviorAngryCheck last so they act on this call's counters.
        BehaviorInit();
        BehaviorSkill();
        BehaviorTimeAngryAdd();
        BehaviorTimeAngryDec();
        BehaviorTimeClampAdd();
        BehaviorStandCheck();
        BehaviorClampCheck();
        BehaviorWalkCheck();
        BehaviorReWalkCheck();
        BehaviorRunCheck();

        BehaviorRunFailedRoad();
        BehaviorRunFailedTime();

        BehaviorAngryCheck();
    }

}

/// <summary>
/// Set during the roll; when it ends false the monster falls back to a look pause.
/// </summary>
bool BehaviorAngryCheckDoAngry = false;
int BehaviorAngryCheckseed;
int BehaviorAngryCheckCross_count;

void BehaviorAngryCheck()
{
    BehaviorAngryCheckDoAngry = false;
    if (is_coma) { return; }
    // Only a Walk monster that is not casting, not stunned and not already angry can turn angry.
    if (BehaviorIsSkill != BehaviorPlayerStatusType.MonsterStop) { return; }
    if (BehaviorPlayerStatus != BehaviorPlayerStatusType.MonsterWalk) { return; }

    if (angry_power < angry_power_max) { return; }
    if (is_angry) { return; }
    // The meter is emptied whether or not the roll succeeds.
    angry_power = 0;
    BehaviorAngryCheckseed = RandomService.GetRand(0, 10000);



    // With rate 2500, a draw of 1200 passes and one of 3000 does not.
    if (BehaviorAngryCheckseed < angry_rage)
    {
        //路径可过就狂暴，否则跳过
        if (Monster_find_road_Astar())
        {
            // Stands for angermovetime with the anger animation, then turns angry and switches to
            // Run.
            BehaviorSetStatus(BehaviorPlayerStatusType.MonsterStop);
            PlayAni("anger", monster_sd.GetFloat("angermovetime"));
            BehaviorAngryCheckDoAngry = true;
            Timer.DelayCallBack(monster_sd.GetFloat("angermovetime"), new TimerCallBack(delegate (object[] a) {
                SetAnger(true);
                BehaviorSetStatus(BehaviorPlayerStatusType.MonsterRun);
            }));



        }
        else
        {
            // No path: count boxes on the route to the player; a route without boxes gives up,
            // otherwise Clamp needs a full climb meter and no more boxes than
            // max_clamp_wall_count.
            BehaviorAngryCheckCross_count = NumCrossWall();
            if (BehaviorAngryCheckCross_count == 0)
            {
                BehaviorAngryCheckDoAngry = false;
            }
            else
            {
                if (clamp_wall_power >= clamp_wall_power_max && max_clamp_wall_count >= BehaviorAngryCheckCross_count)
                {
                    BehaviorAngryCheckDoAngry = true;
                    BehaviorSetStatus(BehaviorPlayerStatusType.MonsterClamp);
                }
                else
                {
                    BehaviorAngryCheckDoAngry = false;
                }
            }
        }
    }
    else
    {
        BehaviorAngryCheckDoAngry = false;
    }

    if (!BehaviorAngryCheckDoAngry)
    {
        // Fallback: stand with the look animation, drop anger, and after lookmovetime halve
        // angry_power and return to Walk.
        BehaviorSetStatus(BehaviorPlayerStatusType.MonsterStop);
        PlayAni("look", monster_sd.GetFloat("lookmovetime"));
        SetAnger(false);
        Timer.DelayCallBack(monster_sd.GetFloat("lookmovetime"), new TimerCallBack(delegate (object[] a)
        {
            monster_angry_harf();
            BehaviorSetStatus(BehaviorPlayerStatusType.MonsterWalk);
        }));
    }
}




void BehaviorRunFailedTime()
{

    if (BehaviorPlayerStatus != BehaviorPlayerStatusType.MonsterRun) { return; }
    // BehaviorTimeAngryDec lowers angry_rem_time once per game second in Run; from angertime 5 it
    // takes six decrements, the first usually at once, so the run ends here about five seconds in.
    if (angry_rem_time >= 0) { return; }

    // angry_rem_time is refilled and angry_power emptied only after the look pause, then Walk
    // resumes.
    BehaviorSetStatus(BehaviorPlayerStatusType.MonsterStop);
    PlayAni("look", monster_sd.GetFloat("lookmovetime"));
    SetAnger(false);
    Timer.DelayCallBack(monster_sd.GetFloat("lookmovetime"), new TimerCallBack(delegate (object[] a) {
        angry_power = 0;
        angry_rem_time = angry_rem_time_max;
        BehaviorSetStatus(BehaviorPlayerStatusType.MonsterWalk);
    }));
}
void BehaviorRunFailedRoad()
{


    if (BehaviorPlayerStatus != BehaviorPlayerStatusType.MonsterRun) { return; }
    // Gives up the chase the same way when the last path check found no route to the player.
    if (Monster_find_road_Astar()) { return; }


    BehaviorSetStatus(BehaviorPlayerStatusType.MonsterStop);
    PlayAni("look", monster_sd.GetFloat("lookmovetime"));
    SetAnger(false);
    Timer.DelayCallBack(monster_sd.GetFloat("lookmovetime"), new TimerCallBack(delegate (object[] a) {
        angry_power = 0;
        angry_rem_time = angry_rem_time_max;
        BehaviorSetStatus(BehaviorPlayerStatusType.MonsterWalk);
    }));

}

void BehaviorRunCheck()
{
    if (BehaviorIsSkill != BehaviorPlayerStatusType.MonsterStop) { return; }
    if (BehaviorPlayerStatus != BehaviorPlayerStatusType.MonsterRun) { return; }
    // Monster_RUN sets MonsterStatus run, so monster_run_status_comp steps along the route to the
    // player; move starts only if another animation was last requested.
    Monster_RUN();
    if (NowAniName == "move")
    {
        return;
    }
    PlayAni("move", 3);

}


void BehaviorReWalkCheck()
{
    if (BehaviorIsSkill != BehaviorPlayerStatusType.MonsterStop) { return; }
    // clamp_OK sets clamp_complate when a crossing ends; this returns the monster to Walk once no
    // skill is casting.
    if (clamp_complate)
    {
        clamp_complate = false;
        BehaviorSetStatus(BehaviorPlayerStatusType.MonsterWalk);
    }
}
void BehaviorWalkCheck()
{
    if (is_coma) { return; }
    // BehaviorIsSkill MonsterWalk marks a skill in progress.
    if (BehaviorIsSkill == BehaviorPlayerStatusType.MonsterWalk) { return; }
    if (BehaviorPlayerStatus != BehaviorPlayerStatusType.MonsterWalk) { return; }

    // Monster_WALK also removes this monster's effects on every call, even when it is already
    // wandering.
    Monster_WALK();
    if (NowAniName == "move")
    {
        return;
    }
    PlayAni("move", 3);


}
void BehaviorClampCheck()//爬
{
    if (is_coma) { return; }
    if (BehaviorPlayerStatus != BehaviorPlayerStatusType.MonsterClamp) { return; }
    // Climbing replays move with duration 1 on each call and leaves the stepping to CrossWall
    // through the crosswall status.
    PlayAni("move", 1);

    Monster_CrossWall();
}
void BehaviorStandCheck()
{

    if (BehaviorPlayerStatus != BehaviorPlayerStatusType.MonsterStop) { return; }
    // MonsterStatus stop makes monster_run_status_comp start no move.
    Monster_STOP();


}
void BehaviorTimeClampAdd()
{
    // Adds 50 at most once per game second, with no cap in this method.
    if (Game.GetInstence().GetTime() > Behavior_last_clamp_dec)
    {
        Behavior_last_clamp_dec = Game.GetInstence().GetTime() + 1;
        clamp_wall_power = clamp_wall_power + 50;
    }

}

void BehaviorTimeAngryDec()
{
    if (BehaviorPlayerStatus != BehaviorPlayerStatusType.MonsterRun) { return; }
    if (Game.GetInstence().GetTime() > Behavior_last_angry_dec)
    {
        Behavior_last_angry_dec = Game.GetInstence().GetTime() + 1;
        angry_rem_time = angry_rem_time - 1;
    }
}

void BehaviorTimeAngryAdd()//怪物非狂暴
{
    // Outside Run, angry_power gains 1 per game second; with anger 10 that is about ten seconds
    // before a roll, unless angry_range_check or LonelyComp fills it at once.
    if (BehaviorPlayerStatus == BehaviorPlayerStatusType.MonsterRun) { return; }
    if (Game.GetInstence().GetTime() > Behavior_last_angry_add)
    {
        Behavior_last_angry_add = Game.GetInstence().GetTime() + 1;
        monster_angry_power_add();
    }
}

bool BehaviorIsInit = false;
void BehaviorInit()
{
    // Runs once per object: caches skill timings and puts non-patrol monsters into Walk.
    if (!BehaviorIsInit)
    {
        BehaviorIsInit = true;
        skill_beforetime = skill_sd.GetFloat("beforetime");
        skill_skilltime = skill_sd.GetFloat("skilltime");
        skill_effecttime = skill_sd.GetFloat("effecttime");
        skill_FXdelay = skill_sd.GetFloat("FXdelay");
        skill_damagedaly = skill_sd.GetFloat("damagedaly");
        skill_damagetime = skill_sd.GetFloat("damagetime");
        skill_isflyskill = skill_sd.GetBool("isflyskill");
        monster_lookmovetime = monster_sd.GetFloat("lookmovetime");
        monster_angermovetime = monster_sd.GetFloat("angermovetime");
        if (monster_sd.GetString("behavior") != "Behavior_patrol_monster")
        {
            BehaviorSetStatus(BehaviorPlayerStatusType.MonsterWalk);
            Monster_WALK();
        }

    }

}
/// <summary>
/// BehaviorPlayerStatus holds the state; BehaviorIsSkill reuses the enum as a flag, MonsterWalk
/// while a skill plays and MonsterStop otherwise. Both start at MonsterStop, the default value.
/// </summary>
enum BehaviorPlayerStatusType
{
    MonsterStop,
    MonsterWalk,
    MonsterRun,
    MonsterRunReady,
    MonsterClamp,


}



BehaviorPlayerStatusType BehaviorPlayerStatus;
BehaviorPlayerStatusType BehaviorIsSkill;

void BehaviorSkill()
{

    // Throttled by real time, not game time; the next slot is booked before the checks, so a
    // failed check still waits TimeBehaviorSkillPer.
    if (Time.realtimeSinceStartup > TimeBehaviorSkill)
    {
        TimeBehaviorSkill = Time.realtimeSinceStartup + TimeBehaviorSkillPer;

        if (!MonsterCdCheck()) { return; }
        if (!player_in_trigger_range) { return; }
        if (BehaviorPlayerStatus == BehaviorPlayerStatusType.MonsterClamp) { return; }
        if (is_coma) { return; }

        // Starting a skill books the cooldown, stops the monster and raises the skill flag before
        // the wind-up animation.
        SkillCDComp();
        BehaviorSetStatus(BehaviorPlayerStatusType.MonsterStop);
        BehaviorSetSkillStatus(BehaviorPlayerStatusType.MonsterWalk);
        Monster_STOP();
        PlayAni(skill_sd.GetString("skillbefore"), skill_sd.GetFloat("beforetime"));
        LorvaLor.GetInstence().PlaySkill(id, skill_sd.GetInt("ID"), -1);
        if (skill_sd.GetInt("vibratetime") > 0)
        {
            //震动前摇
            Timer.DelayCallBack(skill_sd.GetFloat("vibratedelay"), new TimerCallBack(delegate (object[] a)
            {
                VibrateTool.Play(skill_sd.GetInt("vibratetime"));
            }));


        }
        if (skill_sd.GetString("sound") != null)
        {
            if (skill_sd.GetFloat("sounddelay") > 0)
            {
                Timer.DelayCallBack(skill_sd.GetFloat("sounddelay"), new TimerCallBack(delegate (object[] a)
                {
                    AudioManager.PlaySound2D(skill_sd.GetString("sound"));
                }));
            }
            else
            {
                AudioManager.PlaySound2D(skill_sd.GetString("sound"));
            }

        }



        // After beforetime the skill animation plays and a second timer ends the skill after
        // skilltime; damage starts skill_damagedaly after the wind-up. With beforetime 0.5,
        // skilltime 1 and damagedaly 0.3, damage opens at 0.8 s and the monster walks again at 1.5
        // s.
        Timer.DelayCallBack(skill_sd.GetFloat("beforetime"), new TimerCallBack(delegate (object[] a)
            {
                Timer.DelayCallBack(skill_sd.GetFloat("skilltime"), new TimerCallBack(delegate (object[] b)
                  {
                      BehaviorSetStatus(BehaviorPlayerStatusType.MonsterWalk);
                      BehaviorSetSkillStatus(BehaviorPlayerStatusType.MonsterStop);
                  }));
                PlayAni(skill_sd.GetString("skillaction"), skill_sd.GetFloat("skilltime"));
                Timer.DelayCallBack(skill_damagedaly, new TimerCallBack(delegate (object[] d)
                 {
                     SkillCheck();
                     do_skill();
                 }));

            }));//X秒后执行，持续Y秒
    }
}
void BehaviorSetStatus(BehaviorPlayerStatusType sta)
{
    BehaviorPlayerStatus = sta;
}
void BehaviorSetSkillStatus(BehaviorPlayerStatusType sta)
{
    BehaviorIsSkill = sta;
}






float SkillCheckTime = 0;
public void SkillCheck()
{
    // Opens a damage window of skilltime seconds in game time.
    SkillCheckTime = Game.GetInstence().GetTime() + skill_sd.GetFloat("skilltime");
}

void doSkillCheck()
{
    // Every Monster_100MS call inside the window with the player in skill_range calls
    // MonsterHitPlayer again.
    if (Game.GetInstence().GetTime() < SkillCheckTime && player_in_range)
    {
        MonsterHitPlayer();
    }
}
void LonelyComp()
{

    // While LonelyLock is set, the anger values are pinned on each call: a full meter, a long run,
    // no zone cooldown and a rate of 100000, above both bounds passed to GetRand.
    if (LonelyLock)
    {
        angry_power = angry_power_max;
        angry_rem_time = 99999;
        angry_range_cd = 0;
        angry_rage = 100000;
    }

}
void angry_range_check()
{
    // Skipped while running and during the zone cooldown; distance is Euclidean in tiles, so a
    // monster at (2,3) and the player at (5,7) are 5 apart, inside an angerzone of 5.
    if (MonsterStatus != "run" && Game.GetInstence().GetTime() > angry_range_cd)
    {
        dis_to_player = Vector2Int.Distance(new Vector2Int(x, y), Game.GetInstence().save_player_pos);
        if (dis_to_player <= angerzone)
        {
            angry_power = angry_power_max;
            angry_range_cd = angerzonecd + Game.GetInstence().GetTime();
        }
    }

}



//创建技能函数
public void do_skill()
{


    // A skill with SkillAgency spawns that skill object at the monster's tile; specil 1 makes it a
    // charge.
    if (skill_sd.GetString("SkillAgency") != null)
    {
        Game.GetInstence().CreateSkillObj(id, skill_sd.GetInt("SkillAgency"), x, y);
    }
    if (skill_sd.GetInt("specil") == 1)
    {
        MonsterCollision();
    }
}


bool MonsterCollision_buff = false;
public void MonsterSkillAni()
{
    PlayAni(skill_sd.GetString("skillaction"), skill_sd.GetFloat("skilltime"));
}
private void MonsterCollision()
{
    MonsterCollision_buff = false;

    // Steps along the facing one tile at a time, up to damage tiles. Free tiles and objects whose
    // dieway is not "3" extend the charge; a dieway "3" object or a tile failing
    // CheckPointNullBoxMove stops it short and sets the blocked flag. Facing +x from (2,2) with
    // damage 3 and (5,2) failing, the charge ends at (4,2).
    Vector2Int to_post = new Vector2Int(x, y);
    //循环去找nullboxmove方块
    //碰到任何障碍物都停止并且把障碍物给破坏掉

    for (
        int i = 0; i < skill_sd.GetInt("damage"); i++)
    {

        Vector2Int ii = new Vector2Int(x + (int)(transform.forward.x * (i + 1)), y + (int)(transform.forward.z * (i + 1)));
        if (Game.GetInstence().CheckPointNullBoxMove(ii))
        {
            SceneObject oo = Game.GetInstence().get_obj_from_xy(ii);
            if (oo.x == -1)
            {
                to_post = ii;
            }
            else
            {
                SingleData oo_sd = PlayerModel.GetInstence().SceneObjectData().GetLineFromKey(oo.cfg_id);
                if (oo_sd.GetString("dieway") != "3")
                {
                    to_post = ii;
                }
                else
                {
                    MonsterCollision_buff = true;
                    break;
                }

            }
        }
        else
        {
            MonsterCollision_buff = true;
            break;
        }
    }

    Game.Boxdata b = new Game.Boxdata();
    b.id = ins_id;
    b.to_X = to_post.x;
    b.to_Y = to_post.y;
    b.ATTR_speed = skill_sd.GetFloat("speed");
    // While set, ChongfengHit destroys boxes, Move skips jump handling and monster_run_status_comp
    // starts no birth, run or wander step.
    chongfeng_lock = true;

    BehaviorSetSkillStatus(BehaviorPlayerStatusType.MonsterWalk);
    LorvaLor.GetInstence().MonsterMove(b, delegate ()
    {

        BehaviorSetSkillStatus(BehaviorPlayerStatusType.MonsterStop);
        chongfeng_lock = false;
        LorvaLor.GetInstence().ChangeMonsterSpeed(id, GetMonsterSpeed());
        PlayAni("ide", 0.1f);
        // A blocked charge ends with item 3522's effect and buff on the monster itself.
        if (MonsterCollision_buff)
        {
            LorvaLor.GetInstence().PlayEff(id, PlayerModel.GetInstence().ItemData().GetLineFromKey("3522").GetString("FXbuff"),
              PlayerModel.GetInstence().ItemData().GetLineFromKey("3522").GetFloat("effecttime"),
              true, false);
            AddBuff(3522);
        }
    });//移动完毕

}

public bool chongfeng_lock = false;
public void ChongfengHit(int box_id)
{
    // Acts only during a charge; a missing box or one with dieway "3" survives.
    if (chongfeng_lock)
    {
        if (LorvaLor.GetInstence().GetObjectID(box_id) == null) { return; }
        SingleData oo_sd = PlayerModel.GetInstence().SceneObjectData().GetLineFromKey(LorvaLor.GetInstence().GetObjectID(box_id).cfg_id);
        if (oo_sd.GetString("dieway") == "3") { return; }


        Game.GetInstence().BoxDie(box_id);
    }
}

public void NextPratrol()
{
    int nextp = now_patrol + 1;
    // Wraps to 0 after the group's last key: with a maximum of 3 the order is 0, 1, 2, 3, 0.
    if (nextp > Game.GetInstence().patrol_road_key_max[now_patrol_group])
    {
        nextp = 0;
    }
    now_patrol = nextp;

    PatrolTarget = Game.GetInstence().GetProRoad(now_patrol_group, now_patrol);
    // On x = -1 only a log is written; the index has already advanced, so the next call tries the
    // point after it.
    if (PatrolTarget.x == -1)
    {
        Debug.Log("PatrolTarget B ERR..");
        return;
    }


    Game.Boxdata b = new Game.Boxdata();
    b.id = ins_id;
    b.to_X = PatrolTarget.x;
    b.to_Y = PatrolTarget.y;
    b.ATTR_speed = GetMonsterSpeed();//+

    LorvaLor.GetInstence().MonsterMove(b);//移动完毕
}

public void monster_Astar_check()
{


    monster_Astar_check_rd = new Game.RoadFind();
    monster_Astar_check_rd.x_line = Game.LvInfo.m_x_pos;
    monster_Astar_check_rd.y_line = Game.LvInfo.m_y_pos;
    // R is indexed [y, x], 1 open and 0 blocked; boxes and back tiles GetCanWalkSpace rejects are
    // blocked, then any route found between the player's tile and this monster's sets
    // Astar_to_player.
    monster_Astar_check_rd.R = new byte[monster_Astar_check_rd.y_line, monster_Astar_check_rd.x_line];

    for (int i = 0; i < monster_Astar_check_rd.x_line; i++)
    {
        for (int j = 0; j < monster_Astar_check_rd.y_line; j++)
        {
            monster_Astar_check_rd.R[j, i] = 1;
        }
    }


    monster_Astar_check_all_obj = LorvaLor.GetInstence().GetAllScObjects();
    int len = monster_Astar_check_all_obj.Count;

    monster_Astar_check_pa = new Game.Point();
    for (int i = 0; i < len; i++)
    {

        monster_Astar_check_obj = monster_Astar_check_all_obj[i];

        if (monster_Astar_check_obj.type == LorvaLor.Layer.player)
        {
            monster_Astar_check_pa.y = monster_Astar_check_obj.y;
            monster_Astar_check_pa.x = monster_Astar_check_obj.x;
        }


        if (monster_Astar_check_obj.type == LorvaLor.Layer.box)
        {
            monster_Astar_check_rd.R[monster_Astar_check_obj.y, monster_Astar_check_obj.x] = 0;
        }
        else if (monster_Astar_check_obj.type == LorvaLor.Layer.back && !Game.GetInstence().GetCanWalkSpace(monster_Astar_check_obj.x, monster_Astar_check_obj.y))
        {
            monster_Astar_check_rd.R[monster_Astar_check_obj.y, monster_Astar_check_obj.x] = 0;
        }
    }

    monster_Astar_check_pb = new Game.Point();
    monster_Astar_check_pb.x = LorvaLor.GetInstence().GetObjectID(ins_id).x;
    monster_Astar_check_pb.y = LorvaLor.GetInstence().GetObjectID(ins_id).y;
    monster_Astar_check_rd.FindWay(monster_Astar_check_pa, monster_Astar_check_pb);
    if (monster_Astar_check_rd.ways.Count > 0)
    {
        Astar_to_player = true;
    }
    else { Astar_to_player = false; }


}

public void BuffTimeDec()
{
    bool need_comp = false;
    // Expired ids are found on a copy so removing them leaves the loop intact; speed and stun are
    // recomputed only if something expired.
    copy_buff_list = new List<int>();
    for (int i = 0; i < ALL_BUFF.Count; i++)
    {
        copy_buff_list.Add(ALL_BUFF[i]);
    }
    for (int i = 0; i < copy_buff_list.Count; i++)
    {
        if (Game.GetInstence().GetTime() > ALL_BUFF_END_TIME[copy_buff_list[i]])
        {

            ALL_BUFF.Remove(copy_buff_list[i]);
            ALL_BUFF_END_TIME.Remove(copy_buff_list[i]);
            need_comp = true;
        }
    }
    if (need_comp)
    {
        CompPlayerBuff();
    }
}

public void AddBuff(int Item_id)
{
    if (Item_id == 3516)
    {
        PlayAni("ide", 0.1f);
    }
    SingleData item_sd = PlayerModel.GetInstence().ItemData().GetLineFromKey(Item_id.ToString());
    // specil 0 is a timed buff: adding one already held only moves its end time, and hp raises
    // ATTR_hp and the shown life.
    if (item_sd.GetInt("specil") == 0)
    {
        float time = Game.GetInstence().GetTime() + item_sd.GetFloat("effecttime");
        if (!ALL_BUFF_END_TIME.ContainsKey(Item_id))
        {
            ALL_BUFF.Add(Item_id);
            ALL_BUFF_END_TIME.Add(Item_id, time);
        }
        else
        {
            ALL_BUFF_END_TIME[Item_id] = time;
        }
        if (item_sd.GetInt("hp") > 0)
        {
            ATTR_hp = ATTR_hp + item_sd.GetInt("hp");
            LorvaLor.GetInstence().SetLive(id, ATTR_hp);
        }
        CompPlayerBuff();
    }
    else if (item_sd.GetInt("specil") == 1)
    {
        // specil 1 calms the monster unless the monster itself is specil 1 or is mid-climb: anger
        // is emptied, an angry_rem_time of -1 makes BehaviorRunFailedTime end any run, and the
        // anger zone goes on cooldown.
        if (monster_sd.GetInt("specil") != 1)
        {
            if (clamp_complate || MonsterStatus != "crosswall")
            {

                LorvaLor.GetInstence().PlayEff(id, "EFX_res_xinu", 3, true, false);
                angry_power = 0;
                angry_rem_time = -1;
                angry_range_cd = angerzonecd + Game.GetInstence().GetTime();
            }
        }
    }
}
public void DieSkillCheck()
{
    SingleData die_skill_sd = PlayerModel.GetInstence().SkillData().GetLineFromKey(monster_sd.GetString("dieskill"));
    // target 4 aims the death skill at the nearest other non-patrol monster by squared tile
    // distance: from (1,1), one at (4,5) scores 9 + 16 = 25. find_id 0 means none was found, and
    // then no skill plays.
    if (die_skill_sd.GetInt("target") == 4)//寻找一个最近的怪物打
    {
        int min_pow = 99999;
        int find_id = 0;
        for (int i = 0; i < Game.GetInstence().Monster_key.Count; i++)
        {
            if (Game.GetInstence().Monsters[Game.GetInstence().Monster_key[i]].script.id != id)
            {
                if (Game.GetInstence().Monsters[Game.GetInstence().Monster_key[i]].script.monster_sd.GetString("behavior") != "Behavior_patrol_monster")
                {
                    int len = (x - Game.GetInstence().Monsters[Game.GetInstence().Monster_key[i]].script.x) * (x - Game.GetInstence().Monsters[Game.GetInstence().Monster_key[i]].script.x) + (y - Game.GetInstence().Monsters[Game.GetInstence().Monster_key[i]].script.y) * (y - Game.GetInstence().Monsters[Game.GetInstence().Monster_key[i]].script.y);
                    if (len < min_pow)
                    {
                        min_pow = len;
                        find_id = Game.GetInstence().Monsters[Game.GetInstence().Monster_key[i]].script.id;
                    }
                }
            }
        }
        if (find_id != 0)
        {
            Debug.Log("find_id ==== " + find_id);
            LorvaLor.GetInstence().PlaySkill(id, monster_sd.GetInt("dieskill"), find_id);
        }
    }
    else
    {
        LorvaLor.GetInstence().PlaySkill(id, monster_sd.GetInt("dieskill"), -1);
    }



    // Sound plays only when the monster has a death skill and that skill names one.
    if (monster_sd.GetInt("dieskill") != 0 && die_skill_sd.GetString("sound") != null)
    {
        if (die_skill_sd.GetFloat("sounddelay") > 0)
        {
            Timer.DelayCallBack(die_skill_sd.GetFloat("sounddelay"), new TimerCallBack(delegate (object[] a)
            {
                AudioManager.PlaySound2D(die_skill_sd.GetString("sound"));
            }));
        }
        else
        {
            AudioManager.PlaySound2D(die_skill_sd.GetString("sound"));
        }
    }


}
void CompPlayerBuff()
{
    // Recomputed from scratch: a speed of exactly 1 stuns, otherwise buffs with power are skipped,
    // any other positive speed sets the factor to speed / 10000 (5000 gives 0.5, the last such
    // buff wins), and stun also stuns.
    BUFF_speed = 1;
    is_coma = false;


    for (int i = 0; i < ALL_BUFF.Count; i++)
    {
        SingleData ss_item_sd = PlayerModel.GetInstence().ItemData().GetLineFromKey(ALL_BUFF[i].ToString());
        if (ss_item_sd.GetInt("speed") == 1)
        {
            is_coma = true;
        }
        else if (ss_item_sd.GetInt("power") > 0)
        {
            continue;
        }
        else if (ss_item_sd.GetFloat("speed") > 0)
        {
            BUFF_speed = ss_item_sd.GetFloat("speed") / 10000;
        }
        else if (ss_item_sd.GetBool("stun") == true)
        {
            is_coma = true;
        }
    }
    LorvaLor.GetInstence().ChangeMonsterSpeed(id, GetMonsterSpeed());
}

float GetMonsterSpeed()
{
    return ATTR_speed * BUFF_speed;
}
public void MonsterHitPlayer()
{
    // The skill can put an item buff on the hero and, with damage above 0, hits the player.
    if (skill_sd.GetInt("item") != 0)
    {
        PlayerModel.GetInstence().HeroAddBuff(skill_sd.GetInt("item"));
    }
    if (skill_sd.GetInt("damage") > 0)
    {
        Game.GetInstence().player_be_hit(LorvaLor.GetInstence().GetPlayer().id);
    }
}

public void ChangeEmote(string emo_name)
{
    hi.GetGameObject("emote").SetActive(true);
    UGUITool.set_SpriteRender(hi.GetGameObject("emote"), emo_name);
    // A newer emote pushes emote_close_time later, so an older timer that fires before it leaves
    // the emote shown.
    emote_close_time = Game.GetInstence().GetTime() + 2;
    Timer.DelayCallBack(2, new TimerCallBack(delegate (object[] a)
    {
        hideEmote();
    }));
}

void hideEmote()
{
    if (Game.GetInstence().GetTime() >= emote_close_time)
    {
        hi.GetGameObject("emote").SetActive(false);
    }
}

void monster_run_status_comp()
{
    // No new step while stunned or still moving, so each step finishes before the next is chosen.
    if (is_coma) { return; }
    if (isgoing) { return; }

    if (MonsterStatus == "birth_find_road")
    {
        // Birth target: every tile without a box, ordered by distance to the monster with ties
        // kept in scan order, and the first whose back tile is walkable is chosen.
        if (!BirthTargetSet)
        {
            //找出所有空位，按离自己的距离排序
            List<Vector2Int> free_list = new List<Vector2Int>();
            for (int i = 0; i < Game.LvInfo.m_x_pos; i++)
            {
                for (int j = 0; j < Game.LvInfo.m_y_pos; j++)
                {
                    SceneObject box = LorvaLor.GetInstence().GetSceneObjectByXY(i, j, LorvaLor.Layer.box);
                    if (box == null)
                    {
                        free_list.Add(new Vector2Int(i, j));
                    }
                }
            }
            List<Vector2Int> sort_list = new List<Vector2Int>();
            Vector2Int self_pos = new Vector2Int(x, y);
            while (free_list.Count > 0)
            {
                float min_dis = 99999;
                Vector2Int near = new Vector2Int();
                for (int i = 0; i < free_list.Count; i++)
                {
                    float dis = Vector2Int.Distance(free_list[i], self_pos);
                    if (dis < min_dis)
                    {
                        min_dis = dis;
                        near = free_list[i];
                    }
                }
                sort_list.Add(near);
                free_list.Remove(near);
            }
            for (int i = 0; i < sort_list.Count; i++)
            {
                SceneObject back = LorvaLor.GetInstence().GetSceneObjectByXY(sort_list[i].x, sort_list[i].y, LorvaLor.Layer.back);
                if (Game.GetInstence().GetCanWalkSpace(back.x, back.y))
                {
                    BirthTargetSet = true;
                    BirthTarget = new Vector2Int(sort_list[i].x, sort_list[i].y);
                    break;
                }
            }
        }
        else if (x == BirthTarget.x && y == BirthTarget.y)
        {
            // Reaching the target hands the monster to wandering.
            MonsterStatus = "xianguang";
            AddBehaviorTree();
        }
        else
        {
            // Routes on a grid left fully open, so boxes do not change the path; one step to
            // ways[0] per call unless charging.
            Game.RoadFind rd = new Game.RoadFind();
            rd.x_line = Game.LvInfo.m_x_pos;
            rd.y_line = Game.LvInfo.m_y_pos;
            rd.R = new byte[rd.y_line, rd.x_line];
            for (int i = 0; i < rd.x_line; i++)
            {
                for (int j = 0; j < rd.y_line; j++)
                {
                    rd.R[j, i] = 1;
                }
            }
            Game.Point pa = new Game.Point();
            pa.y = BirthTarget.y;
            pa.x = BirthTarget.x;
            Game.Point pb = new Game.Point();
            SceneObject self_obj = LorvaLor.GetInstence().GetObjectID(ins_id);
            pb.x = self_obj.x;
            pb.y = self_obj.y;
            rd.FindWay(pa, pb);
            if (rd.ways.Count > 0 && !chongfeng_lock)
            {
                Game.Boxdata b = new Game.Boxdata();
                b.id = ins_id;
                b.to_X = rd.ways[0].x;
                b.to_Y = rd.ways[0].y;
                b.ATTR_speed = GetMonsterSpeed();
                LorvaLor.GetInstence().MonsterMove(b);
            }
        }
    }
    else if (MonsterStatus == "run")
    {
        // Chase: the same blocked grid as monster_Astar_check, built from GetAllObjectID, then one
        // step to ways[0] per call unless a charge is running.
        Game.RoadFind rd = new Game.RoadFind();
        rd.x_line = Game.LvInfo.m_x_pos;
        rd.y_line = Game.LvInfo.m_y_pos;
        rd.R = new byte[rd.y_line, rd.x_line];
        for (int i = 0; i < rd.x_line; i++)
        {
            for (int j = 0; j < rd.y_line; j++)
            {
                rd.R[j, i] = 1;
            }
        }
        List<int> all_ids = LorvaLor.GetInstence().GetAllObjectID();
        Game.Point pa = new Game.Point();
        for (int i = 0; i < all_ids.Count; i++)
        {
            SceneObject obj = LorvaLor.GetInstence().GetObjectID(all_ids[i]);
            if (obj.type == LorvaLor.Layer.player)
            {
                pa.y = obj.y;
                pa.x = obj.x;
            }
            if (obj.type == LorvaLor.Layer.box)
            {
                rd.R[obj.y, obj.x] = 0;
            }
            else if (obj.type == LorvaLor.Layer.back && !Game.GetInstence().GetCanWalkSpace(obj.x, obj.y))
            {
                rd.R[obj.y, obj.x] = 0;
            }
        }
        Game.Point pb = new Game.Point();
        SceneObject self_obj = LorvaLor.GetInstence().GetObjectID(ins_id);
        pb.x = self_obj.x;
        pb.y = self_obj.y;
        rd.FindWay(pa, pb);
        if (rd.ways.Count > 0 && !chongfeng_lock)
        {
            Game.Boxdata b = new Game.Boxdata();
            b.id = ins_id;
            b.to_X = rd.ways[0].x;
            b.to_Y = rd.ways[0].y;
            b.ATTR_speed = GetMonsterSpeed();
            LorvaLor.GetInstence().MonsterMove(b);
        }
    }
    else if (MonsterStatus == "xianguang")
    {
        // can_next_xianguang stays false until the wander move's callback, so one wander target is
        // followed at a time.
        if (can_next_xianguang)
        {
            Vector2Int goto_pos = Game.GetInstence().GetMonsterGOTO(ins_id);
            SceneObject self_obj = LorvaLor.GetInstence().GetObjectID(ins_id);
            if ((goto_pos.x != self_obj.x || goto_pos.y != self_obj.y) && !chongfeng_lock)
            {
                can_next_xianguang = false;
                Game.Boxdata b = new Game.Boxdata();
                b.id = ins_id;
                b.to_X = goto_pos.x;
                b.to_Y = goto_pos.y;
                b.ATTR_speed = GetMonsterSpeed();
                LastXianguangPoint = new Vector2Int(x, y);
                LorvaLor.GetInstence().MonsterMove(b, delegate ()
                {
                    can_next_xianguang = true;
                });
            }
        }
    }
    else if (MonsterStatus == "crosswall")
    {
        CrossWall();
    }
    last_run_time = Game.GetInstence().GetTime();
}

public void PlayAni(string ani_name, float ani_time)
{
    NowAniName = ani_name;
    // Every call marks oldaction doskill; names must match an Actions member or Enum.Parse throws.
    oldaction = SceneObject.Actions.doskill;
    SceneObject.Actions act = (SceneObject.Actions)Enum.Parse(typeof(SceneObject.Actions), ani_name);
    if (ani_name == "anger" || ani_name == "look")
    {
        ChangeEmote("emote_" + ani_name);
    }
    PlayAction(act, ani_time);
}

public void Monster_RUN()
{
    // These setters act only on a change; SetInfo1 has an empty body.
    if (MonsterStatus == "run") { return; }
    MonsterStatus = "run";
    SetInfo1("追击");
}

public void Monster_STOP()
{
    if (MonsterStatus == "stop") { return; }
    MonsterStatus = "stop";
    SetInfo1("停止");
}

public void Monster_WALK()
{
    LorvaLor.GetInstence().DelEff(id);
    if (MonsterStatus == "xianguang") { return; }
    MonsterStatus = "xianguang";
    SetInfo1("闲逛");
}

public void Monster_CrossWall()
{
    if (MonsterStatus == "crosswall") { return; }
    MonsterStatus = "crosswall";
    SetInfo1("爬墙");
}

public void monster_angry_harf()
{
    // Integer halving: 7 becomes 3.
    angry_power = angry_power / 2;
}

public void monster_angry_power_add()
{
    angry_power = angry_power + 1;
}

public bool Monster_find_road_Astar()
{
    return Astar_to_player;
}

void monster_skill_range_check()
{
    // A first area entry with x 1000 counts as in range everywhere; otherwise the tiles
    // GetSkillRange returns for this position and facing are compared with the player's saved
    // tile.
    if (skill_range[0].x == 1000)
    {
        player_in_range = true;
        return;
    }
    player_in_range = false;
    List<Vector2Int> range = Game.GetInstence().GetSkillRange(skill_range, new Vector2Int(x, y), transform.forward);
    for (int i = 0; i < range.Count; i++)
    {
        if (range[i].x == Game.GetInstence().save_player_pos.x && range[i].y == Game.GetInstence().save_player_pos.y)
        {
            player_in_range = true;
            break;
        }
    }
}

void monster_skill_trigger_range_check()
{
    // Same test for the trigger area, which decides when BehaviorSkill may start a skill.
    if (skill_trigger_range[0].x == 1000)
    {
        player_in_trigger_range = true;
        return;
    }
    player_in_trigger_range = false;
    List<Vector2Int> range = Game.GetInstence().GetSkillRange(skill_trigger_range, new Vector2Int(x, y), transform.forward);
    for (int i = 0; i < range.Count; i++)
    {
        if (range[i].x == Game.GetInstence().save_player_pos.x && range[i].y == Game.GetInstence().save_player_pos.y)
        {
            player_in_trigger_range = true;
            break;
        }
    }
}

public void DesBehaviorTree()
{
}

public bool MonsterCdCheck()
{
    return Game.GetInstence().GetTime() > next_skill_time;
}

public void AddBehaviorTree()
{
}


Game.Boxdata gbdata;
public void MoveCenter()
{
    // Re-issues the last move at the current speed after stopping any tween.
    if (gbdata != null)
    {
        AnimSystem.StopAnim(this.gameObject, false);
        gbdata.ATTR_speed = speed;
        Move(gbdata);
    }

}

public void Move(Game.Boxdata gb, LorvaLor.AcFun moveok = null, LorvaLor.AcFun jumpok = null)
{
    // A call made while already moving is dropped.
    if (isgoing) { return; }

    gbdata = gb;
    speed = gb.ATTR_speed;
    isgoing = true;
    if (!chongfeng_lock)
    {
        //检测是是垂直加载  
        SceneObject s = LorvaLor.GetInstence().GetSceneObjectByXY(gb.to_X, gb.to_Y, LorvaLor.Layer.box);
        // A box on the target tile means a jump up (height 1), none means ground level; during a
        // charge the height passed in is kept.
        if (s == null)
        {
            gb.jumpheight = 0;
        }
        else
        {
            gb.jumpheight = 1;
        }
    }

    Vector3 from = transform.position;
    Vector3 to = LorvaLor.GetInstence().GetPos(gb.to_X, gb.to_Y);
    Vector3 jumpto = new Vector3(to.x, gb.jumpheight, to.z);
    float d = Vector3.Distance(from, to);
    d = d == 0 ? 0.4f : d;
    // The grid tile changes halfway: with d 2 and speed 4 the move lasts 0.5 s and ResetMonsterPos
    // runs at 0.25 s, and only if gb.id equals this object's id.
    Timer.DelayCallBack(d / speed / 2, new TimerCallBack(delegate (object[] a)
    {
        if (id == gb.id)//怪物被ai移动，且玩家没有重新指向，避免回溯
        {
            LorvaLor.GetInstence().ResetMonsterPos(id, gb.to_X, gb.to_Y);
        }
    }));
    Vector3 nextp = to - from;//获取目标朝向
    nextp = nextp.normalized;
    // Only the horizontal part of the direction sets the facing; a zero direction keeps the old
    // one.
    nextp.y = 0;
    if (nextp != Vector3.zero)
    {
        this.transform.forward = nextp;
    }
    // isgoing clears and moveok runs after the full duration on a timer, not at the tween's end.
    Timer.DelayCallBack(d / speed, new TimerCallBack(delegate (object[] a)
    {
        isgoing = false;
        if (moveok != null) { moveok(); }
    }));
    AnimSystem.Move(this.gameObject, from, jumpto, 0, d / speed, true, InterpType.Default
        , false, RepeatType.Once, -1, null, null, null);
    PlayAction(Actions.move);
    if (!chongfeng_lock)
    {
        Jump(gb, jumpok);
    }


}
public void HitMove(Game.Boxdata gb = null)
{
    // A knock-back registers the new tile at once and ends in hc, which dispatches hitmove as Box
    // does.
    LorvaLor.GetInstence().ResetMonsterPos(id, gb.to_X, gb.to_Y);
    speed = gb.ATTR_speed;
    //抛射下一个位置，略去判定
    //在抛到最后，去再次获取最终地点来进行推移

    isgoing = true;
    Vector3 from = transform.position;
    Vector3 to = LorvaLor.GetInstence().GetPos(gb.to_X, gb.to_Y);
    float d = Vector3.Distance(from, to);
    d = d == 0 ? 0.4f : d;
    PlayAction(Actions.behit, d / speed);
    AnimSystem.Move(gameObject, null, to, 0, d / speed, true, InterpType.Default
          , false, RepeatType.Once, -1, null,
         new AnimCallBack(hc),
          null);
}

public void Jump(Game.Boxdata gb, LorvaLor.AcFun jumpok = null)
{
    // isjumpup and isjumpdown stop repeated moves at one height from jumping again: after a jump
    // up, only a move to a tile without a box triggers JumpDown, and the reverse.
    if (gb.jumpheight > 0 && !isjumpup)
    {
        isjumpup = true;
        JumpUp(gb, jumpok);
    }
    if (gb.jumpheight == 0 && !isjumpdown)
    {
        isjumpdown = true;
        JumpDown(gb, jumpok);

    }

}

public void JumpUp(Game.Boxdata jto, LorvaLor.AcFun jumpok = null)
{
    // Only from the ground; on completion the monster is on the wall and a later jump down is
    // allowed again.
    if (!is_onwall)
    {
        {

            isgoing = true;
            Vector3 from = transform.position;
            Vector3 to = LorvaLor.GetInstence().GetPos(jto.to_X, jto.to_Y);
            Vector3 jumpto = new Vector3(to.x, jto.jumpheight, to.z);
            float d2 = Vector3.Distance(from, to);
            d2 = d2 == 0 ? 0.4f : d2;
            oldaction = SceneObject.Actions.doskill;
            PlayAction(Actions.jump_00, d2 / speed);
            AnimSystem.Move(this.gameObject, from, jumpto, 0, d2 / speed, true, InterpType.OutBack
                , false, RepeatType.Once, -1, null, new AnimCallBack(delegate (object[] a)
                {
                    isjumpdown = false;
                    isgoing = false;
                    is_onwall = true;
                    if (jumpok != null) { jumpok(); }
                }), null);
        }
    }

}

public void JumpDown(Game.Boxdata jto = null, LorvaLor.AcFun jumpok = null)
{

    // Only after a jump up; a null jto lands straight down at the current x and z.
    if (is_onwall && isjumpup)
    {
        isgoing = true;
        Vector3 from = transform.position;
        Vector3 to = jto == null ? new Vector3(transform.position.x, 0, transform.position.z) : LorvaLor.GetInstence().GetPos(jto.to_X, jto.to_Y);
        Vector3 jumpto = new Vector3(to.x, 0, to.z);
        float d2 = Vector3.Distance(from, to);
        d2 = d2 == 0 ? 0.4f : d2;
        oldaction = SceneObject.Actions.doskill;
        PlayAction(Actions.jump_00, d2 / speed);
        AnimSystem.Move(this.gameObject, from, jumpto, 0, d2 / speed, true, InterpType.InBack
            , false, RepeatType.Once, -1, null, new AnimCallBack(delegate (object[] a)
            {
                isjumpup = false;
                isgoing = false;
                is_onwall = false;

                if (jumpok != null) { jumpok(); }

            }), null);
    }

}

public void SkillCDComp()
{
    next_skill_time = Game.GetInstence().GetTime() + skill_cd;
}

public GameObject FX_GO;
public void CreateMonsterSkillEffect()
{
    string FX = skill_sd.GetString("FX");
    // Pooled effect parented to the monster, one unit ahead locally and facing with it;
    // RemoveMonsterSkillEffect returns the last one created to the pool.
    FX_GO = GameObjectManager.CreateGameObjectByPool(FX, this.gameObject, true);
    FX_GO.transform.localPosition = Vector3.forward;
    FX_GO.transform.forward = transform.forward;
}

public void RemoveMonsterSkillEffect()
{
    GameObjectManager.DestroyGameObjectByPool(FX_GO, true);
}

Game.Point numnearpoint = null;
public int NumCrossWall()
{

    // The delegate is true only for back tiles GetCanWalkSpace rejects, so it never selects a box.
    Game.RoadFind rd = LorvaLor.GetInstence().FindWay(delegate (SceneObject obj)
    {
        if (obj.type == LorvaLor.Layer.back && !Game.GetInstence().GetCanWalkSpace(obj.x, obj.y)) { return true; }
        return false;
    });


    Game.Point to_point_xy_func;
    // Routes to the player's tile if it is walkable or nothing was saved yet, else to the
    // remembered numnearpoint.
    if (Game.GetInstence().GetCanWalkSpace(LorvaLor.GetInstence().GetPlayer().x, LorvaLor.GetInstence().GetPlayer().y) || numnearpoint == null)
    {
        to_point_xy_func = new Game.Point();
        to_point_xy_func.x = LorvaLor.GetInstence().GetPlayer().x;
        to_point_xy_func.y = LorvaLor.GetInstence().GetPlayer().y;
    }
    else
    {
        to_point_xy_func = numnearpoint;
    }


    Game.Point from_point_xy_func = new Game.Point();
    from_point_xy_func.x = x;
    from_point_xy_func.y = y;
    rd.FindWay(to_point_xy_func, from_point_xy_func);
    int rd_to_lent = rd.ways.Count;




    //找出和player最近可以行走格子
    for (int i = 0; i < rd_to_lent; i++)
    {
        if (LorvaLor.GetInstence().GetSceneObjectByXY(rd.ways[i].x, rd.ways[i].y, LorvaLor.Layer.box))
        {
            continue;
        }
        if (Game.GetInstence().GetCanWalkSpace(rd.ways[i].x, rd.ways[i].y))
        {
            // The first route tile that is walkable and has no box is remembered for later calls.
            numnearpoint = new Game.Point();
            numnearpoint.x = rd.ways[i].x;
            numnearpoint.y = rd.ways[i].y;
            break;
        }
    }


    rd_to_lent = rd.ways.Count;
    int wl = 0;
    // Returns how many route tiles hold a box: a route of 5 tiles with boxes on 2 of them gives 2.
    for (int i = 0; i < rd_to_lent; i++)
    {
        SceneObject s = LorvaLor.GetInstence().GetSceneObjectByXY(rd.ways[i].x, rd.ways[i].y, LorvaLor.Layer.box);

        if (s == null) { continue; }
        if (s != null) { wl++; }

    }
    return wl;

}

private void clamp_OK()
{
    // Ends a crossing: BehaviorReWalkCheck sees clamp_complate and returns the monster to Walk.
    clamp_complate = true;
    SetAnger(false);
}
void CrossWall()
{
    int crs_x = NumCrossWall();
    // More boxes on the route than climbs left ends the crossing at once and refills
    // curr_clamp_wall.
    if (curr_clamp_wall < crs_x)
    {
        curr_clamp_wall = max_clamp_wall_count;
        clamp_OK();
        return;
    }



    Game.RoadFind rd = LorvaLor.GetInstence().FindWay(delegate (SceneObject obj)
    {
        return (obj.type == LorvaLor.Layer.back && !Game.GetInstence().GetCanWalkSpace(obj.x, obj.y));
    });


    Game.Point pp;
    if (Game.GetInstence().GetCanWalkSpace(LorvaLor.GetInstence().GetPlayer().x, LorvaLor.GetInstence().GetPlayer().y) || neargp == null)
    {
        pp = new Game.Point();
        pp.x = LorvaLor.GetInstence().GetPlayer().x;
        pp.y = LorvaLor.GetInstence().GetPlayer().y;
    }
    else
    {
        pp = neargp;
    }


    int rd_to_lent;
    Game.Point p = new Game.Point();
    p.x = x;
    p.y = y;
    rd.FindWay(pp, p);
    rd_to_lent = rd.ways.Count;
    for (int i = 0; i < rd_to_lent; i++)
    {
        if (LorvaLor.GetInstence().GetSceneObjectByXY(rd.ways[i].x, rd.ways[i].y, LorvaLor.Layer.box))
        {
            continue;
        }
        if (Game.GetInstence().GetCanWalkSpace(rd.ways[i].x, rd.ways[i].y))
        {
            neargp = new Game.Point();
            neargp.x = rd.ways[i].x;
            neargp.y = rd.ways[i].y;
            break;
        }
    }


    // No route also ends the crossing.
    if (rd.ways.Count <= 0)
    {
        curr_clamp_wall = max_clamp_wall_count;
        clamp_OK();
        return;
    }
    if (rd.ways.Count > 0)
    {
        Game.Boxdata b = new Game.Boxdata();
        b.id = id;
        b.to_X = rd.ways[0].x;
        b.to_Y = rd.ways[0].y;
        b.ATTR_speed = GetMonsterSpeed();//+
        // One step per call to ways[0]; a step that finishes on a wall uses one climb. With cross
        // 3 and two boxes ahead, each landing on a box lowers the count, and once the route holds
        // no boxes the crossing ends and the count returns to 3.
        LorvaLor.GetInstence().MonsterMove(b, delegate ()
        {
            if (is_onwall)
            {
                curr_clamp_wall--;
            }

        });

    }

    if (crs_x <= 0)
    {
        curr_clamp_wall = max_clamp_wall_count;
        clamp_OK();
        return;

    }


}

public override void Stop()
{
    // IsStop halts the behaviour pipeline in Monster_100MS; the tile is re-registered where the
    // monster stands and any tween is stopped.
    IsStop = true;
    isgoing = false;
    LorvaLor.GetInstence().ResetMonsterPos(id, x, y);
    AnimSystem.StopAnim(this.gameObject, false);
}

public override void Die()
{
    Stop();
    base.Die();
}

public bool is_die = false;

public void SetInfo1(string str)
{

}
public void SetInfo2(string str)
{
}


public bool LonelyLock = false;//悠闲锁
public bool is_angry = false;
public void SetHeadInfo(string name, string info)
{
    LorvaLor.GetInstence().SetHeadInfo(id, name, info);
}

public void SetAnger(bool tf)
{

    if (tf)
    {
        // On: the anger effect with a duration of 9999; off: DelEff for this monster. is_angry
        // follows the argument.
        LorvaLor.GetInstence().PlayEff(id, "EFX_buff_fennu",
        9999, true, false);
    }
    else
    {
        LorvaLor.GetInstence().DelEff(id);
    }
    is_angry = tf;
}

void hc(object[] a)
{
    isgoing = false;
    GlobalEvent.DispatchEvent(LorvaLor.Event4Game.hitmove, id);
}

Game.Point neargp = null;

public void InitMonster(int ins_id)
{
    // Runs only once can_init is set; resets flags and reloads stats, ranges and timers from the
    // monster row for cfg_id and its skill row.
    if (!can_init) { return; }
    can_next_xianguang = true;

    is_coma = false;

    chongfeng_lock = false;
    is_angry = false;
    is_die = false;
    LonelyLock = false;
    hit_box_id = 0;
    is_be_hit = false;
    IsStop = false;
    monster_sd = PlayerModel.GetInstence().MonsterData().GetLineFromKey(cfg_id);

    skill_id = monster_sd.GetString("skill");
    angry_power = 0;
    angry_range_cd = 0;
    angerzone = monster_sd.GetFloat("angerzone");
    angerzonecd = monster_sd.GetFloat("angerzonecd");
    angry_power_max = monster_sd.GetInt("anger");
    skill_sd = PlayerModel.GetInstence().SkillData().GetLineFromKey(skill_id);
    skill_cd = monster_sd.GetFloat("skillcd");
    ATTR_hp = monster_sd.GetInt("hp");

    string[] tmp1 = skill_sd.GetStringArray("area");

    string[] tmp4 = monster_sd.GetStringArray("skilltrigger ");
    this.ins_id = ins_id;
    last_run_time = Game.GetInstence().GetTime();
    // The result is in seconds: 450 becomes 0.45.
    rest_time = RandomService.GetRand(300, 900) / 1000.0f;





    angry_rage = monster_sd.GetInt("rate");
    angry_rem_time = monster_sd.GetInt("angertime");
    angry_rem_time_max = monster_sd.GetInt("angertime");
    // The climb meter starts full, and SkillCDComp makes the first skill wait skill_cd.
    clamp_wall_power = monster_sd.GetInt("crosstime");
    clamp_wall_power_max = monster_sd.GetInt("crosstime");
    max_clamp_wall_count = monster_sd.GetInt("cross");
    curr_clamp_wall = max_clamp_wall_count;
    SkillCDComp();

    // Vec2ToPratrolIndex gives the group in x and the point index in y.
    Vector2Int pp = Game.GetInstence().Vec2ToPratrolIndex(new Vector2Int(x, y));
    now_patrol = pp.y;
    now_patrol_group = pp.x;

    LorvaLor.GetInstence().SetLive(id, ATTR_hp);
    MonsterStatus = "xianguang";
    ATTR_speed = monster_sd.GetFloat("speed");
    ALL_BUFF_END_TIME = new Dictionary<int, float>();
    ALL_BUFF = new List<int>();
    BUFF_speed = 1;
    // Status order: xianguang, then birth_find_road when a box is active on the spawn tile, and
    // xunluo for patrol monsters overrides both.
    if (Game.GetInstence().CheckBoxActive(new Vector2Int(x, y)))
    {
        BirthTargetSet = false;
        MonsterStatus = "birth_find_road";
    }

    if (monster_sd.GetString("behavior") == "Behavior_patrol_monster")
    {
        MonsterStatus = "xunluo";
    }




    // Each "x,y" entry becomes one offset appended to the range lists.
    for (int i = 0; i < tmp4.Length; i++)
    {
        string[] ss = tmp4[i].Split(',');
        skill_trigger_range.Add(new Vector2Int(int.Parse(ss[0]), int.Parse(ss[1])));
    }
    for (int i = 0; i < tmp1.Length; i++)
    {
        string[] ss = tmp1[i].Split(',');
        skill_range.Add(new Vector2Int(int.Parse(ss[0]), int.Parse(ss[1])));
    }

    // ChangeEmote and hideEmote reach the emote object through hi.
    hi = LorvaLor.GetInstence().GetHeadInfo(id);

}

HeadInfo hi = null;
}
