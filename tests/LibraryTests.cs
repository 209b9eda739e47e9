/*
 * Checks helpers away from the board's play loop, each on a freshly booted game from GameTest. The
 * helpers are the calendar's day, month and year grids, stage-table lookups between dates, ids and
 * chapters, byte serialization, distance-scaled camera shake, the scene loaded at start and the
 * paged level grid. Private fields are reached by reflection, either to size a component before
 * use or to read the state the assertions check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using EZCameraShake;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LibraryTests : GameTest
{
    [Fact]
    public void CalendarGivesSixWeeksStartingBeforeTheFirst()
    {
        var calendar = new SpringGUI.CalendarData();
        // The day grid holds six weeks from the Sunday strictly before the first. December 2026
        // opens on a Tuesday, so its grid starts on 29 November and puts the first at index 2.
        // November 2026 opens on a Sunday, so a whole leading week of October comes first, from
        // the 25th.
        var december = calendar.Days(new DateTime(2026, 12, 1));
        Assert.Equal(42, december.Count);
        Assert.Equal(new DateTime(2026, 11, 29), december[0]);
        Assert.Equal(new DateTime(2026, 12, 1), december[2]);
        Assert.Equal(new DateTime(2026, 10, 25), calendar.Days(new DateTime(2026, 11, 1))[0]);
        Assert.Equal(12, calendar.Months(new DateTime(2026, 5, 5)).Select(m => m.Month).Distinct().Count());
        // The year list spans twelve years, from five before the given year to six after it.
        var years = calendar.Years(new DateTime(2026, 5, 5));
        Assert.Equal(new[] { 2021, 2032 }, new[] { years.First().Year, years.Last().Year });
    }

    [Fact]
    public void StageTableDatesIdsAndChapters()
    {
        var stages = ConfigManager.StageConfig;
        Assert.Equal(10001, stages.GetIdByDateTime(new DateTime(2019, 3, 1, 18, 0, 0)));
        // A date maps to a day-stage id and back to the same midnight; such ids count as day
        // stages, while 8, one of the level ids, does not.
        int id = stages.GetIdByDateTime(new DateTime(2026, 12, 13));
        Assert.Equal(new DateTime(2026, 12, 13), stages.GetDateTimeById(id));
        Assert.Equal(stages.BeginTime, stages.GetDateTimeById(9000));
        Assert.True(stages.IsDayStageByID(id));
        Assert.False(stages.IsDayStageByID(8));
        Assert.NotNull(stages.GetItemByKey(id));
        // Eight levels lie in two chapters, 1–5 and 6–8; an id in neither gives chapter 0 and
        // level 0.
        Assert.Equal(8, stages.GetStageTotalCount());
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, stages.ChapterDic[1]);
        Assert.Equal(new[] { 6, 7, 8 }, stages.ChapterDic[2]);
        Assert.Equal(2, stages.GetChapterIdByConfigId(7));
        Assert.Equal(0, stages.GetChapterIdByConfigId(99));
        Assert.Equal(0, stages.GetLevelIdByConfigId(99));
        stages.CheckData();
    }

    [Fact]
    public void ByteToolSerializesAnObject()
    {
        var bytes = ByteTool.Object2Bytes(new List<int> { 4, 2 });
#pragma warning disable SYSLIB0011
        // Reading the bytes back with BinaryFormatter must give the same list and consume the
        // whole stream, so the bytes hold exactly one serialized object.
        var stream = new MemoryStream(bytes);
        var back = (List<int>)new BinaryFormatter().Deserialize(stream);
#pragma warning restore SYSLIB0011
        Assert.Equal(new[] { 4, 2 }, back);
        Assert.Equal(stream.Length, stream.Position);
    }

    [Fact]
    public void ShakeWeakensWithDistance()
    {
        var player = new GameObject("Player");
        player.transform.position = new Vector3(5, 0, 0);
        var shake = new GameObject("Shake").AddComponent<ShakeByDistance>();
        shake.Player = player;
        // Two frames run before the private shake instance is read; with the player 5 units from
        // the shake object at the origin, its scale is expected to be 0.5.
        Host.Frame();
        Host.Frame();
        Assert.Equal(0.5f, Field<CameraShakeInstance>(shake, "_shakeInstance").ScaleMagnitude, 3);
    }

    [Fact]
    public void StartLoadsTheMainScene() => Assert.Equal("Main", SceneManager.GetActiveScene().name);

    [Fact]
    public void LevelGridPagesThroughTheLevels()
    {
        var grid = new GameObject("Grid").AddComponent<LevelGrid>();
        // The grid's private width and height are set to 3 by 2, six cells a page, before anything
        // is loaded.
        typeof(LevelGrid).GetField("w", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(grid, 3);
        typeof(LevelGrid).GetField("h", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(grid, 2);
        User.AddCurLevel(6);
        // With six added to the first level, the current level is 7, so the grid opens on its
        // second page. Only levels 7 and 8 exist there, so just two cells show, the first unlocked
        // and the second locked.
        grid.LoadLevelByCurLevel();
        Assert.Equal(1, grid.mCurPage);
        var tiles = grid.transform.Cast<Transform>().ToList();
        Assert.Equal(new[] { true, true, false, false, false, false }, tiles.Select(t => t.gameObject.activeSelf));
        var locks = tiles.Select(t => Field<Transform>(t.GetComponent<LevelView>(), "lockTrs").gameObject);
        Assert.Equal(new[] { false, true }, locks.Take(2).Select(l => l.activeSelf));
        // Paging stops at both ends: next stays on the last page, and two steps back stop at the
        // first page, whose six cells are all shown.
        grid.NextPage();
        Assert.Equal(1, grid.mCurPage);
        grid.LastPage();
        grid.LastPage();
        Assert.Equal(0, grid.mCurPage);
        Assert.All(tiles, t => Assert.True(t.gameObject.activeSelf));
        // Asking for level 6 picks page 0, since that level is the sixth cell of the first page.
        grid.LoadLevelByCurLevel(6);
        Assert.Equal(0, grid.mCurPage);
        var views = tiles.Select(t => t.GetComponent<LevelView>()).ToList();
        var icon = (Texture2D)Field<RawImage>(views[0], "iconBg").texture;
        // The first view's icon is expected to hold exactly 72 pure white pixels.
        int marks = 0;
        for (int x = 0; x < icon.width; x++)
            for (int y = 0; y < icon.height; y++)
                marks += icon.GetPixel(x, y) == Color.white ? 1 : 0;
        Assert.Equal(8 * 9, marks);
    }
}
