using UnityEngine;

public partial class StageManager
{
    /// <summary>
    /// Fits the remaining tiles into the area told by SetAdjustVisualPoints, through this object's
    /// scale, and centres them on this object's origin through mStageOffset's local position.
    /// </summary>
    /// <param name="isStageBegin">At a stage's start the fit is always applied; later, a change
    /// below the AdjustVisualStartLine_* thresholds is not worth a re-fit.</param>
    /// <param name="isTween">Tween to the fit over mAutoAlignCenter seconds instead of setting it.</param>
    void AdjustVisual(bool isStageBegin, bool isTween)
    {
        var min = new Vector2(float.MaxValue, float.MaxValue);
        var max = new Vector2(float.MinValue, float.MinValue);
        for (int i = 0, count = m_unitScriptsForCrash.Count; i < count; i++)
        {
            var pos = m_unitScriptsForCrash[i].transform.localPosition;
            min = new Vector2(Mathf.Min(min.x, pos.x - m_unitWidth / 2f), Mathf.Min(min.y, pos.y - m_unitHeight / 2f));
            max = new Vector2(Mathf.Max(max.x, pos.x + m_unitWidth / 2f), Mathf.Max(max.y, pos.y + m_unitHeight / 2f));
        }

        // Scale 1 until the stage panel has told the area.
        var scale = 1f;
        if (AdjustVisualMaxWidth > 0 && AdjustVisualMaxHeight > 0)
        {
            scale = Mathf.Min(AdjustVisualMaxWidth / (max.x - min.x), AdjustVisualMaxHeight / (max.y - min.y));
        }
        var offsetPos = mStageOffset.localPosition;
        var centeredPos = new Vector3(-(min.x + max.x) / 2f, -(min.y + max.y) / 2f, offsetPos.z);

        if (!isStageBegin)
        {
            // A scale change under AdjustVisualStartLine_scale, or a centre shift under
            // AdjustVisualStartLine_unitPosMul tiles each way, keeps the current value.
            if (Mathf.Abs(scale - transform.localScale.x) < AdjustVisualStartLine_scale)
            {
                scale = transform.localScale.x;
            }
            if (Mathf.Abs(centeredPos.x - offsetPos.x) < AdjustVisualStartLine_unitPosMul * m_unitWidth
                && Mathf.Abs(centeredPos.y - offsetPos.y) < AdjustVisualStartLine_unitPosMul * m_unitHeight)
            {
                centeredPos = offsetPos;
            }
        }

        AnimSystem.StopAnim(gameObject);
        AnimSystem.StopAnim(mStageOffset.gameObject);
        if (isTween)
        {
            AnimSystem.Scale(gameObject, null, Vector3.one * scale, mAutoAlignCenter);
            AnimSystem.Move(mStageOffset.gameObject, null, centeredPos, 0f, mAutoAlignCenter, true);
        }
        else
        {
            transform.localScale = Vector3.one * scale;
            mStageOffset.localPosition = centeredPos;
        }
    }
}
