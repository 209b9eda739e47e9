/*
 * Builds one chapter tile per chapter key in the stage config's chapter dictionary, parenting each
 * under this transform, and supplies each tile its icon texture by chapter id.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChapterGrid : MonoBehaviour
{
    [SerializeField]
    private GameObject m_chapterPrefab;
    [SerializeField]
    private Texture[] m_chapterIcons;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    internal void Init()
    {
        Dictionary<int, List<int>> chapterDic = ConfigManager.StageConfig.ChapterDic;
        foreach (var item in chapterDic)
        {
            GameObject go = GameObject.Instantiate(m_chapterPrefab);
            go.transform.SetParent(this.transform);
            go.transform.localScale = Vector3.one;
            ChapterView cView = go.transform.GetComponent<ChapterView>();
            // SetGrid has to come before Init, because ChapterView.Init fetches its icon through
            // this grid.
            cView.SetGrid(this);
            cView.Init(item.Key ,item.Value);
        }
    }

    internal Texture GetTexByChapterId(int id)
    {
        // The chapter id is used directly as the array index, so ids must fall within 0 to
        // length-1.
        return m_chapterIcons[id];
    }
}
