/*
 * Level maps. Each level is one text file Resources/LevelInfo/<set>/<n>.txt (n = 1..N): keyword lines
 * (size, environment, time, monsters, score, birth, victory, boxdie, award_pass, award_star3, wave)
 * and the grid blocks back, box, monster (one per wave) and patrol (one per route). A grid block is
 * m_y_pos lines of m_x_pos cells, the first line being the top row (y = m_y_pos - 1). A map is read
 * once and kept.
 */
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Read from wave lines by exact name through Enum.Parse; each wave line adds one condition and its
/// number at matching positions.
/// </summary>
public enum MonsterGroupCondition
{
    SurplusTime,
    SurplusMonsterNum,
}

/// <summary>
/// Tile coordinates from "birth x,y" tokens.
/// </summary>
public class BirthPoint
{
    public int x;
    public int y;
}

public class LevelInfo
{
    public enum LevelInfoName
    {
        allNormalMapInfo,
    }

    public int m_levelID;
    public int m_x_pos;
    public int m_y_pos;
    public string environmentID;
    public int levelMaxTime;
    public int n_monsterNum;
    public int[] scoreList;
    public List<BirthPoint> birthPoint = new List<BirthPoint>();
    public Dictionary<string, int> victorycondition = new Dictionary<string, int>();
    public Dictionary<string, int> boxdienumwin = new Dictionary<string, int>();
    public Dictionary<string, int> award_pass = new Dictionary<string, int>();
    public Dictionary<string, int> award_star3 = new Dictionary<string, int>();
    public MonsterGroupCondition[] monsterCondition;
    public int[] monsterCondition_num;
    /// <summary>
    /// Grids are indexed [x, y] with y = 0 the bottom row, the reverse of the file's line order.
    /// </summary>
    public string[,] all_back_data;
    public string[,] all_box_data;
    /// <summary>
    /// One grid per monster block, or per m_y_pos lines within a block.
    /// </summary>
    public List<string[,]> all_monster_data = new List<string[,]>();
    public List<string[,]> all_patrol_data = new List<string[,]>();

    /// <summary>
    /// The shared instance only holds the cache; each level is read into its own LevelInfo, whose
    /// maps stays empty.
    /// </summary>
    private static readonly LevelInfo _inst = new LevelInfo();
    private Dictionary<int, LevelInfo> maps = new Dictionary<int, LevelInfo>();

    public static LevelInfo GetInstence()
    {
        return _inst;
    }

    private static string MapPath(string setName, int lv)
    {
        // Maps are looked up under the executable's base directory, for example
        // Resources/LevelInfo/allNormalMapInfo/3.txt for level 3.
        return Path.Combine(AppContext.BaseDirectory, "Resources", "LevelInfo", setName, lv + ".txt");
    }

    //关卡数：1.txt 起连续的文件数
    public static int GetAllMapNum(string setName = "allNormalMapInfo")
    {
        int n = 0;
        // Counting stops at the first missing number: with 1, 2 and 4 present the result is 2.
        while (File.Exists(MapPath(setName, n + 1)))
        {
            n++;
        }
        return n;
    }

    public LevelInfo GetMapInfo(int lv)
    {
        // Each level is read once; later calls return the same object, so changes a caller makes
        // to it persist. A missing file throws from ReadAllLines and nothing is cached.
        if (!maps.ContainsKey(lv))
        {
            maps[lv] = ReadMap(lv, File.ReadAllLines(MapPath(LevelInfoName.allNormalMapInfo.ToString(), lv)));
        }
        return maps[lv];
    }

    private static LevelInfo ReadMap(int lv, string[] lines)
    {
        LevelInfo info = new LevelInfo();
        info.m_levelID = lv;
        List<MonsterGroupCondition> cond = new List<MonsterGroupCondition>();
        List<int> condnum = new List<int>();
        // back and box collect into temporary lists, while monster and patrol point straight at
        // the info's own lists so their grids land there.
        Dictionary<string, List<string[,]>> grids = new Dictionary<string, List<string[,]>>()
        {
            { "back", new List<string[,]>() },
            { "box", new List<string[,]>() },
            { "monster", info.all_monster_data },
            { "patrol", info.all_patrol_data },
        };
        string block = null;
        int row = 0;
        foreach (string line in lines)
        {
            // Text after '#' is dropped and the rest split on whitespace; blank and comment-only
            // lines are skipped.
            string[] w = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0)
            {
                continue;
            }
            switch (w[0])
            {
                case "size":
                    info.m_x_pos = int.Parse(w[1]);
                    info.m_y_pos = int.Parse(w[2]);
                    break;
                case "environment":
                    info.environmentID = w[1];
                    break;
                case "time":
                    info.levelMaxTime = int.Parse(w[1]);
                    break;
                case "monsters":
                    info.n_monsterNum = int.Parse(w[1]);
                    break;
                case "score":
                    // Every token after the keyword becomes one score entry.
                    info.scoreList = Array.ConvertAll(w[1..], int.Parse);
                    break;
                case "birth":
                    for (int i = 1; i < w.Length; i++)
                    {
                        string[] xy = w[i].Split(',');
                        info.birthPoint.Add(new BirthPoint() { x = int.Parse(xy[0]), y = int.Parse(xy[1]) });
                    }
                    break;
                case "victory":
                    ReadPairs(w, info.victorycondition);
                    break;
                case "boxdie":
                    ReadPairs(w, info.boxdienumwin);
                    break;
                case "award_pass":
                    ReadPairs(w, info.award_pass);
                    break;
                case "award_star3":
                    ReadPairs(w, info.award_star3);
                    break;
                case "wave":
                    cond.Add(Enum.Parse<MonsterGroupCondition>(w[1]));
                    condnum.Add(int.Parse(w[2]));
                    break;
                case "back":
                case "box":
                case "monster":
                case "patrol":
                    block = w[0];
                    // Resetting row makes the block's first grid line start a new grid.
                    row = 0;
                    break;
                default:
                    //格子行：每 m_y_pos 行一张图，先上后下
                    if (row % info.m_y_pos == 0)
                    {
                        grids[block].Add(new string[info.m_x_pos, info.m_y_pos]);
                    }
                    string[,] grid = grids[block][grids[block].Count - 1];
                    for (int x = 0; x < info.m_x_pos; x++)
                    {
                        // With m_y_pos 3, rows 0, 1, 2 fill y = 2, 1, 0 and row 3 starts another
                        // grid in the same block; each line needs at least m_x_pos tokens, and
                        // extra ones are ignored.
                        grid[x, info.m_y_pos - 1 - row % info.m_y_pos] = w[x];
                    }
                    row++;
                    break;
            }
        }
        // Only the first back and box grid is kept, and a file without either block throws here.
        info.all_back_data = grids["back"][0];
        info.all_box_data = grids["box"][0];
        info.monsterCondition = cond.ToArray();
        info.monsterCondition_num = condnum.ToArray();
        return info;
    }

    //id:num id:num ...
    private static void ReadPairs(string[] w, Dictionary<string, int> dic)
    {
        for (int i = 1; i < w.Length; i++)
        {
            string[] kv = w[i].Split(':');
            // A repeated key keeps the last value: "a:3 a:5" stores 5.
            dic[kv[0]] = int.Parse(kv[1]);
        }
    }
}
