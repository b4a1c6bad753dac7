// The headless host: builds the scene the Unity player would load (cameras and the game's start object), drives
// the engine stand-in's frame loop at a fixed step, and plays commands read from standard input, one a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Frame length in seconds handed to every PlayerLoop call, so each command that advances the
    /// game moves it in frames of this size.
    /// </summary>
    private const float Step = 0.02f;

    public static int Main(string[] args)
    {
        // UTF-8 output keeps non-ASCII window text readable, and the invariant culture makes
        // float.Parse in commands and the F2 coordinates of map use '.' on any machine.
        Console.OutputEncoding = Encoding.UTF8;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        string first = null;
        // Stops one short of the end so args[i + 1] exists; a trailing --window with no value is
        // ignored, and with several the last one wins.
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--window") first = args[i + 1];
        }

        GameObject main = new GameObject("Main Camera");
        Camera camera = main.AddComponent<Camera>();
        // GameingStatus.OnEnterStatus later fetches this CameraMove through Camera.main, so the
        // camera and its component must exist before the game starts.
        CameraMove follow = main.AddComponent<CameraMove>();
        follow.MainCamer = camera;
        // at CameraMove's offset behind and above the map's centre, looking at it (CameraMove then keeps the offset to
        // its target, the hero or the map's centre)
        main.transform.position = follow.offpos;
        main.transform.LookAt(Vector3.zero);
        GameObject ui = new GameObject("UICamera");
        UIManager.s_UIcamera = ui.AddComponent<Camera>();
        UIManager.s_UIcamera.orthographic = true;
        GameStart start = new GameObject("GameStart").AddComponent<GameStart>();
        // Set before the first Tick, since GameStart.Start reads firstWindow when it opens the
        // first window.
        if (first != null) start.firstWindow = first;
        // One frame so GameStart.Start runs and the first window is open before any command is
        // read.
        PlayerLoop.Tick(Step);

        string line;
        while ((line = Console.In.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with '#' are skipped without an echo, so scripts can
            // carry comments.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            // Every other line, quit included, is echoed with "> " so the output reads as a
            // transcript of commands and results.
            Console.WriteLine("> " + line);
            if (line == "quit") break;
            // Any exception from a command (a missing argument, a bad number, an unknown key name,
            // an element not found) prints as ERROR and the loop goes on with the next line.
            try
            {
                Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            }
            catch (Exception e)
            {
                Console.WriteLine("ERROR: " + e.Message);
            }
        }
        // Returns 0 whether input ended, quit was read or commands failed.
        return 0;
    }

    private static void Run(string[] c)
    {
        // c is never empty, because blank lines are dropped before splitting.
        switch (c[0])
        {
            case "wait":
                // wait S runs the game for S seconds in Step-long frames.
                PlayerLoop.Run(float.Parse(c[1]), Step);
                break;
            case "click":
                // click NAME[#N] [ARG]: the optional third word goes to FireClick as is; a miss
                // only prints a notice, and one frame follows so the handler's effects show.
                Report(UIManager.FireClick(Name(c[1]), c.Length > 2 ? c[2] : null, Index(c[1])), c[1]);
                PlayerLoop.Tick(Step);
                break;
            case "press":
                // press NAME[#N] [X Y]: with coordinates, one touch at that screen point is set
                // before the press-down; without them the touch list stays as it was.
                if (c.Length > 3) Input.SetTouches(new[] { new Touch { position = new Vector2(float.Parse(c[2]), float.Parse(c[3])) } });
                Report(UIManager.FireLongPress(Name(c[1]), InputUIEventType.PressDown, null, Index(c[1])), c[1]);
                PlayerLoop.Tick(Step);
                break;
            case "release":
                Input.SetTouches(new Touch[0]);
                Report(UIManager.FireLongPress(Name(c[1]), InputUIEventType.PressUp, null, Index(c[1])), c[1]);
                PlayerLoop.Tick(Step);
                break;
            case "key":
                // Key names match KeyCode ignoring case; "key space 0.5" holds it 0.5 s (default
                // one Step), then releases it and runs one more frame so the release is seen.
                KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), c[1], true);
                Input.SetKey(key, true);
                PlayerLoop.Run(c.Length > 2 ? float.Parse(c[2]) : Step, Step);
                Input.SetKey(key, false);
                PlayerLoop.Tick(Step);
                break;
            case "tap":
                // a finger on the level (on no window's control) over the centre of tile (X, Y)
                Input.mousePosition = Camera.main.WorldToScreenPoint(LorvaLor.GetInstence().GetPos(int.Parse(c[1]), int.Parse(c[2])));
                // Down for one frame and up for the next, so GameingStatus.OnUpdate sees a single
                // press.
                Input.SetMouseButton(0, true);
                PlayerLoop.Tick(Step);
                Input.SetMouseButton(0, false);
                PlayerLoop.Tick(Step);
                break;
            case "drag":
                // drag NAME X Z gives the joystick a vector on the ground plane (y = 0); an
                // unknown element yields a null joystick and so an ERROR line.
                Joystick(c[1]).OnDrag(new Vector3(float.Parse(c[2]), 0, float.Parse(c[3])));
                PlayerLoop.Tick(Step);
                break;
            case "enddrag":
                Joystick(c[1]).OnEndDrag();
                PlayerLoop.Tick(Step);
                break;
            case "text":
                // an element the prefab does not list is made by the newest window, as the game's GetText would
                List<UIWindowBase> open = UIManager.GetOpenWindows();
                // With no open window at all, open[open.Count - 1] throws and the command reports
                // ERROR.
                GameObject go = Find(c[1]) ?? open[open.Count - 1].GetText(c[1]).gameObject;
                // The value is the remaining words joined by single spaces; "text Name" alone sets
                // an empty string.
                string value = string.Join(" ", c, 2, c.Length - 2);
                InputField input = go.GetComponent<InputField>();
                // An InputField takes the value first; otherwise the element's Text, added if
                // absent, is set.
                if (input != null) input.text = value;
                else (go.GetComponent<Text>() ?? go.AddComponent<Text>()).text = value;
                break;
            case "show":
                foreach (UIWindowBase w in UIManager.GetOpenWindows())
                {
                    Console.WriteLine("== " + w.gameObject.name);
                    Print(w.transform, 1, true);
                }
                break;
            case "map":
                PrintMap();
                break;
            case "vibrate":
                // vibrate ARG builds a new AutoTest per command with a fresh Text holding ARG as
                // its input, then plays it.
                AutoTest auto = new GameObject("AutoTest").AddComponent<AutoTest>();
                auto.input = new GameObject("input").AddComponent<Text>();
                auto.input.text = c[1];
                auto.Play();
                break;
            case "vibrate-test":
                new GameObject("Test").AddComponent<Test>().Vibrate();
                break;
            case "vibrate-stop":
                new GameObject("Test").AddComponent<Test>().StopVibrate();
                break;
            default:
                Console.WriteLine("unknown command: " + c[0]);
                break;
        }
    }

    // "name" or "name#N": the N-th element of that name (1-based, in creation order).
    private static string Name(string arg)
    {
        // Requires i > 0, so a name starting with '#' keeps it; "Button#2" gives "Button".
        int i = arg.LastIndexOf('#');
        return i > 0 ? arg.Substring(0, i) : arg;
    }

    private static int Index(string arg)
    {
        int i = arg.LastIndexOf('#');
        // "Button#2" gives index 1 and a plain name 0; a non-numeric suffix throws and is reported
        // as ERROR.
        return i > 0 ? int.Parse(arg.Substring(i + 1)) - 1 : 0;
    }

    private static void Report(bool found, string element)
    {
        if (!found) Console.WriteLine("no clickable element " + element);
    }

    private static UGUIJoyStick_hide Joystick(string element)
    {
        GameObject go = Find(element);
        return go == null ? null : go.GetComponent<UGUIJoyStick_hide>();
    }

    private static GameObject Find(string element)
    {
        List<UIWindowBase> windows = UIManager.GetOpenWindows();
        // Walks the windows from the last one back, so a match in a later window shadows a
        // same-named element in an earlier one.
        for (int i = windows.Count - 1; i >= 0; i--)
        {
            Transform t = Find(windows[i].transform, element);
            if (t != null) return t.gameObject;
        }
        return null;
    }

    private static Transform Find(Transform root, string element)
    {
        // Depth-first, parent before children, first match wins; the root itself can match.
        if (root.gameObject.name == element) return root;
        for (int i = 0; i < root.childCount; i++)
        {
            Transform t = Find(root.GetChild(i), element);
            if (t != null) return t;
        }
        return null;
    }

    private static void Print(Transform root, int depth, bool shown)
    {
        for (int i = 0; i < root.childCount; i++)
        {
            Transform t = root.GetChild(i);
            // A child counts as shown only if every ancestor was shown and it is itself
            // activeSelf; anything else is tagged (hidden).
            bool on = shown && t.gameObject.activeSelf;
            Text text = t.gameObject.GetComponent<Text>();
            string line = new string(' ', depth * 2) + t.gameObject.name + (on ? "" : " (hidden)");
            // Newlines are escaped so each element stays on one output line.
            if (text != null && !string.IsNullOrEmpty(text.text)) line += ": " + text.text.Replace("\n", "\\n");
            Console.WriteLine(line);
            Print(t, depth + 1, on);
        }
    }

    // Floor '.', box 'B', monster 'M', drop '*', player 'P'; the top line is the highest y.
    private static void PrintMap()
    {
        LevelInfo info = Game.LvInfo;
        if (info == null) { Console.WriteLine("no level"); return; }
        // drawn over one another in this order
        const string order = ".*BMP";
        // Cells start as '\0', for which order.IndexOf gives -1, so any drawn object beats an
        // empty cell.
        char[,] cells = new char[info.m_x_pos, info.m_y_pos];
        foreach (SceneObject o in LorvaLor.GetInstence().GetAllScObjects())
        {
            // Null, dead and off-grid objects are skipped, which also keeps the array index in
            // range.
            if (o == null || o.isdie || o.x < 0 || o.y < 0 || o.x >= info.m_x_pos || o.y >= info.m_y_pos) continue;
            char ch;
            switch (o.type)
            {
                case LorvaLor.Layer.player: ch = 'P'; break;
                case LorvaLor.Layer.monster: ch = 'M'; break;
                case LorvaLor.Layer.box: ch = 'B'; break;
                case LorvaLor.Layer.drop: ch = '*'; break;
                case LorvaLor.Layer.back: ch = '.'; break;
                default: continue;
            }
            // Higher in order overwrites lower: a box 'B' (2) then a player 'P' (4) on one tile
            // shows P, and a floor '.' (0) met afterwards does not replace it.
            if (order.IndexOf(ch) > order.IndexOf(cells[o.x, o.y])) cells[o.x, o.y] = ch;
        }
        // the hero's position in tiles (x, y), as `tap` and the grid count them
        Vector3 zero = LorvaLor.GetInstence().GetPos(0, 0), unit = LorvaLor.GetInstence().GetPos(1, 1) - zero;
        Vector3 hero = LorvaLor.GetInstence().GetPlayerPos();
        Console.WriteLine("map level " + info.m_levelID + " hp " + PlayerModel.GetInstence().hero.ATTR_hp
            + " at " + ((hero.x - zero.x) / unit.x).ToString("F2") + " " + ((hero.z - zero.z) / unit.z).ToString("F2"));
        for (int y = info.m_y_pos - 1; y >= 0; y--)
        {
            StringBuilder sb = new StringBuilder();
            // Tiles with nothing drawn print as a space.
            for (int x = 0; x < info.m_x_pos; x++) sb.Append(cells[x, y] == 0 ? ' ' : cells[x, y]);
            Console.WriteLine(sb.ToString());
        }
    }
}
