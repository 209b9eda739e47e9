/*
 * Shows the result screen after a stage is cleared. OnInit reads the elapsed time and skill use
 * from the open UIStagePanel and derives a one-to-three star rating. It then updates best times,
 * level stars, progress and lifetime statistics in UserDataManager, and sends analytics and a
 * player flush. Daily runs mark their day as done and show only the daily buttons; normal levels
 * save stars, fill a five-level reward strip and may grant one Skill1_remind. After the open
 * tween, OnTweenCallBack plays the star animations one after another through Complete1, Complete2
 * and Complete3.
 */
using UnityEngine;
using QFramework;
using System;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using Spine.Unity;
using Newtonsoft.Json;
using Spine;

namespace QFramework
{
    public class UINewGameClearPanelData : UIPanelData
    {
        public StageItem stageItem;
    }
    public class UINewGameClearPanel : UIPanel
    {
        /// <summary>
        /// Set in OnInit when this level had no stars before this clear; together with a fully
        /// starred reward block it grants one Skill1_remind.
        /// </summary>
        bool m_isFirstCompleteInThisLevel = false;
        public const string NAME = "UINewGameClearPanel";

        [SerializeField]
        public RawImage Bg;
        [SerializeField]
        public RectTransform Stars;
        [SerializeField]
        public RawImage Star2;
        [SerializeField]
        public RawImage Star1;
        [SerializeField]
        public RawImage Star3;
        [SerializeField]
        public RectTransform Btns;
        [SerializeField]
        public Button BtnClose;
        [SerializeField]
        public Button BtnNext;
        [SerializeField]
        public Button BtnRestart;
        [SerializeField]
        public RectTransform StarInfos;
        [SerializeField]
        public Text InTime;
        [SerializeField]
        public Text CurTime;
        [SerializeField]
        public Text BestTime;
        [SerializeField]
        public RawImage NewTimeIcon;
        [SerializeField]
        public RectTransform BtnsDaily;
        [SerializeField]
        public Button BtnClose_daily;
        [SerializeField]
        public Button BtnRestart_daily;
        [SerializeField]
        public RectTransform Bottom;
        [SerializeField]
        public Text LabLevel;
        [SerializeField]
        public RectTransform Reward;

        /// <summary>
        /// Backing store for mData; it stays null until mData is first read or set.
        /// </summary>
        private UINewGameClearPanelData mPrivateData;

        protected override void ProcessMsg(int eventId, QMsg msg)
        {
        }

        /// <summary>
        /// Speed used while a star plays its one-shot 1X_kaishi animation; timeScale_xunhuan is the
        /// speed for the looping 1X_xunhuan that follows it.
        /// </summary>
        float timeScale_kaishi = 2.3f;
        float timeScale_xunhuan = 1;

