// Stand-in for the outside framework's Timer and AnimSystem tweens: only what the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public delegate void AnimCallBack(params object[] args);
public delegate void TimerCallBack(params object[] args);

public enum InterpType { Default, OutCubic, InExpo, OutQuart, InQuart }
public enum RepeatType { Once, Loop }
public enum PathType { Bezier2 }

/// <summary>Hidden object that ticks timers and tweens once a frame (a world reset clears them).</summary>
internal sealed class AnimTimerTicker : MonoBehaviour
{
    internal sealed class TimerItem
    {
        public string Name;
        public float Delay, Left;
        public int Count;
        public TimerCallBack Call;
        public bool Dead;
    }

    internal sealed class Tween
    {
        public GameObject Go;
        public float Delay, Time, Elapsed;
        public InterpType Interp;
        public RepeatType Repeat;
        public int Count;
        public Action<float> Apply;
        public AnimCallBack Call;
        public bool Dead;
    }

    static AnimTimerTicker sInstance;
    internal readonly List<TimerItem> Timers = new List<TimerItem>();
    internal readonly List<Tween> Tweens = new List<Tween>();

    internal static AnimTimerTicker Instance => sInstance != null ? sInstance : (sInstance = new GameObject("[AnimTimerTicker]").AddComponent<AnimTimerTicker>());

    void Update()
    {
        float dt = UnityEngine.Time.deltaTime;
        foreach (var t in Timers.ToArray())
        {
            if (t.Dead || (t.Left -= dt) > 0) continue;
            t.Left += t.Delay;
            if (--t.Count == 0) t.Dead = true;
            t.Call?.Invoke();
        }
        Timers.RemoveAll(t => t.Dead);
        foreach (var tw in Tweens.ToArray())
        {
            if (tw.Dead) continue;
            if (tw.Go == null) { tw.Dead = true; continue; }
            tw.Elapsed += dt;
            float e = tw.Elapsed - tw.Delay;
            if (e < 0) continue;
            if (e < tw.Time) { tw.Apply(Ease(tw.Interp, e / tw.Time)); continue; }
            if (tw.Repeat == RepeatType.Loop && (tw.Count < 0 || --tw.Count > 0))
            {
                tw.Elapsed = tw.Delay + (tw.Time > 0 ? e % tw.Time : 0);
                tw.Apply(Ease(tw.Interp, tw.Time > 0 ? (e % tw.Time) / tw.Time : 1));
                continue;
            }
            tw.Apply(1);
            tw.Dead = true;
            tw.Call?.Invoke();
        }
        Tweens.RemoveAll(tw => tw.Dead);
    }

    static float Ease(InterpType type, float t)
    {
        switch (type)
        {
            case InterpType.OutCubic: return 1 - Mathf.Pow(1 - t, 3);
            case InterpType.InExpo: return t <= 0 ? 0 : Mathf.Pow(2, 10 * (t - 1));
            case InterpType.OutQuart: return 1 - Mathf.Pow(1 - t, 4);
            case InterpType.InQuart: return Mathf.Pow(t, 4);
            default: return t;
        }
    }
}

public static class Timer
{
    /// <summary>Calls back every delay seconds, count times.</summary>
    public static void AddTimer(float delay, bool ignoreTimeScale, int count, string name, TimerCallBack callBack)
        => AnimTimerTicker.Instance.Timers.Add(new AnimTimerTicker.TimerItem { Name = name, Delay = delay, Left = delay, Count = count, Call = callBack });

    public static void DestroyTimer(string name)
    {
        foreach (var t in AnimTimerTicker.Instance.Timers)
            if (t.Name == name) t.Dead = true;
        AnimTimerTicker.Instance.Timers.RemoveAll(t => t.Dead);
    }
}

public static class AnimSystem
{
    static void Add(GameObject go, float time, float delay, InterpType interp, RepeatType repeat, int count, AnimCallBack callBack, Action<float> apply)
        => AnimTimerTicker.Instance.Tweens.Add(new AnimTimerTicker.Tween
        {
            Go = go, Time = time, Delay = delay, Interp = interp, Repeat = repeat, Count = count, Call = callBack, Apply = apply
        });

    public static void Move(GameObject animObject, Vector3? from, Vector3 to, float delayTime = 0, float time = 0.5f, bool isLocal = true,
        InterpType interp = InterpType.Default, bool ignoreTimeScale = false, RepeatType repeatType = RepeatType.Once, int repeatCount = -1,
        object[] parameter = null, AnimCallBack callBack = null)
    {
        var tr = animObject.transform;
        var a = from ?? (isLocal ? tr.localPosition : tr.position);
        Add(animObject, time, delayTime, interp, repeatType, repeatCount, callBack, t =>
        {
            if (isLocal) tr.localPosition = Vector3.LerpUnclamped(a, to, t);
            else tr.position = Vector3.LerpUnclamped(a, to, t);
        });
    }

