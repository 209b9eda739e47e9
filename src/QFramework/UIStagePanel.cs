/*
 * Drives the in-stage HUD: a stopwatch, a one-to-three star rating, the level or daily-date label
 * and the buttons for the first skill, settings, menus and undo. The panel lifecycle runs OnInit,
 * then InitUI and RegisterUIEvent, and OnClose undoes every EventMgr registration. Game events
 * from EventMgr feed the shared fields mTime, mStarTime and mIsUseSkill. ResetStar recomputes the
 * rating from those fields, and Update advances mTime only while isTimeDown is false. Choosing a
 * unit starts the clock, while opening the panel or another panel pauses it.
 */
using System;
using QFramework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace QFramework
{
	// Generate Id:bbb16f34-eaad-4bdd-97c0-2c433c28598a
	public class UIStagePanel : UIPanel
	{
		public const string NAME = "UIStagePanel";
		
		[SerializeField] public RawImage TittleNode;
		[SerializeField] public RectTransform StarNode;
		[SerializeField] public RawImage mStar1;
		[SerializeField] public RawImage mStar2;
		[SerializeField] public RawImage mStar3;
		[SerializeField] public Text StarLab;
		[SerializeField] public Button Button1;
		[SerializeField] public Button Button4;
		[SerializeField] public Text TimeDisplay;
		[SerializeField] public Text LevelDisplay;
		[SerializeField] public RawImage FoodDropInPos;
		[SerializeField] public RectTransform DailyNode;
		[SerializeField] public RawImage AdjustVisual_TopR;
		[SerializeField] public RectTransform Bottom;
		[SerializeField] public Button BtnSkill2;
		[SerializeField] public RawImage Lock2;
		[SerializeField] public RectTransform Btn2;
		[SerializeField] public Text Num2;
		[SerializeField] public Button BtnSkill3;
		[SerializeField] public RawImage Lock3;
		[SerializeField] public RectTransform Btn3;
		[SerializeField] public Text Num3;
		[SerializeField] public Button BtnSetting;
		[SerializeField] public Button BtnDaily;
		[SerializeField] public RawImage RedDaliy;
		[SerializeField] public Button BtnGame;
		[SerializeField] public Button BtnSkill1;
		[SerializeField] public RawImage Lock1;
		[SerializeField] public RectTransform Btn1;
		[SerializeField] public Text Num;
		[SerializeField] public Button BtnUndo;
		[SerializeField] public RawImage AdjustVisual_BomL;
		[SerializeField] public RawImage BgStopTap;
		[SerializeField] public Image Anim;
		[SerializeField] public RectTransform OnCrash;
		/// <summary>
		/// Backing store for mData; the mData getter creates it lazily.
		/// </summary>
		private UIStagePanelData mPrivateData = null;
		
		protected override void ProcessMsg(int eventId, QMsg msg)
		{
			
		}

		protected override void OnInit(IUIData uiData)
		{
			// A missing or wrongly typed uiData falls back to a default data object, so
			// m_stageItemConfig is read from mData.StageItem either way.
			mData = uiData as UIStagePanelData ?? new UIStagePanelData();
			m_stageItemConfig = mData.StageItem;
			m_curStageId = m_stageItemConfig.ID;
			Log.I("第{0}关", m_curStageId);
			// Stage 1 hides the title and bottom bar; ShowStageBottomBtns keeps the bottom bar
			// hidden for this stage later on.
			if (m_curStageId == 1)
			{
				TittleNode.gameObject.SetActive(false);
				Bottom.gameObject.SetActive(false);
			}
			
			ResetStar();
			mTime = 0;
			// Sends the screen positions of marker images so that listeners elsewhere can place
			// dropped items and fit the play area between the top-right and bottom-left corners.
			EventMgr.Notify(EventMgr.Event.FoodDropInPos_Pos,this.FoodDropInPos.transform.position);
			EventMgr.Notify(EventMgr.Event.AdjustPos,this.AdjustVisual_TopR.transform.position,this.AdjustVisual_BomL.transform.position);

			this.BgStopTap.gameObject.SetActive(false);
		}

		protected override void InitUI(IUIData uiData = null)
		{
			base.InitUI(uiData);
			ReflushSkillNums();
			// The stage is looked up by UserDataManager.CurViewStageId, not by m_curStageId from
			// the panel data.
			StageItem c_item = ConfigManager.StageConfig.dic[UserDataManager.instance.CurViewStageId];
			// Daily mode shows the date and hides the star rating; normal mode shows "chapter
			// name-level", for example "Forest-3", and shows the stars.
			if(UserDataManager.instance.IsNowInDaliy)
			{
				LevelDisplay.text = UserDataManager.instance.CurDaily_DateTime.ToString("yyyy-MM-dd");
				LevelDisplay.transform.GetChild(0).GetComponent<Text>().text = "DATE";
				DailyNode.gameObject.SetActive(true);
				StarNode.gameObject.SetActive(false);
			}
			else
			{
				var chapter = ConfigManager.ChapterConfig.dic[c_item.Chapter];
				LevelDisplay.text = chapter.Name + "-" + c_item.Level;
				LevelDisplay.transform.GetChild(0).GetComponent<Text>().text = "LEVEL";
				DailyNode.gameObject.SetActive(false);
				StarNode.gameObject.SetActive(true);
			}
		}

		private void ReflushSkillNums()
		{
			int skillNum = UserDataManager.instance.Skill1_remind;

			// Counts above 9 are shown as ".." so the label stays one or two characters wide.
			Num.text = skillNum > 9 ? ".." : skillNum.ToString();
		}

		protected override void RegisterUIEvent()
		{
			Btn1.gameObject.SetActive(true);
			BtnSkill1.onClick.AddListener(() =>
			{
				AudioManager.Instance.Play("clickBtn");
				// With charges left, using the skill marks the stage as assisted, and ResetStar
				// then drops the rating to one star.
				if (UserDataManager.instance.Skill1_remind > 0)
				{
					EventMgr.Notify(EventMgr.Event.ShowOrHideCanvas, 1, true);
					mIsUseSkill = true;
					ResetStar();
				}
				else
				{
					Debuger.Log("1数量不足");
					UIMgr.OpenPanel<UINoItemPanel>(new UINoItemPanelData() { id = 1 });
				}
			});
			BtnSetting.onClick.AddListener(() =>
			{
				AudioManager.Instance.Play("clickBtn");
				UIMgr.OpenPanel<UISettingPanel>(new UISettingPanelData() { isInGame = false }, null, "UIPrefab/UISettingPanel");
				// Opening any overlay panel pauses the stopwatch; it resumes only when a
				// ChooseUnit event reaches OnTapUnit.
				isTimeDown = true;
			});
			BtnDaily.onClick.AddListener(() =>
			{
				AudioManager.Instance.Play("clickBtn");
				UIMgr.OpenPanel<UIDayStagePanel>();
				isTimeDown = true;
			});
			BtnGame.onClick.AddListener(() =>
			{
				AudioManager.Instance.Play("clickBtn");
				UIMgr.OpenPanel<UIMenuPanel>();
				isTimeDown = true;
			});
			BtnUndo.onClick.AddListener(() =>
			{
				EventMgr.Notify(EventMgr.Event.UndoUseSkill_Clear_Pass);
				// Undo counts as item use as well, so it costs the same stars as the skill.
				mIsUseSkill = true;
				ResetStar();
			});
			Button1.onClick.AddListener((() =>
			{
				// Both of these buttons change the charge count and then send NetItemNumChanger,
				// which reaches ReflushSkillNums through the registration below and refreshes the
				// label.
				UserDataManager.instance.Skill1_remind = UserDataManager.instance.Skill1_remind + 30;
				EventMgr.Notify(EventMgr.Event.NetItemNumChanger);
			}));
			Button4.onClick.AddListener((() =>
			{
				UserDataManager.instance.Skill1_remind = 0;
				EventMgr.Notify(EventMgr.Event.NetItemNumChanger);
			}));
			
			// Each registration here has a matching Unregister in OnClose; adding one without the
			// other leaves a handler pointing at a closed panel.
			EventMgr.Register(EventMgr.Event.CrashAPairUnit, OnCrashAPairUnit);
			EventMgr.Register(EventMgr.Event.GameClear, OnGameClear);
			EventMgr.Register<int>(EventMgr.Event.UnitNumChanger, OnUnitNumChanger);
			EventMgr.Register(EventMgr.Event.NetItemNumChanger, ReflushSkillNums);
			EventMgr.Register(EventMgr.Event.OpenLevel_CloseStage, OnOpenLevelCloseStage);
			EventMgr.Register<bool>(EventMgr.Event.HideOrShowTitInfo, OnShowInfo);
			EventMgr.Register(EventMgr.Event.ChooseUnit, OnTapUnit);
			EventMgr.Register<bool>(EventMgr.Event.StageBottomBtnDisplay, ShowStageBottomBtns);
			EventMgr.Register(EventMgr.Event.GameClearTweening, OnGameClearBeforeTween);
		}

		protected override void OnOpen(IUIData uiData)
		{
			// The clock starts paused, so time counts only from the first unit tap.
			isTimeDown = true;
		}
		
		protected override void OnShow()
		{
			
		}

		protected override void OnHide()
		{
		
		}

		protected override void OnClose()
		{
			EventMgr.Unregister(EventMgr.Event.CrashAPairUnit, OnCrashAPairUnit);
			EventMgr.Unregister(EventMgr.Event.GameClear, OnGameClear);
			EventMgr.Unregister<int>(EventMgr.Event.UnitNumChanger, OnUnitNumChanger);
			EventMgr.Unregister(EventMgr.Event.NetItemNumChanger, ReflushSkillNums);
			EventMgr.Unregister(EventMgr.Event.OpenLevel_CloseStage, OnOpenLevelCloseStage);
			EventMgr.Unregister<bool>(EventMgr.Event.HideOrShowTitInfo, OnShowInfo);
			EventMgr.Unregister(EventMgr.Event.ChooseUnit, OnTapUnit);
			EventMgr.Unregister<bool>(EventMgr.Event.StageBottomBtnDisplay, ShowStageBottomBtns);
			EventMgr.Unregister(EventMgr.Event.GameClearTweening, OnGameClearBeforeTween);
			// Stops any pending or running shake of the skill button started by OnCrashAPairUnit.
			Timer.DestroyTimer("shakeSkill1");
			AnimSystem.StopAnim(BtnSkill1.gameObject);
		}

		private void OnGameClearBeforeTween()
		{
			// Turns on BgStopTap when the clear tween begins and stops the skill-button shake.
			this.BgStopTap.gameObject.SetActive(true);
			Timer.DestroyTimer("shakeSkill1");
			AnimSystem.StopAnim(BtnSkill1.gameObject);
		}

		private void ShowStageBottomBtns(bool isShow)
		{
			Bottom.gameObject.SetActive(isShow);
			// The stage-1 check runs after the requested state, so it overrides any request to
			// show the bar.
			if(m_curStageId == 1)
			{
				Bottom.gameObject.SetActive(false);
			}
		}

		private void OnTapUnit()
		{
			isTimeDown = false;
		}
		
		private void OnUnitNumChanger(int num)
		{
			// Two seconds are allowed per unit; for example, num 30 gives mStarTime 60, shown as
			// "01:00".
			mStarTime = num * 2.0f;
			ResetStar();
		}

		private void OnShowInfo(bool arg1)
		{
			TittleNode.gameObject.SetActive(arg1);
		}

		private void OnOpenLevelCloseStage()
		{
			this.DoTransition<UIChapterPanel>(new FadeInOut(), UILevel.Common, null, null, null);
		}

		private void OnCrashAPairUnit()
		{
			Timer.DestroyTimer("shakeSkill1");
			AnimSystem.StopAnim(BtnSkill1.gameObject);
			// Each matched pair cancels and re-adds the named timer, so the shake hint restarts
			// its countdown from the latest pair.
			Timer.AddTimer(7,false,100,"shakeSkill1",(_ =>{
				var time = 0.81f;
				float euler = 15f;
				// The four chained rotations go to +15°, −15°, +15° and back to 0 over time/6,
				// time/3, time/3 and time/6, which is 0.135 + 0.27 + 0.27 + 0.135 = 0.81 s in all.
				AnimSystem.Rotation(BtnSkill1.gameObject,null,Quaternion.Euler(new Vector3(0,0,euler)),time/6f,0,true,InterpType.Default,false,RepeatType.Once,-1,_1 =>
				{
					AnimSystem.Rotation(BtnSkill1.gameObject,null,Quaternion.Euler(new Vector3(0,0,-euler)),time/3f,0,true,InterpType.Default,false,RepeatType.Once,-1,_2 =>
					{
						AnimSystem.Rotation(BtnSkill1.gameObject,null,Quaternion.Euler(new Vector3(0,0,euler)),time/3f,0,true,InterpType.Default,false,RepeatType.Once,-1,_3 =>
						{
							AnimSystem.Rotation(BtnSkill1.gameObject,null,Quaternion.Euler(new Vector3(0,0,0)),time/6f,0,true,InterpType.Default,false,RepeatType.Once,-1,null);
						});
					});
				});
			}));
		}

		private void OnGameClear()
		{
			// The flag blocks a second move while one is running, and the move's completion
			// callback clears it.
			if (!mIsOnGameClearTweening)
			{
				mIsOnGameClearTweening = true;
				AnimSystem.Move(gameObject, null, new Vector3(1000, 0, 0), 0, 0.5f, true, InterpType.Default, false, RepeatType.Once, -1, null,
					(objects) =>
					{
						mIsOnGameClearTweening = false;
					});
			}
		}

		private void ResetStar(int score = 0)
		{
			// Gives one star for finishing, one more if no item was used, and one more if also
			// finished within mStarTime. For example, no item with mTime 40 and mStarTime 60 gives
			// 3; once mTime passes 60 it gives 2; any item use gives 1.
			int star = 1;
			star += mIsUseSkill ? 0 : 1;
			star += mTime <= mStarTime && !mIsUseSkill ? 1 : 0;
			bool isOldGoOnStar2 = mStar2.transform.Find("star").gameObject.activeSelf;
			bool isOldGoOnStar3 = mStar3.transform.Find("star").gameObject.activeSelf;
			mStar1.transform.Find("star").gameObject.SetActive(star >= 1);
			mStar2.transform.Find("star").gameObject.SetActive(star >= 2);
			mStar3.transform.Find("star").gameObject.SetActive(star >= 3);
			bool isNewGoOnStar2 = mStar2.transform.Find("star").gameObject.activeSelf;
			bool isNewGoOnStar3 = mStar3.transform.Find("star").gameObject.activeSelf;
			// The previous star states are compared with the new ones so that each "New
			// SkeletonGraphic" child is turned on only when its star goes from lit to unlit.
			if (isOldGoOnStar2 && !isNewGoOnStar2)
			{
				mStar2.transform.Find("New SkeletonGraphic").gameObject.SetActive(true);
			}
			if (isOldGoOnStar3 && !isNewGoOnStar3)
			{
				mStar3.transform.Find("New SkeletonGraphic").gameObject.SetActive(true);
			}
			
			 
			// Minutes and Seconds are TimeSpan components, so 90 s reads "01:30" and whole hours
			// are not shown.
			TimeSpan t = TimeSpan.FromSeconds(mStarTime);
			string answer = string.Format("{0:D2}:{1:D2}", 
				t.Minutes, 
				t.Seconds);
			switch (star)
			{
				case 1:
					StarLab.text = "COMPLETE";
					break;
				case 2:
					StarLab.text = "NO ITEMS";
					break;
				case 3:
					StarLab.text = "NO ITEMS & IN " + answer;
					break;
			}
		}

		private void Update()
		{
			// While paused, neither the time label nor the rating changes.
			if (isTimeDown)
				return;
			mTime += Time.deltaTime;
			TimeSpan t = TimeSpan.FromSeconds(mTime);
			string answer = string.Format("{0:D2}:{1:D2}", 
				t.Minutes, 
				t.Seconds);
			this.TimeDisplay.text = answer;
			// A zero mStarTime skips this check. After the limit passes, ResetStar runs every
			// frame, so the rating keeps matching mTime.
			if(mStarTime != 0 && mTime > mStarTime)
				ResetStar();
		}

		private int m_curStageId;
		private bool mIsOnGameClearTweening;
		private StageItem m_stageItemConfig;
		/// <summary>
		/// Seconds elapsed on the stopwatch; OnInit resets it to zero.
		/// </summary>
		public float mTime = 0;
		/// <summary>
		/// The time limit in seconds for the third star, set by OnUnitNumChanger.
		/// </summary>
		public float mStarTime = 0;
		/// <summary>
		/// Once set, this stays true for the stage and caps the rating at one star.
		/// </summary>
		public bool mIsUseSkill = false;
		/// <summary>
		/// When true, Update does not advance the clock.
		/// </summary>
		public bool isTimeDown;

		public UIStagePanelData mData
		{
			// The getter never returns null, because it creates and stores a default object when
			// none is set.
			get => mPrivateData ?? (mPrivateData = new UIStagePanelData());
			set
			{
				// The setter also writes the base class's mUIData so the framework and this panel
				// hold the same object.
				mUIData = value;
				mPrivateData = value;
			}
		}

		protected override void ClearUIComponents()
		{
			TittleNode = null;
			StarNode = null;
			mStar1 = null;
			mStar2 = null;
			mStar3 = null;
			StarLab = null;
			Button1 = null;
			Button4 = null;
			TimeDisplay = null;
			LevelDisplay = null;
			FoodDropInPos = null;
			DailyNode = null;
			AdjustVisual_TopR = null;
			Bottom = null;
			BtnSkill2 = null;
			Lock2 = null;
			Btn2 = null;
			Num2 = null;
			BtnSkill3 = null;
			Lock3 = null;
			Btn3 = null;
			Num3 = null;
			BtnSetting = null;
			BtnDaily = null;
			RedDaliy = null;
			BtnGame = null;
			BtnSkill1 = null;
			Lock1 = null;
			Btn1 = null;
			Num = null;
			BtnUndo = null;
			AdjustVisual_BomL = null;
			BgStopTap = null;
			Anim = null;
			OnCrash = null;
			// Setting mData to null clears both stores, and the next read creates a fresh default.
			mData = null;
		}
	}
}