        protected override void OnInit(IUIData uiData)
        {
            // A null or wrongly typed argument falls back to empty data whose stageItem is null,
            // so the item.ID reads below need a filled stageItem.
            mData = uiData as UINewGameClearPanelData ?? new UINewGameClearPanelData();
            var item = mData.stageItem;
            bool isDaily = UserDataManager.instance.IsNowInDaliy;
            UIStagePanel panel = UIMgr.GetPanel<UIStagePanel>();
            panel.isTimeDown = true;
            NewTimeIcon.gameObject.SetActive(false);
            int bestScore = 0;
            // TryGetValue leaves bestScore at 0 when the level has no record, so 0 means no best
            // time yet.
            UserDataManager.instance.LevelBestScoreDic.TryGetValue(item.ID, out bestScore);
            if (bestScore != 0)
            {
                // Times are truncated to whole seconds before comparing: with a stored best of 90
                // and mTime 75.6, 75 < 90 shows the new-time icon and 75 is saved.
                if ((int)panel.mTime < bestScore)
                {
                    NewTimeIcon.gameObject.SetActive(true);
                }
                bestScore = Mathf.Min(bestScore, (int)panel.mTime);
            }
            else
            {
                // First clear of this level: the current time becomes the best and is shown as
                // new.
                bestScore = (int)panel.mTime;
                NewTimeIcon.gameObject.SetActive(true);
            }
            UserDataManager.instance.LevelBestScoreDic[item.ID] = bestScore;
            TimeSpan bestTimeSpan = TimeSpan.FromSeconds(bestScore);
            // Only the Minutes and Seconds parts are printed, so whole hours drop out: 3725
            // seconds shows as 02:05.
            string bestTimestr = string.Format("{0:D2}:{1:D2}", bestTimeSpan.Minutes, bestTimeSpan.Seconds);
            BestTime.text = bestTimestr;

            TimeSpan curTimeSpan = TimeSpan.FromSeconds(panel.mTime);
            string curTimestr = string.Format("{0:D2}:{1:D2}", curTimeSpan.Minutes, curTimeSpan.Seconds);
            CurTime.text = curTimestr;

            UserDataManager.instance.GamingTimeAll += (int)panel.mTime;
            // Reports total play time in whole minutes by integer division; 150 accumulated
            // seconds report 2.
            SDKManager.instance.UserPropertyClick("user_time", UserDataManager.instance.GamingTimeAll / 60);
            // Rating starts at 1 for any clear, adds 1 when no skill was used and 1 more when
            // mTime is also within mStarTime, so using a skill caps it at 1. Example: no skill,
            // mTime 50, mStarTime 60 gives 3.
            int star = 1;
            star += panel.mIsUseSkill ? 0 : 1;
            star += (!panel.mIsUseSkill && panel.mTime <= panel.mStarTime) ? 1 : 0;
            Star1.gameObject.SetActive(star >= 1);
            Star2.gameObject.SetActive(star >= 2);
            Star3.gameObject.SetActive(star >= 3);
            if (star == 2)
            {
                // With exactly two stars, the shared parent of the star images is tilted and
                // moved.
                Star1.transform.parent.localEulerAngles = new Vector3(0, 0, -7);
                Star1.transform.parent.localPosition = new Vector3(68, 115, 0);
            }

            SetStarInfo(star);

            // InTime shows two thirds of the Set count as seconds, using integer division: a Set
            // of 100 gives 33, then 66, shown as 01:06. The star rule above uses mStarTime instead
            // of this value.
            var trueNum = item.Set.Count;
            var onestep = trueNum / 3;
            var twostep = onestep * 2;
            TimeSpan inTimeSpan = TimeSpan.FromSeconds(twostep);
            string intimestr = string.Format("{0:D2}:{1:D2}", inTimeSpan.Minutes, inTimeSpan.Seconds);
            InTime.text = intimestr;
            // star is at least 1 here, so only the daily flag decides whether level stars are
            // saved.
            if (star > 0 && isDaily == false)
            {
                int levelstar = 0;
                UserDataManager.instance.LevelStarDic.TryGetValue(item.ID, out levelstar);
                // Keeps the higher of stored and new stars and adds only the gain to the total:
                // stored 1, new 3 adds 2; stored 3, new 2 adds 0 and keeps 3.
                UserDataManager.instance.LevelStarDic[item.ID] = Mathf.Max(levelstar, star);
                UserDataManager.instance.AddStarNum(star > levelstar ? star - levelstar : 0);
                // No earlier stars means this is the level's first clear, which advances the
                // current level by one.
                if (levelstar <= 0)
                {
                    UserDataManager.instance.AddCurLevel(1);
                    m_isFirstCompleteInThisLevel = true;
                }
            }

            int clearLevelNum = UserDataManager.instance.GetClearLevelNum();
            Debug.Log(clearLevelNum);
            SDKManager.instance.UserPropertyClick("user_levelc", clearLevelNum);
            EventMgr.Notify(EventID.ChangeLevelExp);
            // Daily runs hide the star, info, bottom and normal button groups and show only
            // BtnsDaily.
            Bottom.gameObject.SetActive(!isDaily);
            Stars.gameObject.SetActive(!isDaily);
            StarInfos.gameObject.SetActive(!isDaily);
            Btns.gameObject.SetActive(!isDaily);
            BtnsDaily.gameObject.SetActive(isDaily);
            if (isDaily == true)
            {
                BtnRestart.gameObject.SetActive(true);
                BtnClose.gameObject.SetActive(false);
                BtnNext.gameObject.SetActive(false);
                DateTime day = UserDataManager.instance.CurDaily_DateTime;
                Debug.Log("恭喜你完成了这一天的关卡，哪一天？这一天：" + day.ToString("yyyy-MM-dd"));
                var mydays = UserDataManager.instance.DayStageDateTimes;
                // Marks the cleared day with 1 and assigns the dictionary back through the
                // DayStageDateTimes property.
                mydays[day] = 1;
                UserDataManager.instance.DayStageDateTimes = mydays;
                HttpManager.Instance.HttpGet(HTTPTYPE.FlushPlayer);

                Reward.gameObject.SetActive(false);
            }
            else
            {
                // The listener captures this item: after both panels close, a 0.1 second timer
                // opens the stage whose ID is one past this item's ID.
                BtnNext.onClick.AddListener(() =>
                {
                    CloseSelf();
                    UIMgr.ClosePanel<UIStagePanel>();
                    AudioManager.Instance.Play("clickBtn");

                    SDKManager.instance.InterstitalVideoClick();
                    EventMgr.Notify(EventID.OnPlayerCreateBoardEnter);

                    Timer.AddTimer(0.1f, true, 1, "delayOpenNextStage", (obj) =>
                    {
                        EventMgr.Notify(EventID.OpenNextStage, item.ID + 1, true, false);
                    });
                });


                Reward.gameObject.SetActive(true);
                bool isCanGoTake = true;
                // Levels are grouped in blocks of five starting at 1: Level 7 gives block 1, so
                // the strip shows levels 6 to 10 with 7 marked Now. Reward needs at least five
                // children, each with Now, Level, Got and Gift.
                var rewardBlock = (item.Level - 1) / 5;
                var firstLevel = rewardBlock * 5 + 1;
                for (var i = 0; i < 5; i++)
                {
                    var rewardItem = Reward.GetChild(i);
                    var level = firstLevel + i;
                    rewardItem.Find("Now").gameObject.SetActive(level == item.Level);
                    rewardItem.Find("Level").GetComponent<UnityEngine.UI.Text>().text = level.ToString();
                    int starCount1 = 0;
                    // Stars for the current level were saved above, so it already counts as got;
                    // any level in the block without stars clears isCanGoTake.
                    UserDataManager.instance.LevelStarDic.TryGetValue(level, out starCount1);
                    rewardItem.Find("Got").gameObject.SetActive(starCount1 > 0);
                    if (starCount1 <= 0)
                    {
                        isCanGoTake = false;
                    }
                    rewardItem.Find("Gift").gameObject.SetActive(false);
                }

                // The hint is granted only on a first clear that leaves every level of the block
                // starred; replaying an already starred level does not set
                // m_isFirstCompleteInThisLevel.
                if (isCanGoTake && m_isFirstCompleteInThisLevel)
                {
                    UserDataManager.instance.Skill1_remind++;
                    SDKManager.instance.UserPropertyClick("item_hint", UserDataManager.instance.Skill1_remind);
                    HttpManager.Instance.HttpGet(HTTPTYPE.FlushPlayer);
                    EventMgr.Notify(EventID.On_Lighted_one_thing);
                }
            }
            HttpManager.Instance.HttpGet(HTTPTYPE.FlushPlayer);
            UIMgr.ClosePanel<UISettingPanel>();
            UIMgr.ClosePanel<UINoItemPanel>();
            // Every clear counts as played and won and extends the win streak; only three-star
            // clears add to StaticData_3StarsWon.
            UserDataManager.instance.StaticData_gamePlayed++;
            UserDataManager.instance.StaticData_gameWon++;
            UserDataManager.instance.StaticData_3StarsWon += star == 3 ? 1 : 0;
            UserDataManager.instance.StaticData_winStreak++;
            // A StaticData_bestTime of 0 means unset, so the first clear stores its time and later
            // clears keep the minimum.
            if(UserDataManager.instance.StaticData_bestTime==0)
            UserDataManager.instance.StaticData_bestTime = (int)panel.mTime;
            else
                UserDataManager.instance.StaticData_bestTime = Math.Min(UserDataManager.instance.StaticData_bestTime, (int)panel.mTime);

            SDKManager.instance.SendPointClick("complete_level", new complete_level_point { level_num = item.ID });
            SDKManager.instance.BannerClick("bottom");
        }
        /// <summary>
        /// Greys out unearned info rows: children 1 and 2 for one star, child 2 for two stars,
        /// nothing for three. Each greyed row needs at least two RawImage children.
        /// </summary>
        void SetStarInfo(int addStarNum)
        {
            if (addStarNum == 1)
            {
                StarInfos.GetChild(1).GetChild(0).GetComponent<RawImage>().color = Color.grey;
                StarInfos.GetChild(1).GetChild(1).GetComponent<RawImage>().color = Color.grey;
                StarInfos.GetChild(2).GetChild(0).GetComponent<RawImage>().color = Color.grey;
                StarInfos.GetChild(2).GetChild(1).GetComponent<RawImage>().color = Color.grey;
            }
            else if (addStarNum == 2)
            {
                StarInfos.GetChild(2).GetChild(0).GetComponent<RawImage>().color = Color.grey;
                StarInfos.GetChild(2).GetChild(1).GetComponent<RawImage>().color = Color.grey;
            }
        }
        /// <summary>
        /// Starts the star animation chain after the open tween; nothing plays for daily runs or
        /// when Star1 is hidden.
        /// </summary>
        protected override void OnTweenCallBack(object[] arg)
        {
            bool isDaily = UserDataManager.instance.IsNowInDaliy;
            if (isDaily == true || !Star1.gameObject.activeSelf)
            {
                return;
            }

            var skAni1 = Star1.transform.GetChild(0).GetComponent<SkeletonGraphic>();
            skAni1.gameObject.SetActive(true);
            skAni1.timeScale = timeScale_kaishi;
            skAni1.AnimationState.SetAnimation(0, "1X_kaishi", false);
            // When the one-shot 1X_kaishi ends, Complete1 hands over to the loop and the next
            // star.
            skAni1.AnimationState.Complete += Complete1;
        }
        void Complete1(TrackEntry trackEntry)
        {
            var skAni1 = Star1.transform.GetChild(0).GetComponent<SkeletonGraphic>();
            // Unsubscribing comes first because the looping animation set next raises Complete on
            // every loop, which would otherwise restart Star2 each time.
            skAni1.AnimationState.Complete -= Complete1;
            skAni1.timeScale = timeScale_xunhuan;
            skAni1.AnimationState.SetAnimation(0, "1X_xunhuan", true);
            // A hidden Star2 means a one-star rating, so the chain stops after Star1.
            if (!Star2.gameObject.activeSelf)
            {
                return;
            }
            var skAni2 = Star2.transform.GetChild(0).GetComponent<SkeletonGraphic>();
            skAni2.gameObject.SetActive(true);
            skAni2.timeScale = timeScale_kaishi;

            skAni2.AnimationState.SetAnimation(0, "1X_kaishi", false);
            skAni2.AnimationState.Complete += Complete2;
        }
        /// <summary>
        /// Moves Star2 into its loop and starts Star3 only for a three-star rating, unsubscribing
        /// itself for the same reason as Complete1.
        /// </summary>
        void Complete2(TrackEntry trackEntry)
        {
            var skAni2 = Star2.transform.GetChild(0).GetComponent<SkeletonGraphic>();
            skAni2.AnimationState.Complete -= Complete2;
            skAni2.timeScale = timeScale_xunhuan;
            skAni2.AnimationState.SetAnimation(0, "1X_xunhuan", true);
            if (!Star3.gameObject.activeSelf)
            {
                return;
            }
            var skAni3 = Star3.transform.GetChild(0).GetComponent<SkeletonGraphic>();
            skAni3.gameObject.SetActive(true);
            skAni3.timeScale = timeScale_kaishi;

            skAni3.AnimationState.SetAnimation(0, "1X_kaishi", false);
            skAni3.AnimationState.Complete += Complete3;
        }
        /// <summary>
        /// Last link of the chain: moves Star3 into its loop and starts nothing further.
        /// </summary>
        void Complete3(TrackEntry trackEntry)
        {
            var skAni3 = Star3.transform.GetChild(0).GetComponent<SkeletonGraphic>();
            skAni3.AnimationState.Complete -= Complete3;
            skAni3.timeScale = timeScale_xunhuan;
            skAni3.AnimationState.SetAnimation(0, "1X_xunhuan", true);
        }


