/*
 * Loads the game's config tables once and exposes each through a static field. LoadData first
 * reads six JSON text assets through ResManager and parses them with JsonUtility, then builds each
 * table's lookup dictionary. Callers must run LoadData before using GetItemByKey on any table,
 * since the dictionaries stay empty until then.
 */
using UnityEngine;
using Newtonsoft.Json;

public class ConfigManager
{

    public static Combo ComboConfig;
    public static Chapter ChapterConfig;
    public static Stage StageConfig;
    public static Translate TranslateConfig;
    public static Dayreward DayrewardConfig;
    public static Flowline FlowlineConfig;

    public static void LoadData()
    {
        ReadJsons();
        // Runs only after all six tables are parsed, because each CacheDic works on the
        // deserialized list.
        CacheDictionary();
    }

    static void ReadJsons()
    {
        TextAsset text = ResManager.GetConfigsRes("combo") as TextAsset;
        ComboConfig = JsonUtility.FromJson<Combo>(text.text);

        text = ResManager.GetConfigsRes("chapter") as TextAsset;
        ChapterConfig = JsonUtility.FromJson<Chapter>(text.text);

        text = ResManager.GetConfigsRes("stage") as TextAsset;
        StageConfig = JsonUtility.FromJson<Stage>(text.text);

        text = ResManager.GetConfigsRes("translate") as TextAsset;
        TranslateConfig = JsonUtility.FromJson<Translate>(text.text);

        text = ResManager.GetConfigsRes("dayReward") as TextAsset;
        DayrewardConfig = JsonUtility.FromJson<Dayreward>(text.text);

        text = ResManager.GetConfigsRes("flowLine") as TextAsset;
        FlowlineConfig = JsonUtility.FromJson<Flowline>(text.text);
    }

    static void CacheDictionary()
    {
        ComboConfig.CacheDic();
        ChapterConfig.CacheDic();
        StageConfig.CacheDic();
        TranslateConfig.CacheDic();
        DayrewardConfig.CacheDic();
        FlowlineConfig.CacheDic();
    }

}
