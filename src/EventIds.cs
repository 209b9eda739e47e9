// Event ids. A sender's id that is defined as another name's value reaches that receiver.
public enum GameEvent
{
    /// <summary>
    /// OpenStage (1000) is also EventDefine.ShowPreparePanel, EventID.OpenNextStage and
    /// EventType.OpenStageNow, so all four names reach the same handlers.
    /// </summary>
    OpenStage = 1000,
    LeaveStage = 1001,
    RestartStage = 1002,
    ReLifeStage = 1003,
    /// <summary>
    /// These take EventMgr.Event values; for example, PlaySound_Crash is 7000, the same as
    /// CrashAPairUnit.
    /// </summary>
    PlaySound_Crash = EventMgr.Event.CrashAPairUnit,
    ScreenShotAndShowGameOverPanel = EventMgr.Event.GameClearTweening,
    ChangeHomeSkillAmount = EventMgr.Event.NetItemNumChanger,
    StageBottomAndBannerChange = EventMgr.Event.StageBottomBtnDisplay,
}

public enum PanelEventType
{
    UIShopPanel_OnUseSkill = 2000,
    UISetting_OnTweenChange = 2001,
    UILevelPanel_OnLevel1GuideVideoClose = 2002,
    UIStagePanel_OnUndo = 2003,
    UIBackgroundPanel_SetBg = 2004,
    UIStagePanel_OnSetFoodDropInPos = 2005,
    UIStagePanel_OnSetCanvasSize = 2006,
    /// <summary>
    /// This is 7002, the same id as EventMgr.Event.UnitNumChanger.
    /// </summary>
    UIStagePanel_OnCardAmountChange = EventMgr.Event.UnitNumChanger,
}

public enum CommenEvent
{
    /// <summary>
    /// This equals UISetting_OnTweenChange (2001). The cast is needed because one enum's member
    /// does not convert to another enum implicitly.
    /// </summary>
    Highlight = (int)PanelEventType.UISetting_OnTweenChange,
    /// <summary>
    /// 7003 is shared by ChangeHomeSkillAmount, Reload_SkillBar and EventID.On_Lighted_one_thing.
    /// EventMgr keeps one delegate per id, so their handlers must share one delegate type.
    /// </summary>
    Reload_SkillBar = EventMgr.Event.NetItemNumChanger,
    show_game_info = EventMgr.Event.HideOrShowTitInfo,
}

public class EventDefine
{
    public const int ShowSubLevelPanel = 4000;
    public const int CHANGE_FRONTSTYLE = 4001;
    public const int OnRewardVideoComplete_dayReward = 4002;
    public const int OnRewardVideoComplete_dayStage = 4003;
    public const int ShowPreparePanel = (int)GameEvent.OpenStage;
    /// <summary>
    /// This is 1003, ReLifeStage.
    /// </summary>
    public const int OnRewardVideoComplete_gameOver = (int)GameEvent.ReLifeStage;
    public const int OnRewardVideoComplete_noItem = EventID.OnRewardVideoSuc_noItem;
    public const int CHANGE_HINTNUM = EventMgr.Event.ChooseUnit;
}

public class EventID
{
    public const int OnRewardVideoSuc_noItem = 5000;
    public const int On_Lighted_one_thing = EventMgr.Event.NetItemNumChanger;
    public const int ChangeLevelExp = 5002;
    public const int OpenNextStage = (int)GameEvent.OpenStage;
    public const int OnPlayerCreateBoardEnter = (int)GameEvent.LeaveStage;
    public const int NewGamePlayerReStart = (int)GameEvent.RestartStage;
    public const int OpenMenuLevelPanel = EventMgr.Event.OpenLevel_CloseStage;
}

public class EventType
{
    public const int StarNumChange = 6000;
    public const int UpdateData = 6001;
    /// <summary>
    /// CurShowUI is 1001, the same as LeaveStage and EventID.OnPlayerCreateBoardEnter.
    /// </summary>
    public const int CurShowUI = (int)GameEvent.LeaveStage;
    public const int OpenStageNow = (int)GameEvent.OpenStage;
    public const int RestartGameStage = (int)GameEvent.RestartStage;
}
