/*
 * Chapter list. On init it has the ChapterGrid component build the tiles. While the panel is open,
 * a ShowSubLevelPanel (4000) event carrying UILevelPanelData fades to UILevelPanel with that data.
 * Closing leaves the list for a new board: it closes this panel and UIStagePanel, notifies 1001,
 * then 0.1 seconds later notifies 1000 with the current level and false, false, the same shape
 * GameLauncher uses at startup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QFramework
{
	public class UIChapterPanelData : UIPanelData
	{
	}

	/// <summary>
	/// Chapter list; a chapter tile opens its level panel.
	/// </summary>
	public class UIChapterPanel : UIPanel
	{
		public const string NAME = "UIChapterPanel";

		[SerializeField] public RectTransform ChapterGrid;
		[SerializeField] public Button BtnClose;

		private UIChapterPanelData mPrivateData = null;

		public UIChapterPanelData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UIChapterPanelData());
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
			mData = uiData as UIChapterPanelData ?? new UIChapterPanelData();
			// global:: is needed because the field ChapterGrid hides the type of the same name.
			ChapterGrid.GetComponent<global::ChapterGrid>().Init();
		}

		protected override void RegisterUIEvent()
		{
			base.RegisterUIEvent();
			BtnClose.onClick.AddListener(() =>
			{
				AudioManager.Instance.Play("clickBtn");
				Close();
			});
			// Unregistered in OnClose, so only the open chapter list answers a chapter tile.
			EventMgr.Register<UILevelPanelData>(EventDefine.ShowSubLevelPanel, OnShowSubLevelPanel);
		}

		void OnShowSubLevelPanel(UILevelPanelData data)
		{
			// The received data is passed on unchanged, so the chapter tile decides which levels
			// the level panel shows.
			this.DoTransition<UILevelPanel>(new FadeInOut(), UILevel.Common, data, null, null);
		}

		/// <summary>
		/// Leaving the list goes back to a fresh board of the player's current level.
		/// </summary>
		void Close()
		{
			CloseSelf();
			// Both panels close before the 1001 notice, and the reopen waits on a 0.1-second timer
			// instead of running in this call.
			UIMgr.ClosePanel<UIStagePanel>();
			EventMgr.Notify(EventID.OnPlayerCreateBoardEnter);
			Timer.AddTimer(0.1f, true, 1, "delayOpenNextStage", (obj) =>
			{
				EventMgr.Notify(EventID.OpenNextStage, UserDataManager.instance.GetCurLevel(), false, false);
			});
		}

		private void Update()
		{
			if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
			{
				// On Android the back key goes through Close, so it also rebuilds the board rather
				// than only hiding the list.
				Close();
			}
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
			EventMgr.Unregister<UILevelPanelData>(EventDefine.ShowSubLevelPanel, OnShowSubLevelPanel);
		}

		protected override void ClearUIComponents()
		{
			ChapterGrid = null;
			BtnClose = null;
			mData = null;
		}
	}
}
