// Stand-in for the framework's tween system (AnimSystem): moves, scales, fades and custom Vector4 tweens ticked by the framework driver.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public delegate void AnimCallBack(params object[] arg);

public enum InterpType
{
    Default,
    InOutBack,
    OutBack,
    OutQuad,
    OutCubic,
    InOutExpo,
    InBack,
}

public enum RepeatType
{
    Once,
}

// Handle of one running tween.
public class AnimData
{
    internal GameObject m_target;
    internal float m_startTime;
    internal float m_duration;
    internal bool m_ignoreTimeScale;
    internal InterpType m_interp;
    internal AnimCallBack m_callBack;
    internal object[] m_parameter;
    internal bool m_started;
    internal bool m_isDone;
    internal Action m_begin;
    internal Action<float> m_apply;  // called with the eased progress
}

public static class AnimSystem
{
    private static readonly List<AnimData> s_anims = new List<AnimData>();

    // Moves go's localPosition from `from` (null = its value when the move starts) to `to`. Callers pass isLocal true and toTransform null.
    public static AnimData Move(GameObject go, Vector3? from, Vector3 to, float delayTime = 0f, float time = 0.5f, bool isLocal = true,
        InterpType interp = InterpType.Default, bool IsIgnoreTimeScale = false, RepeatType repeatType = RepeatType.Once, int repeatCount = -1,
        Transform toTransform = null, AnimCallBack callBack = null, object[] parameter = null)
    {
        Transform tr = go.transform;
        Vector3 start = Vector3.zero;
        AnimData data = Create(go, delayTime, time, interp, IsIgnoreTimeScale, callBack, parameter);
        data.m_begin = () =>
        {
            start = from ?? tr.localPosition;
        };
        data.m_apply = t =>
        {
            tr.localPosition = Vector3.LerpUnclamped(start, to, t);
        };
        return data;
    }

    // Moves the anchored position of a UI object.
    public static AnimData UguiMove(GameObject go, Vector3 from, Vector3 to, float time = 0.5f, float delayTime = 0f,
        InterpType interp = InterpType.Default, bool IsIgnoreTimeScale = false, RepeatType repeatType = RepeatType.Once, int repeatCount = -1,
        AnimCallBack callBack = null, object[] parameter = null)
    {
        RectTransform rect = (RectTransform)go.transform;
        AnimData data = Create(go, delayTime, time, interp, IsIgnoreTimeScale, callBack, parameter);
        data.m_apply = t =>
        {
            Vector3 value = Vector3.LerpUnclamped(from, to, t);
            rect.anchoredPosition = new Vector2(value.x, value.y);
        };
        return data;
    }

    // Fades the UI Graphics of go and of its children (callers pass isChild true).
    public static AnimData UguiAlpha(GameObject go, float from, float to, float time = 0.5f, float delayTime = 0f,
        InterpType interp = InterpType.Default, bool isChild = true, bool IsIgnoreTimeScale = false, RepeatType repeatType = RepeatType.Once,
        int repeatCount = -1, AnimCallBack animComplete = null, object[] parameter = null)
    {
        AnimData data = Create(go, delayTime, time, interp, IsIgnoreTimeScale, animComplete, parameter);
        data.m_apply = t =>
        {
            SetAlpha(go, Mathf.Lerp(from, to, t), false);
        };
        return data;
    }

    // Fades Graphics, TextMeshes and SpriteRenderers of go and of its children (callers pass isChild true).
    public static AnimData AlphaTo(GameObject go, float from, float to, float time = 0.5f, float delayTime = 0f,
        InterpType interp = InterpType.Default, bool IsIgnoreTimeScale = false, RepeatType repeatType = RepeatType.Once, int repeatCount = -1,
        bool isChild = true, AnimCallBack callBack = null, object[] parameter = null)
    {
        AnimData data = Create(go, delayTime, time, interp, IsIgnoreTimeScale, callBack, parameter);
        data.m_apply = t =>
        {
            SetAlpha(go, Mathf.Lerp(from, to, t), true);
        };
        return data;
    }

    // Scales go's localScale from `from` to `to`.
    public static AnimData Scale(GameObject go, Vector3 from, Vector3 to, float time = 0.5f, InterpType interp = InterpType.Default,
        bool IsIgnoreTimeScale = false, RepeatType repeatType = RepeatType.Once, int repeatCount = -1, float delayTime = 0f,
        AnimCallBack callBack = null, object[] parameter = null)
    {
        Transform tr = go.transform;
        AnimData data = Create(go, delayTime, time, interp, IsIgnoreTimeScale, callBack, parameter);
        data.m_apply = t =>
        {
            tr.localScale = Vector3.LerpUnclamped(from, to, t);
        };
        return data;
    }

