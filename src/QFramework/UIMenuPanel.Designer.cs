using UnityEngine;
using UnityEngine.UI;

namespace QFramework
{
	public class UIMenuPanelData : UIPanelData
	{
	}

	public partial class UIMenuPanel
	{
		[SerializeField]public Button BtnSubmenu;
		[SerializeField]public Button BtnPlay;
		[SerializeField]public Button BtnRank;
		[SerializeField]public Text Cast;
		[SerializeField]public Text Diamond;
		[SerializeField]public RawImage Bg;
		[SerializeField]public Image Video;
		[SerializeField]public RawImage LogoBg;
		[SerializeField]public Image Logo;
		[SerializeField]public RectTransform LevelGrid;
		[SerializeField]public Button BtnReturn;
		[SerializeField]public Text StarNum;
		[SerializeField]public Text Name;
		[SerializeField]public RectTransform LayoutGrid;
		[SerializeField]public Button BtnAdd;
		[SerializeField]public Text TimeLeft;
		[SerializeField]public RawImage Icon;
		[SerializeField]public RectTransform LayoutGrid1;
		[SerializeField]public Text HeartLeft;
		[SerializeField]public Button BtnAdd1;
		[SerializeField]public Button BtnSetting;
		[SerializeField]public Button BtnNosee;
	}
}
