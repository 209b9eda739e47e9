/*
 * Holds translation rows loaded from JSON; CacheDic indexes them by ID so GetItemByKey returns a
 * row, or null when the ID is unknown.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class Translate
{
    public List<TranslateItem> translate;

    public Dictionary<int, TranslateItem> dic = new Dictionary<int, TranslateItem>();

    public Translate()
    {

    }

    public TranslateItem GetItemByKey(int id)
    {
        if (!dic.ContainsKey(id))
        {
            return null;
        }
        return dic[id];
    }

    public void CacheDic()
    {
        if (translate == null) return;
        // Clearing before refilling keeps repeated CacheDic calls from hitting duplicate keys.
        dic.Clear();
        for (int i = 0; i < translate.Count; ++i)
        {
            dic.Add(translate[i].ID, translate[i]);
        }
    }
}

[Serializable]
public class TranslateItem
{
    public Int32 ID;
    public String en;

    public TranslateItem ()
	{
	}
}
