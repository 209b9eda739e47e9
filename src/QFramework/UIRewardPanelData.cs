/*
 * Panel data with two integer fields, GoodId and Num.
 */
using UnityEngine;
using QFramework;
using UnityEngine.UI;
using UnityEngine.Events;

namespace QFramework
{
	public class UIRewardPanelData : UIPanelData
	{
        public int GoodId;
        public int Num;
    }
}
