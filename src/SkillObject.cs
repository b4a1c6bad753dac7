/*
 * Runs a placed skill on the grid over a time window. InitSkillObject loads the skill row,
 * schedules vibration and sound, computes the effect time and damage window from Game's clock, and
 * parses the area cells. Each call to SkillObject_100MS then shows the effect once, applies
 * SkillTri inside the window, and removes the object once the window has passed. hit_list records
 * every id already struck, so each target is hit at most once per cast even though SkillTri runs
 * repeatedly.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillObject : SceneObject
{
    public bool trigger_die;
    public bool is_init;
    public float effect_tri_time;
    public bool effect_is_show;
    public float dam_tri_time;
    public float dam_tri_time_over;
    public bool is_tri_skill;
    public SingleData skill_sd = new SingleData();
    public List<Vector2Int> skill_range = new List<Vector2Int>();
    public List<int> hit_list = new List<int>();
    List<int> all_obj_skill_range_check = new List<int>();

    public void SkillObject_100MS()
    {
        if(is_init&& is_tri_skill)
        {
            if (!effect_is_show && Game.GetInstence().GetTime() > effect_tri_time)
            {
                effect_is_show = true;
                LorvaLor.GetInstence().PlaySkill(id, skill_sd.GetInt("ID"));
            }
            // Checked before the damage branch, so a tick after dam_tri_time_over only removes the
            // skill and never applies damage.
            if(Game.GetInstence().GetTime() > dam_tri_time_over)
            {
                Game.GetInstence().RemoveSkillObj(id);
                LorvaLor.GetInstence().MonsterDie(id);
            }
            else if(Game.GetInstence().GetTime() <= dam_tri_time_over && Game.GetInstence().GetTime() >= dam_tri_time)
            {
                SkillTri();
            }
        }
    }

    void SkillTri()
    {
        // Target 2 affects only the first player found. Each branch relies on the 0 entry that
        // skill_range_check returns when nothing is in range.
        if (skill_sd.GetInt("target") == 2)
        {
            int b = skill_range_check(LorvaLor.Layer.player)[0];
            if (b != 0)
            {
                // item is compared as a number here but passed on as a string.
                if (skill_sd.GetInt("item") > 0)
                {
                    Game.GetInstence().UseItem(b, skill_sd.GetString("item"));
                }
                if (skill_sd.GetInt("damage") > 0)
                {
                    Game.GetInstence().player_be_hit(b);
                }
            }
        }
        else if (skill_sd.GetInt("target") == 1)
        {
            List<int> ret = skill_range_check(LorvaLor.Layer.monster);
            if (ret[0] != 0)
            {
                for (int i = 0; i < ret.Count; i++)
                {
                    if (skill_sd.GetInt("item") > 0)
                    {
                        Game.GetInstence().UseItem(ret[i], skill_sd.GetString("item"));        
                    }
                    if (skill_sd.GetInt("damage") > 0)
                    {
                        Game.GetInstence().MonsterBeHit(ret[i]);
                    }
                }
            }
        }
        else if (skill_sd.GetInt("target") == 3)
        {
            // Target 3 hits the player the same way as target 2 and, when damage is positive, also
            // destroys every box in range.
            int b = skill_range_check(LorvaLor.Layer.player)[0];
            if (b != 0)
            {
                if (skill_sd.GetInt("item") > 0)
                {
                    Game.GetInstence().UseItem(b, skill_sd.GetString("item"));
                }
                if (skill_sd.GetInt("damage") > 0)
                {
                    Game.GetInstence().player_be_hit(b);
                }
            }
            List<int> ret = skill_range_check(LorvaLor.Layer.box);
            if (ret[0] != 0)
            {
                for (int i = 0; i < ret.Count; i++)
                {
                    if (skill_sd.GetInt("damage") > 0)
                    {
                        Game.GetInstence().BoxDie(ret[i]);
                    }
                }
            }
        }
    }

    public void InitSkillObject(int skill_id)
    {
        // A fresh hit_list on each initialisation means a reused object can hit the same targets
        // again on its next cast.
        hit_list = new List<int>();
        skill_sd = PlayerModel.GetInstence().SkillData().GetLineFromKey(skill_id.ToString());
        if (skill_sd.GetInt("vibratetime") > 0)
        {
            Timer.DelayCallBack(skill_sd.GetFloat("vibratedelay"), (object[] c) =>
            {
                VibrateTool.Play(skill_sd.GetInt("vibratetime"));
            });
        }
        if (skill_sd.GetString("sound") != null)
        {
            if (skill_sd.GetFloat("sounddelay") > 0)
            {
                Timer.DelayCallBack(skill_sd.GetFloat("sounddelay"), (object[] c) =>
                {
                    AudioManager.PlaySound2D(skill_sd.GetString("sound"));
                });
            }
            else
            {
                AudioManager.PlaySound2D(skill_sd.GetString("sound"));
            }
        }
        // Example: at time 10 with FXdelay 0.2, damagedaly 0.5 and damagetime 1, the effect shows
        // after 10.2. Damage applies on ticks from 10.5 to 11.5, and the first tick after 11.5
        // removes the skill.
        effect_tri_time = Game.GetInstence().GetTime() + skill_sd.GetFloat("FXdelay");
        dam_tri_time = Game.GetInstence().GetTime() + skill_sd.GetFloat("damagedaly");
        dam_tri_time_over = dam_tri_time + skill_sd.GetFloat("damagetime");
        trigger_die = true;
        is_tri_skill = true;
        effect_is_show = false;
        // Each area entry is a comma-separated integer pair, and entries are appended to
        // skill_range without clearing it first.
        string[] ss = skill_sd.GetStringArray("area");

        for (int i = 0; i < ss.Length; i++)
        {
            string[] sss = ss[i].Split(',');
            skill_range.Add(new Vector2Int(int.Parse(sss[0]), int.Parse(sss[1])));
        }
        is_init = true;
        // A damage delay under 0.01 applies the first hit at once instead of waiting for a tick.
        if (skill_sd.GetFloat("damagedaly") < 0.01f)
        {
            SkillTri();
        }
    }

    List<int> skill_range_check(LorvaLor.Layer layer_type)
    {
        List<int> return_id = new List<int>();
        all_obj_skill_range_check = LorvaLor.GetInstence().GetAllObjectID();
        // The area cells are passed to Game.GetSkillRange together with this object's cell and
        // facing.
        List<Vector2Int> skill_range_rotate = Game.GetInstence().GetSkillRange(skill_range, new Vector2Int(x, y), transform.forward);
        for (int i = 0; i < all_obj_skill_range_check.Count; i++)
        {
            SceneObject temp_obj = LorvaLor.GetInstence().GetObjectID(all_obj_skill_range_check[i]);
            if (layer_type == LorvaLor.Layer.monster && Game.GetInstence().Monsters.ContainsKey(all_obj_skill_range_check[i]))
            {
                Monster monster = Game.GetInstence().Monsters[all_obj_skill_range_check[i]].script;
                // Patrol monsters and monsters with a nonzero hit_box_id are never returned.
                if (monster.monster_sd.GetString("behavior") == "Behavior_patrol_monster") continue;
                if (monster.hit_box_id != 0) continue;
            }
            if (temp_obj.type == layer_type)
            {
                // A first area entry with x equal to 1000 skips the cell test, so every object on
                // the layer that is not yet in hit_list is returned.
                if (skill_range[0].x == 1000)
                {
                    if (!hit_list.Contains(all_obj_skill_range_check[i]))
                    {
                        hit_list.Add(all_obj_skill_range_check[i]);
                        return_id.Add(all_obj_skill_range_check[i]);
                    }
                }
                else
                {
                    for (int j = 0; j < skill_range_rotate.Count; j++)
                    {
                        if (skill_range_rotate[j].x == temp_obj.x)
                        {
                            if (skill_range_rotate[j].y == temp_obj.y)
                            {
                                // The return_id check stops overlapping cells from adding the same
                                // object twice within one call.
                                if (!return_id.Contains(all_obj_skill_range_check[i]) && !hit_list.Contains(all_obj_skill_range_check[i]))    //根据坐标检测限制每个技能只能命中一次
                                {
                                    hit_list.Add(all_obj_skill_range_check[i]);
                                    return_id.Add(all_obj_skill_range_check[i]);
                                }
                            }
                        }
                    }
                }
            }
        }

        // 0 marks an empty result, so callers can read index 0 without a count check; object ids
        // are therefore expected to be nonzero.
        if (return_id.Count == 0)
        {
            return_id.Add(0);
        }
        return return_id;
    }
    public override void Die()
    {
        base.Die();
    }
}
