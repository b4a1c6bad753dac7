/*
 * Loads one row of the "TrapData" table into public fields for a trap: name, description, picture
 * and effect, target, trigger time, speed, direction, power, hp, effect time, damage, area list
 * and an operation flag. The fields keep their defaults until LoadData succeeds.
 */
using System;

public class TrapDataGenerate : DataGenerateBase
{
	public string m_key;
	public string m_name;
	public string m_des;
	public string m_pic;
	public string m_FX;
	public int m_target;
	public int m_triggertime;
	public float m_speed;
	public int m_direction;
	public int m_power;
	public int m_hp;
	public int m_effecttime;
	public int m_damage;
	public string[] m_area;
	public bool m_operation;

	public TrapDataGenerate()
	{
	}

	/// <summary>
	/// A missing key throws an Exception that quotes it, before any field is written. m_speed is
	/// the only float column read here.
	/// </summary>
	public override void LoadData(string key)
	{
		var dataTable = DataManager.GetData("TrapData");
		if(!dataTable.ContainsKey(key))
		{
			throw new Exception("TrapDataGenerate LoadData Exception Not Fond key ->" + key + "<-");
		}
		var singleData = dataTable[key];
		m_key = key;
		m_name = singleData.GetString("name");
		m_des = singleData.GetString("des");
		m_pic = singleData.GetString("pic");
		m_FX = singleData.GetString("FX");
		m_target = singleData.GetInt("target");
		m_triggertime = singleData.GetInt("triggertime");
		m_speed = singleData.GetFloat("speed");
		m_direction = singleData.GetInt("direction");
		m_power = singleData.GetInt("power");
		m_hp = singleData.GetInt("hp");
		m_effecttime = singleData.GetInt("effecttime");
		m_damage = singleData.GetInt("damage");
		m_area = singleData.GetStringArray("area");
		m_operation = singleData.GetBool("operation");
	}
}
