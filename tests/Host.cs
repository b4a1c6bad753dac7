using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

// Runs the headless host (example/) as the player would start it, with a fresh save folder, and returns what it
// printed. Records can be written into the save folder first, and read back after. Below: the commands and readings
// the tests share.
public class Host
{
    public readonly string SaveDir = Path.Combine(Path.GetTempPath(), "boxpuzzle-test-" + Guid.NewGuid().ToString("N"));
    public string Output = "";

    // guideDone: the new player's guide is over (its record points past the last step; a running guide freezes the
    // level clock and filters clicks).
    public Host(bool guideDone = false)
    {
        Directory.CreateDirectory(SaveDir);
        if (guideDone) Save("GuideRecord", "step", "4");
    }

    // A player past the guide with levels 1..9 open; customInfo: key, value, ... of the CustonInfo record.
    public static Host Player(params string[] customInfo)
    {
        var host = new Host(true);
        host.Save("PlayerInfo", "ClearStage", "9");
        if (customInfo.Length > 0) host.Save("CustonInfo", customInfo);
        return host;
    }

    // The login window, then the level map.
    public const string ToLevelMap = "wait 1\nclick btn_login\nwait 1\n";

    // The level map, then the info window of level n (8 levels a page).
    public static string ToInfo(int n)
    {
        return ToLevelMap + "click btn_item_0" + (n - 1) % 8 + (n > 8 ? "#2" : "") + "\nwait 1\n";
    }

    // Level n started with GO, `wait` seconds later (after 6 its intro is over).
    public static string ToLevel(int n, string wait = "6")
    {
        return ToInfo(n) + "click btn_go\nwait " + wait + "\n";
    }

    // Joystick push in direction (dx, dz) for `seconds` (the hero walks 3 tiles a second), then let go.
    public static string Walk(int dx, int dz, string seconds)
    {
        return "drag JoyClick " + dx + " " + dz + "\nwait " + seconds + "\nenddrag JoyClick\n";
    }

    // PlayerModel.GetTimeStap: seconds since 2017-06-01.
    public static int TimeStamp()
    {
        return (int)(DateTime.Now - new DateTime(2017, 6, 1).ToLocalTime()).TotalSeconds;
    }

    public static string Today()
    {
        return DateTime.Now.ToString("d", CultureInfo.InvariantCulture);
    }

    // With `pause`, stops feeding commands for that many real seconds before `then` (the game reads the wall clock
    // for stamina).
    public string Run(string commands, string window = null, int pause = 0, string then = "")
    {
        var psi = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll") + (window == null ? "" : " --window " + window))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        psi.Environment["GAME_SAVE_DIR"] = SaveDir;
        using (var p = Process.Start(psi))
        {
            var output = p.StandardOutput.ReadToEndAsync();
            var err = p.StandardError.ReadToEndAsync();
            p.StandardInput.Write(commands);
            p.StandardInput.Flush();
            Thread.Sleep(pause * 1000);
            p.StandardInput.Write(then + "\nquit\n");
            p.StandardInput.Close();
            p.WaitForExit();
            Output = output.Result + err.Result;
        }
        return Output;
    }

    // Runs the commands; nothing may have thrown on the way (exceptions are logged as "ERROR: ...").
    public void Play(string commands)
    {
        Run(commands);
        Assert.DoesNotContain("ERROR", Output);
    }

    // A saved record as key -> value.
    public Dictionary<string, string> Record(string name)
    {
        string path = Path.Combine(SaveDir, name + ".txt");
        if (!File.Exists(path)) return new Dictionary<string, string>();
        return File.ReadAllLines(path).Where(l => l.Contains('\t'))
            .ToDictionary(l => l.Split('\t')[0], l => l.Split('\t')[1]);
    }

    public void Save(string name, params string[] keyValues)
    {
        var lines = new List<string>();
        for (int i = 0; i + 1 < keyValues.Length; i += 2) lines.Add(keyValues[i] + "\t" + keyValues[i + 1]);
        File.WriteAllLines(Path.Combine(SaveDir, name + ".txt"), lines);
    }

    // The part of the output after the last "> command" line that starts with `command`.
    public string After(string command)
    {
        int i = Output.LastIndexOf("> " + command, StringComparison.Ordinal);
        return i < 0 ? "" : Output.Substring(i);
    }

    // The output before that line.
    public string Before(string command)
    {
        return Output.Substring(0, Output.LastIndexOf("> " + command, StringComparison.Ordinal));
    }

    // From that line up to the next command that starts with `to`.
    public string Between(string from, string to)
    {
        string rest = After(from);
        return rest.Substring(0, rest.IndexOf("> " + to, StringComparison.Ordinal));
    }

    // The output of the n-th `show` (1-based) up to the next command; with `window`, only that window's part.
    public string Show(int n, string window = null)
    {
        string part = Output.Split("> show\n")[n];
        int end = part.IndexOf("\n> ", StringComparison.Ordinal);
        part = end < 0 ? part : part.Substring(0, end + 1);
        if (window == null) return part;
        int i = part.IndexOf("== " + window + "\n", StringComparison.Ordinal);
        if (i < 0) return "";
        end = part.IndexOf("\n== ", i + 1, StringComparison.Ordinal);
        return end < 0 ? part.Substring(i) : part.Substring(i, end + 1 - i);
    }

    // A grid printed by `map`: the hero's hp and position in tiles, and the rows from the top (highest y) down.
    public class Map
    {
        public int Hp;
        public float X, Y;
        public string[] Rows;

        // Cell (x, y), y counted from the bottom.
        public char Cell(int x, int y)
        {
            return Rows[Rows.Length - 1 - y][x];
        }
    }

    // Each `map` printed, in output order.
    public List<Map> Maps()
    {
        return Regex.Matches(Output, @"map level \d+ hp (\d+) at (\S+) (\S+)\n((?:[ .BMP*]+\n)+)")
            .Select(m => new Map { Hp = int.Parse(m.Groups[1].Value), X = float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture),
                Y = float.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture), Rows = m.Groups[4].Value.TrimEnd('\n').Split('\n') })
            .ToList();
    }
}
