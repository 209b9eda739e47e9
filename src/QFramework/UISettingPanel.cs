/*
 * Mirrors stored preferences into a settings screen's toggles and writes every change back, with a
 * data type that carries an isInGame flag. OnInit fills toggle states from UserDataManager and
 * AudioManager and only then registers the change handlers. Each handler updates one setting, and
 * the highlight and info-display handlers also broadcast an event so other views can react.
 * Buttons close the panel or open the backdrop, face-change and how-to-play panels over it, and
 * the Android back key also closes it.
 */
using QFramework;
using UnityEngine;
using UnityEngine.UI;

namespace QFramework
{
	public class UISettingPanelData : UIPanelData
	{
		public bool isInGame;

		public UISettingPanelData()
		{
			isInGame = false;
		}
	}

	public class UISettingPanel : UIPanel
	{
		public const string NAME = "UISettingPanel";

		[SerializeField]	public Button BtnClose;
		[SerializeField]	public Toggle ToggleMusic;
		[SerializeField]	public Toggle ToggleSound;
		[SerializeField]	public Toggle ToggleAutoFit;
		[SerializeField]	public Toggle ToggleHighLight;
		[SerializeField]	public Toggle ToggleNotification;
		[SerializeField]	public Toggle ToggleShowInfo;
		[SerializeField]	public Button BtnBackdrop;
		[SerializeField]	public Button BtnFrontStyle;
		[SerializeField]	public Button BtnHowToPlay;

		private UISettingPanelData mPrivateData = null;

		protected override void ProcessMsg(int eventId, QMsg msg)
		{
		}

		protected override void OnInit(IUIData uiData)
		{
			mData = uiData as UISettingPanelData ?? new UISettingPanelData();

			ToggleAutoFit.isOn = UserDataManager.instance.IsAutoFit;
			ToggleHighLight.isOn = UserDataManager.instance.IsHighLight;
			// Volumes are treated as on/off: any nonzero value shows as on, and the handlers below
			// write back exactly 1 or 0.
			ToggleSound.isOn = !(AudioManager.Instance.AudioSize == 0);
			ToggleMusic.isOn = !(AudioManager.Instance.MusicSize == 0);
			ToggleShowInfo.isOn = UserDataManager.instance.IsShowInfo;

			// These are registered after the states are loaded, so the assignments above are not
			// routed to these handlers.
			ToggleExtension.RegOnValueChangedEvent(ToggleAutoFit, OnToggleValueChange_AutoFit);
			ToggleExtension.RegOnValueChangedEvent(ToggleHighLight, OnToggleValueChange_HighLight);
			// The notification toggle has no stored state loaded above; its handler only plays the
			// click and logs the value.
			ToggleExtension.RegOnValueChangedEvent(ToggleNotification, OnToggleValueChange_Notification);
			ToggleExtension.RegOnValueChangedEvent(ToggleSound, OnToggleValueChange_Sound);
			ToggleExtension.RegOnValueChangedEvent(ToggleMusic, OnToggleValueChange_Music);
			ToggleExtension.RegOnValueChangedEvent(ToggleShowInfo, OnToggleValueChange_ShowInfo);
		}
		void OnToggleValueChange_ShowInfo(bool arg0)
		{
			// Unlike the other handlers, this one plays no click sound; listeners receive the new
			// value as the event argument.
			EventMgr.Notify<bool>((int)CommenEvent.show_game_info, arg0);
			UserDataManager.instance.IsShowInfo = arg0;
		}
		void OnToggleValueChange_Music(bool arg0)
		{
			AudioManager.Instance.Play("clickBtn");
			// Turning music on restarts the bgm track, and turning it off stops background play
			// outright.
			AudioManager.Instance.MusicSize = arg0 ? 1 : 0;
			if (arg0)
			{
				AudioManager.Instance.PlayBG("bgm");
			}
			else
			{
				AudioManager.Instance.StopBG();
			}
		}

		void OnToggleValueChange_Sound(bool arg0)
		{
			AudioManager.Instance.Play("clickBtn");
			AudioManager.Instance.AudioSize = arg0 ? 1 : 0;
		}
		void OnToggleValueChange_AutoFit(bool arg0)
		{
			AudioManager.Instance.Play("clickBtn");
			UserDataManager.instance.IsAutoFit = arg0;
		}

		void OnToggleValueChange_HighLight(bool arg0)
		{
			
			AudioManager.Instance.Play("clickBtn");
			// The value is stored before the notify so listeners reading IsHighLight see the new
			// value; this event carries no argument.
			UserDataManager.instance.IsHighLight = arg0;
			EventMgr.Notify((int)CommenEvent.Highlight);
		}

		void OnToggleValueChange_Notification(bool arg0)
		{
			AudioManager.Instance.Play("clickBtn");
			Debuger.Log(arg0);
		}

		protected override void RegisterUIEvent()
		{
			base.RegisterUIEvent();
			BtnClose.onClick.AddListener(() =>
			{
				AudioManager.Instance.Play("clickBtn");
				CloseSelf();
			});
			var stage = UserDataManager.instance.CurViewStageId;
			ConfigManager.StageConfig.IsDayStageByID(stage);
			// These open other panels without closing this one.
			BtnBackdrop.onClick.AddListener(() =>
			{
				UIMgr.OpenPanel<UIBackdropPanel>();
			});
			BtnFrontStyle.onClick.AddListener(() =>
			{
				UIMgr.OpenPanel<UIFaceChangePanel>();
			});
            BtnHowToPlay.onClick.AddListener(() =>
            {
				UIMgr.OpenPanel<UIHowToPlayPanel>();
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
		}

		private void Update()
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				if (Input.GetKeyDown(KeyCode.Escape))
				{
					CloseSelf();
				}
			}
		}

		public UISettingPanelData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UISettingPanelData());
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
			ToggleMusic = null;
			ToggleSound = null;
			ToggleAutoFit = null;
			ToggleHighLight = null;
			ToggleNotification = null;
			ToggleShowInfo = null;
			BtnBackdrop = null;
			BtnFrontStyle = null;
			BtnHowToPlay = null;
			mData = null;
		}
	}
}
