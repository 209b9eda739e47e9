/*
 * Defeat panel. On init it sends a FlushPlayer request, adds one to the stage death count and
 * spins the ray image. Closing opens UIGameRealOverPanel with the same stage config and updates
 * play statistics. The ad button requests a game-over reward video. OnClose stops the ray
 * animation.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QFramework
{
	public class UIGameOverPanelData : UIPanelData
	{
		public StageItem stageItemConfig;
	}

	public class UIGameOverPanel : UIPanel
	{
		public const string NAME = "UIGameOverPanel";

		[SerializeField]public Button BtnAds;
		[SerializeField]public RawImage Ray;
		[SerializeField]public Button BtnClose;

		private UIGameOverPanelData mPrivateData = null;

		public UIGameOverPanelData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UIGameOverPanelData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}

		protected override void OnInit(IUIData uiData)
		{
			mData = uiData as UIGameOverPanelData ?? new UIGameOverPanelData();
			HttpManager.Instance.HttpGet(HTTPTYPE.FlushPlayer);
			UserDataManager.instance.CurStageDeathNum++;
			// 36000 degrees over 3000 seconds is 12 degrees per second, played once.
			AnimSystem.Rotate(Ray.gameObject, Vector3.zero, new Vector3(0,0,36000), 3000f, repeatType: RepeatType.Once);
		}
		protected override void RegisterUIEvent()
		{
			base.RegisterUIEvent();
			BtnClose.onClick.AddListener(()=> {
				CloseSelf();
				// UIGameRealOverPanel reads stageItem.ID in its OnInit, so stageItemConfig must be
				// set by whoever opened this panel.
				UIMgr.OpenPanel<UIGameRealOverPanel>(new UIGameRealOverPanelData()
				{
					 stageItem = mData.stageItemConfig
				});
				AudioManager.Instance.Play("clickBtn");
				EventMgr.Notify(EventType.CurShowUI);
				UserDataManager.instance.StaticData_gamePlayed += 1;
				// A loss counts as a played game and resets the win streak.
				UserDataManager.instance.StaticData_winStreak = 0;
			});
			BtnAds.onClick.AddListener(()=> {
				AudioManager.Instance.Play("clickBtn");
				SDKManager.instance.RewardVideoClick(RewardVideoType.gameOver);
			});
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
			AnimSystem.StopAnim(Ray.gameObject);
		}

		protected override void ClearUIComponents()
		{
			BtnAds = null;
			Ray = null;
			BtnClose = null;
			mData = null;
		}
	}
}
