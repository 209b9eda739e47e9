/*
 * Instructions panel with a scroll view and no data. It closes from its close button or from
 * Escape in the Windows editor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QFramework
{
    public class UIHowToPlayPanelData : UIPanelData
    {
    }

    public class UIHowToPlayPanel : UIPanel
    {
        public const string NAME = "UIHowToPlayPanel";

        [SerializeField]public Button BtnClose;
		[SerializeField]public ScrollRect MyScrollView;
		private UIHowToPlayPanelData mPrivateData = null;

        public UIHowToPlayPanelData mData
        {
            get
            {
                return mPrivateData ?? (mPrivateData = new UIHowToPlayPanelData());
            }
            set
            {
                mUIData = value;
                mPrivateData = value;
            }
        }

        protected override void OnInit(IUIData uiData)
        {
            // The data type has no fields; it is stored only so mData and the base mUIData stay in
            // step.
            mData = uiData as UIHowToPlayPanelData ?? new UIHowToPlayPanelData();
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
        protected override void RegisterUIEvent()
        {
			BtnClose.onClick.AddListener(() => {
				CloseSelf();
			});
		}
		private void Update()
		{
			// Escape closing is limited to the Windows editor.
			if (Application.platform == RuntimePlatform.WindowsEditor && Input.GetKeyDown(KeyCode.Escape))
			{
				CloseSelf();
			}
		}

        protected override void ClearUIComponents()
        {
            BtnClose = null;
            MyScrollView = null;
            // Nulling through the setter clears the base mUIData too.
            mData = null;
        }
	}
}
