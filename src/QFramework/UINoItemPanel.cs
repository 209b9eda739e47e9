/*
 * Shows a panel for item id 1, 2 or 3 that offers a reward video. OnInit picks the title and icon
 * from the id in the panel data and starts the Ray animation. RegisterUIEvent subscribes to the
 * noItem video success event and OnClose unsubscribes, so the grant runs only while the panel is
 * open. On success the panel closes, adds one Skill1_remind, reports and flushes it, then notifies
 * after a short delay.
 */
using UnityEngine;
using QFramework;
using UnityEngine.UI;
using UnityEngine.Events;

namespace QFramework
{
    public class UINoItemPanelData : UIPanelData
    {
        public int id = 1;
    }
    public class UINoItemPanel : UIPanel
    {
        private int mCurId;
        public const string NAME = "UINoItemPanel";

        [SerializeField]
        public Button BtnAds;
        [SerializeField]
        public RawImage Ray;
        [SerializeField]
        public RawImage Icon;
        [SerializeField]
        public RawImage Icon1;
        [SerializeField]
        public RawImage Icon2;
        [SerializeField]
        public RawImage Icon3;
        [SerializeField]
        public Text TitleText;
        [SerializeField]
        public Button BtnClose;

        private UINoItemPanelData mPrivateData;

        protected override void ProcessMsg(int eventId, QMsg msg)
        {
        }

        protected override void OnInit(IUIData uiData)
        {
            mData = uiData as UINoItemPanelData ?? new UINoItemPanelData();
            mCurId = mData.id;
            int transId = 0;
            // Ids 1 to 3 each pick a TranslateConfig key and copy the matching icon texture into
            // Icon; any other id keeps transId 0 and Icon's current texture.
            switch (mCurId)
            {
                case 1:
                    transId = 20008;
                    Icon.texture = Icon1.texture;
                    break;
                case 2:
                    transId = 20009;
                    Icon.texture = Icon2.texture;
                    break;
                case 3:
                    transId = 20010;
                    Icon.texture = Icon3.texture;
                    break;
            }
            // Resizes Icon to the pixel size of whichever texture it now holds.
            Icon.SetNativeSize();
            TitleText.text = ConfigManager.TranslateConfig.dic[transId].en;
            // The animation started on Ray here is stopped by AnimSystem.StopAnim in OnClose.
            AnimSystem.Rotate(Ray.gameObject, Vector3.zero, new Vector3(0, 0, 36000), 3000);
        }

        protected override void OnOpen(IUIData uiData)
        {
        }
        protected override void RegisterUIEvent()
        {
            base.RegisterUIEvent();
            BtnClose.onClick.AddListener(() =>
            {
                CloseSelf();
            });
            BtnAds.onClick.AddListener(() =>
            {
                SDKManager.instance.RewardVideoClick(RewardVideoType.noItem);
            });

            // Paired with the Unregister in OnClose; without it, a closed panel would still react
            // to a video success.
            EventMgr.Register(EventID.OnRewardVideoSuc_noItem, Sdk_onVideoSuc_noItem);
        }
        void Update()
        {
            //监听Android手机返回键
            if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
            {
                CloseSelf();

            }
        }
        protected override void OnShow()
        {

        }
        protected override void OnHide()
        {
        }

        protected override void OnClose()
        {
            EventMgr.Unregister(EventID.OnRewardVideoSuc_noItem, Sdk_onVideoSuc_noItem);
            AnimSystem.StopAnim(Ray.gameObject);
        }


        /// <summary>
        /// Closes first, then grants one Skill1_remind, reports the new count, flushes the player,
        /// and raises On_Lighted_one_thing through a 0.5 second timer rather than at once.
        /// </summary>
        private void Sdk_onVideoSuc_noItem()
        {
            CloseSelf();
            UserDataManager.instance.Skill1_remind++;
            SDKManager.instance.UserPropertyClick("item_hint", UserDataManager.instance.Skill1_remind);
            HttpManager.Instance.HttpGet(HTTPTYPE.FlushPlayer);
            Timer.AddTimer(0.5f, false, 1, "shaodengyihui", (_) =>
            {
                EventMgr.Notify(EventID.On_Lighted_one_thing);
            });
        }

        /// <summary>
        /// The getter creates empty data when none is set; the setter keeps mUIData and
        /// mPrivateData on the same object.
        /// </summary>
        public UINoItemPanelData mData
        {
            get
            {
                return mPrivateData ?? (mPrivateData = new UINoItemPanelData());
            }
            set
            {
                mUIData = value;
                mPrivateData = value;
            }
        }

        protected override void ClearUIComponents()
        {
            BtnAds = null;
            Ray = null;
            Icon = null;
            Icon1 = null;
            Icon2 = null;
            Icon3 = null;
            TitleText = null;
            BtnClose = null;
            mData = null;
        }
    }
}
