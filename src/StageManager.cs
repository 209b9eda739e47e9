/*
 * Runs one stage of a pair-matching tile game. It builds layered tiles from the stage config,
 * deals faces pair by pair, and handles taps, crashes, undo, skills and the saved layout.
 * m_unitScriptsForCrash is the pool still on the board, and AllUnitShowEffect rebuilds
 * m_unitScripts_CanTap from it after each change. A crash runs through ShowCrashTween, the tiles'
 * meet tween, MeetAnimCallBack, ShowTween_DropInHamburger, which loads both tiles into a queued
 * holder and flies it to the drop point, then DropInAnimCallBack and ClearOrOver, which decides
 * between clear, game over and saving. m_remainUnitNum falls when a crash starts,
 * m_remainUnitNum_tweenCallBack when its flight lands, and mFlyingNum blocks undo in between;
 * outside triggers arrive through EventMgr handlers registered in Start.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Collections;
using QFramework;
using Spine.Unity;
using Spine;
using UniRx;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public partial class StageManager : MonoBehaviour
{
    /// <summary>
    /// Must carry a UnitView component; CreateStage logs an error and stops when it is unset.
    /// </summary>
    [SerializeField] GameObject UnitPrefab;
    /// <summary>
    /// Landing point for crashed pairs: holders are parented here, landed tiles stay here, and its
    /// z is the depth undone tiles fly back at.
    /// </summary>
    [SerializeField] Transform mFoodDropPos;
    /// <summary>
    /// Template for the holder made per crash in InitDiDiCar, which carries two tiles together on
    /// their flight.
    /// </summary>
    [SerializeField] Transform mFoodDropDiDiCar;
    [SerializeField] SpriteRenderer mBgSr;
    [SerializeField] Sprite[] mBgSprites;

    [SerializeField] SkeletonAnimation skeletonAnimation_meet;
    [SerializeField] SkeletonAnimation skeletonAnimation_meet_diceng;
    [SerializeField] ParticleSystem particleSystem_dropIn;

    /// <summary>
    /// World width of one tile. Grid x counts half tiles, so each grid step moves 0.4525 locally,
    /// and crashed halves end half this width either side of their meeting point.
    /// </summary>
    float m_unitWidth = 0.905f; //需要微调

    /// <summary>
    /// World height of one tile, applied per half step of grid y in the same way as the width.
    /// </summary>
    float m_unitHeight = 1.294f;//需要微调

    /// <summary>
    /// Tiles still on the board for game logic; drops by two as soon as a crash starts and rises by
    /// two on undo.
    /// </summary>
    int m_remainUnitNum;

    /// <summary>
    /// Drops by two only when a pair's flight lands in DropInAnimCallBack, so ClearOrOver shows the
    /// clear panel after the last animation rather than at the last tap.
    /// </summary>
    int m_remainUnitNum_tweenCallBack;

    StageItem m_stageItemConfig;

    /// <summary>
    /// Face id to number of tiles still to deal with that face, drained two at a time by
    /// GetRandomType.
    /// </summary>
    Dictionary<int, int> m_cardFaceDic;

    /// <summary>
    /// Every tile spawned for the current stage; InstantiateUnits appends to it and only Init
    /// replaces it.
    /// </summary>
    List<UnitView> m_unitScripts;
    /// <summary>
    /// Tiles still in play; face dealing, tappability refresh, neighbour queries, undo and saving
    /// all work on this list.
    /// </summary>
    List<UnitView> m_unitScriptsForCrash;
    /// <summary>
    /// Tappable subset of whatever list was last passed to AllUnitShowEffect; searched for hint and
    /// auto-crash pairs.
    /// </summary>
    List<UnitView> m_unitScripts_CanTap;
    /// <summary>
    /// Tiles in the order faces were dealt, two entries per GenerateA_PairUnit call.
    /// </summary>
    List<UnitView> m_unitScriptsForGuide;
    /// <summary>
    /// Undo history; each crash pushes two UnitViewBag entries, so popping two returns one pair.
    /// </summary>
    System.Collections.Stack m_unitCrashedStack;

    /// <summary>
    /// While mCurGuideStep is below this, taps on the locked stage are ignored during a crash tween
    /// (see Update).
    /// </summary>
    readonly int mNeedGuideStepNum = 2;
    /// <summary>
    /// Per-index z step; after sorting, each later tile sits 0.004 closer, giving a stable draw
    /// order inside a layer.
    /// </summary>
    readonly float mUnitPosZAdd = -0.004f;

    /// <summary>
    /// Shift applied once per layer, so each higher layer sits 0.087 left and 0.151 up of the one
    /// below.
    /// </summary>
    readonly Vector2 mFloorPosOffset = new Vector2(0.087f, -0.151f);
    readonly Vector3 mFarawayPos = new Vector3(10000f, 0, 0);
    /// <summary>
    /// Outward shift of each tile's start point handed to ShowTween_Meet; the left tile is pushed
    /// left and the right one right.
    /// </summary>
    readonly Vector3 mBezierOffset = new Vector3(3, 0, 0);

    /// <summary>
    /// Gap between the consecutive crashes of the crash-three skill.
    /// </summary>
    readonly float mUseSkillToCrashDelayTime = 0.3f;
    /// <summary>
    /// Duration handed to ShowTween_Meet for the two tiles flying together.
    /// </summary>
    readonly float mMeetTime = 0.25f;
    /// <summary>
    /// Pause after the meet before the lower meet effect and the flight to the drop point.
    /// </summary>
    readonly float mStayAfterMeetTime = 0.075f;
    /// <summary>
    /// Flight and rescale time of a loaded holder to the drop point.
    /// </summary>
    readonly float mDropInHamburgerTime = 0.7f;

    /// <summary>
    /// Lock time after a skill before another skill is accepted; all three skills share
    /// mIsSkillCDing.
    /// </summary>
    float mSkillCD = 0.8f;

    /// <summary>
    /// Idle delay before AutoRemind shows a hint; CreateStage picks 3 seconds for stage ID 1 and 6
    /// seconds for the rest.
    /// </summary>
    float mAutoRemindTime_level1 = 3;
    float mAutoRemindTime_other = 6;
    float mAutoRemindTime = 6;

    float mAutoAlignCenter = 1.5f;

    /// <summary>
    /// Holders waiting for tiles, one enqueued per crash; the front holder takes the next two
    /// arriving tiles and is then dequeued.
    /// </summary>
    Queue<Transform> m_didiCarQueue;

    /// <summary>
    /// Internal so other types can set it; FindAndCrashA_PairUnit also sets it, and ShowCrashTween
    /// reads and clears both selections.
    /// </summary>
    internal UnitView OnTapUnitA;

    internal UnitView OnTapUnitB;

    /// <summary>
    /// The child named Offset, found in Init; parent of all board tiles and emptied by
    /// ClearAllChild.
    /// </summary>
    Transform mStageOffset;

    bool mIsSkillCDing;
    /// <summary>
    /// True from a crash until ClearOrOver finds the game still running; read only by the tap lock
    /// in Update.
    /// </summary>
    bool mIsShowTween;

    /// <summary>
    /// Stage ID whose taps are locked during crash tweens for the first guide steps; compared in
    /// Update.
    /// </summary>
    int mCanNotTapOnTweeningLevel;

    /// <summary>
    /// Counts crashes that left the game running; incremented in ClearOrOver and never reset by
    /// Init.
    /// </summary>
    int mCurGuideStep;

    /// <summary>
    /// Rises by one per tile reaching the meeting point, two per crash, and falls by two on undo;
    /// handed to the drop flight to layer landed tiles in depth.
    /// </summary>
    int mFoodDropIndex;

    /// <summary>
    /// Tiles between crash start and landing; OnUndo does nothing while it is above zero.
    /// </summary>
    int mFlyingNum;



    /// <summary>
    /// Init runs before any handler is registered so every list exists before an event can arrive.
    /// </summary>
    void Start()
    {
        Init();
        EventMgr.Register<int, bool>((int)PanelEventType.UIShopPanel_OnUseSkill, OnUseSkill);
        EventMgr.Register((int)GameEvent.LeaveStage, OnLeaveStage);
        EventMgr.Register<int, bool, bool>((int)GameEvent.OpenStage, OnOpenStageByLevel);
        EventMgr.Register((int)GameEvent.RestartStage, OnRestartStage);
        EventMgr.Register<bool>((int)GameEvent.ReLifeStage, OnVideoSuc_reLife);
        EventMgr.Register((int)PanelEventType.UISetting_OnTweenChange, OnChangeSettingAutoLight);
        EventMgr.Register((int)PanelEventType.UILevelPanel_OnLevel1GuideVideoClose, OnLevel1GuideVideoClose);
        EventMgr.Register((int)PanelEventType.UIStagePanel_OnUndo, OnUndo);
        EventMgr.Register<int>((int)PanelEventType.UIBackgroundPanel_SetBg, OnChangeBg);
        EventMgr.Register<Vector3>((int)PanelEventType.UIStagePanel_OnSetFoodDropInPos, SetFoodDropInPos);
        EventMgr.Register<Vector3, Vector3>((int)PanelEventType.UIStagePanel_OnSetCanvasSize, SetAdjustVisualPoints);
    }

    /// <summary>
    /// Mirrors Start, removing each handler with the same signature so no callback reaches a
    /// destroyed manager.
    /// </summary>
    void OnDestroy()
    {
        EventMgr.Unregister<int, bool>((int)PanelEventType.UIShopPanel_OnUseSkill, OnUseSkill);
        EventMgr.Unregister((int)GameEvent.LeaveStage, OnLeaveStage);
        EventMgr.Unregister<int, bool, bool>((int)GameEvent.OpenStage, OnOpenStageByLevel);
        EventMgr.Unregister((int)GameEvent.RestartStage, OnRestartStage);
        EventMgr.Unregister<bool>((int)GameEvent.ReLifeStage, OnVideoSuc_reLife);
        EventMgr.Unregister((int)PanelEventType.UISetting_OnTweenChange, OnChangeSettingAutoLight);
        EventMgr.Unregister((int)PanelEventType.UILevelPanel_OnLevel1GuideVideoClose, OnLevel1GuideVideoClose);
        EventMgr.Unregister((int)PanelEventType.UIStagePanel_OnUndo, OnUndo);
        EventMgr.Unregister<int>((int)PanelEventType.UIBackgroundPanel_SetBg, OnChangeBg);
        EventMgr.Unregister<Vector3>((int)PanelEventType.UIStagePanel_OnSetFoodDropInPos, SetFoodDropInPos);
        EventMgr.Unregister<Vector3, Vector3>((int)PanelEventType.UIStagePanel_OnSetCanvasSize, SetAdjustVisualPoints);
    }

    #region 自适应
    float AdjustVisualMaxWidth;
    float AdjustVisualMaxHeight;

    /// <summary>
    /// Converts two screen corners to world space and keeps the extent between them; corners
    /// mapping to (3, 5) and (-3, -5) give width 6 and height 10.
    /// </summary>
    private void SetAdjustVisualPoints(Vector3 topRight, Vector3 bomLeft)
    {
        var pos1 = Camera.main.ScreenToWorldPoint(topRight);
        var pos2 = Camera.main.ScreenToWorldPoint(bomLeft);
        //横纵各占的大小
        AdjustVisualMaxWidth = pos1.x - pos2.x;
        AdjustVisualMaxHeight = pos1.y - pos2.y;
    }

    /// <summary>
    /// Moves the drop point's parent so the drop point follows a screen position in x and y,
    /// keeping the parent's own z.
    /// </summary>
    private void SetFoodDropInPos(Vector3 arg1)
    {
        var tempPos = Camera.main.ScreenToWorldPoint(arg1);
        mFoodDropPos.parent.position = new Vector3(tempPos.x, tempPos.y, mFoodDropPos.parent.position.z);
    }
    /// <summary>
    /// The id indexes mBgSprites directly; Init applies the saved BackdropId the same way.
    /// </summary>
    private void OnChangeBg(int arg1)
    {
        mBgSr.sprite = mBgSprites[arg1];
    }

    /// <summary>
    /// Reverts the last crash: the two newest stack entries are one pair, which rejoins the pool
    /// and flies back to its board position.
    /// </summary>
    void OnUndo()
    {
        // Waits until every flying pair has landed, since a flight still owns its holder and both
        // counters.
        if (mFlyingNum > 0)
            return;

        if (m_unitCrashedStack.Count < 2)
            return;

        // Entries were pushed A then B, so the first pop is the second tile; both bags hold the
        // same board offset and scale.
        var tempA = (UnitViewBag)m_unitCrashedStack.Pop();
        var tempB = (UnitViewBag)m_unitCrashedStack.Pop();

        m_unitScriptsForCrash.Add(tempA.unitView);
        m_unitScriptsForCrash.Add(tempB.unitView);

        // Refreshes tappability with the pair back in the pool, since the neighbour queries only
        // scan the pool.
        AllUnitShowEffect(m_unitScriptsForCrash);

        AnimSystem.StopAnim(tempA.unitView.gameObject);
        AnimSystem.StopAnim(tempB.unitView.gameObject);

        // Back under the board root, at the drop point's depth so they stay in front while flying.
        tempA.unitView.transform.SetParent(mStageOffset);
        tempB.unitView.transform.SetParent(mStageOffset);
        tempA.unitView.transform.position = new Vector3(tempA.unitView.transform.position.x, tempA.unitView.transform.position.y, mFoodDropPos.position.z);
        tempB.unitView.transform.position = new Vector3(tempB.unitView.transform.position.x, tempB.unitView.transform.position.y, mFoodDropPos.position.z);

        // Board offset and manager scale return over 0.1 s to their values at the time this pair
        // crashed.
        var animTime = 0.1f;
        AnimSystem.StopAnim(mStageOffset.gameObject);
        AnimSystem.Move(mStageOffset.gameObject, null, tempA.parent_pos, 0f, animTime);
        AnimSystem.StopAnim(gameObject);
        AnimSystem.Scale(gameObject, null, tempA.parent_scale, animTime);

        //直接回到狼藉中去
        Vector3 endA = tempA.position;
        // Flight keeps the saved world x and y at the drop depth; the full saved position is
        // applied when the 0.5 s move ends, then ReturnToStart is called.
        endA.z = mFoodDropPos.position.z;
        Vector3 endB = tempB.position;
        endB.z = mFoodDropPos.position.z;

        AnimSystem.Move(tempA.unitView.gameObject, null, endA, 0f, 0.5f, false, InterpType.Default, false, RepeatType.Once, -1, null, (args) =>
        {
            tempA.unitView.transform.position = tempA.position;
            tempA.unitView.ReturnToStart();
        });
        AnimSystem.Move(tempB.unitView.gameObject, null, endB, 0f, 0.5f, false, InterpType.Default, false, RepeatType.Once, -1, null,
            (args) =>
            {
                tempB.unitView.transform.position = tempB.position;
                tempB.unitView.ReturnToStart();
            });

        AnimSystem.Scale(tempA.unitView.gameObject, null, Vector3.one, 0.5f, InterpType.Default, false, RepeatType.Once, -1);
        AnimSystem.Scale(tempB.unitView.gameObject, null, Vector3.one, 0.5f, InterpType.Default, false, RepeatType.Once, -1);

        // Both counters and the drop index step back by one pair to match the reverted crash.
        m_remainUnitNum += 2;
        m_remainUnitNum_tweenCallBack += 2;
        mFoodDropIndex -= 2;
    }
    /// <summary>
    /// After the level 1 guide video, faces are dealt again (replaying the begin tween) and the
    /// idle hint timer starts.
    /// </summary>
    void OnLevel1GuideVideoClose()
    {
        AutoSetUnitsType();
        AutoRemind();
    }
    #endregion

    /// <summary>
    /// A tween setting change only refreshes the tappable effects of the remaining pool.
    /// </summary>
    void OnChangeSettingAutoLight()
    {
        AllUnitShowEffect(m_unitScriptsForCrash);
    }

    /// <summary>
    /// Revive closes the game over panel and reshuffles the remaining tiles; the reshuffle is
    /// skipped while a skill lock is active.
    /// </summary>
    void OnVideoSuc_reLife(bool isUseGood)
    {
        UIMgr.ClosePanel<UIGameOverPanel>();
        UseSkillToResetRemainUnit(isUseGood);
    }

    /// <summary>
    /// Clears the stage and rebuilds the same stage ID 0.1 s later; m_stageItemConfig survives
    /// Init, so the ID is still known.
    /// </summary>
    void OnRestartStage()
    {
        UIMgr.ClosePanel<UIStagePanel>();
        OnLeaveStage();
        Timer.AddTimer(0.1f, true, 1, "delayOpenStage", (p) =>
        {
            CreateStage(m_stageItemConfig.ID);
        });
    }

    /// <summary>
    /// ClearAllChild runs first while mStageOffset is the board root; Init then makes fresh lists
    /// and empties the holder queue, whose holders were children of the drop point and are
    /// destroyed with it.
    /// </summary>
    void OnLeaveStage()
    {
        ClearAllChild();
        Init();
        ClearPlayerSaveUnitPos();
        // Pending hint and meet timers are destroyed so none fire into the cleared stage.
        Timer.DestroyTimer("AutoRemind");
        Timer.DestroyTimer("stay");
        AnimSystem.ClearAllAnim();
    }

    /// <summary>
    /// Activates the manager, records daily mode, closes the level panel and builds the stage; the
    /// saved layout and level are wiped before building.
    /// </summary>
    void OnOpenStageByLevel(int configId, bool notAllowRevert, bool isDaily)
    {
        gameObject.SetActive(true);
        UserDataManager.instance.IsNowInDaliy = isDaily;

        Debug.Log("在每日关卡中：" + isDaily);


        UIMgr.ClosePanel<UILevelPanel>();

        var lastPlayUnitPosStr = PlayerPrefs.GetString("Prefs_UnitPos");

        var lastPlayUnitPos = new List<Vector3>();

        notAllowRevert = true;
        if (notAllowRevert || string.IsNullOrEmpty(lastPlayUnitPosStr))
        {
            lastPlayUnitPos = null;
            ClearPlayerSaveUnitPos();
        }
        else
        {
            configId = PlayerPrefs.GetInt("Prefs_CurLevel");

            var tempList = lastPlayUnitPosStr.Split(',');

            for (int i = 0, max = tempList.Length; i < max; i += 4)//每隔4个数据是一个Vector
            {
                var tempVec = new Vector3
                {
                    x = int.Parse(tempList[i]),
                    y = int.Parse(tempList[i + 1]),
                    z = int.Parse(tempList[i + 2])
                };
                lastPlayUnitPos.Add(tempVec);
            }
        }

        CreateStage(configId, lastPlayUnitPos);
    }

    /// <summary>
    /// Resets the per-stage collections and flight count; m_stageItemConfig, the remain counters
    /// and the guide step are left as they are.
    /// </summary>
    void Init()
    {
        m_unitScripts = new List<UnitView>();
        m_unitScriptsForCrash = new List<UnitView>();
        m_unitScripts_CanTap = new List<UnitView>();
        m_unitScriptsForGuide = new List<UnitView>();
        m_unitCrashedStack = new System.Collections.Stack();
        m_didiCarQueue?.Clear();
        mFlyingNum = 0;
        // Looked up by name each time, so the board root must be a direct child called Offset.
        mStageOffset = transform.Find("Offset");

        OnChangeBg(UserDataManager.instance.BackdropId);
    }

    float AdjustVisualStartLine_unitPosMul = 1;
    float AdjustVisualStartLine_scale = 0.1f;

    /// <summary>
    /// 根据关卡ID构建关卡
    /// </summary>
    public void CreateStage(int configId, List<Vector3> unitPos = null)
    {
        // Builds a stage from its config: opens the stage panel, spawns tiles, copies them into
        // the pool and deals faces. Init must have run since the last stage, because tiles are
        // appended to m_unitScripts.
        if (UnitPrefab == null)
        {
            Debuger.LogError("UnitPrefab Not Found!!");
            return;
        }

        UserDataManager.instance.CurStageDeathNum = 0;

        var stageItemConfig = ConfigManager.StageConfig.GetItemByKey(configId);
        if (stageItemConfig == null)
        {
            Debuger.LogError("configId Not Found!!");
            return;
        }

        m_stageItemConfig = stageItemConfig;
        UserDataManager.instance.CurViewStageId = stageItemConfig.ID;
        // Only stage ID 1 uses the shorter hint delay.
        mAutoRemindTime = stageItemConfig.ID == 1 ? mAutoRemindTime_level1 : mAutoRemindTime_other;

        var uiStagePanelData = new UIStagePanelData()
        {
            StageItem = m_stageItemConfig
        };
        UIMgr.OpenPanel<UIStagePanel>(uiStagePanelData, null, "UIPrefab/UIStagePanel", false);

        InstantiateUnits(unitPos);

        // The pool is a separate copy, so removing tiles from it leaves m_unitScripts intact.
        m_unitScriptsForCrash = new List<UnitView>(m_unitScripts.ToArray());

        // Dealing also plays the drop-in tween through ShowBeginTween.
        AutoSetUnitsType();

        AdjustVisual(true, false);

        SendPointInStageBegin();

        // Drop index restarts so the new stage's landed tiles start again from the 400 depth
        // offset.
        mFoodDropIndex = 0;

        // Set to false before the toggle, so every stage starts with the flag true: banner hidden
        // and true sent with StageBottomAndBannerChange.
        isBtnNotBanner = false;
        ChangeBannerAndBottomBtns();


    }
    /// <summary>
    /// Analytics event for entering a stage, carrying the stage ID.
    /// </summary>
    void SendPointInStageBegin() {
        SDKManager.instance.SendPointClick("enter_level",
                    new enter_level_point()
                    {
                        level_num = m_stageItemConfig.ID
                    });
    }
    /// <summary>
    /// 显示开局的动画
    /// </summary>
    void ShowBeginTween()
    {
        // Plays the drop-in on each tile still in the pool, then the shuffle sound once.
        for (int i = 0, max = m_unitScriptsForCrash.Count; i < max; i++)
        {
            var unitView = m_unitScriptsForCrash[i];

            unitView.ShowTween_DropInBegin();
        }

        AudioManager.Instance.Play("shuffle");
    }

    /// <summary>
    /// 自动化设置关卡单位的对应类型
    /// </summary>
    void AutoSetUnitsType()
    {
        // CardFace holds (face id, count) pairs; [7, 4, 9, 2] gives 7 to 4 and 9 to 2, that is two
        // pairs of face 7 and one of face 9.
        m_cardFaceDic = new Dictionary<int, int>();


        // RemoveAt edits the list on m_stageItemConfig itself, so the dropped entry stays gone for
        // later deals too.
        if (m_stageItemConfig.CardFace.Count % 2 == 1)
        {
            //有些关卡是锁住的，所以不能成对
            m_stageItemConfig.CardFace.RemoveAt(m_stageItemConfig.CardFace.Count - 1);
        }

        for (int i = 0, max = m_stageItemConfig.CardFace.Count; i < max; i += 2)
        {
            var tempFaceId = m_stageItemConfig.CardFace[i];
            var tempFaceNum = m_stageItemConfig.CardFace[i+1];
            m_cardFaceDic[tempFaceId] = tempFaceNum;
        }

        // Snapshot of the pool, restored after dealing has emptied it.
        var originUnitScriptsForCrash = new List<UnitView>(m_unitScriptsForCrash.ToArray());

       //决赛圈重的问题
       if(m_unitScriptsForCrash.Count == 2)
        {
            // With two tiles left and one on layer 1, that tile moves to layer 0, one tile width
            // right of the other, so both sit side by side.
            bool isInFinalFour = false;
            UnitView temp = null;
            UnitView temp2 = null;
            for (int i = 0, max = m_unitScriptsForCrash.Count; i < max; i++)
            {
                var unit = m_unitScriptsForCrash[i];
                if (unit.Z == 1)//此时必定对面有一个是 0 层
                {
                    isInFinalFour = true;
                    temp2 = unit;
                    temp = i == 0 ? m_unitScriptsForCrash[1] : m_unitScriptsForCrash[0];
                }
            }
            if (isInFinalFour)
            {
                Debuger.Log("1压1事件");
                temp2.SetZ(0);

                temp2.transform.localPosition = temp.transform.localPosition + new Vector3(m_unitWidth, 0, 0);
            }
        }
        // With six tiles left and one on layer 3, that tile moves to layer 0, two tile widths
        // right of the first pool tile, or of the second when it is itself first.
        if (m_unitScriptsForCrash.Count == 6)
        {
            bool isInFinalFour = false;
            UnitView temp = null;
            UnitView temp2 = null;
            for (int i = 0, max = m_unitScriptsForCrash.Count; i < max; i++)
            {
                var unit = m_unitScriptsForCrash[i];
                if (unit.Z == 3)//此时必定对面有一个是 0 层
                {
                    isInFinalFour = true;
                    temp2 = unit;
                    temp = i == 0 ? m_unitScriptsForCrash[1] : m_unitScriptsForCrash[0];
                }
            }
            if (isInFinalFour)
            {
                Debuger.Log("42事件");
                temp2.SetZ(0);

                temp2.transform.localPosition = temp.transform.localPosition + new Vector3(m_unitWidth * 2, 0, 0);
            }
        }

        // Each pass refreshes tappability on the shrinking pool and deals one face to two tiles;
        // every pass removes at least one tile, and the 1000-pass cap logs and stops as a guard.
        int i时间保险 = 0;
        while (m_unitScriptsForCrash.Count > 0)
        {
            AllUnitShowEffect(m_unitScriptsForCrash);
            GenerateA_PairUnit();
            i时间保险++;
            if(i时间保险 > 1000)
            {
                Debuger.Log("死循环警告");
                break;
            }
        }

        // Restores the full pool and its tappable effects before the begin tween.
        m_unitScriptsForCrash = new List<UnitView>(originUnitScriptsForCrash.ToArray());

        AllUnitShowEffect(m_unitScriptsForCrash);

        ShowBeginTween();
    }


    /// <summary>
    /// 实例化关卡单位
    /// </summary>
    void InstantiateUnits(List<Vector3> unitPos = null)
    {
        // Config Set is flat triples (layer, x, y); y is negated so rows run downward, e.g. [1, 4,
        // 2] becomes (4, -2, 1).
        if (unitPos == null)
        {
            var tempUnitPos = new List<Vector3>();

            var CardPositionArray = m_stageItemConfig.Set;
            for (int i = 0, max = CardPositionArray.Count; i < max; i += 3)
            {
                tempUnitPos.Add(new Vector3(CardPositionArray[i + 1], -CardPositionArray[i + 2], CardPositionArray[i]));
            }
            unitPos = tempUnitPos;
        }

        // Sort key is (x - y) + z * 100, so lower layers come first while x - y stays within 100,
        // and inside a layer the key grows rightward and downward; (4, -2, 1) gives 106.
        unitPos.Sort((a, b) =>
        {
            return (int)(((a.x - a.y) + a.z * 100) - ((b.x - b.y) + b.z * 100));
        });

        m_remainUnitNum = 0;
        m_remainUnitNum_tweenCallBack = 0;

        for (int i = 0, max = unitPos.Count; i < max; i++)
        {
            var pos = unitPos[i];
            // Entries with a negative layer are skipped and not counted.
            if (pos.z >= 0)
            {
                var curGo = Instantiate(UnitPrefab);
                curGo.transform.SetParent(mStageOffset);
                var floorPosOffset = mFloorPosOffset * pos.z;
                // Grid coordinates are in half-tile steps, which is why they are multiplied by
                // half the tile size. Each layer is shifted by mFloorPosOffset. For example, x 4, y
                // -2, z 1 gives local x 1.81 - 0.087 = 1.723 and local y -1.294 + 0.151 = -1.143.
                // Local z is -1 + i * -0.004, so within a layer later units draw in front.
                curGo.transform.localPosition = new Vector3(pos.x * m_unitWidth / 2f - floorPosOffset.x, pos.y * m_unitHeight / 2f - floorPosOffset.y, -pos.z + i * mUnitPosZAdd);
                curGo.transform.localScale = Vector3.one;//前提上一个scale必须是1 ，我干脆直接重设
                var tempUnitScript = curGo.GetComponent<UnitView>();
                tempUnitScript.Init(pos.x, pos.y, pos.z);
                tempUnitScript.SetStageManager(this);
                m_unitScripts.Add(tempUnitScript);
                m_remainUnitNum++;
            }
        }

        // The stage panel gets the spawned total once, and the landing counter starts equal to it.
        EventMgr.Notify((int)PanelEventType.UIStagePanel_OnCardAmountChange, m_remainUnitNum);
        m_remainUnitNum_tweenCallBack = m_remainUnitNum;

        
    }

    /// <summary>
    /// 所有的卡牌展示效果
    /// </summary>
    /// <param name="unitViews"></param>
    void AllUnitShowEffect(List<UnitView> unitViews)
    {
        // Null or empty input leaves m_unitScripts_CanTap as it was rather than clearing it.
        if (unitViews == null || unitViews.Count == 0)
            return;

        // ShowEffectByIsCanTap runs on each tile before IsCanTap is read for the rebuilt list.
        m_unitScripts_CanTap.Clear();
        for (int i = 0, max = unitViews.Count; i < max; i++)
        {
            var unitView = unitViews[i];
            unitView.ShowEffectByIsCanTap();
            if (unitView.IsCanTap)
            {
                m_unitScripts_CanTap.Add(unitView);
            }
        }
    }
    private void GenerateA_PairUnit()
    {
        // The face is drawn before the two tiles are chosen.
        var tempType = GetRandomType();

        int c43事件特殊处理 = -1;
        // When four tiles remain and exactly three are tappable, a tappable layer 1 tile becomes
        // the first pick; with several, the last one in the list wins.
        if (m_unitScripts_CanTap.Count == 3 && m_unitScriptsForCrash.Count == 4)
        {
            for (int i = 0, max = m_unitScripts_CanTap.Count; i < max; i++)
            {
                var unitView = m_unitScripts_CanTap[i];
                //谁是第1层，谁优先生成a 或 b
                if (unitView.Z == 1)
                {
                    Debuger.Log("43惨案");
                    c43事件特殊处理 = i;
                }
            }
        }

        UnitView a = null;
        UnitView b = null;
        // A random distinct pair needs more than two pool tiles and at least two tappable;
        // otherwise the first pool tiles share the face.
        if (m_unitScriptsForCrash.Count > 2 && m_unitScripts_CanTap.Count > 1)
        {
            int iRandom = c43事件特殊处理 == -1 ? UnityEngine.Random.Range(0, m_unitScripts_CanTap.Count) : c43事件特殊处理;

            int jRandomed = -1;
            int i时间保险 = 0;
            // Re-rolls until the second pick differs from the first.
            while (jRandomed == iRandom || jRandomed == -1)
            {
                jRandomed = UnityEngine.Random.Range(0, m_unitScripts_CanTap.Count);
                i时间保险++;
                if (i时间保险 > 1000)
                {
                    Debuger.Log("死循环警告2");
                    break;
                }
            }
            a = m_unitScripts_CanTap[iRandom];
            b = m_unitScripts_CanTap[jRandomed];
        }
        else
        {
            a = m_unitScriptsForCrash[0];
            // Also taken while fewer than two tiles are tappable, so a pair still gets each face.
            // With a single unit left, a and b are the same unit, so it gets a face on its own.
            b = m_unitScriptsForCrash.Count > 1 ? m_unitScriptsForCrash[1] : a;
        }

        a.SetType(tempType);
        b.SetType(tempType);

        // Removed tiles stop counting in IsLeftExist, IsRightExist and IsFrontExist, which scan
        // only the pool, so the next refresh sees the board without them.
        m_unitScriptsForCrash.Remove(a);
        m_unitScriptsForCrash.Remove(b);
        m_unitScripts_CanTap.Remove(a);
        m_unitScripts_CanTap.Remove(b);

        m_unitScriptsForGuide.Add(a);
        m_unitScriptsForGuide.Add(b);

    }

    /// <summary>
    /// Picks a random face still owed and takes one pair off its count; {7: 4} drops to 2, then the
    /// next draw of 7 removes it. Empty or null dictionaries give 101 with a log.
    /// </summary>
    int GetRandomType()
    {
        int randomType = 101;
        if (m_cardFaceDic != null)
        {
            var tempKeys = m_cardFaceDic.Keys.ToList();
            if (tempKeys.Count <= 0)
            {
                Debuger.LogError("cardFace 有问题");
                return 101;
            }
            var randomCount = UnityEngine.Random.Range(0, tempKeys.Count);
            randomType = tempKeys[randomCount];
            m_cardFaceDic[randomType] -= 2;
            if (m_cardFaceDic[randomType] <= 0)
            {
                m_cardFaceDic.Remove(randomType);
            }
        }
        else
        {
            Debug.Log("我觉得不行");
        }
        return randomType;
    }

    /// <summary>
    /// 堆叠a pair单位
    /// </summary>
    internal void CrashAPairUnit()
    {
        // Starts the crash of the selected pair: restarts the hint timer, launches the flight,
        // refreshes what remains and takes two off the board count, raising
        // ScreenShotAndShowGameOverPanel at zero. OnTapUnitA and OnTapUnitB must both be set.
        AutoRemind();
        ShowCrashTween();
        AllUnitShowEffect(m_unitScriptsForCrash);

        EventMgr.Notify((int)GameEvent.PlaySound_Crash);

        m_remainUnitNum -= 2;
        if(m_remainUnitNum <= 0)
        {
            Debug.Log("出来了");
            EventMgr.Notify((int)GameEvent.ScreenShotAndShowGameOverPanel);
        }
    }

    /// <summary>
    /// Each call cancels the pending hint and starts a new one, so a hint appears only after
    /// mAutoRemindTime without a crash or skill.
    /// </summary>
    void AutoRemind()
    {
        Timer.DestroyTimer("AutoRemind");
        Timer.AddTimer(mAutoRemindTime, false, 1, "AutoRemind", (p) =>
        {
            // After the last crash the tappable list still holds the flown pair, hence the count.
            UnitView a = null;
            UnitView b = null;
            if (m_remainUnitNum > 0 && FindA_PairUnit(ref a, ref b))
            {
                a.ShowTween_OnTips();
                b.ShowTween_OnTips();
            }
        });
    }
    /// <summary>
    /// Called after each landing. Clear depends on the landing counter, and game over on no
    /// tappable pair with equal faces. Otherwise the tween lock lifts, the guide step advances, the
    /// board refits when auto fit is on, and the layout is saved; on an ending the save is wiped.
    /// </summary>
    void ClearOrOver()
    {
        var isGameOver = false;

        if (m_remainUnitNum_tweenCallBack <= 0)
        {
            ShowGameClear();
            isGameOver = true;
        }

        UnitView a = null;
        UnitView b = null;

        if (!FindA_PairUnit(ref a, ref b))
        {
            ShowGameOver();
            isGameOver = true;
        }

        if (!isGameOver)
        {
            mIsShowTween = false;
            mCurGuideStep++;

            if (UserDataManager.instance.IsAutoFit)
            {
                AdjustVisual(false, true);
            }

            PlayerSaveUnitPos();
        }
        else
        {
            ClearPlayerSaveUnitPos();
        }
    }

    void ShowGameClear()
    {
        // Opens the clear panel with the current stage config.
        UIMgr.OpenPanel<UINewGameClearPanel>(new UINewGameClearPanelData() { stageItem = m_stageItemConfig }, needAddToFirstList: true);
    }

    void ShowCrashTween()
    {
        // Both tiles leave the pool and are recorded for undo before their z is changed, so the
        // bags keep the board depth.
        mIsShowTween = true;

        m_unitScriptsForCrash.Remove(OnTapUnitA);
        m_unitScriptsForCrash.Remove(OnTapUnitB);

        m_unitCrashedStack.Push(new UnitViewBag { unitView = OnTapUnitA, position = OnTapUnitA.transform.position, parent_pos = mStageOffset.localPosition , parent_scale = gameObject.transform.localScale });
        m_unitCrashedStack.Push(new UnitViewBag { unitView = OnTapUnitB , position = OnTapUnitB.transform.position, parent_pos = mStageOffset.localPosition, parent_scale = gameObject.transform.localScale });

        //把隐藏层级调回来，Z要动，不影响摧毁判断
        OnTapUnitA.transform.localPosition = new Vector3(OnTapUnitA.transform.localPosition.x, OnTapUnitA.transform.localPosition.y, -10);
        OnTapUnitB.transform.localPosition = new Vector3(OnTapUnitB.transform.localPosition.x, OnTapUnitB.transform.localPosition.y, -10);

        //确定移动路线
        var centerLocal = (OnTapUnitA.transform.localPosition + OnTapUnitB.transform.localPosition) / 2;
        var centerWorld = (OnTapUnitA.transform.position + OnTapUnitB.transform.position) / 2;
        Vector3 endAD = Vector3.zero;
        Vector3 endBD = Vector3.zero;


        // A at local x 0 and B at 2 give centre 1; A counts as left (a tie also goes to A), so it
        // ends at 1 - 0.4525 = 0.5475 and B at 1.4525, and the right tile is pushed back 0.5 in z.
        var addZ = new Vector3(m_unitWidth / 2f,0, -0.0001f);
        var oriAPos = OnTapUnitA.transform.localPosition;
        var oriBPos = OnTapUnitB.transform.localPosition;
        if (oriAPos.x <= centerLocal.x)
        {
            oriAPos = oriAPos - mBezierOffset;
            oriBPos = oriBPos + mBezierOffset;
            endAD = -addZ;
            endBD = addZ;
            //看起来重叠，实际无所谓了
            OnTapUnitB.transform.localPosition = OnTapUnitB.transform.localPosition + new Vector3(0, 0, 0.5f);
        }
        else
        {
            oriAPos = oriAPos + mBezierOffset;
            oriBPos = oriBPos - mBezierOffset;
            endAD = addZ;
            endBD = -addZ;
            //看起来重叠，实际无所谓了
            OnTapUnitA.transform.localPosition = OnTapUnitA.transform.localPosition + new Vector3(0, 0, 0.5f);
        }

        // Each crash queues its own holder for the two tiles it is about to send.
        InitDiDiCar();


        // DropInAnimCallBack takes these two off again once the holder lands.
        mFlyingNum += 2;
        OnTapUnitA.ShowTween_Meet(centerWorld, centerLocal + endAD, endAD * mFoodDropPos.localScale.x, oriAPos, mMeetTime, MeetAnimCallBack);
        OnTapUnitB.ShowTween_Meet(centerWorld, centerLocal + endBD, endBD * mFoodDropPos.localScale.x, oriBPos, mMeetTime, MeetAnimCallBack);
        // Selection clears at once so new taps start a fresh pair while this one flies.
        OnTapUnitA = null;
        OnTapUnitB = null;
    }

    /// <summary>
    /// Handed to ShowTween_Meet for each tile; arguments are the tile's transform, the meeting
    /// centre and its landing offset. The upper effect plays at once, the lower effect and flight
    /// after mStayAfterMeetTime.
    /// </summary>
    private void MeetAnimCallBack(params object[] arg)
    {
        AudioManager.Instance.Play("crash");
        Transform trs = arg[0] as Transform;
        Vector3 center = (Vector3)arg[1];
        ShowMeetAnim_before(center);
        Vector3 offset = (Vector3)arg[2];
        mFoodDropIndex++;

        if(mStayAfterMeetTime > 0)
        Timer.AddTimer(mStayAfterMeetTime, false, 1, "stay", (_) =>
        {
            ShowMeetAnim_after(center);
            ShowTween_DropInHamburger(trs.gameObject, offset, DropInAnimCallBack, mFoodDropIndex);

        });

        
    }

    /// <summary>
    /// Upper effect at z -15, in front of the lifted tiles at -10.
    /// </summary>
    void ShowMeetAnim_before(Vector3 center)
    {
        //ShowTween_Meet上方
        skeletonAnimation_meet.transform.position = new Vector3(center.x, center.y, -15f);
        Spine.AnimationState animationState = skeletonAnimation_meet.state;
        animationState.SetAnimation(0, "shangceng", false);
    }
    /// <summary>
    /// Lower effect at z -8, behind the lifted tiles.
    /// </summary>
    void ShowMeetAnim_after(Vector3 center)
    {
        //ShowTween_Meet下
        skeletonAnimation_meet_diceng.transform.position = new Vector3(center.x, center.y, -8f);
        Spine.AnimationState animationState = skeletonAnimation_meet_diceng.state;
        animationState.SetAnimation(0, "diceng", false);
    }

    /// <summary>
    /// 堆叠往汉堡飞
    /// </summary>
    /// <param name="clone"></param>
    void ShowTween_DropInHamburger(GameObject clone, Vector3 offset, AnimCallBack callBack , int dropIndex)
    {
        // Target keeps the drop point's z and is shifted in x and y by the tile's half-width
        // offset scaled by the drop point scale.
        var endPos = mFoodDropPos.position - offset;
        var endPos2 = endPos;
        endPos2.z = mFoodDropPos.position.z;

        // The first arriving tile places the empty holder on itself; SetParent keeps world
        // positions, so neither tile jumps.
        if (m_didiCarQueue.Peek().childCount == 0)
        {
            m_didiCarQueue.Peek().position = clone.transform.position;
        }

        clone.transform.SetParent(m_didiCarQueue.Peek());

        // With two tiles aboard, the holder leaves the queue, gets a particle effect between them
        // and flies to the target while scaling to the inverse of the tile scale; tile scale 0.5
        // gives holder scale 2.
        if (m_didiCarQueue.Peek().childCount >= 2)
        {
            var tempDiDiCar = m_didiCarQueue.Dequeue();

            var clonePS =  Instantiate(particleSystem_dropIn) ;
            clonePS.transform.SetParent(tempDiDiCar);
            clonePS.gameObject.SetActive(true);
            clonePS.transform.localScale = Vector3.one * 0.1f;
            clonePS.transform.localPosition = (tempDiDiCar.GetChild(0).localPosition + tempDiDiCar.GetChild(1).localPosition) / 2f;

            AnimSystem.Move(tempDiDiCar.gameObject, null, endPos2, 0f, mDropInHamburgerTime, false, InterpType.OutCubic, false, RepeatType.Once, -1, null, (_) => { callBack(tempDiDiCar, dropIndex); });
            AnimSystem.Scale(tempDiDiCar.gameObject, null, new Vector3(1f / clone.transform.localScale.x, 1f / clone.transform.localScale.y, 1f / clone.transform.localScale.z), mDropInHamburgerTime, InterpType.OutCubic);

        }

    }
    /// <summary>
    /// Queue is made on the first crash; each holder sits under the drop point at unit scale.
    /// </summary>
    void InitDiDiCar()
    {
        var tempCar = Instantiate(mFoodDropDiDiCar);
        if(tempCar != null)
        {
            if(m_didiCarQueue == null)
            {
                m_didiCarQueue = new Queue<Transform>();
            }
            m_didiCarQueue.Enqueue(tempCar.transform);
            tempCar.transform.SetParent(mFoodDropPos);
            tempCar.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Runs when a holder lands: both tiles move to the drop point, each pushed back in local z by
    /// 400 - index (index 2 adds 398, index 4 adds 396), so later pairs get smaller offsets; the
    /// holder is destroyed a second later.
    /// </summary>
    void DropInAnimCallBack(params object[] arg)
    {
        m_remainUnitNum_tweenCallBack -= 2;
        var tempDiDiCar = arg[0] as Transform;
        var index = (int)arg[1];
        var clone1 = tempDiDiCar.GetChild(1);
        var clone2 = tempDiDiCar.GetChild(0);
        clone1.parent = mFoodDropPos;
        clone2.parent = mFoodDropPos;
        clone1.localPosition = clone1.localPosition + new Vector3(0, 0, (400 + -index));
        clone2.localPosition = clone2.localPosition + new Vector3(0, 0, (400 + -index));
        Destroy(tempDiDiCar.gameObject, 1f);
        // ClearOrOver runs before mFlyingNum drops, so this pair still counts as flying during it.
        ClearOrOver();

        mFlyingNum -= 2;
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so DetachChildren empties both roots at once
    /// and the dying tiles no longer show up as children.
    /// </summary>
    public void ClearAllChild()
    {
        for (int i = 0; i < mStageOffset.childCount; i++)
        {
            Destroy(mStageOffset.GetChild(i).gameObject);
        }

        mStageOffset.DetachChildren();

        for (int i = 0; i < mFoodDropPos.childCount; i++)
        {
            Destroy(mFoodDropPos.GetChild(i).gameObject);
        }

        mFoodDropPos.DetachChildren();
    }

    /// <summary>
    /// Same-layer tile to the left: grid x exactly 2 half steps less and y within one half step, so
    /// (4, 2, 0) matches tiles at (2, 1 to 3, 0). Matches are appended without clearing the list.
    /// </summary>
    internal bool IsLeftExist(int theX, int theY, int theZ, ref List<UnitView> leftUnits)
    {
        bool result = false;
        if (m_unitScriptsForCrash.Count > 0)
        {
            for (int i = 0, max = m_unitScriptsForCrash.Count; i < max; i++)
            {
                if (m_unitScriptsForCrash[i].Z == theZ
                    && m_unitScriptsForCrash[i].X == theX - 2
                    && m_unitScriptsForCrash[i].Y >= theY - 1 && m_unitScriptsForCrash[i].Y <= theY + 1)
                {
                    result = true;
                    leftUnits.Add(m_unitScriptsForCrash[i]);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Mirror of IsLeftExist at x + 2.
    /// </summary>
    internal bool IsRightExist(int theX, int theY, int theZ, ref List<UnitView> rightUnits)
    {
        bool result = false;
        if (m_unitScriptsForCrash.Count > 0)
        {
            for (int i = 0, max = m_unitScriptsForCrash.Count; i < max; i++)
            {
                if (m_unitScriptsForCrash[i].Z == theZ
                    && m_unitScriptsForCrash[i].X == theX + 2
                    && m_unitScriptsForCrash[i].Y >= theY - 1 && m_unitScriptsForCrash[i].Y <= theY + 1)
                {
                    result = true;
                    rightUnits.Add(m_unitScriptsForCrash[i]);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Covering tiles one layer up with x and y each within one half step; (4, 2, 0) is covered by
    /// any tile at (3 to 5, 1 to 3, 1).
    /// </summary>
    internal bool IsFrontExist(int theX, int theY, int theZ, ref List<UnitView> frontUnits)
    {
        bool result = false;
        if (m_unitScriptsForCrash.Count > 0)
        {
            for (int i = 0, max = m_unitScriptsForCrash.Count; i < max; i++)
            {
                if (m_unitScriptsForCrash[i].Z == theZ + 1
                    && m_unitScriptsForCrash[i].X >= theX - 1 && m_unitScriptsForCrash[i].X <= theX + 1
                    && m_unitScriptsForCrash[i].Y >= theY - 1 && m_unitScriptsForCrash[i].Y <= theY + 1)
                {
                    result = true;
                    frontUnits.Add(m_unitScriptsForCrash[i]);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// 查找pair的两个单位
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    bool FindA_PairUnit(ref UnitView a, ref UnitView b)
    {
        // Scans tappable tiles from the end and returns the first repeated face. For [P7, Q9, R7],
        // R is stored, then Q, then P matches, giving a = R and b = P. A null or empty list gives
        // false.
        bool isHave = false;
        if (m_unitScripts_CanTap != null && m_unitScripts_CanTap.Count > 0)//如果当前数组不为空
        {
            var tempDic = new Dictionary<int, UnitView>();

            for (int i = m_unitScripts_CanTap.Count - 1; i >= 0; i--)
            {
                var unitView = m_unitScripts_CanTap[i];
                UnitView tempUnitView;
                if(tempDic.TryGetValue(unitView.Type, out tempUnitView))
                {
                    a = tempUnitView;
                    b = unitView;
                    isHave = true;
                    break;
                }
                tempDic[unitView.Type] = unitView;
                if (isHave)
                    break;
            }
        }
        return isHave;
    }

    /// <summary>
    /// 使用技能1：自动帮助找到一对想消除的
    /// </summary>
    public void UseSkillToTipsA_PairUnit(bool isUseGood = true)
    {
        // Shows a pair, or the game over panel when none exists; the item count, analytics and
        // player flush run whenever isUseGood is set, pair or not.
        if (mIsSkillCDing)//cd
            return;

        UnitView tempA = null;
        UnitView tempB = null;
        if (FindA_PairUnit(ref tempA, ref tempB))
        {

            tempA.ShowTween_OnTips();
            tempB.ShowTween_OnTips();
        }
        else
        {
            ShowGameOver();
        }
        if(isUseGood)
        {
            UserDataManager.instance.Skill1_remind--;
            EventMgr.Notify((int)GameEvent.ChangeHomeSkillAmount);

            SDKManager.instance.UserPropertyClick("item_hint", UserDataManager.instance.Skill1_remind);
            HttpManager.Instance.HttpGet(HTTPTYPE.FlushPlayer);
            SDKManager.instance.SendPointClick("hint_amt", new hint_amt_point() { level_num = m_stageItemConfig.ID });
        }
        mIsSkillCDing = true;
        Timer.AddTimer(mSkillCD, true, 1, "skillCD", (p) =>
        {
            mIsSkillCDing = false;
        });
    }
    void ShowGameOver()
    {
        Debuger.Log("game over");
        // Skipped when the game over panel is already open; otherwise it opens after 0.3 s.
        if(UIMgr.GetPanel<UIGameOverPanel>() == null)
        {
            Timer.AddTimer(0.3f, false, 1, "showGameOver", ___ =>
            {
                UIMgr.OpenPanel<UIGameOverPanel>(new UIGameOverPanelData() { stageItemConfig = m_stageItemConfig }, needAddToFirstList: true);
            });
        }
    }

    /// <summary>
    /// 使用技能，连续崩 2，3，4
    /// </summary>
    /// <param name="isUseGood"></param>
    public void UseSkillToCrashThree_PairUnit(bool isUseGood = true)
    {
        // The lock is set at once; crashes follow at 1 s, 1.3 s and 1.6 s, and the lock lifts at
        // 1.8 s.
        if (mIsSkillCDing)
            return;
        mIsSkillCDing = true;
        Timer.AddTimer(1f, false, 1, "SkillShow", _ =>
        {
            FindAndCrashA_PairUnit();
            Timer.AddTimer(mUseSkillToCrashDelayTime, true, 1, "useSkillToCrashThree1", a =>
            {
                FindAndCrashA_PairUnit();
                Timer.AddTimer(mUseSkillToCrashDelayTime, true, 1, "useSkillToCrashThree2", b =>
                {
                    FindAndCrashA_PairUnit();
                });
            });
            if (isUseGood)
            {
                UserDataManager.instance.Skill2_crash--;
                EventMgr.Notify((int)GameEvent.ChangeHomeSkillAmount);
                HttpManager.Instance.HttpGet(HTTPTYPE.FlushPlayer);
            }

            Timer.AddTimer(mSkillCD, true, 1, "skillCD", (__) =>
            {
                mIsSkillCDing = false;
            });
        });

    }

    /// <summary>
    /// 帮助点击找到一对，直接帮助摧毁
    /// </summary>
    void FindAndCrashA_PairUnit()
    {
        // Stops at a zero board count; a half-made selection is deselected so the found pair
        // replaces it.
        if (m_remainUnitNum <= 0)
            return;
        if (OnTapUnitA != null)
        {
            OnTapUnitA.OnTapChangeState(false);
            OnTapUnitA = null;
        }
        UnitView tempA = null;
        UnitView tempB = null;
        if (FindA_PairUnit(ref tempA, ref tempB))
        {
            OnTapUnitA = tempA;
            OnTapUnitB = tempB;
            CrashAPairUnit();
        }
        else
        {
            ShowGameOver();
        }
    }

    public void UseSkillToResetRemainUnit(bool isUseGood = true)
    {
        if (mIsSkillCDing)
            return;
        // Deals faces again to the tiles still in the pool from freshly built config counts and
        // replays the begin tween.
        AutoSetUnitsType();
        if (isUseGood)
        {
            UserDataManager.instance.Skill3_reset--;
            EventMgr.Notify((int)GameEvent.ChangeHomeSkillAmount);
            HttpManager.Instance.HttpGet(HTTPTYPE.FlushPlayer);
        }

        mIsSkillCDing = true;

        Timer.AddTimer(mSkillCD, true, 1, "skillCD", (_) =>
        {
            mIsSkillCDing = false;
        });
        
    }

    /// <summary>
    /// Skill ids 1 to 3 are routed; every id, including unknown ones, restarts the hint timer.
    /// </summary>
    void OnUseSkill(int skillId, bool isUseGood)
    {
        switch (skillId)
        {
            case 1: UseSkillToTipsA_PairUnit(isUseGood); break;
            case 2: UseSkillToCrashThree_PairUnit(isUseGood); break;
            case 3: UseSkillToResetRemainUnit(isUseGood); break;
        }
        AutoRemind();
    }



    /// <summary>
    /// Saves remaining tiles as X,Y,Z,Type groups joined by commas, e.g. "4,-2,1,7,6,-2,1,7", plus
    /// the stage ID; an empty pool saves an empty string.
    /// </summary>
    void PlayerSaveUnitPos()
    {
        string saveStr = string.Empty;
        if(m_unitScriptsForCrash != null && m_unitScriptsForCrash.Count > 0)
        {

            for (int i = 0, max = m_unitScriptsForCrash.Count; i < max; i++)
            {
                var saveUnitView = m_unitScriptsForCrash[i];

                var tempVectorStr = string.Format("{0},{1},{2},{3},", saveUnitView.X, saveUnitView.Y, saveUnitView.Z, saveUnitView.Type);

                saveStr += tempVectorStr;
            }

            saveStr = saveStr.Substring(0, saveStr.Length - 1);
        }


        PlayerPrefs.SetString("Prefs_UnitPos", saveStr);
        PlayerPrefs.SetInt("Prefs_CurLevel", m_stageItemConfig.ID);
    }

    void ClearPlayerSaveUnitPos()
    {
        // Wipes the saved layout and sets the saved level to 0.
        PlayerPrefs.SetString("Prefs_UnitPos", string.Empty);
        PlayerPrefs.SetInt("Prefs_CurLevel", 0);
    }

    /// <summary>
    /// Undo snapshot: the tile, its world position, and the board offset and manager scale at crash
    /// time.
    /// </summary>
    struct UnitViewBag
    {
        public UnitView unitView;
        public Vector3 position;
        public Vector3 parent_pos;
        public Vector3 parent_scale;
    }

    void OnApplicationFocus(bool focus)
    {
        // Each time the app regains focus, the SDK manager is asked for an interstitial video.
        if (focus)
        {
            SDKManager.instance.InterstitalVideoClick();
        }
    }

    void Update()
    {
        // Taps over UI are ignored, and so are taps during a crash tween on the locked stage in
        // the first guide steps. Otherwise a ray up to 1000 units on layer 8 finds a tile tagged
        // Player, and a tap hitting nothing toggles banner and buttons.
        if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
        {
            if (Input.touchCount > 0 ? EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId) : EventSystem.current.IsPointerOverGameObject())
            {
                    return;
            }

            if (m_stageItemConfig.ID == mCanNotTapOnTweeningLevel && mCurGuideStep < mNeedGuideStepNum && mIsShowTween)
            {
                Debuger.Log("不养点击");
                return;
            }


            Vector3 clickPosition = Input.mousePosition;
            Ray ray = Camera.main.ScreenPointToRay(clickPosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 1000f, 1 << 8))
            {
                var clickGo = hit.collider.gameObject;
                if (clickGo.tag == "Player")
                {
                    var unitView = clickGo.GetComponent<UnitView>();

                    // The tile handles selection itself; this method only finds what was hit.
                    unitView.OnTap();
                   
                }
            }
            else
            {
                
                ChangeBannerAndBottomBtns();
            }
        }

    }

    bool isBtnNotBanner = false;
    void ChangeBannerAndBottomBtns()
    {
        // Each call flips the flag and sends it; true hides the banner, and false shows it at the
        // bottom.
        isBtnNotBanner = !isBtnNotBanner;
        EventMgr.Notify((int)GameEvent.StageBottomAndBannerChange ,isBtnNotBanner);

        if (isBtnNotBanner)
        {
            SDKManager.instance.HideBanner();
        }
        else
        {
            SDKManager.instance.BannerClick("bottom");
        }
    }
}
