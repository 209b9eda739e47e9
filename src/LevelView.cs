/*
 * Draws one level tile: the lock state, the level number as one or two digit images, up to three
 * stars, the best clear time and a generated icon. A click posts a prepare-panel event for the
 * tile's config id, but only when the tile is unlocked. The owning grid is stored through
 * SetLevelGrid.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LevelView : MonoBehaviour
{
    [SerializeField] private Transform lockTrs;      //锁
    [SerializeField] private Transform starLight_1;   //星星 1 2 3
    [SerializeField] private Transform starLight_2;
    [SerializeField] private Transform starLight_3;

    [SerializeField] private RawImage bg;
    [SerializeField] private RawImage iconBg;
    [SerializeField] private RawImage gift;

    [SerializeField] private Text bestTime;

    [SerializeField] private RawImage levelNumPic1;
    [SerializeField] private RawImage levelNumPic2;
    [SerializeField] private Texture[] levelNumPics; //level数字图片

    private int m_myLevel; // 这是第几关
    private int m_configId; // 配置表对应ID
    private bool m_isLock; //是否上锁

    private LevelGrid m_levelGrid; //关卡父物体

    /// <summary>
    /// 刷新界面
    /// </summary>
    /// <param name="isLock">是否上锁</param>
    public void UpdateLevelView(int level ,int configId , bool isLock)
    {
        m_myLevel = level;
        m_isLock = isLock;
        m_configId = configId;
        bg.gameObject.SetActive(!isLock);
        lockTrs.gameObject.SetActive(isLock);
        // Levels under 10 use a single digit image. Otherwise level 27 splits into tens 2 and ones
        // 7. levelNumPics is indexed by digit value.
        if (m_myLevel < 10) //小于10暂定个位数
        {
            levelNumPic1.texture = levelNumPics[m_myLevel];
            levelNumPic2.gameObject.SetActive(false);
        }
        else
        {
            int tens = m_myLevel / 10;
            int ones = m_myLevel % 10;
            levelNumPic1.texture = levelNumPics[tens];
            levelNumPic2.texture = levelNumPics[ones];
            levelNumPic2.gameObject.SetActive(true);
        }
        int starValue = 0;
        // A missing entry leaves starValue at 0, so no stars show.
        UserDataManager.instance.LevelStarDic.TryGetValue(m_configId, out starValue);
        starLight_1.gameObject.SetActive(starValue >= 1);
        starLight_2.gameObject.SetActive(starValue >= 2);
        starLight_3.gameObject.SetActive(starValue >= 3);

        // The star holders stay visible even when no stars are lit.
        starLight_1.transform.parent.gameObject.SetActive(true);
        starLight_2.transform.parent.gameObject.SetActive(true);
        starLight_3.transform.parent.gameObject.SetActive(true);

        StageItem stageItem = ConfigManager.StageConfig.dic[m_myLevel];

        gift.gameObject.SetActive(false);

        //查找通关最短时间
        bestTime.text = string.Empty;
        int lessTime = 0;
        UserDataManager.instance.LevelBestScoreDic.TryGetValue(configId, out lessTime);
        // A time of 0 means no record, so the label stays empty. A stored 125 seconds shows as
        // "02:05".
        if (lessTime != 0)
        {
            TimeSpan ts = TimeSpan.FromSeconds(lessTime);
            string timeStr = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
            bestTime.text = "BEST TIME:" + timeStr;
        }

        // The icon texture is built from the config id, not from the displayed level number.
        iconBg.texture = CreateTextureManager.Instance.CreateATexture(configId);
    }

    public void SetLevelGrid(LevelGrid levelGrid)
    {
        m_levelGrid = levelGrid;
    }

    public void onClickLevel()
    {
        AudioManager.Instance.Play("clickBtn");

        if (!m_isLock)
        {
            EventMgr.Notify(EventDefine.ShowPreparePanel, m_configId , true , false);
        }
        else
        {
            Debuger.Log("还未开放");
        }
    }
}
