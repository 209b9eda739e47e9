/*
 * Holds the StageItem a caller hands to a panel when opening it.
 */
using QFramework;

namespace QFramework
{
	public class UIStagePanelData : UIPanelData
	{
		public StageItem StageItem  ;
	}
}
