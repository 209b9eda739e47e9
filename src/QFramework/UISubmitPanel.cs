/*
 * Shows a five-star rating dialog. OnInit turns every highlight off through InitPanel. Tapping
 * star N clears all highlights, then lights stars 1 through N. Submit and close both just play the
 * click sound and close the panel, so the chosen rating exists only as which StarLight children
 * are active.
 */
using QFramework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace QFramework
{
	public class UISubmitPanelData : UIPanelData
	{
			
	}
	// Generate Id:33786c7c-5a2b-4af2-84ef-05a05cd34830
	public class UISubmitPanel : UIPanel
	{
		public const string NAME = "UISubmitPanel";
		
		[SerializeField] public Button BtnSubmit;
		[SerializeField] public Button Star1;
		[SerializeField] public Button Star2;
		[SerializeField] public Button Star3;
		[SerializeField] public Button Star4;
		[SerializeField] public Button Star5;
		[SerializeField] public Button BtnClose;
		private UISubmitPanelData mPrivateData = null;
		
		protected override void ProcessMsg(int eventId, QMsg msg)
		{
		}

		protected override void OnInit(IUIData uiData)
		{
			// A missing or wrongly typed uiData falls back to an empty data object.
			mData = uiData as UISubmitPanelData ?? new UISubmitPanelData();
			// Clears every highlight so the dialog opens with no rating chosen.
			InitPanel();
		}

		protected override void OnOpen(IUIData uiData)
		{
			
		}

		protected override void RegisterUIEvent()
		{
			// The base call runs before the button listeners are added.
			base.RegisterUIEvent();
			BtnClose.onClick.AddListener((() =>
			{
				AudioManager.Instance.Play("clickBtn");
				CloseSelf();
			}));
			BtnSubmit.onClick.AddListener((() =>
			{
				AudioManager.Instance.Play("clickBtn");
				CloseSelf();
			}));
			// Each star handler resets all five highlights first, so choosing a lower star after a
			// higher one turns off the extra lights. For example, tapping star 4 and then star 2
			// leaves only stars 1 and 2 lit.
			Star1.onClick.AddListener((() =>
			{
				AudioManager.Instance.Play("clickBtn");
				InitPanel();
				Star1.transform.Find("StarLight").gameObject.SetActive(true);
			}));
			Star2.onClick.AddListener((() =>
			{
				AudioManager.Instance.Play("clickBtn");
				InitPanel();
				Star1.transform.Find("StarLight").gameObject.SetActive(true);
				Star2.transform.Find("StarLight").gameObject.SetActive(true);
			}));
			Star3.onClick.AddListener((() =>
			{
				AudioManager.Instance.Play("clickBtn");
				InitPanel();
				Star1.transform.Find("StarLight").gameObject.SetActive(true);
				Star2.transform.Find("StarLight").gameObject.SetActive(true);
				Star3.transform.Find("StarLight").gameObject.SetActive(true);
			}));
			Star4.onClick.AddListener((() =>
			{
				AudioManager.Instance.Play("clickBtn");
				InitPanel();
				Star1.transform.Find("StarLight").gameObject.SetActive(true);
				Star2.transform.Find("StarLight").gameObject.SetActive(true);
				Star3.transform.Find("StarLight").gameObject.SetActive(true);
				Star4.transform.Find("StarLight").gameObject.SetActive(true);
			}));
			Star5.onClick.AddListener((() =>
			{
				AudioManager.Instance.Play("clickBtn");
				InitPanel();
				Star1.transform.Find("StarLight").gameObject.SetActive(true);
				Star2.transform.Find("StarLight").gameObject.SetActive(true);
				Star3.transform.Find("StarLight").gameObject.SetActive(true);
				Star4.transform.Find("StarLight").gameObject.SetActive(true);
				Star5.transform.Find("StarLight").gameObject.SetActive(true);
			}));
		}

		private void InitPanel()
		{
			// Each star button needs a child named "StarLight".
			Star1.transform.Find("StarLight").gameObject.SetActive(false);
			Star2.transform.Find("StarLight").gameObject.SetActive(false);
			Star3.transform.Find("StarLight").gameObject.SetActive(false);
			Star4.transform.Find("StarLight").gameObject.SetActive(false);
			Star5.transform.Find("StarLight").gameObject.SetActive(false);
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

		public UISubmitPanelData mData
		{
			// Creates a default data object on first read if none was set.
			get => mPrivateData ?? (mPrivateData = new UISubmitPanelData());
			set
			{
				// Keeps the base mUIData and this panel's data pointing at the same object.
				mUIData = value;
				mPrivateData = value;
			}
		}

		protected override void ClearUIComponents()
		{
			BtnSubmit = null;
			Star1 = null;
			Star2 = null;
			Star3 = null;
			Star4 = null;
			Star5 = null;
			BtnClose = null;
			// The next read of mData creates a new default object.
			mData = null;
		}
	}
}
