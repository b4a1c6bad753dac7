/*
 * Loads one row of the "SceneObjectData" table into public fields that describe a scene object:
 * display text, prefab, movement and walk flags, weight and speed, how it dies and what it drops,
 * sounds and damage. A caller builds an instance with the empty constructor and then calls
 * LoadData with a row key. Until that call, every field holds its default of null, 0 or false.
 * Each call overwrites every field, so one instance can be reloaded for another key.
 */
using System;

public class SceneObjectDataGenerate : DataGenerateBase
{
	public string m_key;
	public string m_name;
	public string m_arrangement;
	public string m_pic;
	public string m_des;
	public string m_prefab;
	public bool m_outside;
	public bool m_boxCanMove;
	public bool m_playerCanWalk;
	public bool m_AddBox;
	public int m_weight;
	public float m_speed;
	public int m_rotate;
	public string[] m_dieway;
	public string m_diebox;
	public string m_hurtbox;
	public int m_boxhp;
	public string m_boxchange;
	public string m_dieFX;
	public string m_slidesound;
	public string m_kicksound;
	public string m_sound;
	public float m_sounddelay;
	public string[] m_diecall;
	public int m_damage;
	public string[] m_dieitem;
	public int m_dieskill;
	public int m_absorb;

	public SceneObjectDataGenerate()
	{
	}

	/// <summary>
	/// The key is checked against the shared table before indexing. A missing key stops with an
	/// Exception that quotes the key between arrows, and no field is changed, so values from an
	/// earlier load stay.
	/// </summary>
	public override void LoadData(string key)
	{
		var dataTable = DataManager.GetData("SceneObjectData");
		if(!dataTable.ContainsKey(key))
		{
			throw new Exception("SceneObjectDataGenerate LoadData Exception Not Fond key ->" + key + "<-");
		}
		var singleData = dataTable[key];
		// m_key holds the requested key itself, not a column of the row.
		m_key = key;
		m_name = singleData.GetString("name");
		m_arrangement = singleData.GetString("arrangement");
		m_pic = singleData.GetString("pic");
		m_des = singleData.GetString("des");
		m_prefab = singleData.GetString("prefab");
		m_outside = singleData.GetBool("outside");
		m_boxCanMove = singleData.GetBool("boxCanMove");
		m_playerCanWalk = singleData.GetBool("playerCanWalk");
		m_AddBox = singleData.GetBool("AddBox");
		m_weight = singleData.GetInt("weight");
		m_speed = singleData.GetFloat("speed");
		m_rotate = singleData.GetInt("rotate");
		m_dieway = singleData.GetStringArray("dieway");
		m_diebox = singleData.GetString("diebox");
		m_hurtbox = singleData.GetString("hurtbox");
		m_boxhp = singleData.GetInt("boxhp");
		m_boxchange = singleData.GetString("boxchange");
		m_dieFX = singleData.GetString("dieFX");
		m_slidesound = singleData.GetString("slidesound");
		m_kicksound = singleData.GetString("kicksound");
		m_sound = singleData.GetString("sound");
		m_sounddelay = singleData.GetFloat("sounddelay");
		m_diecall = singleData.GetStringArray("diecall");
		m_damage = singleData.GetInt("damage");
		m_dieitem = singleData.GetStringArray("dieitem");
		m_dieskill = singleData.GetInt("dieskill");
		m_absorb = singleData.GetInt("absorb");
	}
}
