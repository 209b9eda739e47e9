/*
 * Holds combo rows loaded from JSON; CacheDic indexes them by Level so GetItemByKey returns a row,
 * or null for an unknown level.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class Combo
{
    public List<ComboItem> combo;

    public Dictionary<int, ComboItem> dic = new Dictionary<int, ComboItem>();

    public Combo()
    {

    }

    public ComboItem GetItemByKey(int id)
    {
        if (!dic.ContainsKey(id))
        {
            return null;
        }
        return dic[id];
    }

    public void CacheDic()
    {
        if (combo == null) return;
        // Clearing first lets CacheDic run again without duplicate-key errors from earlier
        // entries.
        dic.Clear();
        for (int i = 0; i < combo.Count; ++i)
        {
            dic.Add(combo[i].Level, combo[i]);
        }
    }
}

[Serializable]
public class ComboItem
{
    public Int32 Level;
    public Int32 score;
    public Int32 Time;

    public ComboItem ()
	{
	}
}
