// Stand-in for the framework's application services: statuses, the enum-keyed event bus, timers, audio log, system info and the frame driver.
using System;
using System.Collections.Generic;
using UnityEngine;

public delegate void CallBack();
public delegate void TimerCallBack(params object[] l_objs);
public delegate void EventHandle(params object[] args);

// Base of the game's application statuses (MainMenuStatus, GameingStatus).
public abstract class ApplicationStatus
{
    public virtual void OnEnterStatus()
    {
    }

    public virtual void OnExitStatus()
    {
    }

    // Every frame while this is the current status.
    public virtual void OnUpdate()
    {
    }
}

public static class ApplicationStatusManager
{
    private static readonly Dictionary<Type, ApplicationStatus> s_statuses = new Dictionary<Type, ApplicationStatus>();
    private static ApplicationStatus s_current;

    // The one instance of T, made on first use.
    public static T GetStatus<T>() where T : ApplicationStatus, new()
    {
        ApplicationStatus status;
        if (!s_statuses.TryGetValue(typeof(T), out status))
        {
            status = new T();
            s_statuses[typeof(T)] = status;
        }
        return (T)status;
    }

    // Leaves the current status, closes every window and enters T.
    public static void EnterStatus<T>() where T : ApplicationStatus, new()
    {
        if (s_current != null)
        {
            s_current.OnExitStatus();
        }
        UIManager.CloseAllUI();
        s_current = GetStatus<T>();
        s_current.OnEnterStatus();
    }

    public static ApplicationStatus GetCurrentStatus()
    {
        return s_current;
    }
}

// Event bus keyed by enum values (type and value, as the game's enums overlap as ints).
public static class GlobalEvent
{
    private static readonly Dictionary<Enum, List<EventHandle>> s_events = new Dictionary<Enum, List<EventHandle>>();

    // Callers pass isUseOnce false only.
    public static void AddEvent(Enum type, EventHandle handle, bool isUseOnce = false)
    {
        List<EventHandle> list;
        if (!s_events.TryGetValue(type, out list))
        {
            list = new List<EventHandle>();
            s_events[type] = list;
        }
        list.Add(handle);
    }

    public static void RemoveEvent(Enum type, EventHandle handle)
    {
        List<EventHandle> list;
        if (s_events.TryGetValue(type, out list))
        {
            list.RemoveAll(h => h == handle);
        }
    }

    // Calls every handler registered for `type` (over a copy, so handlers may add or remove handlers).
    public static void DispatchEvent(Enum type, params object[] args)
    {
        List<EventHandle> list;
        if (!s_events.TryGetValue(type, out list))
        {
            return;
        }
        foreach (EventHandle handle in list.ToArray())
        {
            try
            {
                handle(args);
            }
            catch (Exception e)
            {
                Debug.LogError("GlobalEvent " + type + ": " + e);
            }
        }
    }
}

// Handle of a timer (DelayCallBack / AddTimer).
public class TimerEvent
{
    internal string m_name;
    internal float m_spacing;
    internal int m_callsLeft;
    internal bool m_isIgnoreTimeScale;
    internal TimerCallBack m_callBack;
    internal object[] m_objs;
    internal float m_nextTime;
    internal bool m_isDone;
}

// Timers run by the framework driver on scaled time (Time.time), or on Time.realtimeSinceStartup when isIgnoreTimeScale.
public static class Timer
{
    private static readonly List<TimerEvent> s_timers = new List<TimerEvent>();

    // Calls callBack once after delayTime seconds, with objs as its arguments.
    public static TimerEvent DelayCallBack(float delayTime, TimerCallBack callBack, params object[] objs)
    {
        return Add(delayTime, false, 1, null, callBack, objs);
    }

    // Calls callBack every spacing seconds, callCount times (-1 = forever).
    public static TimerEvent AddTimer(float spacing, bool isIgnoreTimeScale, int callCount, string timerName, TimerCallBack callBack, params object[] objs)
    {
        if (timerName != null)
        {
            DestroyTimer(timerName);
        }
        return Add(spacing, isIgnoreTimeScale, callCount, timerName, callBack, objs);
    }

    // Callers pass isCallBack false only.
    public static void DestroyTimer(TimerEvent timer, bool isCallBack = false)
    {
        if (timer != null)
        {
            timer.m_isDone = true;
            s_timers.Remove(timer);
        }
    }

    public static void DestroyTimer(string timerName)
    {
        foreach (TimerEvent timer in s_timers.ToArray())
        {
            if (timer.m_name == timerName)
            {
                DestroyTimer(timer);
            }
        }
    }

