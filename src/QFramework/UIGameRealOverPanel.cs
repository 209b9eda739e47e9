/*
 * Final failure panel. On init it reports a failure_amt point with the stage ID. Close returns to
 * either the daily stage or the level list. Restart closes the panel and notifies
 * RestartGameStage.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace QFramework
{
    public class UIGameRealOverPanelData : UIPanelData
    {
        public StageItem stageItem;
	}

	public class UIGameRealOverPanel : UIPanel
	{
		public const string NAME = "UIGameRealOverPanel";

		[SerializeField]public Button BtnClose;
		[SerializeField]public Button BtnRestart;
		private UIGameRealOverPanelData mPrivateData = null;

		public UIGameRealOverPanelData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UIGameRealOverPanelData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}

		protected override void OnInit(IUIData uiData)
		{
			mData = uiData as UIGameRealOverPanelData ?? new UIGameRealOverPanelData();
			// Requires mData.stageItem to be set. Default data has no stageItem, and reading ID
			// would throw.
			SDKManager.instance.SendPointClick("failure_amt", new failure_amt_point()
				{
					level_num = mData.stageItem.ID
				});
		}

		protected override void OnOpen(IUIData uiData)
        {
		}
		protected override void RegisterUIEvent()
		{
			base.RegisterUIEvent();
			BtnClose.onClick.AddListener(()=> {
				AudioManager.Instance.Play("clickBtn");
				CloseSelf();
				UIMgr.ClosePanel<UIStagePanel>();
				// In daily mode the current level is reopened directly; otherwise the level list
				// panel opens.
				var isInDaliy = UserDataManager.instance.IsNowInDaliy;
                if (isInDaliy)
				{
					// One-shot timer runs the reopen 0.1 s later. UIMenuPanel uses the same timer
					// name.
					Timer.AddTimer(0.1f, true, 1, "delayOpenNextStage", (__) => {
						EventMgr.Notify(EventType.OpenStageNow, UserDataManager.instance.GetCurLevel(), false,false);
					});
				}
				else
				{
					UIMgr.OpenPanel<UILevelPanel>(UILevel.Common, null, null, "UIPrefab/UILevelPanel", false);
				}
				
                EventMgr.Notify(EventType.CurShowUI);
            });
			BtnRestart.onClick.AddListener(()=> {
				AudioManager.Instance.Play("clickBtn");
				CloseSelf();
				EventMgr.Notify(EventType.RestartGameStage);
			});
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

		protected override void ClearUIComponents()
		{
			BtnClose = null;
			BtnRestart = null;
			mData = null;
		}
	}
}
