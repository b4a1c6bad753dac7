// Stand-in for the framework's data layer: read-only tables (DataManager), key/value configs (ConfigManager) and saved records (RecordManager).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

// One cell value of a config or a record.
public class SingleField
{
    private string m_value;

    public SingleField(string value)
    {
        m_value = value;
    }

    public string GetString()
    {
        return m_value;
    }

    public int GetInt()
    {
        return DataParse.ToInt(m_value);
    }
}

// One row of a table: field name -> cell text.
public class SingleData
{
    private readonly Dictionary<string, string> m_cells = new Dictionary<string, string>();

    internal void Set(string field, string value)
    {
        m_cells[field] = value;
    }

    // Null for an empty or missing cell.
    public string GetString(string field)
    {
        string value;
        if (!m_cells.TryGetValue(field, out value) || value.Length == 0)
        {
            return null;
        }
        return value;
    }

    public int GetInt(string field)
    {
        return DataParse.ToInt(GetString(field));
    }

    public float GetFloat(string field)
    {
        return DataParse.ToFloat(GetString(field));
    }

    public bool GetBool(string field)
    {
        string value = GetString(field);
        return value == "1" || value == "true" || value == "True";
    }

    // Elements separated by '|'; an empty cell gives an empty array.
    public string[] GetStringArray(string field)
    {
        string value = GetString(field);
        if (value == null)
        {
            return new string[0];
        }
        return value.Split('|');
    }

    // "x,y,z"; an empty cell gives Vector3.zero.
    public Vector3 GetVector3(string field)
    {
        string[] parts = (GetString(field) ?? "").Split(',');
        float[] v = new float[3];
        for (int i = 0; i < 3 && i < parts.Length; i++)
        {
            v[i] = DataParse.ToFloat(parts[i]);
        }
        return new Vector3(v[0], v[1], v[2]);
    }
}

// A table: row key -> row, in file order.
public class DataTable : Dictionary<string, SingleData>
{
    public List<string> TableIDs = new List<string>();

    public SingleData GetLineFromKey(string key)
    {
        SingleData data;
        return key != null && TryGetValue(key, out data) ? data : null;
    }
}

// Base of the game's typed row readers.
public abstract class DataGenerateBase
{
    public virtual void LoadData(string key)
    {
    }
}

public static class DataManager
{
    private static readonly Dictionary<string, DataTable> s_tables = new Dictionary<string, DataTable>();

    // Resources/Data/<name>.txt: TAB-separated, line 1 = field names, then one row per line (first column = key).
    public static DataTable GetData(string tableName)
    {
        DataTable table;
        if (s_tables.TryGetValue(tableName, out table))
        {
            return table;
        }
        table = new DataTable();
        string path = Path.Combine(DataParse.ResourcesDir, "Data", tableName + ".txt");
        if (!File.Exists(path))
        {
            Debug.LogError("DataManager: no table " + path);
        }
        else
        {
            string[] lines = File.ReadAllLines(path, Encoding.UTF8);
            string[] fields = lines.Length > 0 ? lines[0].Split('\t') : new string[0];
            for (int i = 1; i < lines.Length; i++)
            {
                string line = lines[i];
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                string[] cells = line.Split('\t');
                SingleData row = new SingleData();
                for (int j = 0; j < fields.Length && j < cells.Length; j++)
                {
                    row.Set(fields[j], cells[j]);
                }
                string key = cells[0];
                if (table.ContainsKey(key))
                {
                    Debug.LogError("DataManager: " + tableName + " repeats key " + key);
                    continue;
                }
                table.Add(key, row);
                table.TableIDs.Add(key);
            }
        }
        s_tables[tableName] = table;
        return table;
    }
}

public static class ConfigManager
{
    // Resources/Config/<name>.txt: one "key<TAB>value" per line (read at each call; the game reads it once).
    public static Dictionary<string, SingleField> GetData(string configName)
    {
        string path = Path.Combine(DataParse.ResourcesDir, "Config", configName + ".txt");
        if (!File.Exists(path))
        {
            Debug.LogError("ConfigManager: no config " + path);
        }
        return DataParse.ReadKeyValues(path);
    }
}

// A saved record: key -> value, in saving order.
public class RecordTable : Dictionary<string, SingleField>
{
}

public static class RecordManager
{
    private static readonly Dictionary<string, RecordTable> s_records = new Dictionary<string, RecordTable>();

    // GAME_SAVE_DIR if set (read once), else <LocalApplicationData>/BoxPuzzle/Records.
    private static readonly string s_saveDir = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SAVE_DIR"))
        ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BoxPuzzle", "Records")
        : Environment.GetEnvironmentVariable("GAME_SAVE_DIR");

    private static string RecordPath(string recordName)
    {
        return Path.Combine(s_saveDir, recordName + ".txt");
    }

    // Every key saved in that record; empty (never null) when nothing was saved.
    public static RecordTable GetData(string recordName)
    {
        RecordTable table;
        if (!s_records.TryGetValue(recordName, out table))
        {
            table = new RecordTable();
            foreach (KeyValuePair<string, SingleField> pair in DataParse.ReadKeyValues(RecordPath(recordName)))
            {
                table[pair.Key] = pair.Value;
            }
            s_records[recordName] = table;
        }
        return table;
    }

    public static void SaveRecord(string recordName, string key, int value)
    {
        SaveRecord(recordName, key, value.ToString(CultureInfo.InvariantCulture));
    }

    // Stores the value and rewrites <save dir>/<recordName>.txt at once.
    public static void SaveRecord(string recordName, string key, string value)
    {
        RecordTable table = GetData(recordName);
        table[key] = new SingleField(value);
        StringBuilder text = new StringBuilder();
        foreach (KeyValuePair<string, SingleField> pair in table)
        {
            text.Append(pair.Key).Append('\t').Append(pair.Value.GetString()).Append('\n');
        }
        try
        {
            Directory.CreateDirectory(s_saveDir);
            File.WriteAllText(RecordPath(recordName), text.ToString(), new UTF8Encoding(false));
        }
        catch (Exception e)
        {
            Debug.LogError("RecordManager: cannot save " + recordName + ": " + e.Message);
        }
    }

    public static int GetIntRecord(string recordName, string key, int defaultValue)
    {
        SingleField field;
        return GetData(recordName).TryGetValue(key, out field) ? field.GetInt() : defaultValue;
    }

    public static string GetStringRecord(string recordName, string key, string defaultValue)
    {
        SingleField field;
        return GetData(recordName).TryGetValue(key, out field) ? field.GetString() : defaultValue;
    }
}

internal static class DataParse
{
    public static string ResourcesDir
    {
        get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
    }

    public static int ToInt(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return 0;
        }
        int i;
        if (int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
        {
            return i;
        }
        return (int)ToFloat(value);
    }

    public static float ToFloat(string value)
    {
        float f;
        if (string.IsNullOrEmpty(value) || !float.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out f))
        {
            return 0f;
        }
        return f;
    }

    // "key<TAB>value" lines; a missing file gives an empty dictionary.
    public static Dictionary<string, SingleField> ReadKeyValues(string path)
    {
        Dictionary<string, SingleField> values = new Dictionary<string, SingleField>();
        if (!File.Exists(path))
        {
            return values;
        }
        foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
        {
            if (line.Length == 0)
            {
                continue;
            }
            int tab = line.IndexOf('\t');
            if (tab < 0)
            {
                values[line] = new SingleField(string.Empty);
            }
            else
            {
                values[line.Substring(0, tab)] = new SingleField(line.Substring(tab + 1));
            }
        }
        return values;
    }
}
