/*
 * Shows the player's lifetime statistics from UserDataManager as text. BtnReset opens
 * UIResetDataPanel on top, and BtnClose or the Android back key closes this panel. Figures are
 * rewritten on every open.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QFramework
{
	public class UIDataPanelData : UIPanelData
	{
	}

	/// <summary>
	/// Statistics screen; reset asks for confirmation in UIResetDataPanel.
	/// </summary>
	public class UIDataPanel : UIPanel
	{
		public const string NAME = "UIDataPanel";

		[SerializeField] public Text GamePlayed;
		[SerializeField] public Text GameWon;
		[SerializeField] public Text WinRate;
		[SerializeField] public Text ThreeStarsWon;
		[SerializeField] public Text WinStreak;
		[SerializeField] public Text BestTime;
		[SerializeField] public Button BtnReset;
		[SerializeField] public Button BtnClose;

		private UIDataPanelData mPrivateData = null;

		public UIDataPanelData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UIDataPanelData());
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
			mData = uiData as UIDataPanelData ?? new UIDataPanelData();
		}

		/// <summary>
		/// Filled here, not in OnInit: the reset panel reopens this panel while it is still open.
		/// </summary>
		protected override void OnOpen(IUIData uiData)
		{
			var user = UserDataManager.instance;
			GamePlayed.text = user.StaticData_gamePlayed.ToString();
			GameWon.text = user.StaticData_gameWon.ToString();
			// The multiplication comes before the division so integer math keeps the percent. For
			// example, 7 won of 9 played gives 700 / 9 = 77, so "77%"; 7 / 9 * 100 would give 0.
			// No games played shows "0%" and avoids dividing by zero.
			WinRate.text = (user.StaticData_gamePlayed == 0 ? 0 : user.StaticData_gameWon * 100 / user.StaticData_gamePlayed) + "%";
			ThreeStarsWon.text = user.StaticData_3StarsWon.ToString();
			WinStreak.text = user.StaticData_winStreak.ToString();
			// For example, 125 seconds gives Minutes 2 and Seconds 5, so "02:05".
			TimeSpan ts = TimeSpan.FromSeconds(user.StaticData_bestTime);
			// A best time of 0 shows an empty text instead of "00:00".
			BestTime.text = user.StaticData_bestTime == 0 ? string.Empty : string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
		}

		protected override void RegisterUIEvent()
		{
			base.RegisterUIEvent();
			BtnClose.onClick.AddListener(() =>
			{
				AudioManager.Instance.Play("clickBtn");
				CloseSelf();
			});
			BtnReset.onClick.AddListener(() =>
			{
				AudioManager.Instance.Play("clickBtn");
				// The reset panel opens over this one, which stays open beneath it.
				UIMgr.OpenPanel<UIResetDataPanel>();
			});
		}

		private void Update()
		{
			// The back key is checked only on Android.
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
		}

		protected override void ClearUIComponents()
		{
			GamePlayed = null;
			GameWon = null;
			WinRate = null;
			ThreeStarsWon = null;
			WinStreak = null;
			BestTime = null;
			BtnReset = null;
			BtnClose = null;
			// Setting mData to null also clears the base mUIData.
			mData = null;
		}
	}
}
