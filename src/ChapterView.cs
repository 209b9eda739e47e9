/*
 * Renders one chapter tile from its id and level ids: it loads the name sprite from the chapter
 * config, sums the player's stars over the chapter's stages, and shows them as a percentage, a
 * slider and an earned/max count. A click posts an event that opens the level panel with this
 * chapter's level list. The tile reaches its icon through the grid set by SetGrid, so SetGrid must
 * run before Init.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QFramework;

public class ChapterView : MonoBehaviour
{
    [SerializeField]
    private Text nameText;
    [SerializeField]
    private Text stateText;
    [SerializeField]
    private Text starNumText;
    [SerializeField]
    private Transform lockTrs;
    [SerializeField]
    private Image namePic;
    [SerializeField]
    private RawImage iconPic;
    [SerializeField]
    private Slider slider;

    private ChapterGrid m_chapterGrid;

    private int m_chapterId;

    private List<int> m_levelIds;
    // Use this for initialization
    void Start()
    {
    }
    // Update is called once per frame
    void Update()
    {
    }

    public void onClickChapter()
    {
        AudioManager.Instance.Play("clickBtn");
        // IsUnlock returns true, so every click posts the event.
        if (IsUnlock())
        {
            UILevelPanelData pData = new UILevelPanelData { levels = m_levelIds, chapterId = m_chapterId };
            EventMgr.Notify(EventDefine.ShowSubLevelPanel, pData);
        }
    }

    private bool IsUnlock()
    {
        return true;
    }

    internal void Init(int chapterId, List<int> levelIds)
    {
        m_chapterId = chapterId;
        m_levelIds = levelIds;
        ChapterItem cItem = ConfigManager.ChapterConfig.GetItemByKey(m_chapterId);
        // When isLock is set, the "_1" name sprite and the lock show and the percent text is blank.
        bool isLock = !IsUnlock();
        // Each level can give 3 stars, so the maximum is level count times 3. The 1.0f turns this
        // into float division before the truncating cast: 17 stars over 10 levels gives 1700/30 =
        // 56.67, shown as 56.
        int percent = (int)(1.0f * GetAllStarNumByChapter(chapterId) * 100 / (ConfigManager.StageConfig.ChapterDic[chapterId].Count * 3));
        namePic.sprite = ResManager.LoadSprite(isLock ? cItem.Resourse + "_1" : cItem.Resourse);
        namePic.SetNativeSize();
        // Only the text is capped at 100; the slider gets the uncapped value.
        stateText.text = isLock ? string.Empty : ((percent > 100 ? 100 : percent) + "%");
        slider.value = percent / 100f;
        // Shows earned over maximum, for example "17/30".
        starNumText.text = string.Format("{0}/{1}", GetAllStarNumByChapter(chapterId), (ConfigManager.StageConfig.ChapterDic[chapterId].Count * 3));
        lockTrs.gameObject.SetActive(isLock);
        // Hides the parent of the count text, which is the whole star-count group.
        starNumText.transform.parent.gameObject.SetActive(!isLock);
        // Throws if SetGrid has not run yet.
        iconPic.texture = m_chapterGrid.GetTexByChapterId(chapterId);
    }

    /// <summary>
    /// Adds up stars from LevelStarDic over the chapter's level list in config, not over
    /// m_levelIds. Levels with no entry add nothing, and an empty list returns 0.
    /// </summary>
    private int GetAllStarNumByChapter(int chapterId)
    {
        int num = 0;
        List<int> levelList = ConfigManager.StageConfig.ChapterDic[chapterId];
        if (levelList != null && levelList.Count > 0)
        {
            for (int i = 0, iMax = levelList.Count; i < iMax; i++)
            {
                int star = 0;
                if (UserDataManager.instance.LevelStarDic.TryGetValue(levelList[i], out star))
                {
                    num += star;
                }
            }
        }
        return num;
    }

    /// <summary>
    /// Must be called before Init.
    /// </summary>
    internal void SetGrid(ChapterGrid chapterGrid)
    {
        m_chapterGrid = chapterGrid;
    }
}
