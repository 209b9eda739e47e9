/*
 * Shows the stage list as pages of w*h level tiles. The first page load creates the tiles once,
 * and later pages reuse them. Tile k on page p stands for level p*w*h+k+1; tiles past the last
 * stage are hidden, and tiles past the player's current level are locked. mCurPage tracks the page
 * shown, and LastPage and NextPage move it within bounds. GenerateLevels instead appends one new
 * tile per given level id and uses the config's level numbers. ClearAllChild removes every tile so
 * the next page load builds a fresh set.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelGrid : MonoBehaviour
{
    [SerializeField]
    private GameObject levelPrefab;
    [SerializeField]
    private int w;   //列
    [SerializeField]
    private int h;  //行

    /// <summary>
    /// Zero-based index of the page shown, set by every LoadLevelsByPage call.
    /// </summary>
    public int mCurPage;

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// -1 means the player's current level. Page = (level - 1) / (w*h), so with 4x3 tiles level 24
    /// is on page 1 and level 25 on page 2.
    /// </summary>
    public void LoadLevelByCurLevel(int curLevel = -1)
    {
        if (curLevel == -1)
            curLevel = UserDataManager.instance.GetCurLevel();
        LoadLevelsByPage((curLevel - 1) / (w * h));
    }

    public void LoadLevelsByPage(int page)
    {
        mCurPage = page;
        // Zero-based index of the page's first level: on page 2 with 12 tiles it is 24, so the
        // first tile is level 25.
        int num = page * (w * h); // 第num个关卡
        //关卡生成
        if (transform.childCount == 0)
        {
            // Runs only when there are no children, so tiles are pooled; ClearAllChild is needed
            // to rebuild them.
            for (int i = 0; i < w * h; i++)
            {
                GameObject l_levelObject = GameObject.Instantiate(levelPrefab);
                l_levelObject.transform.SetParent(transform);
                l_levelObject.transform.localScale = Vector3.one;
            }
        }
        int totalCount = ConfigManager.StageConfig.GetStageTotalCount();
        // Child order decides which level each tile gets, because num grows by one per child.
        foreach (Transform item in transform)
        {
            LevelView itemView = item.GetComponent<LevelView>();
            // Number and config id are both num+1. A tile is locked past the current level: with
            // current level 3, num 3 (level 4) and later are locked. A tile past the last stage is
            // hidden.
            item.gameObject.SetActive(num < totalCount);
            if (item.gameObject.activeSelf)
                itemView.UpdateLevelView(num + 1 , num + 1, num + 1 > UserDataManager.instance.GetCurLevel());
            itemView.SetLevelGrid(this);
            num++;
        }
    }

    /// <summary>
    /// Appends a new tile for each id without reusing existing ones. The shown number comes from
    /// the stage's Level, while the lock check and star lookup use its ID. A null list adds
    /// nothing.
    /// </summary>
    internal void GenerateLevels(List<int> levelIds = null)
    {
        Stage stageConfig = ConfigManager.StageConfig;
        if (levelIds == null)
        {
            return;
        }
        for (int i = 0, iMax = levelIds.Count; i < iMax; i++)
        {
            if (levelPrefab != null)
            {
                GameObject l_levelObject = GameObject.Instantiate(levelPrefab);
                l_levelObject.transform.SetParent(transform);
                l_levelObject.transform.localScale = Vector3.one;
                StageItem stageItem = stageConfig.GetItemByKey(levelIds[i]);
                LevelView l_levelView = l_levelObject.GetComponent<LevelView>();
                l_levelView.UpdateLevelView(stageItem.Level , stageItem.ID, stageItem.ID > UserDataManager.instance.GetCurLevel());
                l_levelView.SetLevelGrid(this);
            }
            else
            {
                Debuger.Log("wu");
            }
        }
    }

    /// <summary>
    /// Stops at page 0.
    /// </summary>
    internal void LastPage()
    {
        if (mCurPage > 0)
        {
            mCurPage--;
            LoadLevelsByPage(mCurPage);
        }
        else
        {
            Debuger.Log("这是第一页了");
        }
    }

    internal void NextPage()
    {
        int totalCount = ConfigManager.StageConfig.GetStageTotalCount();
        // Moves on only if the next page starts before the last stage: with 12 tiles and 30
        // stages, page 1 goes to page 2 (24 < 30), but page 2 stays (36 >= 30).
        if ((mCurPage + 1) * w * h < totalCount)
        {
            mCurPage++;
            LoadLevelsByPage(mCurPage);
        }
        else
        {
            Debuger.Log("这是最后一页了");
            Debuger.Log(totalCount);
        }
    }

    /// <summary>
    /// Destroy takes effect only at the end of the frame, so DetachChildren sets childCount to 0
    /// right away and the next LoadLevelsByPage creates new tiles.
    /// </summary>
    public void ClearAllChild()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
        transform.DetachChildren();
    }
}
