using System.Linq;
using QFramework;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
    [Fact]
    public void StartOpensTheCurrentLevelUnderTheLoadingScreenAndSendsThePlayer()
    {
        Assert.NotNull(StagePanel);
        Assert.Equal(1, User.CurViewStageId);
        Assert.Equal(8, Tiles.Count);
        Assert.Contains("\"curLevel\":1,\"starNum\":0,", GameServer.Stored["FlushPlayer"]);
    }

    [Fact]
    public void ClearingAStageScoresSavesAndOffersTheNext()
    {
        ClearBoard();
        WaitFor(() => Open<UINewGameClearPanel>() != null, "the win panel");
        var win = Open<UINewGameClearPanel>();
        Assert.True(win.Star3.gameObject.activeSelf);
        Assert.Equal(3, User.LevelStarDic[1]);
        Assert.Equal(3, User.GetStarNum());
        Assert.Equal(2, User.GetCurLevel());
        Assert.True(User.LevelBestScoreDic[1] > 0);
        Assert.Equal(1, User.StaticData_gameWon);
        Click("UINewGameClearPanel", "BtnNext");
        Host.Wait(0.2f);
        Assert.Equal(2, User.CurViewStageId);
        Assert.Equal(10, Tiles.Count);
    }
}

public class BoardTests : GameTest
{
    [Fact]
    public void TapsSelectSwitchRefuseBlockedAndMatchAPair()
    {
        var free = Tiles.Where(u => u.IsCanTapByNeighbor()).ToList();
        var blocked = Tiles.First(u => !u.IsCanTapByNeighbor());
        var a = free.First();
        // A deal may give every free tile a's face; then one takes another, and a free pair of a's face stays.
        var other = free.FirstOrDefault(u => u.Type != a.Type) ?? free.Last();
        if (other.Type == a.Type) other.SetType(a.Type + 1);
        Host.Tap(a);
        Assert.True(Selected(a));
        Assert.False(StagePanel.isTimeDown);
        Host.Tap(other);
        Assert.False(Selected(a));
        Assert.True(Selected(other));
        Host.Tap(blocked);
        Assert.False(Selected(blocked));
        Assert.False(Selected(other));

        MatchPair();
        Assert.Equal(6, Tiles.Count);
        Host.Wait(2);
        Assert.Equal("00:0", StagePanel.TimeDisplay.text.Substring(0, 4));
        Assert.True(StagePanel.mTime > 2);
        Assert.Equal(16, StagePanel.mStarTime);
    }

    [Fact]
    public void FreeMeansNoTileOnTopAndNotBothSidesTaken()
    {
        OpenStage(2);
        foreach (var u in Tiles)
        {
            // A tile is covered by any tile one layer up within one unit in X and Y. Side
            // neighbours sit two X units away, so a tile at X=4 is side-blocked only when X=2 and
            // X=6 on its layer are both taken.
            bool covered = Tiles.Any(o => o.Z == u.Z + 1 && System.Math.Abs(o.X - u.X) <= 1 && System.Math.Abs(o.Y - u.Y) <= 1);
            bool left = Tiles.Any(o => o.Z == u.Z && o.X == u.X - 2 && System.Math.Abs(o.Y - u.Y) <= 1);
            bool right = Tiles.Any(o => o.Z == u.Z && o.X == u.X + 2 && System.Math.Abs(o.Y - u.Y) <= 1);
            Assert.Equal(!covered && !(left && right), u.IsCanTapByNeighbor());
        }
    }

    [Fact]
    public void EveryStageDealsPairsThatCanAllBeCleared()
    {
        foreach (var id in ConfigManager.StageConfig.dic.Keys.ToList())
        {
            OpenStage(id, id > 10000);
            Assert.All(Tiles.GroupBy(u => u.Type), g => Assert.True(g.Count() % 2 == 0));
            while (Tiles.Count > 0) MatchPair(false);
            Host.Wait(1.2f);
            WaitFor(() => Open<UINewGameClearPanel>() != null, "stage " + id + " is won");
            UIMgr.ClosePanel<UINewGameClearPanel>();
        }
        // A stack that frees one tile at a time still gets its faces in pairs.
        EventMgr.Notify(EventID.OnPlayerCreateBoardEnter);
        // Only the top tile starts free: (1,0,2) covers (1,0,1), which covers both (0,0,0) and
        // (2,0,0), since each sits one layer down and within one unit in X.
        Host.Stage.CreateStage(2, new System.Collections.Generic.List<Vector3> { new(1, 0, 2), new(1, 0, 1), new(0, 0, 0), new(2, 0, 0) });
        Assert.All(Tiles.GroupBy(u => u.Type), g => Assert.True(g.Count() % 2 == 0));
    }

