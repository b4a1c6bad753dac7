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
}

public static class ApplicationStatusManager
{
    private static readonly Dictionary<Type, ApplicationStatus> s_statuses = new Dictionary<Type, ApplicationStatus>();
    private static ApplicationStatus s_current;

    // The one instance of T, made on first use.
    public static T GetStatus<T>() where T : ApplicationStatus
    {
        ApplicationStatus status;
        if (!s_statuses.TryGetValue(typeof(T), out status))
        {
            status = (ApplicationStatus)Activator.CreateInstance(typeof(T), true);
            s_statuses[typeof(T)] = status;
        }
        return (T)status;
    }

    // Leaves the current status, closes every window and enters T.
    public static void EnterStatus<T>() where T : ApplicationStatus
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
    private class Listener
    {
        public EventHandle handle;
        public bool isUseOnce;
    }

    private static readonly Dictionary<Enum, List<Listener>> s_events = new Dictionary<Enum, List<Listener>>();

    public static void AddEvent(Enum type, EventHandle handle, bool isUseOnce = false)
    {
        List<Listener> list;
        if (!s_events.TryGetValue(type, out list))
        {
            list = new List<Listener>();
            s_events[type] = list;
        }
        list.Add(new Listener { handle = handle, isUseOnce = isUseOnce });
    }

    public static void RemoveEvent(Enum type, EventHandle handle)
    {
        List<Listener> list;
        if (s_events.TryGetValue(type, out list))
        {
            list.RemoveAll(l => l.handle == handle);
        }
    }

    // Calls every handler registered for `type` (over a copy, so handlers may add or remove handlers).
    public static void DispatchEvent(Enum type, params object[] args)
    {
        List<Listener> list;
        if (!s_events.TryGetValue(type, out list))
        {
            return;
        }
        if (args == null)
        {
            args = new object[0];
        }
        foreach (Listener listener in list.ToArray())
        {
            if (listener.isUseOnce)
            {
                list.Remove(listener);
            }
            try
            {
                listener.handle(args);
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
    internal int m_callCount;
    internal int m_called;
    internal bool m_isIgnoreTimeScale;
    internal TimerCallBack m_callBack;
    internal object[] m_objs;
    internal float m_nextTime;
    internal bool m_isDone;
}

// Timers run by the framework driver on scaled time (Time.time), or on Time.realtimeSinceStartup when isIgnoreTimeScale.
public static class Timer
{
    private const int c_maxCatchUp = 100;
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

    public static void DestroyTimer(TimerEvent timer, bool isCallBack = false)
    {
        if (timer == null || timer.m_isDone)
        {
            return;
        }
        timer.m_isDone = true;
        s_timers.Remove(timer);
        if (isCallBack)
        {
            Call(timer);
        }
    }

    public static void DestroyTimer(string timerName, bool isCallBack = false)
    {
        foreach (TimerEvent timer in s_timers.ToArray())
        {
            if (timer.m_name == timerName)
            {
                DestroyTimer(timer, isCallBack);
            }
        }
    }

    public static bool GetIsExistTimer(string timerName)
    {
        foreach (TimerEvent timer in s_timers)
        {
            if (timer.m_name == timerName && !timer.m_isDone)
            {
                return true;
            }
        }
        return false;
    }

    private static TimerEvent Add(float spacing, bool isIgnoreTimeScale, int callCount, string timerName, TimerCallBack callBack, object[] objs)
    {
        FrameworkDriver.Ensure();
        TimerEvent timer = new TimerEvent();
        timer.m_name = timerName;
        timer.m_spacing = spacing;
        timer.m_callCount = callCount;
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

    private static void Call(TimerEvent timer)
    {
        try
        {
            if (timer.m_callBack != null)
            {
                timer.m_callBack(timer.m_objs);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Timer " + (timer.m_name ?? "DelayCallBack") + ": " + e);
        }
    }

    // One frame: fires every due timer (a repeating timer catches up when the frame was longer than its spacing).
    internal static void Tick()
    {
        foreach (TimerEvent timer in s_timers.ToArray())
        {
            int calls = 0;
            while (!timer.m_isDone && Now(timer.m_isIgnoreTimeScale) >= timer.m_nextTime)
            {
                timer.m_called++;
                if (timer.m_callCount >= 0 && timer.m_called >= timer.m_callCount)
                {
                    timer.m_isDone = true;
                    s_timers.Remove(timer);
                }
                Call(timer);
                timer.m_nextTime += timer.m_spacing;
                calls++;
                if (calls >= c_maxCatchUp || timer.m_spacing <= 0f)
                {
                    timer.m_nextTime = Now(timer.m_isIgnoreTimeScale) + Math.Max(timer.m_spacing, 0.0001f);
                    break;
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
        switch (infoName)
        {
            case SystemInfoNames.bundleidentifier:
                return "com.example.boxpuzzle";
            case SystemInfoNames.version:
                return "1.0.0";
        }
        return string.Empty;
    }

    // The name of a SystemInfoNames value ("bundleidentifier", "version"); unknown names give "".
    public static string GetSysInfo(string infoName)
    {
        SystemInfoNames value;
        if (Enum.TryParse(infoName, out value))
        {
            return GetSysInfo(value);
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

// The framework's frame driver: a MonoBehaviour on "[Framework]", made on first use, ticking timers, anims, UI presses and the guide.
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

namespace BW_Event
{
    internal static class BW_EventPlaceholder
    {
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
