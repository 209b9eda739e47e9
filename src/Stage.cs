/*
 * Holds stage rows loaded from JSON and answers lookups over them. CacheDic indexes rows by ID,
 * and ChapterDic lazily groups non-daily stage IDs by chapter. IDs above 10000 are daily stages
 * whose ID maps to a calendar day counted from BeginTime, with DayStageBeginId as day zero.
 * CheckData only logs malformed Set lists.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class Stage
{
    public List<StageItem> stage = null;
    public Dictionary<int, StageItem> dic = new Dictionary<int, StageItem>();
    public DateTime BeginTime = new DateTime(2019,3,1);
    public int DayStageBeginId = 10001;//每日一关起始ID

    /// <summary>
    /// Built on the first ChapterDic read and never rebuilt afterwards, so later changes to stage
    /// are not reflected.
    /// </summary>
    Dictionary<int, List<int>> chapterDic;

    public Stage()
    {

    }

    public StageItem GetItemByKey(int id)
    {
        if (!dic.ContainsKey(id))
        {
            return null;
        }
        return dic[id];
    }

    public void CacheDic()
    {
        if (stage == null) return;
        dic.Clear();
        for (int i = 0; i < stage.Count; ++i)
        {
            dic.Add(stage[i].ID, stage[i]);
        }
    }

    //获取全部配置关卡数
    public int GetStageTotalCount()
    {
        int sum = 0;
        // Counts only IDs below 10000; e.g. IDs 1, 2 and 10001 give 2.
        for (int i = 0; i < stage.Count; i++)
        {
            //ID大于等于10000为每日挑战关卡
            sum += (stage[i].ID >= 10000) ? 0 : 1;
        }
        return sum;
    }

    public int GetChapterIdByConfigId(int configId) {
        var data = GetItemByKey(configId);
        // Returns 0 when no row has that ID, and lookups only succeed after CacheDic has run.
        return data == null ? 0 : data.Chapter;
    }

    public int GetLevelIdByConfigId (int configId) {
        var data = GetItemByKey(configId);
        return data == null ? 0 : data.Level;
    }

    public Dictionary<int, List<int>> ChapterDic 
    {
        get
        {
            if (chapterDic == null) CacheChapterDic();
            return chapterDic;
        }
    }

    public void CacheChapterDic()
    {
        chapterDic = new Dictionary<int, List<int>>();
        foreach (var item in stage)
        {
            // 10000以上的配置为每日挑战，不放入章节
            if (item.ID > 10000) continue;

            if (chapterDic.TryGetValue(item.Chapter, out var chapterList))
            {
                chapterList.Add(item.ID);
            }
            else
            {
                chapterDic[item.Chapter] = new List<int>();
                chapterDic[item.Chapter].Add(item.ID);
            }
        }
    }

    public void CheckData()
    {
        for (int _stid = 0; _stid < stage.Count; _stid++)
        {
            List<int> _set = stage[_stid].Set;
            if ((_set.Count % 3) != 0)
            {
                Debuger.Log("不能被3整除:" + stage[_stid].ID);
            }

            // Example: 18 entries give 6, which passes; 21 entries give 7, which is odd and
            // logged.
            int _cardRealCount = ((_set.Count) / 3);
            if ((_cardRealCount % 2) != 0)
            {
                Debuger.Log("牌数不是偶数:" + stage[_stid].ID + "." + stage[_stid].Set.Count + "." + (stage[_stid].Set.Count) / 3);
            }
        }
    }

    public bool IsDayStageByID(int id)
    {
        return id > 10000;
    }

    public DateTime GetDateTimeById(int id)
    {
        DateTime date = BeginTime;
        int diff = id - DayStageBeginId;
        // IDs at or below DayStageBeginId all map to BeginTime; e.g. 10005 gives BeginTime plus 4
        // days.
        if (diff > 0)
        {
            date = BeginTime.AddDays(diff);
        }
        return date;
    }

    public int GetIdByDateTime(DateTime date)
    {
        TimeSpan diff = date - BeginTime;
        // TimeSpan.Days truncates, so any time within a day maps to that day's ID; three days
        // after BeginTime gives 10004.
        return DayStageBeginId + diff.Days;
    }
}

[Serializable]
public class StageItem
{
    public int ID;
    public int Chapter;
    public int Level;
    public List<int> Set;
    public List<int> CardFace;
    public int LevelReward;

    public StageItem()
    {
    }
}
