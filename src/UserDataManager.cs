/*
 * Keeps the player's lasting data in one Data object, read from PlayerPrefs as JSON when the
 * singleton is built and written back whole under SAVE_KEY by Save. Each setter and changing
 * method updates its field and then calls Save right away, and AddStarNum also raises
 * StarNumChange after saving. The Session values live only in this object, so a restart loses
 * them. The dictionary getters hand out the live collections, so changes made through them are
 * stored only when some later setter saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

// HttpManager sends the saved data whole to the game server.
[JsonObject(MemberSerialization.OptIn)]
public class UserDataManager : BaseSingleton<UserDataManager>
{
    /// <summary>
    /// Changing this key orphans existing saves: the next start finds no key and begins from a
    /// fresh Data.
    /// </summary>
    const string SAVE_KEY = "UserData";

    // Everything kept across restarts; saved whole by every setter.
    [Serializable]
    public class Data
    {
        /// <summary>
        /// These initial values are used on a first run, and for members missing from an older
        /// saved JSON, since Json.NET builds Data with its constructor before filling in the fields
        /// it finds.
        /// </summary>
        public int curLevel = 1;
        public int starNum;
        public Dictionary<int, int> levelStarDic = new Dictionary<int, int>();
        public Dictionary<int, int> levelBestScoreDic = new Dictionary<int, int>();
        public int skill1_remind = 3;
        public int skill2_crash = 3;
        public int skill3_reset = 3;
        public bool isAutoFit = true;
        public bool isHighLight = true;
        public bool isShowInfo = true;
        public int backdropId;
        public int frontStyleId;
        public Dictionary<DateTime, int> dayStageDateTimes = new Dictionary<DateTime, int>();
        public int gamePlayed;
        public int gameWon;
        public int threeStarsWon;
        public int winStreak;
        public int bestTime;
        public int gamingTimeAll;
        public int clickVideoNum;
        public int callbackVideoNum;
        public int showInterstitalVideoNum;
        public int removeAd;
    }

    /// <summary>
    /// With OptIn, only this private field is written when the manager itself is serialized.
    /// </summary>
    [JsonProperty]
    Data m_data;

    public UserDataManager()
    {
        // With no stored key, all values come from Data's initializers.
        m_data = PlayerPrefs.HasKey(SAVE_KEY) ? JsonConvert.DeserializeObject<Data>(PlayerPrefs.GetString(SAVE_KEY)) : new Data();
    }

    void Save()
    {
        // This rewrites the whole object on every change; Unity writes PlayerPrefs to disk on quit
        // or on PlayerPrefs.Save, not on each SetString.
        PlayerPrefs.SetString(SAVE_KEY, JsonConvert.SerializeObject(m_data));
    }

    #region Session
    /// <summary>
    /// The Session properties are not part of Data, so they are never saved and reset to defaults
    /// on restart.
    /// </summary>
    public int CurViewStageId { get; set; }
    public int CurStageDeathNum { get; set; }
    public bool IsNowInDaliy { get; set; }
    public DateTime CurDaily_DateTime { get; set; }
    #endregion

    #region Progress
    public int GetCurLevel()
    {
        return m_data.curLevel;
    }

    public void AddCurLevel(int num)
    {
        // The change is saved at once; for example, curLevel 1 and AddCurLevel(2) stores 3.
        m_data.curLevel += num;
        Save();
    }

    public int GetClearLevelNum()
    {
        // Counts only levels with more than zero stars; for example, {1:3, 2:0, 5:1} gives 2.
        return m_data.levelStarDic.Count(pair => pair.Value > 0);
    }

    /// <summary>
    /// This returns the live dictionary without saving, so an entry added here reaches PlayerPrefs
    /// only with the next Save.
    /// </summary>
    public Dictionary<int, int> LevelStarDic { get { return m_data.levelStarDic; } }
    public Dictionary<int, int> LevelBestScoreDic { get { return m_data.levelBestScoreDic; } }

    public int GetStarNum()
    {
        return m_data.starNum;
    }

    public void AddStarNum(int num)
    {
        m_data.starNum += num;
        Save();
        // Listeners are notified after Save, so those that call GetStarNum already see the new
        // total.
        EventMgr.Notify(EventType.StarNumChange);
    }
    #endregion

    #region Items
    public int Skill1_remind { get { return m_data.skill1_remind; } set { m_data.skill1_remind = value; Save(); } }
    public int Skill2_crash { get { return m_data.skill2_crash; } set { m_data.skill2_crash = value; Save(); } }
    public int Skill3_reset { get { return m_data.skill3_reset; } set { m_data.skill3_reset = value; Save(); } }
    #endregion

    #region Settings
    public bool IsAutoFit { get { return m_data.isAutoFit; } set { m_data.isAutoFit = value; Save(); } }
    public bool IsHighLight { get { return m_data.isHighLight; } set { m_data.isHighLight = value; Save(); } }
    public bool IsShowInfo { get { return m_data.isShowInfo; } set { m_data.isShowInfo = value; Save(); } }
    public int BackdropId { get { return m_data.backdropId; } set { m_data.backdropId = value; Save(); } }
    public int FrontStyleId { get { return m_data.frontStyleId; } set { m_data.frontStyleId = value; Save(); } }
    #endregion

    #region Daily
    /// <summary>
    /// Assigning a new dictionary saves it; adding to the one the getter returns does not save by
    /// itself.
    /// </summary>
    public Dictionary<DateTime, int> DayStageDateTimes { get { return m_data.dayStageDateTimes; } set { m_data.dayStageDateTimes = value; Save(); } }
    #endregion

    #region Statistics
    public int StaticData_gamePlayed { get { return m_data.gamePlayed; } set { m_data.gamePlayed = value; Save(); } }
    public int StaticData_gameWon { get { return m_data.gameWon; } set { m_data.gameWon = value; Save(); } }
    public int StaticData_3StarsWon { get { return m_data.threeStarsWon; } set { m_data.threeStarsWon = value; Save(); } }
    public int StaticData_winStreak { get { return m_data.winStreak; } set { m_data.winStreak = value; Save(); } }
    public int StaticData_bestTime { get { return m_data.bestTime; } set { m_data.bestTime = value; Save(); } }
    public int GamingTimeAll { get { return m_data.gamingTimeAll; } set { m_data.gamingTimeAll = value; Save(); } }

    /// <summary>
    /// Clears five statistics with a single Save; GamingTimeAll and the ad counters are kept.
    /// </summary>
    public void ResetMyStaticData()
    {
        m_data.gamePlayed = 0;
        m_data.gameWon = 0;
        m_data.threeStarsWon = 0;
        m_data.winStreak = 0;
        m_data.bestTime = 0;
        Save();
    }
    #endregion

    #region Ads
    public int ClickVideoNum { get { return m_data.clickVideoNum; } set { m_data.clickVideoNum = value; Save(); } }
    public int CallbackVideoNum { get { return m_data.callbackVideoNum; } set { m_data.callbackVideoNum = value; Save(); } }
    public int ShowInterstitalVideoNum { get { return m_data.showInterstitalVideoNum; } set { m_data.showInterstitalVideoNum = value; Save(); } }
    public int RemoveAd { get { return m_data.removeAd; } set { m_data.removeAd = value; Save(); } }
    #endregion
}
