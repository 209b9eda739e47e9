using QFramework;

namespace QFramework
{
	/// <summary>
	/// Data passed when opening the title panel: menu buttons, or the loading bar when false.
	/// </summary>
	public class UIGameBeginPanelData : UIPanelData
	{
		public bool isShowBtns;
	}
}
