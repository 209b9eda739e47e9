/*
 * Level selection for one chapter. Levels come from the supplied data, or else from the chapter
 * containing the currently viewed stage. It shows the chapter name and the star count, which
 * refreshes on StarNumChange, and requests a bottom banner. Return, or Escape in the Windows
 * editor, transitions to the chapter panel. The event registered in RegisterUIEvent is
 * unregistered in OnClose, which also clears the generated grid.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QFramework
{
	public class UILevelPanelData : UIPanelData
	{
		public List<int> levels;
		public int chapterId;
	}

	public class UILevelPanel : UIPanel
	{
		/// <summary>
		/// Cached grid component. global:: is needed because the LevelGrid field below shadows the
		/// type name.
		/// </summary>
		LevelGrid levelGridScript;
		public const string NAME = "UILevelPanel";
		[SerializeField] 
		public RawImage Bg;

		[SerializeField] 
		public RectTransform LevelGrid;

		[SerializeField] 
		public Button BtnReturn;

		[SerializeField] 
		public Text StarNum;

		[SerializeField] 
		public Text Name;

		[SerializeField]
		public Button BtnNext;
		[SerializeField]
		public Button BtnLast;

		private UILevelPanelData mPrivateData = null;

		public UILevelPanelData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UILevelPanelData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}

		protected override void ProcessMsg(int eventId, QMsg msg)
        {

        }

        protected override void OnInit(IUIData uiData)
        {
            mData = uiData as UILevelPanelData ?? new UILevelPanelData();
			StarNum.text = string.Empty + UserDataManager.instance.GetStarNum();
			// Placeholder only; both branches below overwrite it.
			var chapterId = 1;
			levelGridScript = this.LevelGrid.GetComponent<global::LevelGrid>();
			// Supplied levels take precedence, and chapterId is then taken from the same data, so
			// the two should match.
			if(mData.levels!= null)
			{
				levelGridScript.GenerateLevels(mData.levels);
				chapterId = mData.chapterId;
			}
			else
			{
				var curStageConfigId = UserDataManager.instance.CurViewStageId;
				// Finds the chapter owning CurViewStageId and builds its level list.
				levelGridScript.GenerateLevels(ConfigManager.StageConfig.ChapterDic[ConfigManager.StageConfig.GetChapterIdByConfigId(curStageConfigId)]);
				chapterId = ConfigManager.StageConfig.GetChapterIdByConfigId(curStageConfigId);
			}
			// The chapter id must exist in ChapterConfig, since Name is read from the result.
			var chapterItem = ConfigManager.ChapterConfig.GetItemByKey(chapterId);
			Name.text = chapterItem.Name;
			SDKManager.instance.BannerClick("bottom");
		}
		private void Update()
		{
			if (Application.platform == RuntimePlatform.WindowsEditor && Input.GetKeyDown(KeyCode.Escape))
			{
				// Same transition as the return button, without the click sound.
				UITransitionExtension.DoTransition<UIChapterPanel>(this,new FadeInOut(), UILevel.Common);
			}
		}
		protected override void RegisterUIEvent()
        {
			base.RegisterUIEvent();
			BtnReturn.onClick.AddListener(()=> {
				AudioManager.Instance.Play("clickBtn");
				UITransitionExtension.DoTransition<UIChapterPanel>(this,new FadeInOut(), UILevel.Common);
			});
			EventMgr.Register(EventType.StarNumChange, OnStarNumChange);
		}
		void OnStarNumChange()
        {
			StarNum.text = string.Empty + UserDataManager.instance.GetStarNum();
		}
        protected override void OnOpen(IUIData uiData)
        {
        }
        protected override void OnShow()
        {
        }
        protected override void OnHide()
        {
        }
        protected override void OnClose()
        {
			// Removes the generated level items so the next OnInit starts from an empty grid.
			LevelGrid.GetComponent<global::LevelGrid>().ClearAllChild();
			EventMgr.Unregister(EventType.StarNumChange, OnStarNumChange);
		}

		protected override void ClearUIComponents()
		{
			Bg = null;
			LevelGrid = null;
			BtnReturn = null;
			StarNum = null;
			Name = null;
			BtnNext = null;
			BtnLast = null;
			mData = null;
		}
    }
}
