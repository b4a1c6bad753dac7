// Stand-in for the framework's resources: placeholder sprites (ResourceManager), the object pool (GameObjectManager) and the prefab description Resources/Prefabs.txt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class ResourceManager
{
    // A blank placeholder of that name (Sprite; other types give null).
    public static T Load<T>(string name) where T : UnityEngine.Object
    {
        return Resources.Load(name, typeof(T)) as T;
    }
}

public static class GameObjectManager
{
    // Pooled objects by name (an object's name is its prefab name); s_uses counts how often each was handed out.
    private static readonly Dictionary<string, List<GameObject>> s_pool = new Dictionary<string, List<GameObject>>();
    private static readonly Dictionary<GameObject, int> s_uses = new Dictionary<GameObject, int>();
    private static List<Action> s_pending = new List<Action>();

    // An object named `name` (reused from the pool or made from its description) under parent (null = world root).
    public static GameObject CreateGameObjectByPool(string name, GameObject parent = null, bool isSetActive = true)
    {
        bool ui = parent != null && parent.transform is RectTransform;
        GameObject go = TakeFromPool(name);
        if (go == null)
        {
            go = Prefabs.NewObject(name, null, ui);
            Prefabs.Build(go, name);
        }
        else if (ui && !(go.transform is RectTransform))
        {
            go.AddComponent<RectTransform>();
        }
        int uses;
        s_uses.TryGetValue(go, out uses);
        s_uses[go] = uses + 1;
        Prefabs.Place(go, parent != null ? parent.transform : null);
        go.SetActive(isSetActive);
        return go;
    }

    // Calls back with the object on a later frame.
    public static void CreateGameObjectByPoolAsync(string name, Action<GameObject> callBack, GameObject parent)
    {
        FrameworkDriver.Ensure();
        s_pending.Add(() => callBack(CreateGameObjectByPool(name, parent)));
    }

    // Puts the object back into the pool (deactivated unless isSetInactive is false); it lives on for reuse.
    public static void DestroyGameObjectByPool(GameObject go, bool isSetInactive = true)
    {
        if (go == null)
        {
            return;
        }
        List<GameObject> list;
        if (!s_pool.TryGetValue(go.name, out list))
        {
            list = new List<GameObject>();
            s_pool[go.name] = list;
        }
        if (list.Contains(go))
        {
            return;
        }
        if (isSetInactive)
        {
            go.SetActive(false);
        }
        list.Add(go);
    }

    // Puts the object back into the pool after `time` seconds (unless it was reused or pooled meanwhile).
    public static void DestroyGameObjectByPool(GameObject go, float time)
    {
        if (go == null)
        {
            return;
        }
        int uses;
        s_uses.TryGetValue(go, out uses);
        Timer.DelayCallBack(time, delegate (object[] args)
        {
            int now;
            s_uses.TryGetValue(go, out now);
            if (go != null && now == uses)
            {
                DestroyGameObjectByPool(go);
            }
        });
    }

    // Destroys every pooled (unused) instance.
    public static void CleanPool()
    {
        foreach (string name in new List<string>(s_pool.Keys))
        {
            CleanPoolByName(name);
        }
    }

    public static void CleanPoolByName(string name)
    {
        List<GameObject> list;
        if (!s_pool.TryGetValue(name, out list))
        {
            return;
        }
        s_pool.Remove(name);
        foreach (GameObject go in list)
        {
            if (go != null)
            {
                UnityEngine.Object.Destroy(go);
            }
        }
    }

    private static GameObject TakeFromPool(string name)
    {
        List<GameObject> list;
        if (!s_pool.TryGetValue(name, out list))
        {
            return null;
        }
        while (list.Count > 0)
        {
            GameObject go = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
            if (go != null)
            {
                return go;
            }
        }
        return null;
    }

    // One frame: the asynchronous creations asked for before it.
    internal static void Tick()
    {
        List<Action> pending = s_pending;
        s_pending = new List<Action>();
        foreach (Action action in pending)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogError("CreateGameObjectByPoolAsync: " + e);
            }
        }
    }
}

