/*
 * A daily-challenge calendar for one month. mMonth holds the first day of the shown month, and
 * ShowMonth loads that month's cell dates from SpringGUI.CalendarData into mDays. It writes each
 * cell's day number and shows its Done mark when DayStageDateTimes has that date. A cell click
 * starts the stage for its date only when the date is not in the future and the config has a stage
 * for it. Starting closes this panel, UIGameBeginPanel and UIStagePanel, notifies 1001, records
 * the date, then notifies 1000 with the stage id and true, true after 0.1 seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QFramework
{
	public class UIDayStagePanelData : UIPanelData
	{
	}

	/// <summary>
	/// Daily challenge calendar: 42 day cells of one month; today or a past day with a stage starts it.
	/// </summary>
	public class UIDayStagePanel : UIPanel
	{
		public const string NAME = "UIDayStagePanel";

		[SerializeField] public RectTransform Days;
		[SerializeField] public Text Month;
		[SerializeField] public Button BtnLast;
		[SerializeField] public Button BtnNext;
		[SerializeField] public Button BtnClose;

		/// <summary>
		/// This always stays on day 1, and AddMonths moves it across years. For example, January 1
		/// minus one month is December 1 of the previous year.
		/// </summary>
		private DateTime mMonth;
		/// <summary>
		/// Cell i shows mDays[i]. The list is replaced on every month change, and the click
		/// listeners read it at click time, so they follow the shown month.
		/// </summary>
		private List<DateTime> mDays;

		private UIDayStagePanelData mPrivateData = null;

		public UIDayStagePanelData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UIDayStagePanelData());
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
			mData = uiData as UIDayStagePanelData ?? new UIDayStagePanelData();
			mMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
			ShowMonth();
		}

		/// <summary>
		/// Each cell shows its day number and a "Done" mark for a cleared daily stage.
		/// </summary>
		void ShowMonth()
		{
			// The loop fills as many cells as the list holds, so Days needs at least that many
			// children.
			mDays = new SpringGUI.CalendarData().Days(mMonth);
			Month.text = mMonth.ToString("yyyy-MM");
			var doneDays = UserDataManager.instance.DayStageDateTimes;
			for (int i = 0; i < mDays.Count; i++)
			{
				var cell = Days.GetChild(i);
				cell.Find("Num").GetComponent<Text>().text = mDays[i].Day.ToString();
				// Matching uses DateTime equality, so a stored key must equal the cell's value to
				// the tick to show Done.
				cell.Find("Done").gameObject.SetActive(doneDays.ContainsKey(mDays[i]));
			}
		}

		protected override void RegisterUIEvent()
		{
			base.RegisterUIEvent();
			BtnClose.onClick.AddListener(() =>
			{
				AudioManager.Instance.Play("clickBtn");
				CloseSelf();
			});
			BtnLast.onClick.AddListener(() =>
			{
				AudioManager.Instance.Play("clickBtn");
				mMonth = mMonth.AddMonths(-1);
				ShowMonth();
			});
			BtnNext.onClick.AddListener(() =>
			{
				AudioManager.Instance.Play("clickBtn");
				mMonth = mMonth.AddMonths(1);
				ShowMonth();
			});
			// Wiring assumes 42 cells, so mDays needs at least 42 entries before a cell is
			// clicked; otherwise the index is out of range.
			for (int i = 0; i < 42; i++)
			{
				int index = i;
				// index is a per-cell copy; the date itself is read from mDays only when the cell
				// is clicked.
				Days.GetChild(i).GetComponent<Button>().onClick.AddListener(() => OnClickDay(mDays[index]));
			}
		}

		/// <summary>
		/// Future days and days without a stage do nothing.
		/// </summary>
		void OnClickDay(DateTime day)
		{
			AudioManager.Instance.Play("clickBtn");
			// The id is looked up before the checks; a null config item for that id means the day
			// has no stage.
			int id = ConfigManager.StageConfig.GetIdByDateTime(day);
			// Today's date equals DateTime.Today and passes, so only later dates are refused.
			if (day > DateTime.Today || ConfigManager.StageConfig.GetItemByKey(id) == null)
			{
				return;
			}
			CloseSelf();
			UIMgr.ClosePanel<UIGameBeginPanel>();
			UIMgr.ClosePanel<UIStagePanel>();
			EventMgr.Notify(EventID.OnPlayerCreateBoardEnter);
			// The date is recorded before the timer fires, so it is already set when the 1000
			// handlers run.
			UserDataManager.instance.CurDaily_DateTime = day;
			Timer.AddTimer(0.1f, true, 1, "delayOpenNextStage", (obj) =>
			{
				// true, true here differ from the false, false sent by the chapter list and the
				// launcher for the same event id.
				EventMgr.Notify(EventID.OpenNextStage, id, true, true);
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
			Days = null;
			Month = null;
			BtnLast = null;
			BtnNext = null;
			BtnClose = null;
			mData = null;
		}
	}
}