    public static void Scale(GameObject animObject, Vector3? from, Vector3 to, float time = 0.5f, InterpType interp = InterpType.Default,
        bool ignoreTimeScale = false, RepeatType repeatType = RepeatType.Once, int repeatCount = -1)
    {
        var tr = animObject.transform;
        var a = from ?? tr.localScale;
        Add(animObject, time, 0, interp, repeatType, repeatCount, null, t => tr.localScale = Vector3.LerpUnclamped(a, to, t));
    }

    public static void Rotation(GameObject animObject, Quaternion? from, Quaternion to, float time = 0.5f, float delayTime = 0, bool isLocal = true,
        InterpType interp = InterpType.Default, bool ignoreTimeScale = false, RepeatType repeatType = RepeatType.Once, int repeatCount = -1,
        AnimCallBack callBack = null)
    {
        var tr = animObject.transform;
        var a = from ?? (isLocal ? tr.localRotation : tr.rotation);
        Add(animObject, time, delayTime, interp, repeatType, repeatCount, callBack, t =>
        {
            if (isLocal) tr.localRotation = Quaternion.Slerp(a, to, t);
            else tr.rotation = Quaternion.Slerp(a, to, t);
        });
    }

    public static void Rotate(GameObject animObject, Vector3? from, Vector3 to, float time = 0.5f, float delayTime = 0, bool isLocal = true,
        InterpType interp = InterpType.Default, bool ignoreTimeScale = false, RepeatType repeatType = RepeatType.Once, int loopCount = -1,
        AnimCallBack callBack = null)
    {
        var tr = animObject.transform;
        var a = from ?? (isLocal ? tr.localEulerAngles : tr.eulerAngles);
        Add(animObject, time, delayTime, interp, repeatType, loopCount, callBack, t =>
        {
            if (isLocal) tr.localEulerAngles = Vector3.LerpUnclamped(a, to, t);
            else tr.eulerAngles = Vector3.LerpUnclamped(a, to, t);
        });
    }

    /// <summary>Fades the alpha of the object's Graphic (timing and callback run even without one).</summary>
    public static void UguiAlpha(GameObject animObject, float? from, float to, float time = 0.5f, float delayTime = 0,
        InterpType interp = InterpType.Default, bool isChild = false, bool ignoreTimeScale = false, RepeatType repeatType = RepeatType.Once,
        int repeatCount = -1, AnimCallBack callBack = null)
    {
        animObject.TryGetComponent(out Graphic g);
        float a = from ?? (g != null ? g.color.a : 1);
        Add(animObject, time, delayTime, interp, repeatType, repeatCount, callBack, t =>
        {
            if (g == null) return;
            var c = g.color;
            c.a = a + (to - a) * t;
            g.color = c;
        });
    }

    public static void UguiMove(GameObject animObject, Vector3? from, Vector3 to, float time = 0.5f, float delayTime = 0,
        InterpType interp = InterpType.Default, bool ignoreTimeScale = false, RepeatType repeatType = RepeatType.Once, int repeatCount = -1,
        AnimCallBack callBack = null)
    {
        var tr = animObject.transform;
        var a = from ?? tr.localPosition;
        Add(animObject, time, delayTime, interp, repeatType, repeatCount, callBack, t => tr.localPosition = Vector3.LerpUnclamped(a, to, t));
    }

    /// <summary>Quadratic bezier from the current position through the control point path[0] to `to`.</summary>
    public static void BezierMove(GameObject animObject, Vector3 to, Vector3[] path, float time, InterpType interp, RepeatType repeatType,
        bool isLocal, PathType pathType, AnimCallBack callBack)
    {
        var tr = animObject.transform;
        Vector3 a = isLocal ? tr.localPosition : tr.position, c = path[0];
        Add(animObject, time, 0, interp, repeatType, -1, callBack, t =>
        {
            var p = a * ((1 - t) * (1 - t)) + c * (2 * (1 - t) * t) + to * (t * t);
            if (isLocal) tr.localPosition = p;
            else tr.position = p;
        });
    }

    /// <summary>Drops the object's tweens without calling back.</summary>
    public static void StopAnim(GameObject animObject)
    {
        foreach (var tw in AnimTimerTicker.Instance.Tweens)
            if (ReferenceEquals(tw.Go, animObject)) tw.Dead = true;
        AnimTimerTicker.Instance.Tweens.RemoveAll(tw => tw.Dead);
    }

    public static void ClearAllAnim()
    {
        foreach (var tw in AnimTimerTicker.Instance.Tweens) tw.Dead = true;
        AnimTimerTicker.Instance.Tweens.Clear();
    }
}
