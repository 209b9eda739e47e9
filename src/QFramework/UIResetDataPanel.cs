/*
 * Asks the player to confirm a reset of the statistics kept in UserDataManager. BtnOk closes the
 * panel, calls ResetMyStaticData and then opens UIDataPanel; BtnClose, BtnNo and the Android back
 * key only close it.
 */
using UnityEngine;
using QFramework;
using UnityEngine.UI;
using UnityEngine.Events;

namespace QFramework
{
    public class UIResetDataPanelData : UIPanelData
    {
    }
    public class UIResetDataPanel : UIPanel
    {
        public const string NAME = "UIResetDataPanel";

        [SerializeField]
        public Button BtnClose;
        [SerializeField]
        public Button BtnOk;
        [SerializeField]
        public Button BtnNo;

        private UIResetDataPanelData mPrivateData;

        protected override void ProcessMsg(int eventId, QMsg msg)
        {
        }

        protected override void OnInit(IUIData uiData)
        {
            // No fields are read from this data; assigning it only sets mData and mUIData.
            mData = uiData as UIResetDataPanelData ?? new UIResetDataPanelData();
        }

        protected override void OnOpen(IUIData uiData)
        {
        }
        protected override void RegisterUIEvent()
        {
            BtnClose.onClick.AddListener(() =>
            {
                CloseSelf();
            });
            BtnNo.onClick.AddListener(() =>
            {
                CloseSelf();
            });
            BtnOk.onClick.AddListener(() =>
            {
                // Closing comes before the reset, and UIDataPanel is opened only after
                // ResetMyStaticData has run.
                CloseSelf();
                UserDataManager.instance.ResetMyStaticData();
                UIMgr.OpenPanel<UIDataPanel>(UILevel.Common, null, null, null, false);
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

        void Update()
        {
            //监听Android手机返回键
            if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
            {
                CloseSelf();
            }
        }

        /// <summary>
        /// The getter creates empty data when none is set; the setter keeps mUIData and
        /// mPrivateData on the same object.
        /// </summary>
        public UIResetDataPanelData mData
        {
            get
            {
                return mPrivateData ?? (mPrivateData = new UIResetDataPanelData());
            }
            set
            {
                mUIData = value;
                mPrivateData = value;
            }
        }

        protected override void ClearUIComponents()
        {
            BtnClose = null;
            BtnOk = null;
            BtnNo = null;
            // Goes through the setter, so the base mUIData is cleared as well.
            mData = null;
        }
    }
}
