/*
 * Start screen that either runs a two-second loading bar or shows its menu buttons straight away,
 * depending on mData.isShowBtns. OnInit registers OnServerSuc for UpdateData, chooses which view
 * to show, and schedules two one-shot logo sprite animations on named timers. OnClose must undo
 * all of that: it unregisters the handler, destroys both timers by name and stops the button
 * animations. Update fills the slider from mCurLoadingTime, which only OnInit sets. An UpdateData
 * event acts as a Play click, so the panel closes itself.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace QFramework
{
	public class UIGameBeginPanel : UIPanel
	{
		public const string NAME = "UIGameBeginPanel";

		[SerializeField] public RawImage Bg;
		[SerializeField] public Button BtnSetting;
		[SerializeField] public Button BtnDays;
		[SerializeField] public Button BtnSDKRewardVideo;
		[SerializeField] public Button BtnSDKInVideo;
		[SerializeField] public Button BtnSDKBanner;
		[SerializeField] public Button BtnSDKPoint;
		[SerializeField] public Button BtnSDKUserProperty;
		[SerializeField] public Button BtnSDKSub;
		[SerializeField] public Button BtnSDKGooglePay;
		[SerializeField] public Button BtnSDKCheckPay;
		[SerializeField] public Image LogoBg;
		[SerializeField] public Image Logo;
		[SerializeField] public RectTransform LoadingSuc;
		[SerializeField] public Button BtnLevels;
		[SerializeField] public Button BtnRank;
		[SerializeField] public RawImage BgBtnAds;
		[SerializeField] public Button BtnAds;
		[SerializeField] public RawImage BgBtnFollowing;
		[SerializeField] public Button BtnFollowing;
		[SerializeField] public Button BtnPlay;
		[SerializeField] public RectTransform Loading; 
		[SerializeField] public Slider LoadingSlider;

		private UIGameBeginPanelData mPrivateData = null;

		/// <summary>
		/// Getter lazily creates empty data so it never returns null. Setter also writes the base
		/// mUIData so the base class holds the same object.
		/// </summary>
		public UIGameBeginPanelData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UIGameBeginPanelData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}

		/// <summary>
		/// Loading bar length in seconds. mCurLoadingTime counts down from it, and its default of
		/// zero leaves Update idle.
		/// </summary>
		float mLoadingTime = 2.0f;
		float mCurLoadingTime;
		/// <summary>
		/// Delay before the first logo animation; the looping logo starts three seconds after that.
		/// </summary>
		float mDelayTime = 0.1f;
		protected override void OnInit(IUIData uiData)
		{
			mData = uiData as UIGameBeginPanelData ?? new UIGameBeginPanelData();
			// Paired with Unregister in OnClose; without that, an UpdateData event after closing
			// would still call OnServerSuc.
			EventMgr.Register(EventType.UpdateData, OnServerSuc);

			BtnSetting.gameObject.SetActive(mData.isShowBtns);
			LoadingSuc.gameObject.SetActive(mData.isShowBtns);
			Loading.gameObject.SetActive(!mData.isShowBtns);
			if (!mData.isShowBtns)
			{
				// Starts the countdown that Update turns into slider progress.
				mCurLoadingTime = mLoadingTime;
			}
			else
			{
				// When buttons show immediately, they are forced to full scale.
				BtnPlay.transform.localScale = Vector3.one;
				BtnLevels.transform.localScale = Vector3.one;
				BtnSetting.transform.localScale = Vector3.one;
				BgBtnAds.transform.localScale = Vector3.one;
				BgBtnFollowing.transform.localScale = Vector3.one;
			}
			// The timer names must match the DestroyTimer calls in OnClose, or the callbacks can
			// fire after the panel is closed.
			Timer.AddTimer(mDelayTime, false, 1, "LogoOnce", (objects) => {
				LogoBg.transform.GetComponent<UGUISpriteAnimation>().Play();
			});
			Timer.AddTimer(mDelayTime+3f, false, 1, "LogoLoop", (objects) => {
				Logo.transform.GetComponent<UGUISpriteAnimation>().Play();
			});
		}
		protected override void RegisterUIEvent()
		{
			BtnPlay.onClick.AddListener(() => {
				AudioManager.Instance.Play("clickBtn");
				
				// OnServerSuc invokes this listener too, so a server update also plays the click
				// sound and closes the panel.
				CloseSelf();

			});
			BtnLevels.onClick.AddListener(() => {
				AudioManager.Instance.Play("clickBtn");
				UITransitionExtension.DoTransition<UIChapterPanel>(this, new FadeInOut(), UILevel.Common);
			});
			BtnSetting.onClick.AddListener(() => {
				AudioManager.Instance.Play("clickBtn");
				UIMgr.OpenPanel<UISettingPanel>(UILevel.Common, null, null, "UIPrefab/UISettingPanel");
			});
			BtnDays.onClick.AddListener(() => {
				AudioManager.Instance.Play("clickBtn");
				UIMgr.OpenPanel<UIDayStagePanel>(UILevel.Common, null, null, null);
			});
			BtnFollowing.onClick.AddListener(() => {
				AudioManager.Instance.Play("clickBtn");
				UIMgr.OpenPanel<UISubmitPanel>(UILevel.Common, null, null, null);
			});
			BtnAds.onClick.AddListener(() => {
				AudioManager.Instance.Play("clickBtn");
				SDKManager.instance.GooglePayClick();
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
			EventMgr.Unregister(EventType.UpdateData, OnServerSuc);
			Timer.DestroyTimer("LogoOnce");
			Timer.DestroyTimer("LogoLoop");
			AnimSystem.StopAnim(LoadingSuc.gameObject);
			AnimSystem.StopAnim(BtnPlay.gameObject);
			AnimSystem.StopAnim(BtnLevels.gameObject);
			AnimSystem.StopAnim(BgBtnAds.gameObject);
			AnimSystem.StopAnim(BgBtnFollowing.gameObject);
			AnimSystem.StopAnim(BtnSetting.gameObject);
		}
		private void OnServerSuc()
		{
			// Invoke runs every listener added to BtnPlay in RegisterUIEvent.
			BtnPlay.onClick.Invoke();
		}

		private void Update()
		{
			if (mCurLoadingTime > 0)
			{
				mCurLoadingTime -= Time.deltaTime;
				// Progress is the elapsed fraction. With 2 s total and 1.5 s left: (2 - 1.5) / 2 =
				// 0.25.
				float nowSliderValue = (mLoadingTime - mCurLoadingTime) / mLoadingTime;
				LoadingSlider.value = nowSliderValue;
				// The last frame's deltaTime can take the counter below zero; the slider is pinned
				// to exactly full.
				if (mCurLoadingTime <= 0)
				{
					LoadingSlider.value = 1;
				}
			}
			
		}

		protected override void ClearUIComponents()
		{
			Bg = null;
			BtnSetting = null;
			BtnDays = null;
			BtnSDKRewardVideo = null;
			BtnSDKInVideo = null;
			BtnSDKBanner = null;
			BtnSDKPoint = null;
			BtnSDKUserProperty = null;
			BtnSDKSub = null;
			BtnSDKGooglePay = null;
			BtnSDKCheckPay = null;
			LogoBg = null;
			Logo = null;
			LoadingSuc = null;
			BtnLevels = null;
			BtnRank = null;
			BgBtnAds = null;
			BtnAds = null;
			BgBtnFollowing = null;
			BtnFollowing = null;
			BtnPlay = null;
			Loading = null;
			LoadingSlider = null;
			// Assigning null goes through the setter, clearing mUIData as well.
			mData = null;
		}
	}
}
