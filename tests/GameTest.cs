using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using QFramework;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game afresh through the example host (new PlayerPrefs, new world) and
/// drives it as a player would: taps through StageManager.Update, clicks, frames.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected string PrefsDir;

    static GameTest() => GameServer.Start();

    protected GameTest()
    {
        PrefsDir = Path.Combine(Path.GetTempPath(), "tilegame-tests", Guid.NewGuid().ToString("N"));
        Launch(PrefsDir);
    }

    /// <summary>Starts the program as if anew: nothing in memory, PlayerPrefs from the given folder.</summary>
    protected static void Launch(string prefsDir)
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", prefsDir);
        Engine.Reset();
        typeof(BaseSingleton<UserDataManager>).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(BaseSingleton<SDKManager>).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        ((IDictionary)typeof(EventMgr).GetField("m_events", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        Host.Boot();
        WaitFor(() => Open<UIGameBeginPanel>() == null, "the loading screen closes on the server's answer");
        Host.Wait(0.6f);
    }

    public void Dispose() => Assert.Empty(Engine.Errors);

    protected static UserDataManager User => UserDataManager.instance;
    protected static T Open<T>() where T : UIPanel => UIMgr.GetPanel<T>();
    protected static UIStagePanel StagePanel => Open<UIStagePanel>();
    protected static List<UnitView> Tiles => Host.Tiles();
    protected static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

    /// <summary>Runs frames until the condition holds (a real-time limit covers the server's answer).</summary>
    protected static void WaitFor(Func<bool> condition, string what, double seconds = 15)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!condition())
        {
            if (DateTime.UtcNow > end) throw new TimeoutException("timed out waiting until " + what);
            Host.Frame();
            Thread.Sleep(1);
        }
    }

    protected static void Click(string panel, string path) => Host.Click(panel, path);
    protected static bool Active(string panel, string path) => Host.Find(panel, path).gameObject.activeSelf;

    protected static bool Selected(UnitView u) => u.transform.Find("OnchooseSpine").gameObject.activeSelf;
    protected static bool Tipped(UnitView u) => u.transform.Find("OnTipsSpine").gameObject.activeSelf;

    /// <summary>The first pair of the deal's order that is still on the board (that order always clears it).</summary>
    protected static (UnitView, UnitView) FreePair()
    {
        var dealt = Field<List<UnitView>>(Host.Stage, "m_unitScriptsForGuide");
        for (int i = 0; i + 1 < dealt.Count; i += 2)
        {
            var (a, b) = (dealt[i], dealt[i + 1]);
            if (!a.IsDestoryed && !b.IsDestoryed && a.Type == b.Type && a.IsCanTapByNeighbor() && b.IsCanTapByNeighbor()) return (a, b);
        }
        throw new InvalidOperationException("no free pair");
    }

    /// <summary>Taps a free pair (tiles have landed from the opening drop), then lets it fly to the drop area.</summary>
    protected static void MatchPair(bool land = true)
    {
        var (a, b) = FreePair();
        Host.Tap(a);
        Host.Tap(b);
        if (land) Host.Wait(1.2f);
    }

    protected static void ClearBoard()
    {
        while (Tiles.Count > 0) MatchPair();
    }

    protected static void OpenStage(int id, bool isDaily = false)
    {
        EventMgr.Notify(EventID.OnPlayerCreateBoardEnter);
        UIMgr.ClosePanel<UIStagePanel>();
        EventMgr.Notify(EventID.OpenNextStage, id, true, isDaily);
        Host.Wait(0.6f);
    }
}
