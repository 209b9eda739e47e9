/*
 * Holds daily reward rows loaded from JSON; CacheDic indexes them by Num so GetItemByKey returns a
 * row, or null when no row has that Num.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class Dayreward
{
    public List<DayrewardItem> dayReward;

    public Dictionary<int, DayrewardItem> dic = new Dictionary<int, DayrewardItem>();

    public Dayreward()
    {

    }

    public DayrewardItem GetItemByKey(int id)
    {
        if (!dic.ContainsKey(id))
        {
            return null;
        }
        return dic[id];
    }

    public void CacheDic()
    {
        if (dayReward == null) return;
        dic.Clear();
        for (int i = 0; i < dayReward.Count; ++i)
        {
            // Num is the key, so two rows with the same Num make Add throw.
            dic.Add(dayReward[i].Num, dayReward[i]);
        }
    }
}

[Serializable]
public class DayrewardItem
{
    public Int32 Num;
    public List<Int32> Reward;

    public DayrewardItem ()
	{
	}
}