    [Fact]
    public void UndoPutsTheLastPairBackOnlyOnceItLanded()
    {
        // Start positions, so undone tiles can be checked to return to their old spots.
        var before = Tiles.Select(u => u.transform.position).ToList();
        MatchPair(false);
        // The pair is still flying, so this undo does nothing and six tiles stay.
        Click("UIStagePanel", "BtnUndo");
        Assert.Equal(6, Tiles.Count);
        Host.Wait(1.2f);
        Click("UIStagePanel", "BtnUndo");
        Host.Wait(0.6f);
        Assert.Equal(8, Tiles.Count);
        Assert.All(Tiles, u => Assert.Contains(u.transform.position, before));
        Assert.True(StagePanel.mIsUseSkill);
        MatchPair();
        Assert.Equal(6, Tiles.Count);

        // Restarting while a pair flies leaves no flight behind: the next pair lands and undoes.
        MatchPair(false);
        Click("UIStagePanel", "BtnGame");
        Click("UIMenuPanel", "BtnRestart");
        Host.Wait(0.8f);
        var (a, _) = FreePair();
        MatchPair();
        // The new pair lands under the drop point, so the flight cut short by the restart did not
        // hold it.
        Assert.Same(Field<Transform>(Host.Stage, "mFoodDropPos"), a.transform.parent);
        Click("UIStagePanel", "BtnUndo");
        Host.Wait(0.6f);
        Assert.Equal(8, Tiles.Count);
    }

    [Fact]
    public void HintLightsAFreePairAndUsesOneItem()
    {
        Click("UIStagePanel", "BtnSkill1");
        // One hint is spent from the starting stock of 3.
        Assert.Equal(2, User.Skill1_remind);
        var lit = Tiles.Where(Tipped).ToList();
        Assert.Equal(2, lit.Count);
        Assert.Equal(lit[0].Type, lit[1].Type);
        Assert.True(lit.All(u => u.IsCanTapByNeighbor()));
        Assert.Equal("COMPLETE", StagePanel.StarLab.text);
        Assert.Equal("2", StagePanel.Num.text);
    }

    [Fact]
    public void WithNoHintLeftAVideoGivesOne()
    {
        Click("UIStagePanel", "Button4");
        Assert.Equal(0, User.Skill1_remind);
        Click("UIStagePanel", "BtnSkill1");
        Assert.DoesNotContain(Tiles, Tipped);
        Assert.Equal("FREE HINT", Open<UINoItemPanel>().TitleText.text);
        Click("UINoItemPanel", "BtnAds");
        Host.Frame();
        Assert.Null(Open<UINoItemPanel>());
        Assert.Equal(1, User.Skill1_remind);
        Host.Wait(0.6f);
        Assert.Equal("1", StagePanel.Num.text);
    }

    [Fact]
    public void AutoRemindTipsAPairAfterAPauseWithoutUsingAnItem()
    {
        MatchPair();
        Assert.DoesNotContain(Tiles, Tipped);
        // Three idle seconds set off the auto tip, which uses no hint from the stock of 3.
        Host.Wait(3);
        Assert.Equal(2, Tiles.Count(Tipped));
        Assert.Equal(3, User.Skill1_remind);
    }

    [Fact]
    public void AutoFitScalesTheBoardIntoTheArea()
    {
        var stage = Host.Stage.transform;
        float scale = stage.localScale.x;
        Assert.True(scale > 1.5f);
        var board = Tiles.Select(u => Camera.main.WorldToScreenPoint(u.transform.position)).ToList();
        Assert.Equal(540, (board.Min(p => p.x) + board.Max(p => p.x)) / 2, 1);
        Assert.Equal(960, (board.Min(p => p.y) + board.Max(p => p.y)) / 2, 1);
        // Removing the leftmost column narrows the board, so auto fit scales it up by more than
        // 0.5.
        var pair = MatchColumn(Tiles.Min(u => u.X));
        Assert.True(stage.localScale.x > scale + 0.5f);
        var landed = pair.Select(u => Camera.main.WorldToScreenPoint(u.transform.position)).ToList();
        Assert.Equal(540, (landed[0].x + landed[1].x) / 2, 1);
        Assert.Equal(240, landed[0].y, 1);
        // With auto fit off, removing a column leaves the scale unchanged.
        User.IsAutoFit = false;
        scale = stage.localScale.x;
        MatchColumn(Tiles.Max(u => u.X));
        Assert.Equal(scale, stage.localScale.x);
    }