    // Calls method every frame with the value between from and to.
    public static AnimData CustomMethodToVector4(Action<Vector4> method, Vector4 from, Vector4 to, float time = 0.5f, float delayTime = 0f,
        InterpType interp = InterpType.Default, bool IsIgnoreTimeScale = false, RepeatType repeatType = RepeatType.Once, int repeatCount = -1,
        AnimCallBack callBack = null, object[] parameter = null)
    {
        AnimData data = Create(null, delayTime, time, interp, IsIgnoreTimeScale, callBack, parameter);
        data.m_apply = t =>
        {
            method(new Vector4(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t, from.z + (to.z - from.z) * t, from.w + (to.w - from.w) * t));
        };
        return data;
    }

    // Stops every tween on go without calling back (callers pass isCallBack false).
    public static void StopAnim(GameObject go, bool isCallBack = false)
    {
        foreach (AnimData data in s_anims.ToArray())
        {
            if (ReferenceEquals(data.m_target, go))
            {
                StopAnim(data);
            }
        }
    }

    public static void StopAnim(AnimData animData)
    {
        if (animData != null)
        {
            animData.m_isDone = true;
            s_anims.Remove(animData);
        }
    }

    private static AnimData Create(GameObject go, float delayTime, float time, InterpType interp, bool ignoreTimeScale, AnimCallBack callBack, object[] parameter)
    {
        FrameworkDriver.Ensure();
        AnimData data = new AnimData();
        data.m_target = go;
        data.m_ignoreTimeScale = ignoreTimeScale;
        data.m_startTime = Timer.Now(ignoreTimeScale) + delayTime;
        data.m_duration = time;
        data.m_interp = interp;
        data.m_callBack = callBack;
        data.m_parameter = parameter ?? new object[0];
        s_anims.Add(data);
        return data;
    }

    // One frame: applies every started tween; finished ones take their end value, are removed and call back once.
    internal static void Tick()
    {
        foreach (AnimData data in s_anims.ToArray())
        {
            if (data.m_isDone)
            {
                continue;
            }
            if (!ReferenceEquals(data.m_target, null) && data.m_target == null)
            {
                StopAnim(data);
                continue;
            }
            float now = Timer.Now(data.m_ignoreTimeScale);
            if (now < data.m_startTime)
            {
                continue;
            }
            float t = data.m_duration <= 0f ? 1f : Mathf.Clamp01((now - data.m_startTime) / data.m_duration);
            try
            {
                if (!data.m_started)
                {
                    data.m_started = true;
                    if (data.m_begin != null)
                    {
                        data.m_begin();
                    }
                }
                data.m_apply(Ease(data.m_interp, t));
            }
            catch (Exception e)
            {
                Debug.LogError("AnimSystem: " + e);
            }
            if (t >= 1f && !data.m_isDone)
            {
                StopAnim(data);
                if (data.m_callBack != null)
                {
                    try
                    {
                        data.m_callBack(data.m_parameter);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("AnimSystem callback: " + e);
                    }
                }
            }
        }
    }

    // Eased progress for t in 0..1 (Back curves overshoot).
    private static float Ease(InterpType interp, float t)
    {
        const float s = 1.70158f;
        switch (interp)
        {
            case InterpType.OutQuad:
                return 1f - (1f - t) * (1f - t);
            case InterpType.OutCubic:
                return 1f - (1f - t) * (1f - t) * (1f - t);
            case InterpType.InBack:
                return t * t * ((s + 1f) * t - s);
            case InterpType.OutBack:
                {
                    float u = t - 1f;
                    return u * u * ((s + 1f) * u + s) + 1f;
                }
            case InterpType.InOutBack:
                {
                    float s2 = s * 1.525f;
                    float u = t * 2f;
                    if (u < 1f)
                    {
                        return 0.5f * (u * u * ((s2 + 1f) * u - s2));
                    }
                    u -= 2f;
                    return 0.5f * (u * u * ((s2 + 1f) * u + s2) + 2f);
                }
            case InterpType.InOutExpo:
                if (t <= 0f)
                {
                    return 0f;
                }
                if (t >= 1f)
                {
                    return 1f;
                }
                return t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 1f - 0.5f * (float)Math.Pow(2, -20 * t + 10);
        }
        return t;
    }

    private static void SetAlpha(GameObject go, float alpha, bool includeWorld)
    {
        Graphic graphic = go.GetComponent<Graphic>();
        if (graphic != null)
        {
            Color c = graphic.color;
            c.a = alpha;
            graphic.color = c;
        }
        if (includeWorld)
        {
            TextMesh mesh = go.GetComponent<TextMesh>();
            if (mesh != null)
            {
                Color c = mesh.color;
                c.a = alpha;
                mesh.color = c;
            }
            SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
            if (sprite != null)
            {
                Color c = sprite.color;
                c.a = alpha;
                sprite.color = c;
            }
        }
        Transform tr = go.transform;
        for (int i = 0; i < tr.childCount; i++)
        {
            SetAlpha(tr.GetChild(i).gameObject, alpha, includeWorld);
        }
    }
}
