/*
 * Splash logo panel. It spins the loading image in an endless loop from OnInit until OnClose stops
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QFramework
{
	public class UILogoPanelData : UIPanelData
	{
	}

	public class UILogoPanel : UIPanel
	{
		public const string NAME = "UILogoPanel";

		[SerializeField]public RawImage Logo; 
		[SerializeField]public RawImage Loading;
		[SerializeField]public RawImage Loading2;
		private UILogoPanelData mPrivateData = null;

		public UILogoPanelData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UILogoPanelData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}

		protected override void OnInit(IUIData uiData)
		{
			mData = uiData as UILogoPanelData ?? new UILogoPanelData();
			// Turns -360 degrees on Z every 1.5 s and repeats.
			AnimSystem.Rotate(Loading.gameObject, null, new Vector3(0,0,-360), 1.5f, repeatType: RepeatType.Loop);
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
			// The loop never ends on its own, so it must be stopped here.
			AnimSystem.StopAnim(Loading.gameObject);
		}

		protected override void ClearUIComponents()
		{
			Logo = null;
			Loading = null;
			Loading2 = null;
			mData = null;
		}
	}
}
