/*
 * Reward popup whose icon is chosen by the month of mData.dt from a serialized texture array. The
 * OK button, the close button, or Escape in the Windows editor all close it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QFramework
{
	public class UIGetBackdropRewardPanelData : UIPanelData
	{
		/// <summary>
		/// Only its Month is read.
		/// </summary>
		public DateTime dt;
	}

	public class UIGetBackdropRewardPanel : UIPanel
	{
		[SerializeField]private Texture[] textures;
		public const string NAME = "UIGetBackdropRewardPanel";
		[SerializeField]public Button BtnClose;
		[SerializeField]public Button BtnOk;
		[SerializeField]public RawImage Icon;

		private UIGetBackdropRewardPanelData mPrivateData = null;

		public UIGetBackdropRewardPanelData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UIGetBackdropRewardPanelData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}

		protected override void OnInit(IUIData uiData)
		{
			mData = uiData as UIGetBackdropRewardPanelData ?? new UIGetBackdropRewardPanelData();
			// Month runs 1 to 12 and is used directly as the index, so textures needs at least 13
			// entries. For March, textures[3] is shown; index 0 is never used.
			var cur = mData.dt.Month;
			Icon.texture = textures[cur];
		}
		protected override void OnOpen(IUIData uiData)
		{
		}
		protected override void RegisterUIEvent()
		{
			base.RegisterUIEvent();
			BtnOk.onClick.AddListener(()=> {
				CloseSelf();
			});
			BtnClose.onClick.AddListener(()=> {
				CloseSelf();
			});
		}
		private void Update()
		{
			// Escape closes the panel only when running in the Windows editor.
			if(Application.platform == RuntimePlatform.WindowsEditor && Input.GetKeyDown(KeyCode.Escape))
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
			BtnClose = null;
			BtnOk = null;
			Icon = null;
			mData = null;
		}
	}
}