// The prefab description Resources/Prefabs.txt: lines "Path Component1 Component2 ...", Path = Name, Name/child or Name/child/grandchild;
// a token "@x,y" instead of a component places that object at local position (x, y).
// Listed children are made when Name is instantiated; components are found by simple type name (game assembly first, then UnityEngine).
internal static class Prefabs
{
    private class Entry
    {
        public string[] path;
        public string[] components;
    }

    private static Dictionary<string, List<Entry>> s_entries;
    private static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
    private static readonly HashSet<string> s_reported = new HashSet<string>();

    private static void Load()
    {
        s_entries = new Dictionary<string, List<Entry>>();
        string file = Path.Combine(DataParse.ResourcesDir, "Prefabs.txt");
        if (!File.Exists(file))
        {
            Debug.LogError("Prefabs: no " + file);
            return;
        }
        foreach (string raw in File.ReadAllLines(file, Encoding.UTF8))
        {
            string line = raw.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            string[] path = parts[0].Split('/');
            Entry entry = new Entry { path = path[1..], components = parts[1..] };
            List<Entry> list;
            if (!s_entries.TryGetValue(path[0], out list))
            {
                list = new List<Entry>();
                s_entries[path[0]] = list;
            }
            list.Add(entry);
        }
    }

    // A new GameObject (UI: with a RectTransform) under parent, at its local origin.
    internal static GameObject NewObject(string name, Transform parent, bool ui)
    {
        GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        Place(go, parent);
        return go;
    }

    // Puts go under parent (null = world root, keeping its world place); under a parent it sits at the local origin.
    internal static void Place(GameObject go, Transform parent)
    {
        go.transform.parent = parent;
        if (parent != null)
        {
            go.transform.localPosition = Vector3.zero;
            go.transform.localEulerAngles = Vector3.zero;
            go.transform.localScale = Vector3.one;
        }
    }

    // A new UI object `name` built from its description, and its component of `type` (added when missing).
    internal static Component Make(string name, Transform parent, Type type)
    {
        GameObject go = NewObject(name, parent, true);
        Build(go, name);
        return go.GetComponent(type) ?? go.AddComponent(type);
    }

    internal static T GetOrAdd<T>(GameObject go) where T : Component
    {
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    // Gives root the children and components its description lists.
    internal static void Build(GameObject root, string name)
    {
        if (s_entries == null)
        {
            Load();
        }
        List<Entry> entries;
        if (!s_entries.TryGetValue(name, out entries))
        {
            return;
        }
        bool ui = root.transform is RectTransform;
        foreach (Entry entry in entries)
        {
            Transform target = root.transform;
            foreach (string part in entry.path)
            {
                target = target.Find(part) ?? NewObject(part, target, ui).transform;
            }
            foreach (string component in entry.components)
            {
                if (component.StartsWith("@"))
                {
                    string[] xy = component.Substring(1).Split(',');
                    target.localPosition = new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture), 0);
                    continue;
                }
                Type type = FindType(component);
                if (type == null || !typeof(Component).IsAssignableFrom(type))
                {
                    if (s_reported.Add(component))
                    {
                        Debug.Log("Prefabs.txt: unknown component " + component + " (skipped)");
                    }
                    continue;
                }
                if (target.gameObject.GetComponent(type) == null)
                {
                    target.gameObject.AddComponent(type);
                }
            }
        }
    }

    // The (not nested) type of that simple name: game assembly first, then UnityEngine.
    internal static Type FindType(string simpleName)
    {
        Type found;
        if (!s_types.TryGetValue(simpleName, out found))
        {
            foreach (string assemblyName in new[] { "Game", "UnityEngine" })
            {
                Assembly assembly = Array.Find(AppDomain.CurrentDomain.GetAssemblies(), a => a.GetName().Name == assemblyName);
                found = assembly == null ? null : Array.Find(assembly.GetTypes(), t => t.Name == simpleName && !t.IsNested);
                if (found != null)
                {
                    break;
                }
            }
            s_types[simpleName] = found;
        }
        return found;
    }
}