        /// <summary>
        /// Both restart buttons behave the same; BtnNext is wired in OnInit because it needs the
        /// cleared item.
        /// </summary>
        protected override void RegisterUIEvent()
        {
            base.RegisterUIEvent();
            BtnRestart.onClick.AddListener(() =>
            {
                AudioManager.Instance.Play("clickBtn");
                SDKManager.instance.InterstitalVideoClick();
                CloseSelf();
                EventMgr.Notify(EventID.NewGamePlayerReStart);
            });
            BtnRestart_daily.onClick.AddListener(() =>
            {
                AudioManager.Instance.Play("clickBtn");
                SDKManager.instance.InterstitalVideoClick();
                CloseSelf();
                EventMgr.Notify(EventID.NewGamePlayerReStart);
            });

            BtnClose.onClick.AddListener(() =>
            {
                AudioManager.Instance.Play("clickBtn");

                SDKManager.instance.InterstitalVideoClick();
                CloseSelf();
                UIMgr.ClosePanel<UIStagePanel>();
                // The normal close returns to UILevelPanel, while the daily close below reopens a
                // stage instead.
                UIMgr.OpenPanel<UILevelPanel>(UILevel.Common, null, null, "UIPrefab/UILevelPanel", false);
                EventMgr.Notify(EventID.OnPlayerCreateBoardEnter);
            });
            BtnClose_daily.onClick.AddListener(() =>
            {
                AudioManager.Instance.Play("clickBtn");

                SDKManager.instance.InterstitalVideoClick();
                CloseSelf();

                UIMgr.ClosePanel<UIStagePanel>();
                EventMgr.Notify(EventID.OnPlayerCreateBoardEnter);

                // After a 0.1 second delay, reopens the stage at UserDataManager's current level
                // rather than one derived from the cleared item.
                Timer.AddTimer(0.1f, true, 1, "delayOpenNextStage", (obj) =>
                {
                    EventMgr.Notify(EventID.OpenNextStage, UserDataManager.instance.GetCurLevel(), false, false);
                });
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

        /// <summary>
        /// The getter creates empty data on demand; the setter also writes the base mUIData so both
        /// refer to the same object.
        /// </summary>
        public UINewGameClearPanelData mData
        {
            get
            {
                return mPrivateData ?? (mPrivateData = new UINewGameClearPanelData());
            }
            set
            {
                mUIData = value;
                mPrivateData = value;
            }
        }

        protected override void ClearUIComponents()
        {
            Bg = null;
            Stars = null;
            Star2 = null;
            Star1 = null;
            Star3 = null;
            Btns = null;
            BtnClose = null;
            BtnNext = null;
            BtnRestart = null;
            StarInfos = null;
            InTime = null;
            CurTime = null;
            BestTime = null;
            NewTimeIcon = null;
            BtnsDaily = null;
            BtnClose_daily = null;
            BtnRestart_daily = null;
            Bottom = null;
            LabLevel = null;
            Reward = null;
            // Nulling goes through the setter, clearing mUIData too; a later read of mData gets a
            // fresh empty instance.
            mData = null;
        }
    }
}
