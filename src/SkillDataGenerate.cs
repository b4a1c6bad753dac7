/*
 * Loads one row of the "SkillData" table into public fields for a skill: wind-up and action names
 * with their times, target, flight flag, effect timing, damage, movement flag and area list. The
 * fields stay at their defaults until LoadData runs, and each call replaces them all.
 */
using System;

public class SkillDataGenerate : DataGenerateBase
{
	public string m_key;
	public string m_des;
	public string m_skillbefore;
	public float m_beforetime;
	public string m_skillaction;
	public float m_skilltime;
	public int m_target;
	public bool m_isflyskill;
	public string m_FX;
	public float m_effecttime;
	public int m_FXdelay;
	public float m_damagedaly;
	public float m_damagetime;
	public float m_speed;
	public int m_damage;
	public bool m_skillmove;
	public string[] m_area;
	public string m_SkillAgency;

	public SkillDataGenerate()
	{
	}

	/// <summary>
	/// When the row is absent, this fails with an Exception that quotes the key. Otherwise each
	/// field is read from the column of the same name, using the getter for its type.
	/// </summary>
	public override void LoadData(string key)
	{
		var dataTable = DataManager.GetData("SkillData");
		if(!dataTable.ContainsKey(key))
		{
			throw new Exception("SkillDataGenerate LoadData Exception Not Fond key ->" + key + "<-");
		}
		var singleData = dataTable[key];
		m_key = key;
		m_des = singleData.GetString("des");
		m_skillbefore = singleData.GetString("skillbefore");
		m_beforetime = singleData.GetFloat("beforetime");
		m_skillaction = singleData.GetString("skillaction");
		m_skilltime = singleData.GetFloat("skilltime");
		m_target = singleData.GetInt("target");
		m_isflyskill = singleData.GetBool("isflyskill");
		m_FX = singleData.GetString("FX");
		m_effecttime = singleData.GetFloat("effecttime");
		// FXdelay is read as an int, while the other timing columns are read as floats.
		m_FXdelay = singleData.GetInt("FXdelay");
		m_damagedaly = singleData.GetFloat("damagedaly");
		m_damagetime = singleData.GetFloat("damagetime");
		m_speed = singleData.GetFloat("speed");
		m_damage = singleData.GetInt("damage");
		m_skillmove = singleData.GetBool("skillmove");
		m_area = singleData.GetStringArray("area");
		m_SkillAgency = singleData.GetString("SkillAgency");
	}
}
