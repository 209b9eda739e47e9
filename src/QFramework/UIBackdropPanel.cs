/*
 * Lets the player pick one of four backdrops. Each of the first four children of Backdrops writes
 * its index to UserDataManager.BackdropId and then broadcasts the same index on
 * UIBackgroundPanel_SetBg (2004). The panel stays open after a choice and closes only through
 * BtnClose or the Android back key.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QFramework
{
	public class UIBackdropPanelData : UIPanelData
	{
	}

	/// <summary>
	/// Backdrop choice: the n-th button of Backdrops is backdrop n.
	/// </summary>
	public class UIBackdropPanel : UIPanel
	{
		public const string NAME = "UIBackdropPanel";

		[SerializeField] public RectTransform Backdrops;
		[SerializeField] public Button BtnClose;

		private UIBackdropPanelData mPrivateData = null;

		public UIBackdropPanelData mData
		{
			get
			{
				// When no data has been set, a read creates empty data, so callers never see null.
				return mPrivateData ?? (mPrivateData = new UIBackdropPanelData());
			}
			set
			{
				// The setter also fills the base panel's mUIData, so both references stay the same
				// object.
				mUIData = value;
				mPrivateData = value;
			}
		}

		protected override void ProcessMsg(int eventId, QMsg msg)
		{
		}

		protected override void OnInit(IUIData uiData)
		{
			mData = uiData as UIBackdropPanelData ?? new UIBackdropPanelData();
		}

		protected override void RegisterUIEvent()
		{
			base.RegisterUIEvent();
			BtnClose.onClick.AddListener(() =>
			{
				AudioManager.Instance.Play("clickBtn");
				CloseSelf();
			});
			// Backdrops needs at least four children, each with a Button. The copy into id gives
			// each listener its own index, because the loop variable i is shared.
			for (int i = 0; i < 4; i++)
			{
				int id = i;
				Backdrops.GetChild(i).GetComponent<Button>().onClick.AddListener(() =>
				{
					AudioManager.Instance.Play("clickBtn");
					UserDataManager.instance.BackdropId = id;
					// The id is stored before the broadcast, so handlers already read the new
					// BackdropId.
					EventMgr.Notify((int)PanelEventType.UIBackgroundPanel_SetBg, id);
				});
			}
		}

		private void Update()
		{
			// The back key is checked only on Android.
			if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
			{
				CloseSelf();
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
		}

		protected override void ClearUIComponents()
		{
			Backdrops = null;
			BtnClose = null;
			// Setting mData to null also clears mUIData; a later mData read builds fresh empty
			// data.
			mData = null;
		}
	}
}
