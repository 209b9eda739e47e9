/*
 * In-game menu. Each button closes the menu and then notifies game events or opens another panel.
 * How-to-play and statistics open their panels on top without sound or closing the menu.
 */
using UnityEngine;
using QFramework;
using UnityEngine.UI;
using UnityEngine.Events;

namespace QFramework
{
	public partial class UIMenuPanel : UIPanel
	{
		public const string NAME = "UIMenuPanel";

		[SerializeField]
		public Button BtnNewGame;
		[SerializeField]
		public Button BtnLevel;
		[SerializeField]
		public Button BtnHowToPlay;
		[SerializeField]
		public Button BtnStatistics;
		[SerializeField]
		public Button BtnRestart;
		[SerializeField]
		public Button BtnFreeHint;
		[SerializeField]
		public Button BtnClose;

		private UIMenuPanelData mPrivateData;

		protected override void ProcessMsg(int eventId, QMsg msg)
		{
		}
		protected override void OnInit(IUIData uiData)
		{
			mData = uiData as UIMenuPanelData ?? new UIMenuPanelData();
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
		}
		void Update()
		{
			//监听Android手机返回键
			if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
			{
				CloseSelf();
			}
		}
		protected override void RegisterUIEvent()
		{
			BtnClose.onClick.AddListener(() =>
			{
				AudioManager.Instance.Play("clickBtn");
				CloseSelf();

			});
			// New game closes the stage panel and signals board entry. It then opens the current
			// level after a 0.1 s one-shot timer.
			BtnNewGame.onClick.AddListener(() =>
			{
				AudioManager.Instance.Play("clickBtn");
				CloseSelf();
				UIMgr.ClosePanel<UIStagePanel>();
				EventMgr.Notify(EventID.OnPlayerCreateBoardEnter);

				Timer.AddTimer(0.1f, true, 1, "delayOpenNextStage", (obj) =>
				{
					EventMgr.Notify(EventID.OpenNextStage, UserDataManager.instance.GetCurLevel(), false, false);
				});
			});
			BtnLevel.onClick.AddListener(() =>
			{
				AudioManager.Instance.Play("clickBtn");
				CloseSelf();
				// Both events are notified in this order after the menu closes.
				EventMgr.Notify(EventID.OpenMenuLevelPanel);

				EventMgr.Notify(EventID.OnPlayerCreateBoardEnter);

			});
			BtnRestart.onClick.AddListener(() =>
			{
				AudioManager.Instance.Play("clickBtn");
				CloseSelf();
				// Restart only closes the menu and raises the restart event.
				EventMgr.Notify(EventID.NewGamePlayerReStart);
			});

			BtnFreeHint.onClick.AddListener(() =>
			{
				AudioManager.Instance.Play("clickBtn");
				CloseSelf();
				//打开 免费获取提示界面
				UINoItemPanelData uiNoItemdata = new UINoItemPanelData();
				// The no-item panel is opened with id 1.
				uiNoItemdata.id = 1;
				UIMgr.OpenPanel<UINoItemPanel>(uiNoItemdata);

			});
			// Opens over the menu, which stays open.
			BtnHowToPlay.onClick.AddListener(() =>
			{
				UIMgr.OpenPanel<UIHowToPlayPanel>();
			});
			BtnStatistics.onClick.AddListener(() =>
			{
				UIMgr.OpenPanel<UIDataPanel>();
			});
		}

		/// <summary>
		/// Setter keeps the base mUIData in step. Nulling it in ClearUIComponents clears both.
		/// </summary>
		public UIMenuPanelData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UIMenuPanelData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}

		protected override void ClearUIComponents()
		{
			BtnNewGame = null;
			BtnLevel = null;
			BtnHowToPlay = null;
			BtnStatistics = null;
			BtnRestart = null;
			BtnFreeHint = null;
			BtnClose = null;
			mData = null;
		}
	}
}
