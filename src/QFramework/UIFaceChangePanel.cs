/*
 * Tile style picker. Each of the first four children of Styles writes its index to
 * UserDataManager.FrontStyleId and then broadcasts it on CHANGE_FRONTSTYLE (4001). The panel stays
 * open after a choice and closes only through BtnClose or the Android back key.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QFramework
{
	public class UIFaceChangePanelData : UIPanelData
	{
	}

	/// <summary>
	/// Tile style choice: the n-th button of Styles is style n; every tile re-skins.
	/// </summary>
	public class UIFaceChangePanel : UIPanel
	{
		public const string NAME = "UIFaceChangePanel";

		[SerializeField] public RectTransform Styles;
		[SerializeField] public Button BtnClose;

		private UIFaceChangePanelData mPrivateData = null;

		public UIFaceChangePanelData mData
		{
			get
			{
				// When no data has been set, a read creates empty data, so callers never see null.
				return mPrivateData ?? (mPrivateData = new UIFaceChangePanelData());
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
			mData = uiData as UIFaceChangePanelData ?? new UIFaceChangePanelData();
		}

		protected override void RegisterUIEvent()
		{
			base.RegisterUIEvent();
			BtnClose.onClick.AddListener(() =>
			{
				AudioManager.Instance.Play("clickBtn");
				CloseSelf();
			});
			// Styles needs at least four children, each with a Button. The copy into id gives each
			// listener its own index, because the loop variable i is shared.
			for (int i = 0; i < 4; i++)
			{
				int id = i;
				Styles.GetChild(i).GetComponent<Button>().onClick.AddListener(() =>
				{
					AudioManager.Instance.Play("clickBtn");
					UserDataManager.instance.FrontStyleId = id;
					// The id is stored before the broadcast, so handlers already read the new
					// FrontStyleId.
					EventMgr.Notify(EventDefine.CHANGE_FRONTSTYLE, id);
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
			Styles = null;
			BtnClose = null;
			// Setting mData to null also clears the base mUIData.
			mData = null;
		}
	}
}