    /// <summary>Makes the two tiles of an end column of level 1 a pair and matches them.</summary>
    static UnitView[] MatchColumn(int x)
    {
        var pair = Tiles.Where(u => u.X == x).ToArray();
        // Both tiles get one face, so the two taps match each other.
        foreach (var u in pair) u.SetType(300);
        Host.Tap(pair[0]);
        Host.Tap(pair[1]);
        Host.Wait(3);
        return pair;
    }

    [Fact]
    public void CrashThreeAndReshuffleSkills()
    {
        OpenStage(4);
        // One face on every tile, so each of the three crashes finds a free pair whatever the deal.
        foreach (var u in Tiles) u.SetType(101);
        EventMgr.Notify(EventMgr.Event.ShowOrHideCanvas, 2, true);
        EventMgr.Notify(EventMgr.Event.ShowOrHideCanvas, 2, true);
        Host.Wait(3.5f);
        Assert.Equal(10, Tiles.Count);
        Assert.Equal(2, User.Skill2_crash);
        EventMgr.Notify(EventMgr.Event.ShowOrHideCanvas, 3, true);
        Assert.Equal(2, User.Skill3_reset);
        Assert.NotNull(FreePair().Item1);
    }

    [Fact]
    public void TapOnEmptySpaceTogglesBottomButtonsAndBanner()
    {
        OpenStage(2);
        Assert.True(StagePanel.Bottom.gameObject.activeSelf);
        Assert.False(SdkBridge.BannerShown);
        // This point hits no tile.
        Host.TapAt(new Vector3(5, 5));
        Assert.False(StagePanel.Bottom.gameObject.activeSelf);
        Assert.True(SdkBridge.BannerShown);
        Host.TapAt(new Vector3(5, 5));
        Assert.True(StagePanel.Bottom.gameObject.activeSelf);
        Assert.False(SdkBridge.BannerShown);
    }
}

public class EndOfStageTests : GameTest
{
    /// <summary>Matches a pair and, while it flies, deals the rest faces that never pair.</summary>
    static void Stalemate()
    {
        // Left in flight, so the faces below are swapped before the pair lands.
        MatchPair(false);
        int face = 200;
        // Faces 200 upward are all distinct, so no two remaining tiles can ever pair.
        foreach (var u in Tiles) u.SetType(face++);
        Host.Wait(1.6f);
    }

    [Fact]
    public void StalemateOffersAVideoThatReshufflesTheRest()
    {
        Stalemate();
        Assert.NotNull(Open<UIGameOverPanel>());
        Assert.Equal(1, User.CurStageDeathNum);
        Click("UIGameOverPanel", "BtnAds");
        Host.Frame();
        Assert.Null(Open<UIGameOverPanel>());
        // The video reshuffle leaves the reshuffle item count at 3.
        Assert.Equal(3, User.Skill3_reset);
        // The reshuffled faces fall back within the dealt range 101 to 110.
        Assert.All(Tiles, u => Assert.InRange(u.Type, 101, 110));
        Assert.NotNull(FreePair().Item1);
    }

    [Fact]
    public void GivingUpCountsALossThenRestartOrLeave()
    {
        ClearBoard();
        WaitFor(() => Open<UINewGameClearPanel>() != null, "the win panel");
        Click("UINewGameClearPanel", "BtnRestart");
        Host.Wait(0.8f);
        Assert.Equal(8, Tiles.Count);
        // A restart from the win panel keeps the streak from the win.
        Assert.Equal(1, User.StaticData_winStreak);

        Stalemate();
        Click("UIGameOverPanel", "BtnClose");
        Assert.NotNull(Open<UIGameRealOverPanel>());
        // The earlier win and this loss make two games played.
        Assert.Equal(2, User.StaticData_gamePlayed);
        Assert.Equal(0, User.StaticData_winStreak);
        Click("UIGameRealOverPanel", "BtnRestart");
        Host.Wait(0.8f);
        Assert.Equal(8, Tiles.Count);
        Assert.Null(Open<UIGameRealOverPanel>());

        Stalemate();
        Click("UIGameOverPanel", "BtnClose");
        Click("UIGameRealOverPanel", "BtnClose");
        Assert.Null(StagePanel);
        Assert.NotNull(Open<UILevelPanel>());
        Level(2);
        Host.Wait(0.8f);
        Assert.Equal(10, Tiles.Count);
    }

