/*
 * Holds the player's saved state behind one shared instance: sound and vibration toggles, hero
 * attributes and timed buffs, per-role growth levels, stamina regeneration, daily sign-in, stage
 * progress, inventory and shop purchases. InitPlayerModel sets it up: it loads growth levels and
 * saved records, builds the hero through InitHero and ReadSeting, and ends with InitData, which
 * settles stamina earned while away and starts a repeating timer. Saved values live in
 * RecordManager tables ("PlayerInfo", "CustonInfo", "stage_star", "player_item"), and
 * configuration comes from DataManager tables through the accessor methods near the end. Items,
 * stamina and currencies share one path, because GetItem and SetItem key everything by item id
 * string and send the MoneyType.Energy id to stamina. Changes are announced through GlobalEvent,
 * and in-game effects are pushed to LorvaLor.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PlayerModel
{
    /// <summary>
    /// Created once when the type initializes; GetInstence hands out this same object to every
    /// caller, so all instance state below is shared.
    /// </summary>
    private static readonly PlayerModel _inst = new PlayerModel();

    public static PlayerModel GetInstence()
    {
        return _inst;
    }


    /// <summary>
    /// Cached copy of the saved music flag, using the same 1/0 convention as Vibrate; it is
    /// refreshed from the record whenever GetMusic runs.
    /// </summary>
    public static int Music = 1;
    //1->on 0->off
    public static int Vibrate = 1;

    public static bool GetMusic()
    {
        // Re-reads the saved value on every call (default 1 when nothing is stored), so the static
        // field follows the record rather than the other way round.
        Music = RecordManager.GetIntRecord("PlayerInfo", "Music", 1);
        return Music == 1 ? true : false;
    }

    public static bool GetVibrate()
    {
        Vibrate = RecordManager.GetIntRecord("PlayerInfo", "Vibrate", 1);
        return Vibrate == 1 ? true : false;
    }

    public static void SetMusic(bool ison)
    {
        // The flag is stored as an int record, so the bool is mapped to 1 or 0 before saving.
        Music = ison ? 1 : 0;
        RecordManager.SaveRecord("PlayerInfo", "Music", Music);

        // Sound effects and music are driven together: on sets both volumes to 0.9, off sets both
        // to 0, so there is no separate music-only mute here.
        if (ison)
        {
            AudioManager.s_SoundVolume = 0.9f;
            AudioManager.s_MusicVolume = 0.9f;
        }
        else
        {
            AudioManager.s_SoundVolume = 0f;
            AudioManager.s_MusicVolume = 0f;

        }
    }

    public static void SetVibrate(bool ison)
    {
        // Saved the same way as music; the VibrateTool flag is then set to match, so the setting
        // takes effect without reading the record again.
        Vibrate = ison ? 1 : 0;
        RecordManager.SaveRecord("PlayerInfo", "Vibrate", Vibrate);

        if (ison)
        {
            VibrateTool.isonvibrate = true;
        }
        else
        {
            VibrateTool.isonvibrate = false;
        }
    }


    public Hero hero;
    /// <summary>
    /// Remembers whether a sight buff was last applied, so CompPlayerBuff resets the view with
    /// Perspective(1001) only once when the last sight buff ends, not on every recompute.
    /// </summary>
    bool is_BUFF_sight = false;

    private DataTable _SceneObjectData;
    private DataTable _MonsterData;
    private DataTable _RoleData;
    private DataTable _SkillData;
    private DataTable _TipsData;
    private DataTable _TrapData;
    private DataTable _ItemData;
    private DataTable _KillScoreData;
    private DataTable _DropData;
    private DataTable _StyleData;
    private DataTable _RoadChoose;
    private DataTable _SetData;
    private DataTable _PiecesData;
    private DataTable _GrowUpData;
    private DataTable _ShopData;
    private DataTable _SignData;
    private DataTable _GuideData;

    /// <summary>
    /// Item counts handed in by SetWithLevelItem; GetWithLevelItems reads the positive entries and
    /// then replaces this with an empty dictionary.
    /// </summary>
    public Dictionary<string, int> useitem = new Dictionary<string, int>();

    /// <summary>
    /// Builds the hero from the role chosen under the saved "fight_id" and that role's growth
    /// levels. It needs InitPlayerModel to have filled the growth dictionaries first, because
    /// GetGrowUp_ATTR indexes them by cfgid and a missing key throws.
    /// </summary>
    public void InitHero()
    {
        if (hero == null)
            hero = new Hero();

        is_BUFF_sight = false;
        // LoadInfo returns 0 when nothing is saved, so a fresh save reads "0" here and falls back
        // to role "100", the role InitPlayerModel marks as unlocked.
        hero.cfgid = LoadInfo("fight_id").ToString();
        if (hero.cfgid == "0")
            hero.cfgid = "100";

        hero.player_sd = RoelData().GetLineFromKey(hero.cfgid);
        // Buff containers are recreated, so any buffs from an earlier run are dropped when the
        // hero is rebuilt.
        hero.ALL_BUFF = new List<int>();
        hero.ALL_BUFF_END_TIME = new Dictionary<int, float>();

        hero.GrowUp_life = (int)GetGrowUp_ATTR(PlayerGrowUp.BLOOD, hero.cfgid);
        hero.GrowUp_speed = GetGrowUp_ATTR(PlayerGrowUp.SPEED, hero.cfgid);
        hero.GrowUp_power = (int)GetGrowUp_ATTR(PlayerGrowUp.POWER, hero.cfgid);

        // Each attribute is the role's base value plus its growth bonus; for example base power 20
        // with a power growth bonus of 6 gives ATTR_power 26.
        hero.ATTR_power = hero.player_sd.GetInt("power") + hero.GrowUp_power;
        hero.ATTR_hp = hero.player_sd.GetInt("life") + hero.GrowUp_life;
        hero.ATTR_speed = hero.player_sd.GetFloat("speed") + hero.GrowUp_speed;

        // Buff values start neutral: speed is a multiplier, so its neutral value is 1, while the
        // other buffs are additive or flags and start at 0.
        hero.BUFF_speed = 1;
        hero.BUFF_operation_reverse = 0;
        hero.BUFF_power = 0;
        hero.BUFF_sight = 0;
        hero.BUFF_Invincible = 0;
    }

    /// <summary>
    /// Returns true as soon as one unlocked role has a growth track whose next level can be paid
    /// for; roles are unlocked when "unlock_" plus their id is saved as non-zero in CustonInfo.
    /// </summary>
    public bool try_attrup()
    {
        // Snapshot of the role ids taken on each call, so the loop does not enumerate the table's
        // key collection directly.
        d_hls = new List<string>(RoelData().Keys);

        for (int i = 0; i < d_hls.Count; i++)
        {
            if (LoadInfo("unlock_" + d_hls[i]) != 0)
            {
                if (do_try_attrup(d_hls[i]))
                    return true;
            }
        }
        return false;
    }

    List<string> d_hls = new List<string>();

    /// <summary>
    /// Checks the six growth tracks of one role against the GrowUpData row for the next level
    /// (current level + 1). For example, with blood level 2 it reads the "blood" column of row "3";
    /// if that is 50 and the player holds 60 of item "3596", the role has an affordable upgrade.
    /// All six tracks are checked even after one passes, and the result is true if any passed.
    /// </summary>
    bool do_try_attrup(string p_id)
    {
        bool hasnew = false;
        DataTable dt = GrowUpData();
        // The next-level row must exist in GrowUpData; at the last level there is no row for level
        // + 1, and the result depends on what GetLineFromKey returns for a missing key.
        int n = dt.GetLineFromKey((PlayerGrowUp_blood[p_id] + 1).ToString()).GetInt("blood");
        int h = GetItem("3596");
        if (h >= n)
        {
            hasnew = true;
        }

        n = dt.GetLineFromKey((PlayerGrowUp_power[p_id] + 1).ToString()).GetInt("power");
        h = GetItem("3596");
        if (h >= n)
        {
            hasnew = true;
        }

        n = dt.GetLineFromKey((PlayerGrowUp_speed[p_id] + 1).ToString()).GetInt("speed");
        h = GetItem("3596");
        if (h >= n)
        {
            hasnew = true;
        }

        n = dt.GetLineFromKey((PlayerGrowUp_gain_score[p_id] + 1).ToString()).GetInt("gain");
        h = GetItem("3596");
        if (h >= n)
        {
            hasnew = true;
        }

        n = dt.GetLineFromKey((PlayerGrowUp_gain_gold[p_id] + 1).ToString()).GetInt("gaincoin");
        h = GetItem("3596");
        if (h >= n)
        {
            hasnew = true;
        }

        n = dt.GetLineFromKey((PlayerGrowUp_skill_cd[p_id] + 1).ToString()).GetInt("cd");
        h = GetItem("3596");
        if (h >= n)
        {
            hasnew = true;
        }

        return hasnew;
    }

    public int GetSignDay()
    {
        return hero.last_signday;
    }

    /// <summary>
    /// Compares today's date, formatted with the short "d" pattern of the current culture, to the
    /// date saved at the last sign-in; any difference, including the "0" default on a fresh save,
    /// allows a new sign-in.
    /// </summary>
    public bool GetCanSign()
    {
        return hero.last_signday_string != System.DateTime.Now.ToString("d");
    }


    /// <summary>
    /// Records today as signed, advances the sign-in counter, pays that day's reward from the
    /// SignData row keyed by the new counter, then saves and announces the change.
    /// </summary>
    public void SetSign()
    {
        hero.last_signday_string = System.DateTime.Now.ToString("d");
        RecordManager.SaveRecord("PlayerInfo", "last_signday_string", hero.last_signday_string);

        hero.last_signday++;
        //发奖励
        DataTable sdt = DataManager.GetData("SignData");
        SingleData ssd = sdt.GetLineFromKey(this.hero.last_signday.ToString());
        // The reward is paid through SetItem, so a reward of the Energy id becomes stamina and any
        // other id goes to the inventory.
        SetItem(ssd.GetInt("item_id").ToString(), ssd.GetInt("item_num"));

        // The wrap happens after the reward is paid, so row "28" is still used; the next sign-in
        // after that reads row "1" again.
        if (hero.last_signday == 28)
        {
            hero.last_signday = 0;
        }

        RecordManager.SaveRecord("PlayerInfo", "last_signday", hero.last_signday);

        GlobalEvent.DispatchEvent(ModelEvents.Sign);
    }

    /// <summary>
    /// Adds to the hero's hp and pushes the new total to LorvaLor's player entity, so the value
    /// shown in play follows the model; a negative addhp lowers hp the same way.
    /// </summary>
    public void HeroAddHp(int addhp)
    {
        hero.ATTR_hp += addhp;

        LorvaLor.GetInstence().SetLive(LorvaLor.GetInstence().GetPlayer().id, hero.ATTR_hp);
    }
    //////GrowUp///
    public enum PlayerGrowUp
    {
        BLOOD,
        SPEED,
        POWER,
        GAIN_SCORE,
        GAIN_GOLD,
        SKILL_CD,
    }

    /// <summary>
    /// Current growth level per role id for each track, filled by InitPlayerModel from CustonInfo
    /// keys of the form "PlayerGrowUp_blood" plus the role id; the indexers below throw
    /// KeyNotFoundException for ids that were never loaded.
    /// </summary>
    public Dictionary<string, int> PlayerGrowUp_blood = new Dictionary<string, int>();
    public Dictionary<string, int> PlayerGrowUp_speed = new Dictionary<string, int>();
    public Dictionary<string, int> PlayerGrowUp_power = new Dictionary<string, int>();
    public Dictionary<string, int> PlayerGrowUp_gain_score = new Dictionary<string, int>();
    public Dictionary<string, int> PlayerGrowUp_gain_gold = new Dictionary<string, int>();
    public Dictionary<string, int> PlayerGrowUp_skill_cd = new Dictionary<string, int>();

    /// <summary>
    /// Per-level growth rates read from SetData by ReadSeting; until that runs they are 0, so every
    /// growth bonus computes as 0.
    /// </summary>
    float set_growup_life;
    float set_growup_speed;
    float set_growup_power;
    float set_growup_gain_money;
    float set_growup_gain_score;
    float set_growup_skillcd;

    /// <summary>
    /// Returns the stored level for one track and role; an enum value not matched by any branch
    /// returns 0.
    /// </summary>
    public int GetGrowUp_LV(PlayerGrowUp attr_type, string cfg_id)
    {
        if (attr_type == PlayerGrowUp.BLOOD)
        {
            return PlayerGrowUp_blood[cfg_id];
        }
        else if (attr_type == PlayerGrowUp.POWER)
        {
            return PlayerGrowUp_power[cfg_id];
        }
        else if (attr_type == PlayerGrowUp.SPEED)
        {
            return PlayerGrowUp_speed[cfg_id];
        }
        else if (attr_type == PlayerGrowUp.GAIN_SCORE)
        {
            return PlayerGrowUp_gain_score[cfg_id];
        }
        else if (attr_type == PlayerGrowUp.GAIN_GOLD)
        {
            return PlayerGrowUp_gain_gold[cfg_id];
        }
        else if (attr_type == PlayerGrowUp.SKILL_CD)
        {
            return PlayerGrowUp_skill_cd[cfg_id];
        }
        return 0;
    }

    /// <summary>
    /// Turns a level into a bonus as rate times level. The two gain tracks first round the rate to
    /// hundredths: a rate of 0.053 becomes RoundToInt(5.3) = 5, times level 3 gives 15, returned as
    /// 0.15.
    /// </summary>
    public float GetGrowUp_ATTR(PlayerGrowUp attr_type, string cfg_id)
    {
        if (attr_type == PlayerGrowUp.BLOOD)
        {
            return set_growup_life * GetGrowUp_LV(attr_type, cfg_id);
        }
        else if (attr_type == PlayerGrowUp.POWER)
        {
            return set_growup_power * GetGrowUp_LV(attr_type, cfg_id);
        }
        else if (attr_type == PlayerGrowUp.SPEED)
        {
            return set_growup_speed * GetGrowUp_LV(attr_type, cfg_id);
        }
        else if (attr_type == PlayerGrowUp.GAIN_SCORE)
        {
            int n = Mathf.RoundToInt(set_growup_gain_score * 100) * GetGrowUp_LV(attr_type, cfg_id);
            float g = n / 100.0f;
            return g;
        }
        else if (attr_type == PlayerGrowUp.GAIN_GOLD)
        {
            int n = Mathf.RoundToInt(set_growup_gain_money * 100) * GetGrowUp_LV(attr_type, cfg_id);
            float g = n / 100.0f;
            return g;
        }
        else if (attr_type == PlayerGrowUp.SKILL_CD)
        {
            return set_growup_skillcd * GetGrowUp_LV(attr_type, cfg_id);
        }
        return 0;
    }


    /// <summary>
    /// Same formulas as GetGrowUp_ATTR but for level + 1, so the next upgrade's value can be shown
    /// before it is bought.
    /// </summary>
    public float GetGrowUp_ATTR_NEXT(PlayerGrowUp attr_type, string cfg_id)
    {
        if (attr_type == PlayerGrowUp.BLOOD)
        {
            return set_growup_life * (PlayerGrowUp_blood[cfg_id] + 1);
        }
        else if (attr_type == PlayerGrowUp.POWER)
        {
            return set_growup_power * (PlayerGrowUp_power[cfg_id] + 1);
        }
        else if (attr_type == PlayerGrowUp.SPEED)
        {
            return set_growup_speed * (PlayerGrowUp_speed[cfg_id] + 1);
        }
        else if (attr_type == PlayerGrowUp.GAIN_SCORE)
        {
            int n = Mathf.RoundToInt(set_growup_gain_score * 100) * (PlayerGrowUp_gain_score[cfg_id] + 1);
            float g = n / 100.0f;
            return g;
        }
        else if (attr_type == PlayerGrowUp.GAIN_GOLD)
        {
            int n = Mathf.RoundToInt(set_growup_gain_money * 100) * (PlayerGrowUp_gain_gold[cfg_id] + 1);
            float g = n / 100.0f;
            return g;
        }
        else if (attr_type == PlayerGrowUp.SKILL_CD)
        {
            return set_growup_skillcd * (PlayerGrowUp_skill_cd[cfg_id] + 1);
        }
        return 0;
    }

    /// <summary>
    /// Raises one track by one level and saves it to CustonInfo under the same key InitPlayerModel
    /// loads, so the level survives restarts. Nothing here checks or spends a cost; the caller is
    /// responsible for payment.
    /// </summary>
    public void PlayerGrowUpLV(PlayerGrowUp attr_type, string cfg_id)
    {
        if (attr_type == PlayerGrowUp.BLOOD)
        {
            PlayerGrowUp_blood[cfg_id] += 1;
            SaveInfo("PlayerGrowUp_blood" + cfg_id, PlayerGrowUp_blood[cfg_id]);
        }
        else if (attr_type == PlayerGrowUp.POWER)
        {
            PlayerGrowUp_power[cfg_id] += 1;
            SaveInfo("PlayerGrowUp_power" + cfg_id, PlayerGrowUp_power[cfg_id]);
        }
        else if (attr_type == PlayerGrowUp.SPEED)
        {
            PlayerGrowUp_speed[cfg_id] += 1;
            SaveInfo("PlayerGrowUp_speed" + cfg_id, PlayerGrowUp_speed[cfg_id]);
        }
        else if (attr_type == PlayerGrowUp.GAIN_SCORE)
        {
            PlayerGrowUp_gain_score[cfg_id] += 1;
            SaveInfo("PlayerGrowUp_gain_score" + cfg_id, PlayerGrowUp_gain_score[cfg_id]);
        }
        else if (attr_type == PlayerGrowUp.GAIN_GOLD)
        {
            PlayerGrowUp_gain_gold[cfg_id] += 1;
            SaveInfo("PlayerGrowUp_gain_gold" + cfg_id, PlayerGrowUp_gain_gold[cfg_id]);
        }
        else if (attr_type == PlayerGrowUp.SKILL_CD)
        {
            PlayerGrowUp_skill_cd[cfg_id] += 1;
            SaveInfo("PlayerGrowUp_skill_cd" + cfg_id, PlayerGrowUp_skill_cd[cfg_id]);
        }

        // Announced for every call, even when attr_type matches no branch, and the track is passed
        // as the event argument.
        GlobalEvent.DispatchEvent(LorvaLor.Event4Game.PlayerGrowUp, attr_type);

    }

    private List<int> copy_buff_list = new List<int>();

    /// <summary>
    /// Starts or refreshes a timed buff from the item's ItemData row, applies its instant hp and
    /// score parts, then recomputes the hero's combined buff values.
    /// </summary>
    public void HeroAddBuff(int Item_id)
    {
        SingleData sd = ItemData().GetLineFromKey(Item_id.ToString());
        // End time is measured on Game's clock: picking up an item with effecttime 5 at game time
        // 12 gives an end time of 17.
        float end_time = Game.GetInstence().GetTime() + sd.GetFloat("effecttime");

        // Item 3512 is handled specially: it calls MonsterHit on the hero and takes its duration
        // from the role's "invincible" column instead of the item's effecttime.
        if (Item_id == 3512)
        {
            LorvaLor.GetInstence().MonsterHit(hero.id);
            hero.player_sd = RoelData().GetLineFromKey(hero.cfgid);
            end_time = Game.GetInstence().GetTime() + hero.player_sd.GetFloat("invincible");
        }

        // A buff already active is not added to the list again; only its end time is replaced, so
        // a second pickup restarts the timer rather than stacking.
        if (!hero.ALL_BUFF_END_TIME.ContainsKey(Item_id))
        {
            hero.ALL_BUFF.Add(Item_id);
            hero.ALL_BUFF_END_TIME.Add(Item_id, end_time);
        }
        else
        {
            hero.ALL_BUFF_END_TIME[Item_id] = end_time;
        }

        if (sd.GetInt("hp") > 0)
        {
            HeroAddHp(sd.GetInt("hp"));
        }

        // Score items add to the stage score and show the amount as a popup over the hero, using
        // the column's string form as the text.
        if (sd.GetInt("score") > 0)
        {
            Game.GetInstence().StageAddScore(sd.GetInt("score"));
            LorvaLor.GetInstence().PopBlood(hero.id, sd.GetString("score"), "#FF800000");
        }
        CompPlayerBuff();
    }

    /// <summary>
    /// Removes every buff whose end time has passed and recomputes the totals only when something
    /// actually expired.
    /// </summary>
    public void PlayerBuffTimeDec()
    {
        bool ischange = false;
        copy_buff_list = new List<int>();

        // Works over a copy because removing entries from ALL_BUFF while indexing through it would
        // shift later entries and skip some.
        for (int i = 0; i < hero.ALL_BUFF.Count; i++)
        {
            copy_buff_list.Add(hero.ALL_BUFF[i]);
        }
        for (int i = 0; i < copy_buff_list.Count; i++)
        {
            // Strictly greater than, so a buff ending at 17 is still active when the clock reads
            // exactly 17.
            if (Game.GetInstence().GetTime() > hero.ALL_BUFF_END_TIME[copy_buff_list[i]])
            {
                hero.ALL_BUFF.Remove(copy_buff_list[i]);
                hero.ALL_BUFF_END_TIME.Remove(copy_buff_list[i]);
                ischange = true;
            }
        }
        if (ischange)
            CompPlayerBuff();
    }

    /// <summary>
    /// Rebuilds every buff total from scratch out of the active buff list, then pushes sight,
    /// invincibility and speed to LorvaLor. Nothing is changed once Game reports the game has
    /// ended.
    /// </summary>
    private void CompPlayerBuff()
    {
        if (Game.GetInstence().GameEnd)
            return;
        string info_del = string.Empty;
        hero.BUFF_speed = 1;
        hero.BUFF_operation_reverse = 0;
        hero.BUFF_power = 0;
        hero.BUFF_sight = 0;
        hero.BUFF_Invincible = 0;
        for (int i = 0; i < hero.ALL_BUFF.Count; i++)
        {
            info_del += hero.ALL_BUFF[i].ToString();
            info_del += " ";
            SingleData sd = ItemData().GetLineFromKey(hero.ALL_BUFF[i].ToString());
            // Each item contributes through only the first positive column in this order: power,
            // speed, sightarea, operation, invincible. Power, speed and operation overwrite, so
            // the last matching buff in the list wins, while sight and invincible add up.
            if (sd.GetInt("power") > 0)
            {
                hero.BUFF_power = sd.GetInt("power");
            }
            else if (sd.GetFloat("speed") > 0)
            {
                // Speed is stored scaled by 10000, so a value of 15000 gives a multiplier of 1.5.
                hero.BUFF_speed = sd.GetFloat("speed") / 10000f;
            }
            else if (sd.GetInt("sightarea") > 0)
            {
                hero.BUFF_sight += sd.GetInt("sightarea");
            }
            else if (sd.GetInt("operation") > 0)
            {
                hero.BUFF_operation_reverse = sd.GetInt("operation");
            }
            else if (sd.GetInt("invincible") > 0)
            {
                hero.BUFF_Invincible += sd.GetInt("invincible");
            }
        }

        // Active sight buffs are applied as their summed area; when none remain but one was
        // applied before, Perspective(1001) is sent once.
        if (hero.BUFF_sight > 0)
        {
            is_BUFF_sight = true;
            LorvaLor.GetInstence().Perspective(hero.BUFF_sight);
        }
        else if (is_BUFF_sight)
        {
            is_BUFF_sight = false;
            LorvaLor.GetInstence().Perspective(1001);
        }
        if (hero.BUFF_Invincible > 0)
        {
            // Several invincibility buffs are clamped to a flag of 1, and while it is set the
            // monster trigger colliders are turned off.
            hero.BUFF_Invincible = 1;
            LorvaLor.GetInstence().MonsterTriggerCollider(false);
        }
        else
        {
            LorvaLor.GetInstence().MonsterTriggerCollider(true);
        }
        // Final speed is the attribute speed times the buff multiplier, for example 4 × 1.5 = 6;
        // with no speed buff the multiplier is 1.
        LorvaLor.GetInstence().ChangePlayerSpeed(hero.ATTR_speed * hero.BUFF_speed);

    }

    ////////////////
    public void ReadSeting()
    {
        // Reads fixed settings from SetData: the per-level growth rates (from "valFloat") and the
        // stamina cap and regeneration interval (from "val"). It writes to hero, so InitHero must
        // have created it first.
        DataTable dt = DataManager.GetData("SetData");
        SingleData ssmax = dt.GetLineFromKey("maxhealthpower");
        SingleData ssrev = dt.GetLineFromKey("healthpower_rev_time");

        SingleData ssgll = dt.GetLineFromKey("GrowUp_life");
        SingleData ssgsp = dt.GetLineFromKey("GrowUp_speed");
        SingleData ssgpr = dt.GetLineFromKey("GrowUp_power");
        SingleData ssgmm = dt.GetLineFromKey("GrowUp_gain_money");
        SingleData ssgsc = dt.GetLineFromKey("GrowUp_gain_score");
        SingleData ssgcd = dt.GetLineFromKey("GrowUp_skillcd");
        set_growup_life = ssgll.GetFloat("valFloat");
        set_growup_speed = ssgsp.GetFloat("valFloat");
        set_growup_power = ssgpr.GetFloat("valFloat");
        set_growup_gain_money = ssgmm.GetFloat("valFloat");
        set_growup_gain_score = ssgsc.GetFloat("valFloat");
        set_growup_skillcd = ssgcd.GetFloat("valFloat");


        hero.maxhealthpower = ssmax.GetInt("val");
        hero.healthpower_rev_time = ssrev.GetInt("val");
    }
    public string GetPlayerSkillID()
    {
        return hero.player_sd.GetString("skill");
    }

    /// <summary>
    /// Base cooldown minus the skill-cd growth bonus, for example 10 − (0.5 × 4 levels) = 8;
    /// nothing here stops the result from going below zero.
    /// </summary>
    public float GetPlayerSkillCD()
    {
        return hero.player_sd.GetFloat("skillcd") - GetInstence().GetGrowUp_ATTR(PlayerGrowUp.SKILL_CD, hero.cfgid);
    }

    /// <summary>
    /// Settles stamina earned while the game was closed, using heal_rev_time, the GetTimeStap
    /// second at which the current regeneration interval began, where -1 means regeneration is
    /// idle.
    /// </summary>
    void InitPower()
    {
        if (hero.healthpower >= hero.maxhealthpower)
        {
            //已经满体力
            hero.heal_rev_time = -1;
            RecordManager.SaveRecord("PlayerInfo", "HealthTime", hero.heal_rev_time);
        }
        if (hero.heal_rev_time != -1)//没满
        {
            int during_time = GetTimeStap() - hero.heal_rev_time;
            if (during_time > 0)
            {
                // Integer division: with an interval of 300 seconds and 700 seconds elapsed, 2
                // points are earned and 100 seconds carry over.
                int rev_health = Mathf.FloorToInt(during_time / hero.healthpower_rev_time);//应该恢复的体力　
                int after_rev_health = hero.healthpower + rev_health;//恢复时间后见到体力值
                if (after_rev_health >= hero.maxhealthpower)
                {
                    // Tops up only to the cap, then marks regeneration idle.
                    ChangeHealthPower(hero.maxhealthpower - hero.healthpower);
                    Set_heal_rev_time(-1);
                    //满了　存恢复时间
                }
                else
                {
                    //没满
                    ChangeHealthPower(rev_health);
                    // The anchor moves forward by whole intervals only (2 × 300 = 600 in the
                    // example), so the leftover 100 seconds still count toward the next point.
                    Set_heal_rev_time(hero.heal_rev_time + hero.healthpower_rev_time * rev_health);
                }
            }
            else
            {
                //同一时间进来
                if (hero.healthpower < hero.maxhealthpower)
                {
                    // With no time elapsed, the anchor is cleared and ChangeHealthPower(0) runs,
                    // which restarts it at the current second because stamina is below the cap and
                    // the anchor is now -1.
                    Set_heal_rev_time(-1);
                    ChangeHealthPower(0);
                }
            }
        }
    }
    /// <summary>
    /// Settles offline stamina first, then registers HealthTimer with the Timer under the name
    /// "health_limit_time" so regeneration continues while running.
    /// </summary>
    internal void InitData()
    {
        InitPower();
        Timer.AddTimer(1f, false, -1, "health_limit_time", HealthTimer, new object[0]);
    }

    /// <summary>
    /// Timer callback that keeps stamina regeneration moving: it starts the anchor when stamina
    /// falls below the cap, stops it at the cap, grants whole intervals that have passed, and
    /// otherwise updates heal_rem_time with the seconds left in the current interval.
    /// </summary>
    public void HealthTimer(object[] l_objs)
    {
        if (hero.healthpower < hero.maxhealthpower && hero.heal_rev_time == -1)
        {
            Set_heal_rev_time(GetTimeStap());

        }
        // heal_rem_time is set to -1 when stamina is full, alongside clearing the anchor.
        if (hero.healthpower >= hero.maxhealthpower)
        {
            Set_heal_rev_time(-1);
            hero.heal_rem_time = -1;
        }
        if (hero.heal_rev_time != -1)//没满
        {
            int during_time = GetTimeStap() - hero.heal_rev_time;
            // Same interval arithmetic as InitPower, so points earned on a tick and points earned
            // while away are counted the same way.
            int rev_health = Mathf.FloorToInt(during_time / hero.healthpower_rev_time);//应该恢复的体力
            if (rev_health > 0)
            {
                //已经给了体力　时间差恢复的体力
                int after_rev_health = hero.healthpower + rev_health;//恢复时间中的体力
                if (after_rev_health >= hero.maxhealthpower)
                {
                    ChangeHealthPower(hero.maxhealthpower - hero.healthpower);//要是到最大值 补给上
                    Set_heal_rev_time(-1);
                }
                else
                {
                    ChangeHealthPower(rev_health);
                    Set_heal_rev_time(hero.heal_rev_time + hero.healthpower_rev_time * rev_health);
                }
            }
            else
            {
                //同一时间内
                hero.heal_rem_time = hero.healthpower_rev_time - (GetTimeStap() - hero.heal_rev_time);//剩余时间
                // When the current interval has fully run out, the anchor is cleared and one point
                // is added; ChangeHealthPower then restarts the anchor if stamina is still below
                // the cap.
                if (hero.heal_rem_time <= 0)
                {
                    hero.heal_rem_time = 0;
                    Set_heal_rev_time(-1);//如果上次体力不满 回复体力
                    if (hero.healthpower < hero.maxhealthpower)
                    {
                        ChangeHealthPower(1);
                    }
                }
                else
                {
                    //还在恢复体力中　恢复中的剩余时间
                }
            }
        }
    }
    /// <summary>
    /// Guards InitPlayerModel so it runs only once; a second run would call Dictionary.Add with
    /// role ids already present and throw.
    /// </summary>
    bool is_init_playermodel = false;
    /// <summary>
    /// One-time load of all saved player data. The order matters: growth levels must be loaded
    /// before InitHero reads them, the hero must exist before ReadSeting and the record loads write
    /// to it, and InitData runs last so regeneration uses the loaded stamina and anchor.
    /// </summary>
    public void InitPlayerModel()
    {
        if (is_init_playermodel == true)
            return;
        is_init_playermodel = true;
        List<string> hls = new List<string>(RoelData().Keys);
        for (int i = 0; i < hls.Count; i++)
        {
            PlayerGrowUp_blood.Add(hls[i], LoadInfo("PlayerGrowUp_blood" + hls[i]));
            PlayerGrowUp_speed.Add(hls[i], LoadInfo("PlayerGrowUp_speed" + hls[i]));
            PlayerGrowUp_power.Add(hls[i], LoadInfo("PlayerGrowUp_power" + hls[i]));
            PlayerGrowUp_gain_score.Add(hls[i], LoadInfo("PlayerGrowUp_gain_score" + hls[i]));
            PlayerGrowUp_gain_gold.Add(hls[i], LoadInfo("PlayerGrowUp_gain_gold" + hls[i]));
            PlayerGrowUp_skill_cd.Add(hls[i], LoadInfo("PlayerGrowUp_skill_cd" + hls[i]));
        }

        this.InitHero();
        ReadSeting();

        // Re-fixes the reference point that GetTimeStap measures from, the same value the field
        // initializer uses.
        startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(2017, 6, 1));
        int allmap = LevelInfo.GetAllMapNum(LevelInfo.LevelInfoName.allNormalMapInfo.ToString());
        // Every normal stage starts at 0 stars, then saved records overwrite the ones that have
        // entries; record keys are stage numbers stored as strings.
        for (int i = 0; i < allmap; i++)
        {
            hero.stage_star[i] = 0;
        }
        RecordTable recodes = RecordManager.GetData("stage_star");
        foreach (string key in recodes.Keys)
        {
            hero.stage_star[int.Parse(key)] = recodes[key].GetInt();
        }


        RecordTable record2 = RecordManager.GetData("player_item");
        foreach (string key in record2.Keys)
        {
            hero.item[key] = record2[key].GetInt();
        }
        hero.clear_stage = (RecordManager.GetIntRecord("PlayerInfo", "ClearStage", 0));

        //ad_____
        hero.ADResetDay = RecordManager.GetStringRecord("PlayerInfo", "ADResetDay", "0");
        hero.ADDayTime = RecordManager.GetIntRecord("PlayerInfo", "ADDayTime", 0);
        hero.ADPlayCD = RecordManager.GetIntRecord("PlayerInfo", "ADPlayCD", 0);
        // Daily ad allowance: when the saved day differs from today's short-date string, the day
        // is replaced and the count resets to the "ad_day_max" setting.
        if (hero.ADResetDay != System.DateTime.Now.ToString("d"))
        {
            hero.ADResetDay = System.DateTime.Now.ToString("d");
            RecordManager.SaveRecord("PlayerInfo", "ADResetDay", hero.ADResetDay);

            hero.ADDayTime = SetData().GetLineFromKey("ad_day_max").GetInt("val");
            RecordManager.SaveRecord("PlayerInfo", "ADDayTime", hero.ADDayTime);

        }
        //ad________

        if (SetData().GetLineFromKey("test_unlimit_power").GetBool("valBool"))
        {
            hero.healthpower = 9999;
        }
        else
        {
            hero.healthpower = RecordManager.GetIntRecord("PlayerInfo", "HealthPower", hero.maxhealthpower);
        }
        // Re-saves the anchor it just read, defaulting to -1 when nothing is stored.
        Set_heal_rev_time(RecordManager.GetIntRecord("PlayerInfo", "HealthTime", -1));

        //sign^^^^^^^
        hero.last_signday = RecordManager.GetIntRecord("PlayerInfo", "last_signday", 0);
        hero.last_signday_string = RecordManager.GetStringRecord("PlayerInfo", "last_signday_string", "0");
        //sign^^^^^^^^
        SaveInfo("unlock_100", 1);
        this.InitData();
    }
    /// <summary>
    /// Adds to stamina (a negative health spends it) and saves the result. A change that would go
    /// below 0 is ignored entirely, but NotifiPower still runs.
    /// </summary>
    public void ChangeHealthPower(int health)
    {
        int val = hero.healthpower + health;//当前体力　以后体力
        if (val >= 0)
        {
            // Spending from a full bar starts the regeneration clock: with a cap of 30, spending 5
            // leaves 25 and sets the anchor to the current second. An already running anchor is
            // kept so the partial interval is not lost.
            if (val < hero.maxhealthpower && hero.heal_rev_time == -1)
            {
                Set_heal_rev_time(GetTimeStap());
            }
            hero.healthpower = val;
            RecordManager.SaveRecord("PlayerInfo", "HealthPower", hero.healthpower);
        }


        NotifiPower();
    }

    public void NotifiPower()
    {
        int tt = hero.healthpower_rev_time * (hero.maxhealthpower - hero.healthpower) * 1000;//满体力的时间差
        if (tt > 0)
        {

        }
    }

    DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(2017, 6, 1));
    /// <summary>
    /// Whole seconds elapsed since startTime; stamina anchors are stored in this unit, so anchors
    /// saved in one session can be compared in the next.
    /// </summary>
    public int GetTimeStap()
    {
        return (int)(DateTime.Now - startTime).TotalSeconds;
    }
    /// <summary>
    /// Every anchor change is saved immediately so offline regeneration in InitPlayerModel and
    /// InitPower can resume from it.
    /// </summary>
    private void Set_heal_rev_time(int val)
    {
        hero.heal_rev_time = val;
        RecordManager.SaveRecord("PlayerInfo", "HealthTime", hero.heal_rev_time);
    }

    //=====================================
    public int LoadInfo(string info_name)
    {
        return RecordManager.GetIntRecord("CustonInfo", info_name, 0);
    }
    public void SaveInfo(string info_name, int info_val)
    {
        RecordManager.SaveRecord("CustonInfo", info_name, info_val);
    }
    /// <summary>
    /// String form of the same table, defaulting to "0" when the key is absent.
    /// </summary>
    public string LoadInfoString(string info_name)
    {
        return RecordManager.GetStringRecord("CustonInfo", info_name, "0");
    }
    public void SaveInfoString(string info_name, string info_val)
    {
        RecordManager.SaveRecord("CustonInfo", info_name, info_val);
    }

    /// <summary>
    /// With the "test_all_stage_open" setting on, a fixed 68 is reported regardless of saved
    /// progress.
    /// </summary>
    public int GetClearStage()
    {
        if (SetData().GetLineFromKey("test_all_stage_open").GetBool("valBool"))
        {
            return 68;
        }
        return hero.clear_stage;
    }
    /// <summary>
    /// Progress only moves forward, and only to a stage below hero.max_normal_stage; lower, equal
    /// or out-of-range values are logged and ignored.
    /// </summary>
    public void SetClearStage(int lv)
    {
        Debug.Log("<color=red>========>SetClearStage</color> " + lv);
        if (lv > hero.clear_stage && lv < hero.max_normal_stage)
        {
            Debug.Log("=====>SetClearStage  YES");
            hero.clear_stage = lv;
            RecordManager.SaveRecord("PlayerInfo", "ClearStage", lv);
        }
        else
        {
            Debug.Log("=====>SetClearStage  No");
        }
    }

    /// <summary>
    /// Stars for one stage, or 0 for a stage with no entry.
    /// </summary>
    public int GetStart(int lv)
    {
        int start = 0;
        if (hero.stage_star.ContainsKey(lv))
        {
            start = hero.stage_star[lv];
        }
        return start;
    }

    /// <summary>
    /// Keeps the best result only. An unknown stage compares against -1, so even a first result of
    /// 0 stars is recorded.
    /// </summary>
    public void SetStageStar(int lv, int star)
    {
        int curstar = -1;
        Debug.Log("<color=red>========>SetStageStar</color> " + lv + " " + star);
        if (hero.stage_star.ContainsKey(lv))
        {
            curstar = hero.stage_star[lv];
        }

        if (star > curstar)
        {
            hero.stage_star[lv] = star;//记录本次游戏最高纪录
            RecordManager.SaveRecord("stage_star", lv.ToString(), star);
        }
    }

    /// <summary>
    /// 获取金币
    /// </summary>
    /// <returns></returns>
    public int GetGold()
    {
        // "3599" is the same id as MoneyType.Coin.
        return GetItem("3599");
    }
    /// <summary>
    /// 获取钻石
    /// </summary>
    /// <returns></returns>
    public int GetDiamond()
    {
        // "3597" is the same id as MoneyType.Diamond.
        return GetItem("3597");
    }
    /// <summary>
    /// Count of item "3596", the same item whose count do_try_attrup compares against growth costs.
    /// </summary>
    public int GetCookies()
    {
        return GetItem("3596");
    }
    /// <summary>
    /// 获取体力
    /// </summary>
    /// <returns></returns>
    public int GetHealthPower()
    {
        return hero.healthpower;
    }

    /// <summary>
    /// True when the held amount is at least val, so an exact balance passes.
    /// </summary>
    public bool CheckItem(string item_id, int val)
    {
        return GetItem(item_id) >= val;
    }

    /// <summary>
    /// Completes a purchase without asking: it pays the floored cost from the "pay" item and grants
    /// the row's item. If the holdings are short, only what is held is taken, so a cost of 12.7
    /// floors to 12, and with 10 held, 10 is paid and the item is still granted.
    /// </summary>
    public void ShopBuyItemComp(string shop_id)
    {
        Debug.LogFormat("==ShopBuyItemComp {0}",shop_id);
        SingleData ssd = ShopData().GetLineFromKey(shop_id);
        int payval = GetItem(ssd.GetString("pay"));
        int costval = Mathf.FloorToInt(ssd.GetFloat("cost"));
        //****扣多扣少判断
        if (costval > payval)
        {
            costval = payval;
        }
        SetItem(ssd.GetString("pay"), -costval);
        SetItem(ssd.GetString("item_id"), ssd.GetInt("item_num"));
    }

    /// <summary>
    /// Single read path for all holdings. The "test_unlimit_item" setting makes every id report
    /// 9999, the Energy id (MoneyType.Energy as a string, "3598") reports stamina, and unknown ids
    /// report 0.
    /// </summary>
    public int GetItem(string item_id)
    {
        if (SetData().GetLineFromKey("test_unlimit_item").GetBool("valBool"))
        {
            return 9999;
        }
        if (item_id == ((int)MoneyType.Energy).ToString())
        {
            return this.hero.healthpower;
        }
        if (this.hero.item.ContainsKey(item_id))
        {
            return this.hero.item[item_id];
        }
        return 0;
    }

    /// <summary>
    /// Returns a new list, so changes to the inventory afterwards do not alter the returned ids.
    /// </summary>
    public List<string> GetAllItemId()
    {
        return new List<string>(this.hero.item.Keys);
    }

    /// <summary>
    /// Adds num (negative to spend) to one holding. Energy goes through ChangeHealthPower. For
    /// other ids a result below 0 is refused and leaves the count unchanged, so holding 5 and
    /// adding -8 does nothing. Accepted changes are saved under "player_item" right away.
    /// </summary>
    public void SetItem(string item_id, int num)
    {
        if (item_id == ((int)MoneyType.Energy).ToString())
        {

            this.ChangeHealthPower(num);

        }
        else if (this.hero.item.ContainsKey(item_id))
        {
            int val = this.hero.item[item_id] + num;
            if (val >= 0)
            {
                this.hero.item[item_id] = val;
                RecordManager.SaveRecord("player_item", item_id + "", val);
                NotiItem(item_id);
            }
            else
            {
                NotiItem(item_id);
            }
        }
        else
        {
            if (num >= 0)
            {
                this.hero.item[item_id] = num;
                RecordManager.SaveRecord("player_item", item_id + "", num);
                NotiItem(item_id);
            }
            else
            {
                NotiItem(item_id);
            }
        }
        // A property-change event is sent for item "3596" and the Diamond, Energy and Coin ids,
        // whether or not the amount actually changed.
        if (item_id == "3596")
        {

            GlobalEvent.DispatchEvent(ModelEvents.propertychange);
        }
        else if (item_id == ((int)MoneyType.Diamond).ToString())
        {

            GlobalEvent.DispatchEvent(ModelEvents.propertychange);
        }
        else if (item_id == ((int)MoneyType.Energy).ToString())
        {

            GlobalEvent.DispatchEvent(ModelEvents.propertychange);
        }
        else if (item_id == ((int)MoneyType.Coin).ToString())
        {

            GlobalEvent.DispatchEvent(ModelEvents.propertychange);
        }
    }
    void NotiItem(string item_id)
    {
    }

    public delegate bool MAcFun(string id, int num);

    /// <summary>
    /// Copies holdings into a new dictionary; with no filter every entry is kept, otherwise only
    /// entries for which filter(id, count) returns true.
    /// </summary>
    public Dictionary<string, int> GetItems(MAcFun filter = null)
    {
        Dictionary<string, int> result = new Dictionary<string, int>();
        List<string> keys = new List<string>(this.hero.item.Keys);
        for (int i = 0, imax = keys.Count; i < imax; i++)
        {
            var key = keys[i];
            var val = this.hero.item[key];
            if (filter == null || filter(key, val))
            {
                result.Add(key, val);
            }
        }

        return result;
    }
    public enum ModelEvents
    {
        event_4_time_health,
        propertychange,
        Sign,
        levelup,
    }

    //============
    internal void SetWithLevelItem(Dictionary<string, int> ites)
    {
        useitem = ites;
    }
    //============
    public void SetLayer(GameObject ts, bool isrest = true)
    {
        if (ts == null)
        {
            return;
        }
        int nowlayer = ts.gameObject.layer;

        int tolayer = LayerMask.NameToLayer("UI");
        if (isrest)
        {
            tolayer = nowlayer;
        }
        SkinnedMeshRenderer[] meshers = ts.transform.GetComponentsInChildren<SkinnedMeshRenderer>();
        for (int j = meshers.Length, i = 0; i < j; i++)
        {
            meshers[i].transform.gameObject.layer = tolayer;
        }
    }
    //=============
    public void ClearUIModel(SceneObject go)
    {
        if (go == null)
        {
            return;
        }
        if (go.gameObject == null)
        {
            return;
        }
        SetLayer(go.gameObject);
        go.transform.localPosition = Vector3.zero;
        go.transform.eulerAngles = Vector3.zero;
        go.transform.localScale = Vector3.one;
        GameObjectManager.DestroyGameObjectByPool(go.transform.gameObject);
        // Only the local parameter is cleared; the caller's reference is not affected.
        go = null;
    }

    /// <summary>
    /// Shows a role's prefab as a UI model under persent: it configures the nearest DragModel in
    /// the parents, creates the prefab from the pool with the given rotation and scale, moves its
    /// renderers to the UI layer, and makes sure it has a SceneObject with its Animator attached.
    /// Null is returned if the role row or the object is missing.
    /// </summary>
    public SceneObject SetUIModel(string cfgid, GameObject persent, float modangx = 20.0f, float modangy = 180.0f, float modangz = 0.0f, float modscale = 400.0f, bool islock = false, float rotx = -20.0f, float rotz = 0.0f, float rotspeed = 8.0f, float lerp = 0.05f)
    {
        DragModel dr = persent.GetComponentInParent<DragModel>();
        if (dr != null)
        {
            dr.rotx = rotx;
            dr.rotz = rotz;
            dr.speed = rotspeed;
            dr.lerp = lerp;
            dr.islock = islock;
            // Disabling and re-enabling makes Unity run the component's OnDisable and OnEnable, so
            // the new settings are taken up from a fresh enable.
            dr.enabled = false;
            dr.enabled = true;
        }

        GameObject obj = null;
        SceneObject go = null;
        SingleData sd = RoelData().GetLineFromKey(cfgid);
        if (sd != null)
        {
            obj = GameObjectManager.CreateGameObjectByPool(sd.GetString("prefab"), persent);
            if (obj)
            {
                obj.transform.eulerAngles = new Vector3(modangx, modangy, modangz);
                obj.transform.localScale = new Vector3(modscale, modscale, modscale);
                obj.transform.localPosition = Vector3.zero;
                SetLayer(obj, false);
            }
            else
            {
                Debug.LogFormat("====>Not Creat model:{0}", sd.GetString("prefab"));
                return go;
            }
            go = obj.GetComponent<SceneObject>();
            if (go == null)
            {
                go = obj.AddComponent<SceneObject>();
            }
            go.R2Def();
            go.A = go.transform.GetComponent<Animator>();
        }
        else
        {
            Debug.LogFormat("====>Not have model:{0}", cfgid);
        }
        return go;
    }

    /// <summary>
    /// Returns the ids in useitem with a positive count, then clears useitem, so a second call
    /// returns an empty list until SetWithLevelItem supplies new counts.
    /// </summary>
    public List<string> GetWithLevelItems()
    {
        List<string> curItem = new List<string>();
        List<string> keys = new List<string>(useitem.Keys);
        for (int max = keys.Count, i = 0; i < max; i++)
        {
            int num = useitem[keys[i]];
            if (num > 0)
            {
                curItem.Add(keys[i]);
            }
        }
        useitem = new Dictionary<string, int>();
        return curItem;
    }

    public enum MoneyTips
    {
        Coin = 1,
        Diamond = 2,
        Energy = 3,
        Ad = 5,
    }

    /// <summary>
    /// Each table accessor returns its cached field when one is set and otherwise fetches the table
    /// from DataManager by name; ShopData uses the table name "Shop".
    /// </summary>
    public DataTable SceneObjectData()
    {
        return _SceneObjectData ?? DataManager.GetData("SceneObjectData");
    }
    public DataTable MonsterData()
    {
        return _MonsterData ?? DataManager.GetData("MonsterData");
    }
    public DataTable RoelData()
    {
        return _RoleData ?? DataManager.GetData("RoleData");
    }
    public DataTable SkillData()
    {
        return _SkillData ?? DataManager.GetData("SkillData");
    }
    public DataTable TipsData()
    {
        return _TipsData ?? DataManager.GetData("TipsData");
    }
    public DataTable TrapData()
    {
        return _TrapData ?? DataManager.GetData("TrapData");
    }
    public DataTable ItemData()
    {
        return _ItemData ?? DataManager.GetData("ItemData");
    }
    public DataTable KillScoreData()
    {
        return _KillScoreData ?? DataManager.GetData("KillScoreData");
    }
    public DataTable DropData()
    {
        return _DropData ?? DataManager.GetData("DropData");
    }
    public DataTable StyleData()
    {
        return _StyleData ?? DataManager.GetData("StyleData");
    }
    public DataTable RoadChoose()
    {
        return _RoadChoose ?? DataManager.GetData("RoadChoose");
    }
    public DataTable SetData()
    {
        return _SetData ?? DataManager.GetData("SetData");
    }
    public DataTable PiecesData()
    {
        return _PiecesData ?? DataManager.GetData("PiecesData");
    }
    public DataTable GrowUpData()
    {
        return _GrowUpData ?? DataManager.GetData("GrowUpData");
    }
    public DataTable ShopData()
    {
        return _ShopData ?? DataManager.GetData("Shop");
    }
    public DataTable SignData()
    {
        return _SignData ?? DataManager.GetData("SignData");
    }
    public DataTable GuideData()
    {
        return _GuideData ?? DataManager.GetData("GuideData");
    }
    /// <summary>
    /// Linear search of the shop table for the first row whose "item_id" string equals id; returns
    /// null when no row matches.
    /// </summary>
    public SingleData UseItemIDGetShopItem(string id)
    {
        SingleData result = null;
        DataTable ShopTable = ShopData();
        var list = ShopTable.TableIDs;
        for (int max = list.Count, i = 0; i < max; i++)
        {
            result = ShopTable.GetLineFromKey(list[i]);
            if (result == null)
            {
                continue;
            }
            string itemid = result.GetString("item_id");
            if (id == itemid)
            {
                return result;
            }
        }
        return null;
    }
    public delegate bool MFilterFun(int page);
    /// <summary>
    /// Collects shop rows whose integer column key (default "page") passes mfun, in TableIDs order.
    /// The loop starts at index 1, so the first id in TableIDs is never tested.
    /// </summary>
    public List<SingleData> GetShopFilter(MFilterFun mfun, string key = "page")
    {
        List<SingleData> result = new List<SingleData>();
        DataTable ShopTable = ShopData();
        var list = ShopTable.TableIDs;
        for (int max = list.Count, i = 1; i < max; i++)
        {

            SingleData data = ShopTable.GetLineFromKey(list[i]);
            if (data == null)
            {
                continue;
            }
            int page = data.GetInt(key);
            if (mfun(page))
            {
                result.Add(data);
            }
        }
        return result;
    }

    /// <summary>
    /// Walks sign-in rows in TableIDs order and stops at the first row whose value fails mfun, so
    /// it returns only the leading run that passes; with rows 1 to 28 and a filter of id ≤ 5, it
    /// returns the first five.
    /// </summary>
    public List<SingleData> GetSingleFilter(MFilterFun mfun, string key = "id")
    {
        List<SingleData> result = new List<SingleData>();
        DataTable SignTable = SignData();
        var list = SignTable.TableIDs;
        for (int max = list.Count, i = 0; i < max; i++)
        {

            SingleData data = SignTable.GetLineFromKey(list[i]);
            if (data == null)
            {
                continue;
            }
            int page = data.GetInt(key);
            if (!mfun(page))
            {
                break;
            }
            if (mfun(page))
            {
                result.Add(data);
            }
        }
        return result;
    }



    /// <summary>
    /// Gathers every distinct effect name used by the skill table, so callers get one list of
    /// effects to prepare. The literal string "null" marks an unused column and is skipped.
    /// </summary>
    public List<string> GetFx4config()
    {//主动
        List<string> keys = new List<string>();
        DataTable SkillTable = SkillData();
        var list = SkillTable.TableIDs;
        for (int i = 0, imax = list.Count; i < imax; i++)
        {
            SingleData data = SkillTable.GetLineFromKey(list[i]);
            string beforFx = data.GetString("beforFx");
            string dieFx = data.GetString("dieFx");
            string flyFx = data.GetString("flyFx");
            string hitFx = data.GetString("hitFx");
            string[] specialdieFx = data.GetStringArray("specialdieFx");
            string showFx = data.GetString("showFx");
            string holdFx = data.GetString("holdFx");
            if (beforFx != "null")
            {
                if (!keys.Contains(beforFx))
                {
                    keys.Add(beforFx);
                }
            }
            if (dieFx != "null")
            {
                if (!keys.Contains(dieFx))
                {
                    keys.Add(dieFx);
                }
            }
            // The whole specialdieFx array is skipped when its first entry is "null"; otherwise
            // every entry is added once.
            for (int j = 0; j < specialdieFx.Length; j++)
            {
                if (specialdieFx.Length > 0 && specialdieFx[0] != "null")
                {
                    if (!keys.Contains(specialdieFx[j]))
                    {
                        keys.Add(specialdieFx[j]);
                    }
                }
            }
            if (flyFx != "null")
            {
                if (!keys.Contains(flyFx))
                {
                    keys.Add(flyFx);
                }
            }
            if (hitFx != "null")
            {
                if (!keys.Contains(hitFx))
                {
                    keys.Add(hitFx);
                }
            }
            if (showFx != "null")
            {
                if (!keys.Contains(showFx))
                {
                    keys.Add(showFx);
                }
            }
            if (holdFx != "null")
            {
                if (!keys.Contains(holdFx))
                {
                    keys.Add(holdFx);
                }
            }
        }
        return keys;
    }
    public enum DataType
    {
        shop,
        sign
    }

    /// <summary>
    /// Lists the rewards for one sign-in or shop row. If the row's item has a "package", each
    /// package entry is resolved through Game.GetLoot into an id and a count; otherwise the row's
    /// own item_id and item_num are returned as a single entry.
    /// </summary>
    public void GetAwardListNum(DataType dty, string id, out string[] items, out string[] nums)
    {
        DataTable dt = null;
        if (dty == DataType.sign)
        {
            dt = SignData();
        }
        if (dty == DataType.shop)
        {
            dt = ShopData();
        }
        DataTable itemdt = ItemData();
        SingleData sd = dt.GetLineFromKey(id);
        SingleData itemsd = itemdt.GetLineFromKey(sd.GetString("item_id"));
        string[] pack = itemsd.GetStringArray("package");
        int lenpack = pack.Length;
        string[] itemss = new string[lenpack];
        string[] numitem = new string[lenpack];
        // A package of exactly one "0" entry means no package, so the row's own item fills slot 0
        // of the one-element arrays.
        if (lenpack == 1)
        {
            lenpack = pack[0] == "0" ? 0 : lenpack;
        }
        if (lenpack > 0)
        {
            for (int i = 0; i < lenpack; i++)
            {
                Game.Boxdata box = Game.GetInstence().GetLoot(pack[i]);
                if (box == null)
                {
                    // Loot that does not resolve leaves that slot null in both arrays rather than
                    // shortening them.
                    continue;
                }
                itemss[i] = box.cfgid;
                numitem[i] = box.num.ToString();

            }
        }
        else
        {
            itemss[0] = sd.GetString("item_id");
            numitem[0] = sd.GetString("item_num");
        }
        items = itemss;
        nums = numitem;
    }

    public delegate void BuyFun(string shopid,MoneyType mt);
    /// <summary>
    /// Starts a purchase for a shop row. Cash rows go straight to bfrmb. For other rows the price
    /// is checked now, and ConfirmAlter is given two callbacks: the first completes the purchase
    /// via ShopBuyItemComp and calls bfok, or calls bfnotok if funds were short, and the second
    /// forwards to cancel.
    /// </summary>
    public void Buy(string id, BuyFun bfok=null, BuyFun bfnotok=null,BuyFun bfrmb=null, BuyFun cancel=null)
    {
        SingleData ss = ShopData().GetLineFromKey(id);
        string moneyid = ss.GetString("pay");
        
        // The "pay" column holds the currency's numeric id as a string; Enum.Parse accepts numeric
        // strings, so "3597" becomes MoneyType.Diamond.
        MoneyType mt = (MoneyType)Enum.Parse(typeof(MoneyType), moneyid );
        if (mt == MoneyType.Cash)
        {
            if (bfrmb != null)
            {
                bfrmb(id, mt);
            }
            return;
        }
        int moneyval = ss.GetInt("cost");
        // Evaluated before the confirmation is shown, so the callback uses the balance from that
        // moment, not from when the player confirms.
        bool havemoney = CheckItem(moneyid, moneyval);
        AlterManager.GetInstence().ConfirmAlter(null, id, () =>
        {
            if (havemoney)
            {
                ShopBuyItemComp(id);
                if (bfok != null)
                {
                    // The success sound plays only when a bfok callback was supplied.
                    AudioManager.PlaySound2D("Snd_0021");
                    bfok(id,mt);
                }
            }
            else
            {
                if (bfnotok != null)
                {
                    bfnotok(id,mt);
                }
            }
        }, () =>
        {
            if (cancel != null)
            {
                cancel(id, mt);
            }
        });
    }

    /// <summary>
    /// Values double as item ids: code compares ids with these values as strings, so
    /// (int)MoneyType.Energy gives "3598", the id that GetItem and SetItem route to stamina.
    /// </summary>
    public enum MoneyType
    {
        Cash = 3555,
        Diamond = 3597,
        Energy = 3598,
        Coin = 3599,
        Ad = 3600
    }
}
