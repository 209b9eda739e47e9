/*
 * Dispatches events by integer id. Each id maps to one combined delegate, built and shrunk through
 * Register and Unregister overloads for zero to three arguments. Notify looks that delegate up and
 * invokes it only when its runtime type matches the Action type of the call; on a mismatch it logs
 * an error and calls no handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class EventMgr
{
    public static class Event
    {
        public const int CrashAPairUnit = 7000;
        public const int GameClear = 7001;
        public const int UnitNumChanger = 7002;
        public const int NetItemNumChanger = 7003;
        public const int OpenLevel_CloseStage = 7004;
        public const int HideOrShowTitInfo = 7005;
        public const int ChooseUnit = 7006;
        public const int StageBottomBtnDisplay = 7007;
        public const int GameClearTweening = 7008;
        public const int ShowOrHideCanvas = (int)PanelEventType.UIShopPanel_OnUseSkill;
        public const int UpdateVideoData = (int)PanelEventType.UILevelPanel_OnLevel1GuideVideoClose;
        public const int UndoUseSkill_Clear_Pass = (int)PanelEventType.UIStagePanel_OnUndo;
        public const int FoodDropInPos_Pos = (int)PanelEventType.UIStagePanel_OnSetFoodDropInPos;
        public const int AdjustPos = (int)PanelEventType.UIStagePanel_OnSetCanvasSize;
    }

    // Invocation lists are immutable, so a handler may unregister while being notified.
    static readonly Dictionary<int, Delegate> m_events = new Dictionary<int, Delegate>();

    /// <summary>
    /// TryGetValue leaves d null for a new id, and Combine(null, handler) yields the handler
    /// itself. A second delegate type under the same id makes Combine throw ArgumentException.
    /// Registering the same handler twice makes it run twice per Notify.
    /// </summary>
    static void Add(int id, Delegate handler)
    {
        Delegate d;
        m_events.TryGetValue(id, out d);
        m_events[id] = Delegate.Combine(d, handler);
    }

    /// <summary>
    /// Delegate.Remove drops only the last matching occurrence and leaves d unchanged for an
    /// unknown handler. When the list empties, the key is removed so the dictionary holds no null
    /// entries.
    /// </summary>
    static void Remove(int id, Delegate handler)
    {
        Delegate d;
        if (!m_events.TryGetValue(id, out d))
        {
            return;
        }
        d = Delegate.Remove(d, handler);
        if (d == null)
        {
            m_events.Remove(id);
        }
        else
        {
            m_events[id] = d;
        }
    }

    static T Get<T>(int id) where T : Delegate
    {
        Delegate d;
        m_events.TryGetValue(id, out d);
        // For example, after Register<int>(2004, h), a call to Notify(2004) asks for Action. An
        // Action<int> is not an Action, so this logs and the call does nothing.
        if (d != null && !(d is T))
        {
            Debug.LogError("EventMgr: event " + id + " holds " + d.GetType() + ", not " + typeof(T));
        }
        return d as T;
    }

    public static void Register(int id, Action handler) { Add(id, handler); }
    public static void Register<T>(int id, Action<T> handler) { Add(id, handler); }
    public static void Register<T1, T2>(int id, Action<T1, T2> handler) { Add(id, handler); }
    public static void Register<T1, T2, T3>(int id, Action<T1, T2, T3> handler) { Add(id, handler); }

    public static void Unregister(int id, Action handler) { Remove(id, handler); }
    public static void Unregister<T>(int id, Action<T> handler) { Remove(id, handler); }
    public static void Unregister<T1, T2>(int id, Action<T1, T2> handler) { Remove(id, handler); }
    public static void Unregister<T1, T2, T3>(int id, Action<T1, T2, T3> handler) { Remove(id, handler); }

    /// <summary>
    /// A handler registered while this list runs is not called until the next Notify, because the
    /// invoked list was fetched before it.
    /// </summary>
    public static void Notify(int id)
    {
        Get<Action>(id)?.Invoke();
    }

    /// <summary>
    /// T is inferred from the argument's compile-time type, so it must match the type used at
    /// Register.
    /// </summary>
    public static void Notify<T>(int id, T arg)
    {
        Get<Action<T>>(id)?.Invoke(arg);
    }

    public static void Notify<T1, T2>(int id, T1 arg1, T2 arg2)
    {
        Get<Action<T1, T2>>(id)?.Invoke(arg1, arg2);
    }

    public static void Notify<T1, T2, T3>(int id, T1 arg1, T2 arg2, T3 arg3)
    {
        Get<Action<T1, T2, T3>>(id)?.Invoke(arg1, arg2, arg3);
    }
}
