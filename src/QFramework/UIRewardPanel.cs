/*
 * Shows a reward of one of three skill items. OnInit picks the icon and count from the panel data,
 * adds the count to the matching skill counter in UserDataManager, asks for a player refresh,
 * tells the skill bar to reload and starts spinning the ray image. The grant happens once per
 * init, so both buttons and the Android back key only dismiss the panel, and OnClose stops the
 * spin.
 */
using QFramework;
using UnityEngine;
using UnityEngine.UI;

namespace QFramework
{
	public class UIRewardPanel : UIPanel
	{
		public const string NAME = "UIRewardPanel";

		[SerializeField]	public Text Name;
		[SerializeField]	public RawImage Icon;
		[SerializeField]	public RawImage Ray;
		[SerializeField]	public Text Num;
		[SerializeField]	public Button BtnGet;
		[SerializeField]	public Button BtnClose;
									  
		/// <summary>
		/// Texture sources only: GetIconTexture copies the texture of one of these onto Icon for
		/// ids 1 to 3.
		/// </summary>
		[SerializeField]	public RawImage Icon1;
		[SerializeField]	public RawImage Icon2;
		[SerializeField]	public RawImage Icon3;

		private UIRewardPanelData mPrivateData = null;

		protected override void ProcessMsg(int eventId, QMsg msg)
		{
		}

		protected override void OnInit(IUIData uiData)
		{
			mData = uiData as UIRewardPanelData ?? new UIRewardPanelData();
			Icon.texture = GetIconTexture(mData.GoodId);
			Icon.SetNativeSize();
			Num.text = mData.Num.ToString();
			// GoodId 1, 2 and 3 add Num to the remind, crash and reset counters; any other id adds
			// nothing but still triggers the refresh and reload below.
			switch (mData.GoodId)
			{
				case 1:
					UserDataManager.instance.Skill1_remind += mData.Num;
					SDKManager.instance.UserPropertyClick("item_hint", UserDataManager.instance.Skill1_remind);
					break;
					
				case 2:
					UserDataManager.instance.Skill2_crash += mData.Num;
					break;
					
				case 3:
					UserDataManager.instance.Skill3_reset += mData.Num;
					break;
			}
			HttpManager.Instance.HttpGet(HTTPTYPE.FlushPlayer);

			EventMgr.Notify((int)CommenEvent.Reload_SkillBar);

			// This is 100 full turns over 3000 duration units, which is 30 units per turn.
			AnimSystem.Rotate(Ray.gameObject, Vector3.zero, new Vector3(0f, 0f, 360 * 100f), 30 * 100, loopCount: -1);
		}

		protected override void RegisterUIEvent()
		{
			base.RegisterUIEvent();
			BtnClose.onClick.AddListener(() =>
			{
				AudioManager.Instance.Play("clickBtn");
				CloseSelf();
			});
			BtnGet.onClick.AddListener(() =>
			{
				AudioManager.Instance.Play("clickBtn");
				CloseSelf();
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
			AnimSystem.StopAnim(Ray.gameObject);
		}

		Texture GetIconTexture(int id)
		{
			switch (id)
			{
				case 1:
					return Icon1.texture;
				case 2:
					return Icon2.texture;
				case 3:
					return Icon3.texture;
			}

			return null;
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

		/// <summary>
		/// The getter builds a default data object when none is set, so it never returns null; the
		/// setter keeps the base mUIData in step.
		/// </summary>
		public UIRewardPanelData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UIRewardPanelData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}

		protected override void ClearUIComponents()
		{
			Name = null;
			Icon = null;
			Ray = null;
			Num = null;
			BtnGet = null;
			BtnClose = null;
			Icon1 = null;
			Icon2 = null;
			Icon3 = null;
			mData = null;
		}
	}
}
