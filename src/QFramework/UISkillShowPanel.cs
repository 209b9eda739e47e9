/*
 * Shows a transient skill banner. OnInit sets the label, optionally reveals a Removing or
 * Shuffling child image by type and slides the image to (0, 185). The completion callback then
 * slides it off to the right and closes the panel, and OnClose stops the animation on the image.
 */
using QFramework;
using UnityEngine;
using UnityEngine.UI;

namespace QFramework
{
	public class UISkillShowPanelData : UIPanelData
	{
        /// <summary>
        /// Type 2 and 3 pick an extra child image; any other value shows only the label and the
        /// base image.
        /// </summary>
        public string ShowString = string.Empty;
        public int type = 0;
	}

	public class UISkillShowPanel : UIPanel
	{
		public const string  NAME = "UISkillShowPanel";

		[SerializeField]	public RawImage Show       ;
		[SerializeField]	public Text ShowLabel  ;

		private UISkillShowPanelData mPrivateData = null;

		protected override void ProcessMsg(int eventId, QMsg msg)
        {
        }

        protected override void OnInit(IUIData uiData)
        {
            mData = uiData as UISkillShowPanelData ?? new UISkillShowPanelData();

            ShowLabel.text = mData.ShowString;
            switch (mData.type)
            {
                case 2:
                    // Requires a child with exactly this name under Show, since Transform.Find
                    // returns null otherwise.
                    Show.transform.Find("Removing").gameObject.SetActive(true);
                    break;
                case 3:
                    Show.transform.Find("Shuffling").gameObject.SetActive(true);
                    break;
                default:
                    break;
            }

            // OutQuart eases the image into place over 0.5, then ShowCallBack starts the exit.
            AnimSystem.UguiMove(Show.gameObject, null, new Vector3(0f, 185), 0.5f,
                0f, InterpType.OutQuart, false, RepeatType.Once, -1, ShowCallBack);
        }

        /// <summary>
        /// Slides out to x 800, then closes the panel.
        /// </summary>
        private void ShowCallBack(params object[] arg)
        {
            // InQuart speeds up toward the exit point before the close lambda runs.
            AnimSystem.UguiMove(Show.gameObject, null, new Vector3(800f, 185f), 0.5f,
                0f, InterpType.InQuart, false, RepeatType.Once, -1, _ => CloseSelf());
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
            AnimSystem.StopAnim(Show.gameObject);
        }

		public UISkillShowPanelData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UISkillShowPanelData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}

		protected override void ClearUIComponents()
		{
			Show = null;
			ShowLabel = null;
			mData = null;
		}

	}
}
