/*
 * Loads one row of the "StyleData" table: info text, four edge entries, a prefab and animation
 * name, and integer time and interval values. LoadData must run before the fields are used, and a
 * missing key throws and leaves them unchanged.
 */
using System;

public class StyleDataGenerate : DataGenerateBase
{
	public string m_key;
	public string m_Info;
	public string m_edge1;
	public string m_edge2;
	public string m_edge3;
	public string m_edge4;
	public string m_prefabs;
	public string m_anim;
	public int m_time;
	public int m_interval;

	public StyleDataGenerate()
	{
	}

	public override void LoadData(string key)
	{
		var dataTable = DataManager.GetData("StyleData");
		if(!dataTable.ContainsKey(key))
		{
			throw new Exception("StyleDataGenerate LoadData Exception Not Fond key ->" + key + "<-");
		}
		var singleData = dataTable[key];
		// Set from the argument, so it always equals the lookup key.
		m_key = key;
		m_Info = singleData.GetString("Info");
		m_edge1 = singleData.GetString("edge1");
		m_edge2 = singleData.GetString("edge2");
		m_edge3 = singleData.GetString("edge3");
		m_edge4 = singleData.GetString("edge4");
		m_prefabs = singleData.GetString("prefabs");
		m_anim = singleData.GetString("anim");
		m_time = singleData.GetInt("time");
		m_interval = singleData.GetInt("interval");
	}
}
