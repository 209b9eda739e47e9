/*
 * Tutorial overlay. It picks a circle or rectangle mask with its guide controller and aims the
 * controller at mData.Target. It moves the button display and spine onto the target and selects an
 * icon by goodId. It passes on the shrink time and shows translated text when textId is non-zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QFramework
{
	/// <summary>
	/// A null Target skips all positioning. goodId outside 1 to 3 keeps Icon's current texture.
	/// textId 0 hides the text box.
	/// </summary>
	public class UIGuidePanelData : UIPanelData
	{
		public GUIDETYPE type;
		public Image Target;
		public int goodId = 0;
		public int textId = 0;
		public float ShrinkTime = 0.5f;
    }

	public class UIGuidePanel : UIPanel
	{
		public const string NAME = "UIGuidePanel";

		[SerializeField] public Image RectMask;
		[SerializeField] public Image CircleMask;
		[SerializeField] public RawImage Hepler;
		[SerializeField] public Image Anim;
		[SerializeField] public Text Text;
		[SerializeField] public RectTransform BtnDisplay;
		[SerializeField] public RawImage Icon;
		[SerializeField] public Text Num3;
		[SerializeField] public RawImage Icon1;
		[SerializeField] public RawImage Icon2;
		[SerializeField] public RawImage Icon3;
		[SerializeField] public RectTransform Spine;
		private UIGuidePanelData mPrivateData = null;

		public UIGuidePanelData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UIGuidePanelData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}

		protected override void OnInit(IUIData uiData)
		{
			mData = uiData as UIGuidePanelData ?? new UIGuidePanelData();
			GameObject goMask = null;
			GuideCtrl ctrl = null;
			// type must be Cicle or Rect. Only these cases set goMask and ctrl, and both are used
			// unconditionally below.
			switch (mData.type)
			{
				case GUIDETYPE.Cicle:
				{
					goMask = CircleMask.gameObject;
					ctrl = goMask.GetComponent<CircleGuideCtrl>();
					break;
				}
				case GUIDETYPE.Rect:
				{
					goMask = RectMask.gameObject;
					ctrl = goMask.GetComponent<RectGuideCtrl>();
					break;
				}
			}
			if (mData.Target != null)
			{
				ctrl.Target = mData.Target;
				// Adding a zero vector leaves the position as the target's own world position.
				BtnDisplay.transform.position = mData.Target.transform.position + new Vector3(0, 0, 0);
				Spine.position = mData.Target.transform.position + new Vector3(0, 0, 0);
				// Copies the texture from the matching template icon: goodId 2 shows Icon2's
				// texture.
				switch (mData.goodId)
				{
					case 1:
						Icon.texture = Icon1.texture;
						break;
					case 2:
						Icon.texture = Icon2.texture;
						break;
					case 3:
						Icon.texture = Icon3.texture;
						break;
				}
				// Resizes Icon to the chosen texture's pixel size.
				Icon.SetNativeSize();
			}
			ctrl.ShrinkTime = mData.ShrinkTime;
			goMask.SetActive(true);
			if (mData.textId == 0)
			{
				// Hides the text's parent so its whole container disappears.
				Text.transform.parent.gameObject.SetActive(false);
			}
			else
			{
				Text.transform.parent.gameObject.SetActive(true);
				// The id must exist in the translation dictionary, or the lookup throws; the
				// English text is shown.
				Text.text = ConfigManager.TranslateConfig.dic[mData.textId].en;
			}
		}
		protected override void RegisterUIEvent()
		{
			base.RegisterUIEvent();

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
			RectMask = null;
			CircleMask = null;
			Hepler = null;
			Anim = null;
			Text = null;
			BtnDisplay = null;
			Icon = null;
			Num3 = null;
			Icon1 = null;
			Icon2 = null;
			Icon3 = null;
			Spine = null;
			mData = null;
		}
	}
}