    public static bool GetIsExistTimer(string timerName)
    {
        return s_timers.Exists(timer => timer.m_name == timerName);
    }

    private static TimerEvent Add(float spacing, bool isIgnoreTimeScale, int callCount, string timerName, TimerCallBack callBack, object[] objs)
    {
        FrameworkDriver.Ensure();
        TimerEvent timer = new TimerEvent();
        timer.m_name = timerName;
        timer.m_spacing = spacing;
        timer.m_callsLeft = callCount;
        timer.m_isIgnoreTimeScale = isIgnoreTimeScale;
        timer.m_callBack = callBack;
        timer.m_objs = objs ?? new object[0];
        timer.m_nextTime = Now(isIgnoreTimeScale) + spacing;
        s_timers.Add(timer);
        return timer;
    }

    internal static float Now(bool isIgnoreTimeScale)
    {
        return isIgnoreTimeScale ? Time.realtimeSinceStartup : Time.time;
    }

    // One frame: fires every due timer (a repeating timer, whose spacing callers keep above 0, catches up when the
    // frame was longer than its spacing).
    internal static void Tick()
    {
        foreach (TimerEvent timer in s_timers.ToArray())
        {
            while (!timer.m_isDone && Now(timer.m_isIgnoreTimeScale) >= timer.m_nextTime)
            {
                timer.m_nextTime += timer.m_spacing;
                if (--timer.m_callsLeft == 0)
                {
                    DestroyTimer(timer);
                }
                try
                {
                    timer.m_callBack(timer.m_objs);
                }
                catch (Exception e)
                {
                    Debug.LogError("Timer " + (timer.m_name ?? "DelayCallBack") + ": " + e);
                }
            }
        }
    }
}

// Logs what would be played (there is no audio headless).
public static class AudioManager
{
    public static float s_SoundVolume = 1f;
    public static float s_MusicVolume = 1f;

    public static void PlaySound2D(string soundName, float volume = 1f, bool isLoop = false)
    {
        Debug.Log("[Audio] sound " + soundName + " volume " + (volume * s_SoundVolume) + (isLoop ? " loop" : ""));
    }

    public static void StopSound2D(string soundName)
    {
        Debug.Log("[Audio] stop sound " + soundName);
    }

    public static void PlayMusic2D(string musicName, bool isLoop, float volume)
    {
        Debug.Log("[Audio] music " + musicName + " volume " + (volume * s_MusicVolume) + (isLoop ? " loop" : ""));
    }
}

public static class SystemInfoTool
{
    public enum SystemInfoNames
    {
        bundleidentifier,
        version,
    }

    public static string GetSysInfo(SystemInfoNames infoName)
    {
        return GetSysInfo(infoName.ToString());
    }

    // The name of a SystemInfoNames value ("bundleidentifier", "version"); unknown names give "".
    public static string GetSysInfo(string infoName)
    {
        switch (infoName)
        {
            case "bundleidentifier":
                return "com.example.boxpuzzle";
            case "version":
                return "1.0.0";
        }
        return string.Empty;
    }
}

// Progress of a load step (LoadingWindow).
public class LoadState
{
    public float progress;
    public bool isDone;
}

// The framework's frame driver: a MonoBehaviour on "[Framework]", made on first use, running the current status and ticking timers, anims, UI presses and the guide.
public class FrameworkDriver : MonoBehaviour
{
    private static FrameworkDriver s_instance;

    internal static FrameworkDriver Ensure()
    {
        if (s_instance == null)
        {
            s_instance = new GameObject("[Framework]").AddComponent<FrameworkDriver>();
        }
        return s_instance;
    }

    private void Update()
    {
        Step("Status", () => ApplicationStatusManager.GetCurrentStatus()?.OnUpdate());
        Step("Timer", Timer.Tick);
        Step("AnimSystem", AnimSystem.Tick);
        Step("UIManager", UIManager.Tick);
        Step("GameObjectManager", GameObjectManager.Tick);
        Step("Guide", FrameWork.GuideSystem.GuideSystemBase.TickAll);
    }

    private static void Step(string what, Action action)
    {
        try
        {
            action();
        }
        catch (Exception e)
        {
            Debug.LogError(what + ": " + e);
        }
    }
}

namespace BW_Sound
{
    internal static class BW_SoundPlaceholder
    {
    }
}

namespace BW_Net_Http
{
    internal static class BW_Net_HttpPlaceholder
    {
    }
}
