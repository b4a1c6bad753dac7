using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

// Runs the headless host (example/) as the player would start it, with a fresh save folder, and returns what it
// printed. Records can be written into the save folder first, and read back after.
public class Host
{
    public readonly string SaveDir = Path.Combine(Path.GetTempPath(), "boxpuzzle-test-" + Guid.NewGuid().ToString("N"));
    public string Output = "";

    public Host()
    {
        Directory.CreateDirectory(SaveDir);
    }

    // The login window, then the level map.
    public const string ToLevelMap = "wait 1\nclick btn_login\nwait 1\n";

    // The level map, level 1's info window, then level 1 started and its intro over.
    public const string ToLevel1 = ToLevelMap + "click btn_item_00\nwait 1\nclick btn_go\nwait 6\n";

    public string Run(string commands, string window = null)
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
            var err = p.StandardError.ReadToEndAsync();
            p.StandardInput.Write(commands + "\nquit\n");
            p.StandardInput.Close();
            Output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            Output += err.Result;
        }
        return Output;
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
}
