// The host: plays the part of the Unity player. It builds what the Main scene holds, runs frames and
// turns typed commands into taps and clicks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using QFramework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Host
{
    public const float FrameTime = 1f / 30;

    /// <summary>When set, frames keep pace with the clock (the console program); tests run them at once.</summary>
    public static bool RealTime;

    public static StageManager Stage { get; private set; }

    /// <summary>Runs the [RuntimeInitializeOnLoadMethod]s, builds the Main scene's objects and runs the first frame.</summary>
    public static void Boot()
    {
        foreach (var m in typeof(StageManager).Assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
            if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))) m.Invoke(null, null);

        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);
        new GameObject("EventSystem").AddComponent<EventSystem>();
        new GameObject("SDKCallback").AddComponent<SDKCallback>();

        Stage = new GameObject("StageManager").AddComponent<StageManager>();
        // The drop area stands beside the board in the scene, not under it.
        Stage.transform.Find("mFoodDropPos").SetParent(new GameObject("FoodDrop").transform);
        var unit = (GameObject)typeof(StageManager).GetField("UnitPrefab", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Stage);
        unit.tag = "Player";
        unit.AddComponent<UnitView>();
        unit.AddComponent<SpriteRenderer>();
        unit.AddComponent<BoxCollider>().size = new Vector3(0.905f, 1.294f, 0.1f);

        new GameObject("GameLauncher").AddComponent<GameLauncher>();
        Frame();
    }

    public static void Frame()
    {
        Engine.Frame(FrameTime);
        if (RealTime) Thread.Sleep((int)(FrameTime * 1000));
    }

    public static void Wait(float seconds)
    {
        for (int i = 0, n = (int)Math.Round(seconds / FrameTime); i < n; i++) Frame();
    }

    /// <summary>The tiles still on the board, in the order the board command lists them.</summary>
    public static List<UnitView> Tiles()
    {
        var tiles = new List<UnitView>();
        foreach (Transform t in Stage.transform.Find("Offset"))
            if (t.TryGetComponent(out UnitView unit) && !unit.IsDestoryed) tiles.Add(unit);
        return tiles;
    }

    public static void Tap(UnitView unit) => TapAt(Camera.main.WorldToScreenPoint(unit.transform.position));

    public static void TapAt(Vector3 screenPoint)
    {
        Engine.Tap(screenPoint);
        Frame();
    }

    public static UIPanel Panel(string name) => UIMgr.OpenPanels.LastOrDefault(p => p.GetType().Name == name);

    /// <summary>PATH is a field of the open panel, then /child steps by name or index.</summary>
    public static Transform Find(string panelName, string path)
    {
        var panel = Panel(panelName) ?? throw new ArgumentException("no open panel " + panelName);
        var steps = path.Split('/');
        FieldInfo field = null;
        for (var t = panel.GetType(); field == null && t != null; t = t.BaseType)
            field = t.GetField(steps[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        var value = field?.GetValue(panel) ?? throw new ArgumentException("no field " + steps[0]);
        var at = value is GameObject go ? go.transform : ((Component)value).transform;
        foreach (var step in steps.Skip(1))
            at = int.TryParse(step, out int i) ? at.GetChild(i) : at.Find(step);
        return at;
    }

    public static void Click(string panelName, string path)
    {
        if (!Find(panelName, path).TryGetComponent(out Button button)) throw new ArgumentException(path + " is not a button");
        button.onClick.Invoke();
        Frame();
    }

    public static void Toggle(string panelName, string path, bool on)
    {
        if (!Find(panelName, path).TryGetComponent(out UnityEngine.UI.Toggle toggle)) throw new ArgumentException(path + " is not a toggle");
        toggle.isOn = on;
        Frame();
    }

    /// <summary>The Nth (from 1) chapter or level tile of the open panels; its prefab wires its button to this click.</summary>
    static T View<T>(int n) where T : Component =>
        Engine.SceneObjects.Select(o => o.TryGetComponent(out T v) ? v : null).Where(v => v != null).ElementAtOrDefault(n - 1)
        ?? throw new ArgumentException("no " + typeof(T).Name + " " + n);

    public static void Chapter(int n)
    {
        View<ChapterView>(n).onClickChapter();
        Frame();
    }

    public static void Level(int n)
    {
        View<LevelView>(n).onClickLevel();
        Frame();
    }

    /// <summary>Runs one command line and returns what it prints; false when the session ends.</summary>
    public static bool Execute(string line, out string output)
    {
        output = null;
        var w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return true;
        int Arg(int i) => int.Parse(w[i], CultureInfo.InvariantCulture);
        try
        {
            switch (w[0])
            {
                case "quit": return false;
                case "wait": Wait(float.Parse(w[1], CultureInfo.InvariantCulture)); break;
                case "board":
                    output = string.Join("\n", Tiles().Select((u, i) => $"{i} X={u.X} Y={u.Y} Z={u.Z} Type={u.Type} {(u.IsCanTapByNeighbor() ? "free" : "blocked")}"));
                    break;
                case "tap":
                    var tile = Tiles()[Arg(1)];
                    bool free = tile.IsCanTapByNeighbor();
                    Tap(tile);
                    output = tile.IsDestoryed ? "matched" : tile.transform.Find("OnchooseSpine").gameObject.activeSelf ? "selected" : free ? "not selected" : "blocked: it shakes";
                    break;
                case "tapat": TapAt(new Vector3(Arg(1), Arg(2))); break;
                case "panels": output = string.Join(" ", UIMgr.OpenPanels.Select(p => p.GetType().Name)); break;
                case "click": Click(w[1], w[2]); break;
                case "toggle": Toggle(w[1], w[2], w[3] == "on"); break;
                case "chapter": Chapter(Arg(1)); break;
                case "level": Level(Arg(1)); break;
                case "back": Engine.PressKey(KeyCode.Escape); Frame(); break;
                case "focus": Engine.Focus(true); Frame(); break;
                default: output = "unknown command: " + w[0]; break;
            }
        }
        catch (Exception e)
        {
            output = "error: " + e.Message;
        }
        return true;
    }
}
