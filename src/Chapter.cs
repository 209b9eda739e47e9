/*
 * Holds chapter rows loaded from JSON; CacheDic indexes them by Chapter number so GetItemByKey
 * finds one, or returns null if absent.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class Chapter
{
    public List<ChapterItem> chapter;

    public Dictionary<int, ChapterItem> dic = new Dictionary<int, ChapterItem>();

    public Chapter()
    {

    }

    public ChapterItem GetItemByKey(int id)
    {
        if (!dic.ContainsKey(id))
        {
            return null;
        }
        return dic[id];
    }

    public void CacheDic()
    {
        // A null list leaves any earlier index as it was.
        if (chapter == null) return;
        dic.Clear();
        for (int i = 0; i < chapter.Count; ++i)
        {
            // Add throws on a repeated Chapter number.
            dic.Add(chapter[i].Chapter, chapter[i]);
        }
    }
}

[Serializable]
public class ChapterItem
{
    public Int32 Chapter;
    public String Resourse;
    public String Name;

    public ChapterItem ()
	{
	}
}
