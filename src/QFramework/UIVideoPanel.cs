/*
 * Plays an intro video overlay: the video image fades in, and after a delay a close button and a
 * pulsing "tap" label appear. Two named timers schedule the label. Closing through the button
 * stops the label animation and sends UpdateVideoData.
 */
using DG.Tweening;
using DG.Tweening.Plugins;
using QFramework;
using UnityEngine;
using UnityEngine.UI;

namespace QFramework
{
	public class UIVideoPanelData : UIPanelData
	{
			
	}

	public class UIVideoPanel : UIPanel
	{
		public const string NAME = "UIVideoPanel";
		
		[SerializeField] public RawImage Video;
		[SerializeField] public Button BtnClose;
		[SerializeField] public Text LabelTap;
		private UIVideoPanelData mPrivateData = null;
		
		protected override void ProcessMsg(int eventId, QMsg msg)
		{
		}

		protected override void OnInit(IUIData uiData)
		{
			// A missing or wrongly typed uiData falls back to an empty data object.
			mData = uiData as UIVideoPanelData ?? new UIVideoPanelData();
			BtnClose.onClick.AddListener((() =>
			{
				AnimSystem.StopAnim(LabelTap.gameObject);
				// Sends UpdateVideoData before closing.
				EventMgr.Notify(EventMgr.Event.UpdateVideoData);
				CloseSelf();
			}));
			
			AnimSystem.UguiAlpha(Video.gameObject, 0, 1,0.5f,0.5f);
			
			// The close button starts hidden, so the panel can't be dismissed until the
			// "showLabelTap" timer fires.
			BtnClose.gameObject.SetActive(false);
			LabelTap.gameObject.SetActive(false);
			Timer.AddTimer(4f,false,1,"showLabelTap",(_ =>
			{
				BtnClose.gameObject.SetActive(true);
				LabelTap.gameObject.SetActive(true);
				// Each pulse fades the label in over one second and then out over one second.
				AnimSystem.UguiAlpha(LabelTap.gameObject, 0, 1, 1f, 0f,
					InterpType.Default, false, false, RepeatType.Once, -1,
					_1 =>
					{
						AnimSystem.UguiAlpha(LabelTap.gameObject, 1f, 0, 1f, 0f,
							InterpType.Default, false, false, RepeatType.Once, -1,
							_2 =>
							{
							});
					});
				// After the first pulse, the "chongfu" timer repeats the same fade-in, fade-out
				// pulse.
				Timer.AddTimer(2f,false,100, "chongfu",__=>
				{
					AnimSystem.UguiAlpha(LabelTap.gameObject, 0, 1, 1f, 0f,
						InterpType.Default, false, false, RepeatType.Once, -1,
						_1 =>
						{
							AnimSystem.UguiAlpha(LabelTap.gameObject, 1f, 0, 1f, 0f,
								InterpType.Default, false, false, RepeatType.Once, -1,
								_2 =>
								{
								});
						});
				});
			}));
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
			// The delayed show and the repeating timer are named so that they can be destroyed
			// here. If they kept running, they would touch a label that no longer exists.
			AnimSystem.StopAnim(LabelTap.gameObject);
			Timer.DestroyTimer("showLabelTap");
			Timer.DestroyTimer("chongfu");
		}

		public UIVideoPanelData mData
		{
			// Creates a default data object on first read if none was set.
			get => mPrivateData ?? (mPrivateData = new UIVideoPanelData());
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}

		protected override void ClearUIComponents()
		{
			Video = null;
			BtnClose = null;
			LabelTap = null;
			mData = null;
		}
	}
}