    [Fact]
    public void StarsDropWithAnItemOrPastTheTargetTime()
    {
        Click("UIStagePanel", "BtnSkill1");
        ClearBoard();
        WaitFor(() => Open<UINewGameClearPanel>() != null, "the win panel");
        // Using a hint on the run caps it at one star.
        Assert.False(Open<UINewGameClearPanel>().Star2.gameObject.activeSelf);
        Assert.Equal(1, User.LevelStarDic[1]);
        int best = User.LevelBestScoreDic[1];

        Click("UINewGameClearPanel", "BtnRestart");
        Host.Wait(0.8f);
        MatchPair();
        // Twenty seconds passes the 16-second star time checked on level 1, so this clear earns
        // two stars.
        Host.Wait(20);
        ClearBoard();
        WaitFor(() => Open<UINewGameClearPanel>() != null, "the win panel");
        var win = Open<UINewGameClearPanel>();
        Assert.True(win.Star2.gameObject.activeSelf);
        Assert.False(win.Star3.gameObject.activeSelf);
        Assert.Equal(2, User.LevelStarDic[1]);
        Assert.Equal(2, User.GetStarNum());
        Assert.Equal(2, User.GetCurLevel());
        // The slower run scores no better, so the best score stays.
        Assert.Equal(best, User.LevelBestScoreDic[1]);
        Assert.False(win.NewTimeIcon.gameObject.activeSelf);
        Assert.Equal(best, User.StaticData_bestTime);
    }

    [Fact]
    public void TheFifthFirstClearOfARowGivesAHint()
    {
        // Levels 1 to 4 count as cleared, so clearing level 5 is the fifth first clear in a row.
        for (int id = 1; id <= 4; id++) User.LevelStarDic[id] = 1;
        User.AddCurLevel(4);
        OpenStage(5);
        ClearBoard();
        WaitFor(() => Open<UINewGameClearPanel>() != null, "the win panel");
        var reward = Open<UINewGameClearPanel>().Reward;
        Assert.True(reward.GetChild(4).Find("Now").gameObject.activeSelf);
        Assert.All(Enumerable.Range(0, 5), i => Assert.True(reward.GetChild(i).Find("Got").gameObject.activeSelf));
        // The hint stock rises from 3 to 4.
        Assert.Equal(4, User.Skill1_remind);

        Click("UINewGameClearPanel", "BtnClose");
        Assert.NotNull(Open<UILevelPanel>());
        Level(5);
        Host.Wait(0.6f);
        ClearBoard();
        WaitFor(() => Open<UINewGameClearPanel>() != null, "the win panel");
        // A replay of level 5 is not a first clear, so no further hint is given.
        Assert.Equal(4, User.Skill1_remind);
    }

    static void Level(int n) => Host.Level(n);

    [Fact]
    public void ProgressStarsAndItemsSurviveARestart()
    {
        ClearBoard();
        WaitFor(() => Open<UINewGameClearPanel>() != null, "the win panel");
        Click("UIStagePanel", "BtnSkill1");
        var copy = PrefsDir + "-copy";
        // The relaunch reads a copy of the saved prefs, so only what was written to disk survives.
        System.IO.Directory.CreateDirectory(copy);
        System.IO.File.Copy(System.IO.Path.Combine(PrefsDir, "playerprefs.json"), System.IO.Path.Combine(copy, "playerprefs.json"));
        Launch(copy);
        Assert.Equal(2, User.GetCurLevel());
        Assert.Equal(2, User.CurViewStageId);
        Assert.Equal(3, User.LevelStarDic[1]);
        Assert.Equal(3, User.GetStarNum());
        Assert.Equal(1, User.StaticData_gameWon);
        Assert.Equal(2, User.Skill1_remind);
    }

    [Fact]
    public void AnUnknownStageIdOpensNothing()
    {
        // 99 is not a stage id.
        OpenStage(99);
        Assert.Null(StagePanel);
        Assert.Empty(Tiles);
    }
}
