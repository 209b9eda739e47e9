/*
 * Drives the game's panels as a player would, clicking named buttons and toggles through Host. It
 * then checks which panels open or close, what they display and what is stored in UserDataManager.
 * Each test begins on the opening stage of a fresh boot from GameTest; some tests open panels
 * directly through UIMgr.OpenPanel with their data objects instead of navigating to them. Title
 * reopens the title screen with its buttons, and Views counts scene objects carrying a given
 * component. Host.Wait steps simulated time so timed animations, redeals and hints finish before
 * the assertions run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QFramework;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PanelTests : GameTest
{
    /// <summary>
    /// Opens the title panel with its buttons shown rather than in its loading state, then runs one
    /// frame before any click.
    /// </summary>
    static void Title()
    {
        UIMgr.OpenPanel<UIGameBeginPanel>(new UIGameBeginPanelData { isShowBtns = true });
        Host.Frame();
    }

    /// <summary>
    /// Counts every scene object carrying a T, such as the chapter or level views a list panel has
    /// spawned.
    /// </summary>
    static int Views<T>() where T : Component => Engine.SceneObjects.Count(o => o.TryGetComponent(out T _));

    [Fact]
    public void TitleButtonsOpenSettingsDaysRateAndLevels()
    {
        // Each side panel is closed before the next button is clicked; only the levels button
        // replaces the title screen, with the chapter list.
        Title();
        Assert.False(Active("UIGameBeginPanel", "Loading"));
        Click("UIGameBeginPanel", "BtnSetting");
        Assert.NotNull(Open<UISettingPanel>());
        Click("UISettingPanel", "BtnClose");
        Click("UIGameBeginPanel", "BtnDays");
        Assert.NotNull(Open<UIDayStagePanel>());
        Click("UIDayStagePanel", "BtnClose");
        Click("UIGameBeginPanel", "BtnFollowing");
        Assert.NotNull(Open<UISubmitPanel>());
        Click("UISubmitPanel", "BtnClose");
        Click("UIGameBeginPanel", "BtnLevels");
        Assert.Null(Open<UIGameBeginPanel>());
        Assert.NotNull(Open<UIChapterPanel>());
    }

    [Fact]
    public void LevelSelectGoesThroughChaptersToAStage()
    {
        // Adding five levels lets chapter 2's first level, stage 6, be chosen. Its second level,
        // stage 7, cannot be: clicking it leaves the level panel open.
        User.AddCurLevel(5);
        Click("UIStagePanel", "BtnGame");
        Click("UIMenuPanel", "BtnLevel");
        // Opening the level list closes the stage panel and removes its tiles.
        Assert.Null(StagePanel);
        Assert.Empty(Tiles);
        Assert.Equal(2, Views<ChapterView>());
        Host.Chapter(2);
        Assert.Equal("Summer", Open<UILevelPanel>().Name.text);
        Assert.Equal(3, Views<LevelView>());
        Click("UILevelPanel", "BtnReturn");
        Assert.NotNull(Open<UIChapterPanel>());
        Host.Chapter(2);
        Host.Level(2);
        Assert.NotNull(Open<UILevelPanel>());
        Host.Level(1);
        Host.Wait(0.6f);
        Assert.Null(Open<UILevelPanel>());
        Assert.Equal(6, User.CurViewStageId);
        // Stage 6 deals 18 tiles and is labelled with its chapter name and stage number.
        Assert.Equal(18, Tiles.Count);
        Assert.Equal("Summer-6", StagePanel.LevelDisplay.text);
    }

    [Fact]
    public void ClosingTheChapterListReturnsToTheCurrentLevel()
    {
        Click("UIStagePanel", "BtnGame");
        Click("UIMenuPanel", "BtnLevel");
        Click("UIChapterPanel", "BtnClose");
        Host.Wait(0.8f);
        // Closing the chapter list without a choice reopens the current stage, whose opening deal
        // has 8 tiles.
        Assert.Equal(8, Tiles.Count);
        Assert.NotNull(StagePanel);
    }

    [Fact]
    public void PauseMenuButtons()
    {
        Click("UIStagePanel", "BtnGame");
        // The menu button opens UIMenuPanel and leaves isTimeDown set; each sub-panel is closed
        // before the next one is opened.
        Assert.True(StagePanel.isTimeDown);
        Click("UIMenuPanel", "BtnHowToPlay");
        Click("UIHowToPlayPanel", "BtnClose");
        Click("UIMenuPanel", "BtnStatistics");
        Click("UIDataPanel", "BtnClose");
        Click("UIMenuPanel", "BtnClose");
        Assert.Null(Open<UIMenuPanel>());
        Click("UIStagePanel", "BtnGame");
        // Escape, read on the next frame, closes the menu just as its close button does.
        Engine.PressKey(KeyCode.Escape);
        Host.Frame();
        Assert.Null(Open<UIMenuPanel>());

        Click("UIStagePanel", "BtnGame");
        // The free-hint button swaps the menu for the no-item panel titled FREE HINT.
        Click("UIMenuPanel", "BtnFreeHint");
        Assert.Null(Open<UIMenuPanel>());
        Assert.Equal("FREE HINT", Open<UINoItemPanel>().TitleText.text);
        Click("UINoItemPanel", "BtnClose");

        // After one pair is matched, both Restart and New Game bring back the full 8-tile deal.
        MatchPair();
        Click("UIStagePanel", "BtnGame");
        Click("UIMenuPanel", "BtnRestart");
        Host.Wait(0.8f);
        Assert.Equal(8, Tiles.Count);

        MatchPair();
        Click("UIStagePanel", "BtnGame");
        Click("UIMenuPanel", "BtnNewGame");
        Host.Wait(0.8f);
        Assert.Equal(8, Tiles.Count);
        Assert.True(StagePanel.isTimeDown);
    }

    [Fact]
    public void SettingsTogglesTakeEffect()
    {
        // The audio sources are private fields of AudioManager, read to check what is playing and
        // at what volume.
        var sound = Field<AudioSource>(AudioManager.Instance, "mSoundSource");
        var music = Field<AudioSource>(AudioManager.Instance, "mMusicSource");
        Assert.True(music.isPlaying);
        Click("UIStagePanel", "BtnSetting");
        Host.Toggle("UISettingPanel", "ToggleMusic", false);
        Assert.False(music.isPlaying);
        Host.Toggle("UISettingPanel", "ToggleSound", false);
        // The click for switching sound off still plays at full volume; the next toggle's click
        // plays at volume 0.
        Assert.Equal(("clickBtn", 1f), sound.played.Last());

        // A tile blocked by its neighbours shows its mask while highlighting is on; switching
        // highlighting off hides the mask.
        var blocked = Tiles.First(u => !u.IsCanTapByNeighbor());
        Assert.True(Field<Transform>(blocked, "mMask").gameObject.activeSelf);
        Host.Toggle("UISettingPanel", "ToggleHighLight", false);
        Assert.Equal(("clickBtn", 0f), sound.played.Last());
        Assert.False(Field<Transform>(blocked, "mMask").gameObject.activeSelf);
        Host.Toggle("UISettingPanel", "ToggleShowInfo", false);
        Assert.False(StagePanel.TittleNode.gameObject.activeSelf);
        Host.Toggle("UISettingPanel", "ToggleAutoFit", false);
        Click("UISettingPanel", "BtnHowToPlay");
        Assert.NotNull(Open<UIHowToPlayPanel>());

        Click("UISettingPanel", "BtnBackdrop");
        // Backdrop 2 sets the stage background to the third backdrop sprite, and style 3 gives
        // every tile a sprite named 3_ followed by its type.
        Click("UIBackdropPanel", "Backdrops/2");
        Assert.Same(Field<Sprite[]>(Host.Stage, "mBgSprites")[2], Field<SpriteRenderer>(Host.Stage, "mBgSr").sprite);
        Click("UISettingPanel", "BtnFrontStyle");
        Click("UIFaceChangePanel", "Styles/3");
        Assert.All(Tiles, u => Assert.Equal("3_" + u.Type, Field<SpriteRenderer>(u, "spriteRenderer").sprite.name));

        // Relaunching on the same PlayerPrefs folder shows every choice was saved: music off,
        // AudioSize 0, the three display flags off, backdrop 2 and style 3.
        Launch(PrefsDir);
        Assert.False(Field<AudioSource>(AudioManager.Instance, "mMusicSource").isPlaying);
        Assert.Equal(0, AudioManager.Instance.AudioSize);
        Assert.False(User.IsHighLight || User.IsShowInfo || User.IsAutoFit);
        Assert.Equal(2, User.BackdropId);
        Assert.Equal(3, User.FrontStyleId);
    }

    [Fact]
    public void DailyChallengePlaysADayAndMarksItDone()
    {
        var today = DateTime.Today;
        // cell is today's index in the month grid, and the day buttons are named by that index. So
        // cell + 1 is tomorrow, which starts no game, while cell starts today's.
        int cell = new SpringGUI.CalendarData().Days(new DateTime(today.Year, today.Month, 1)).IndexOf(today);
        Click("UIStagePanel", "BtnDaily");
        Click("UIDayStagePanel", "Days/" + (cell + 1));
        Assert.NotNull(Open<UIDayStagePanel>());
        Click("UIDayStagePanel", "Days/" + cell);
        Host.Wait(0.8f);
        Assert.True(User.IsNowInDaliy);
        Assert.Equal(ConfigManager.StageConfig.GetIdByDateTime(today), User.CurViewStageId);
        // A daily stage is labelled with its date instead of a chapter name and number.
        Assert.Equal(today.ToString("yyyy-MM-dd"), StagePanel.LevelDisplay.text);

        ClearBoard();
        WaitFor(() => Open<UINewGameClearPanel>() != null, "the daily win panel");
        Assert.True(Active("UINewGameClearPanel", "BtnsDaily"));
        // A daily win records 1 against today's date and adds no level stars. Closing its panel
        // leaves daily mode, returns to stage 1 and marks only today's cell as done.
        Assert.Equal(1, User.DayStageDateTimes[today]);
        Assert.Empty(User.LevelStarDic);
        Click("UINewGameClearPanel", "BtnClose_daily");
        Host.Wait(0.8f);
        Assert.False(User.IsNowInDaliy);
        Assert.Equal(1, User.CurViewStageId);
        Click("UIStagePanel", "BtnDaily");
        Assert.True(Active("UIDayStagePanel", "Days/" + cell + "/Done"));
        Assert.False(Active("UIDayStagePanel", "Days/" + (cell + 1) + "/Done"));
    }

    [Fact]
    public void StatisticsShowAndReset()
    {
        // Winning the opening stage once gives one game played and won, a 100% win rate, one
        // three-star win and a streak of 1.
        ClearBoard();
        WaitFor(() => Open<UINewGameClearPanel>() != null, "the win panel");
        Click("UINewGameClearPanel", "BtnNext");
        Host.Wait(0.8f);
        Click("UIStagePanel", "BtnGame");
        Click("UIMenuPanel", "BtnStatistics");
        var data = Open<UIDataPanel>();
        Assert.Equal(new[] { "1", "1", "100%", "1", "1" }, new[] { data.GamePlayed, data.GameWon, data.WinRate, data.ThreeStarsWon, data.WinStreak }.Select(t => t.text));
        Assert.StartsWith("00:0", data.BestTime.text);
        // Declining the reset keeps the counts. Confirming it zeroes them and empties the best
        // time, but the current level stays at 2, the level reached by the win.
        Click("UIDataPanel", "BtnReset");
        Click("UIResetDataPanel", "BtnNo");
        Assert.Equal("1", data.GameWon.text);
        Click("UIDataPanel", "BtnReset");
        Click("UIResetDataPanel", "BtnOk");
        Assert.Equal(new[] { "0", "0", "0%", "0", "0", "" }, new[] { data.GamePlayed, data.GameWon, data.WinRate, data.ThreeStarsWon, data.WinStreak, data.BestTime }.Select(t => t.text));
        Assert.Equal(2, User.GetCurLevel());
    }

    [Fact]
    public void RatePanelLightsStarsUpToTheChosenOne()
    {
        UIMgr.OpenPanel<UISubmitPanel>();
        // Choosing star 3 lights stars 1 to 3; choosing star 1 afterwards turns star 2 off again.
        Click("UISubmitPanel", "Star3");
        Assert.Equal(new[] { true, true, true, false, false }, Enumerable.Range(1, 5).Select(i => Active("UISubmitPanel", "Star" + i + "/StarLight")));
        Click("UISubmitPanel", "Star1");
        Assert.False(Active("UISubmitPanel", "Star2/StarLight"));
        Click("UISubmitPanel", "BtnSubmit");
        Assert.Null(Open<UISubmitPanel>());
    }

    [Fact]
    public void RemoveAdsStaysUnpaidUntilThePaymentCallback()
    {
        // Regaining focus on the opening stage shows no interstitial, but after moving to stage 2
        // it shows one. The remove-ads button only starts a Google Play purchase. RemoveAd turns 1
        // only when SDKCallback reports success for the remove.ad product, and focus then shows no
        // further interstitials.
        int shown = SdkBridge.Interstitials;
        Engine.Focus(true);
        Assert.Equal(shown, SdkBridge.Interstitials);
        OpenStage(2);
        Title();
        Click("UIGameBeginPanel", "BtnAds");
        Host.Wait(1);
        Assert.Equal("googlePayForProduct", SdkBridge.Billing.Last().Method);
        Assert.Equal(0, User.RemoveAd);
        Engine.Focus(true);
        Assert.Equal(shown + 1, SdkBridge.Interstitials);

        GameObject.Find("SDKCallback").GetComponent<SDKCallback>().OnPaySuccess("{\"productId\":\"remove.ad\"}");
        Assert.Equal(1, User.RemoveAd);
        Engine.Focus(true);
        Assert.Equal(shown + 1, SdkBridge.Interstitials);
    }

    [Fact]
    public void RewardPanelCreditsItsItemsOnOpening()
    {
        // Opening the panel credits the reward at once: the crash skill count is expected to read
        // 5 before BtnGet is clicked, and both icons share one texture.
        UIMgr.OpenPanel<UIRewardPanel>(new UIRewardPanelData { GoodId = 2, Num = 2 });
        var reward = Open<UIRewardPanel>();
        Assert.Equal(5, User.Skill2_crash);
        Assert.Same(reward.Icon2.texture, reward.Icon.texture);
        Click("UIRewardPanel", "BtnGet");
        Assert.Null(Open<UIRewardPanel>());
    }

    [Fact]
    public void SkillShowGuideBackdropRewardAndLogoPanels()
    {
        // Type 3 with Shuffling shows that label. After 0.6 seconds the label sits at height 185,
        // and by 1.2 seconds the panel has closed itself.
        UIMgr.OpenPanel<UISkillShowPanel>(new UISkillShowPanelData { ShowString = "Shuffling", type = 3 });
        Assert.True(Active("UISkillShowPanel", "Show/Shuffling"));
        Host.Wait(0.6f);
        Assert.Equal(185, Open<UISkillShowPanel>().Show.transform.localPosition.y);
        Host.Wait(0.6f);
        Assert.Null(Open<UISkillShowPanel>());

        var target = StagePanel.BtnSkill1.GetComponent<Image>();
        // A circle guide on the first skill button targets that button's image; good 1 with text
        // 20008 gives the FREE HINT text and a matching pair of icons.
        UIMgr.OpenPanel<UIGuidePanel>(new UIGuidePanelData { type = GUIDETYPE.Cicle, Target = target, goodId = 1, textId = 20008 });
        var guide = Open<UIGuidePanel>();
        Assert.Same(target, guide.CircleMask.GetComponent<CircleGuideCtrl>().Target);
        Assert.Equal("FREE HINT", guide.Text.text);
        Assert.Same(guide.Icon1.texture, guide.Icon.texture);

        // The backdrop reward for the given date shows the panel's second texture.
        UIMgr.OpenPanel<UIGetBackdropRewardPanel>(new UIGetBackdropRewardPanelData { dt = new DateTime(2027, 1, 5) });
        var backdrop = Open<UIGetBackdropRewardPanel>();
        Assert.Same(Field<Texture[]>(backdrop, "textures")[1], backdrop.Icon.texture);
        Click("UIGetBackdropRewardPanel", "BtnOk");

        UIMgr.OpenPanel<UILogoPanel>();
        // After 0.75 seconds the logo panel's loading spinner has turned about half a turn.
        Host.Wait(0.75f);
        Assert.InRange(Open<UILogoPanel>().Loading.transform.localEulerAngles.z, 170, 190);
    }

    [Fact]
    public void VideoPanelCloseRedealsAndReminds()
    {
        UIMgr.OpenPanel<UIVideoPanel>();
        // The close button stays hidden for about four seconds. Closing the panel redeals the
        // board, leaving 16 tiles in the guide order, and three seconds later one pair of tiles is
        // shown as a hint.
        Assert.False(Active("UIVideoPanel", "BtnClose"));
        Host.Wait(4.1f);
        Click("UIVideoPanel", "BtnClose");
        Assert.Null(Open<UIVideoPanel>());
        Assert.Equal(16, Field<List<UnitView>>(Host.Stage, "m_unitScriptsForGuide").Count);
        Host.Wait(3);
        Assert.Equal(2, Tiles.Count(Tipped));
    }
}
