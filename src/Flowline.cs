/*
 * Holds per-level flow rows loaded from JSON, indexed by Level through CacheDic for GetItemByKey,
 * which returns null for a missing level.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class Flowline
{
    public List<FlowlineItem> flowLine;

    public Dictionary<int, FlowlineItem> dic = new Dictionary<int, FlowlineItem>();

    public Flowline()
    {

    }

    public FlowlineItem GetItemByKey(int id)
    {
        if (!dic.ContainsKey(id))
        {
            return null;
        }
        return dic[id];
    }

    public void CacheDic()
    {
        if (flowLine == null) return;
        dic.Clear();
        for (int i = 0; i < flowLine.Count; ++i)
        {
            dic.Add(flowLine[i].Level, flowLine[i]);
        }
    }

    /// <summary>
    /// Counts rows rather than reading Level, so it equals the highest level only when levels run
    /// from 1 to N without gaps; e.g. levels 1, 2, 3 give 3.
    /// </summary>
    public int GetMaxLevel()
    {
        return flowLine.Count;
    }
}

[Serializable]
public class FlowlineItem
{
    public Int32 Level;
    public Int32 Speed;
    public Int32 Score;
    public Int32 Remove;
    public Int32 Total;
    public Int32 PerSecond;
    public Int32 DownInitial;
    public Int32 UpInitial;

    public FlowlineItem ()
	{
	}
}
