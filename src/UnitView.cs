/*
 * A tile on a layered board. Init stores the tile's grid coordinates and subscribes it to style
 * changes. SetType builds the sprite name from the current style id and the tile type. OnTap runs
 * the pairing flow through the shared StageManager, which holds the selected tiles A and B and
 * removes matched pairs. A tile can be tapped only when nothing is in front of it and at least one
 * side is open. Child objects found by name hold the selection and hint animations.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;

public class UnitView : MonoBehaviour
{
    #region Properties and Fields

    [SerializeField]
    private SpriteRenderer spriteRenderer;

    /// <summary>
    /// Grid coordinates, passed unchanged to the StageManager neighbour queries.
    /// </summary>
    public int X { get; private set; }
    public int Y { get; private set; }
    public int Z { get; private set; }
    public int Type {get; private set;}
    /// <summary>
    /// Cached only by the parameterless ShowEffectByIsCanTap. OnTap works the answer out again
    /// instead of reading this.
    /// </summary>
    public bool IsCanTap {get; private set;}
    /// <summary>
    /// Set by ShowTween_Meet so that a tile already flying away ignores taps.
    /// </summary>
    public bool IsDestoryed { get; private set; }

    [SerializeField]
    private Transform mMask;

    private StageManager m_stageManager;

    /// <summary>
    /// Style id that forms the first part of the sprite name. Init seeds it from the saved style,
    /// and CHANGE_FRONTSTYLE events update it.
    /// </summary>
    private int curFrontId;

    #endregion

    #region Mono
    void Start(){
        IsDestoryed = false;
        // Tiles sit on layer 8; ShowTween_Meet moves a tile to layer 10.
        this.gameObject.SetLayer(8);

        ResetUnit();
    }
    #endregion

    #region Method in class
    public void ResetUnit()
    {
        transform.Find("OnchooseSpine").gameObject.SetActive(false);
        transform.Find("OnchooseSpine_Floor").gameObject.SetActive(false);
        transform.Find("OnTipsSpine").gameObject.SetActive(false);
    }
    public void ReturnToStart()
    {
        // Runs Start again to clear IsDestoryed, restore layer 8 and hide the effects.
        Start();
    }
    public void Init(int x, int y, int z)
    {
        X = x;
        Y = y;
        Z = z;
        IsDestoryed = false;
        curFrontId = UserDataManager.instance.FrontStyleId;
        // OnDestroy removes this registration.
        EventMgr.Register<int>(EventDefine.CHANGE_FRONTSTYLE, OnChangeFrontStyle);
    }
    internal void Init(float x, float y, float z)
    {
        // The casts truncate toward zero, so 2.7 becomes 2 and -0.5 becomes 0.
        Init((int)x, (int)y, (int)z);
    }
    void OnChangeFrontStyle(int id)
    {
        curFrontId = id;
        // Reloads the sprite for the current Type under the new style.
        SetType();
    }
    public void SetType(int type)
    {
        ResetUnit();

        // For example, style 2 and type 15 give the name 2_15, which loads Sprite/2_15.
        string spriteName = string.Format("{0}_{1}", curFrontId, type);

        spriteRenderer.sprite = ResManager.LoadSprite(spriteName);
        // Type is set only after the load, so a throwing load leaves the previous Type in place.
        Type = type;
    }
    void SetType()
    {
        SetType(Type);
    }
    public void SetZ(int z)
    {
        Z = z;
    }
    public void SetStageManager(StageManager stageManager)
    {
        m_stageManager = stageManager;
    }
    private void OnDestroy()
    {
        //在这里移除事件监听
        EventMgr.Unregister<int>(EventDefine.CHANGE_FRONTSTYLE, OnChangeFrontStyle);
    }

    //选中该单位
    public void OnTap()
    {
        // Tapping the selected tile A again does nothing. A free tile of the same type becomes B,
        // and CrashAPairUnit handles the pair. A free tile of a different type replaces A. A
        // blocked tile clears A.
        if (IsDestoryed)
            return;

        if (IsCanTapByNeighbor(true))
        {
            if (m_stageManager.OnTapUnitA == null)
            {
                AudioManager.Instance.Play("chooseUnit");
                m_stageManager.OnTapUnitA = this;
                OnTapChangeState(true);

                EventMgr.Notify(EventDefine.CHANGE_HINTNUM);
            }
            else
            {
                if (m_stageManager.OnTapUnitA == this)
                {
                    return;
                }

                if (m_stageManager.OnTapUnitA.Type == this.Type)
                {
                    AudioManager.Instance.Play("chooseUnitRight");
                    m_stageManager.OnTapUnitB = this;
                    //消除两个方块，并增加积分
                    m_stageManager.OnTapUnitA.OnTapChangeState(false);
                    m_stageManager.CrashAPairUnit();
                }
                else
                {
                    ResetOnTapAB();
                    AudioManager.Instance.Play("chooseUnit");
                    m_stageManager.OnTapUnitA = this;
                    OnTapChangeState(true);
                }
            }
        }
        else
        {
            // The blocked tile also shook itself and its blockers inside IsCanTapByNeighbor.
            ResetOnTapAB();
        }
    }
    private void ResetOnTapAB()
    {
        // Does nothing when no tile is selected.
        if (m_stageManager.OnTapUnitA != null)
        {
            m_stageManager.OnTapUnitA.OnTapChangeState(false);
            m_stageManager.OnTapUnitA = null;
        }
    }
    public bool IsCanTapByNeighbor(bool isShowTween = false)
    {
        // For example, a tile with only a left neighbour is free, while a tile with neighbours on
        // both sides is blocked.
        bool isCanTap = false;

        List<UnitView> frontunits = new List<UnitView>();
        List<UnitView> leftunits = new List<UnitView>();
        List<UnitView> rightunits = new List<UnitView>();

        // When a tile is in front, the side lists are filled only so those neighbours can shake
        // too.
        if (m_stageManager.IsFrontExist(X, Y, Z, ref frontunits))
        {
            isCanTap = false;

            m_stageManager.IsLeftExist(X, Y, Z, ref leftunits);
            m_stageManager.IsRightExist(X, Y, Z, ref rightunits);
        }
        else
        {
            // The && short-circuits. If the left side is open, the right list stays empty, but the
            // tile is free then, so no tween reads it.
            if (m_stageManager.IsLeftExist(X, Y, Z, ref leftunits) && m_stageManager.IsRightExist(X, Y, Z, ref rightunits))
            {
                isCanTap = false;
            }
            else
            {
                isCanTap = true;

            }
        }

        // Shakes this tile and every blocker that was found. Callers passing false only get the
        // answer.
        if (isShowTween && !isCanTap)
        {
            this.ShowTween_DoNotTap();

            foreach (var item in frontunits)
            {
                item.ShowTween_DoNotTap();
            }
            foreach (var item in leftunits)
            {
                item.ShowTween_DoNotTap();
            }
            foreach (var item in rightunits)
            {
                item.ShowTween_DoNotTap();
            }

        }

        return isCanTap;
    }
    public void ShowEffectByIsCanTap()
    {
        IsCanTap = IsCanTapByNeighbor(false);
        ShowEffectByIsCanTap(IsCanTap);
    }
    public void ShowEffectByIsCanTap(bool isCanTap)
    {
        // Also hides the selection and hint effects, so a refresh clears a tile's selected look.
        ResetUnit();

        // When highlighting is off, the mask is hidden whatever the tap state.
        if (UserDataManager.instance.IsHighLight)
        {
            mMask.gameObject.SetActive(!isCanTap);
        }
        else
        {
            mMask.gameObject.SetActive(false);
        }
        
    }

    //闪烁
    public void ShowTween_OnTips()
    {
        transform.Find("OnchooseSpine").gameObject.SetActive(false);
        transform.Find("OnchooseSpine_Floor").gameObject.SetActive(false);
        transform.Find("OnTipsSpine").gameObject.SetActive(true);

        Spine.Unity.SkeletonAnimation anim = transform.Find("OnTipsSpine").GetComponent<Spine.Unity.SkeletonAnimation>();
        var state = anim.state;
        string curAnimationName = "animation";
        // Track 0, looping, until ResetUnit hides the child.
        state.SetAnimation(0, curAnimationName, true);
    }
    internal void ShowTween_Meet(Vector3 centerPos, Vector3 toPos, Vector3 offsetPos, Vector3 bezierPos1, float time, AnimCallBack callBack = null)
    {
        // Marked first so OnTap ignores the tile for the whole flight.
        IsDestoryed = true;

        this.gameObject.SetLayer(10);

        ResetUnit();

        transform.localScale = Vector3.one;
        this.transform.GetComponent<SpriteRenderer>().color = Color.white;

        // Holds the control point and then the end point for the two-point Bezier path.
        Vector3[] path = new Vector3[2];
        path[0] = bezierPos1;
        path[1] = toPos;

        AnimSystem.BezierMove(this.gameObject, toPos, path
            , time, InterpType.InExpo, RepeatType.Once, true, PathType.Bezier2,
            (ojbs) =>
            {
                if (callBack != null)
                {
                    // Hands the moved transform, along with centerPos and offsetPos, to the caller
                    // once the move's callback fires.
                    callBack(this.transform, centerPos, offsetPos);
                }
            });
    }

    //下落
    internal void ShowTween_DropInBegin()
    {
        // Each tile gets its own height offset of 3 to 8 whole units, since the int overload of
        // Random.Range excludes 9. It also gets its own timing value between 0.2 and 0.5.
        Vector3 dropPos = this.transform.localPosition + new Vector3(0, Random.Range(3, 9), 0);

        AnimSystem.Move(this.gameObject, dropPos, this.transform.localPosition, 0f, Random.Range(0.2f, 0.5f), true,
            InterpType.Default, false, RepeatType.Once, -1, null, null);
    }
    //不能选中时，角度自动微微左右晃动
    internal void ShowTween_DoNotTap()
    {
        // Rotations are chained through completion callbacks: to +10 degrees, then to -10, then
        // back to 0. With t = 0.6 the steps take 0.15, 0.3 and 0.15.
        float t = 0.6f;
        float euler = 10f;

        AnimSystem.Rotation(this.gameObject, default, Quaternion.Euler(new Vector3(0, 0, euler)), t / 4f, 0f, true, InterpType.Default, false, RepeatType.Once, -1,
            (objs) =>
            {
                AnimSystem.Rotation(this.gameObject, default, Quaternion.Euler(new Vector3(0, 0, -euler)), t / 2f, 0f, true, InterpType.Default, false, RepeatType.Once, -1,
                    (arg1) =>
                    {
                        AnimSystem.Rotation(this.gameObject, default, Quaternion.Euler(new Vector3(0, 0, 0)), t / 4f, 0f, true, InterpType.Default, false, RepeatType.Once, -1);
                    });
            });
    }

    public void OnTapChangeState(bool isChecking)
    {
        // The hint effect is always hidden. True shows both selection children and plays the
        // animation once on track 0 without looping.
        transform.Find("OnTipsSpine").gameObject.SetActive(false);
        transform.Find("OnchooseSpine").gameObject.SetActive(isChecking);
        transform.Find("OnchooseSpine_Floor").gameObject.SetActive(isChecking);
        Spine.Unity.SkeletonAnimation anim = transform.Find("OnchooseSpine").GetComponent<Spine.Unity.SkeletonAnimation>();
        Spine.AnimationState state = anim.state;
        string curAnimationName = "diceng_dong";
        state.SetAnimation(0, curAnimationName, false);
    }
    #endregion

}
