// Stand-in for the QFramework UI kit (UIPanel, UIMgr, DoTransition, Log, ...): only what the game calls.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace QFramework
{
    public interface IUIData { }

    public class UIPanelData : IUIData { }

    public class QMsg { }

    /// <summary>
    /// Only Common exists here, while QFramework's UILevel has more levels.
    /// </summary>
    public enum UILevel { Common }

    public static class Log
    {
        public static void I(string format, params object[] args) => Debug.Log(string.Format(format, args));
    }

    public static class ToggleExtension
    {
        public static void RegOnValueChangedEvent(this Toggle toggle, UnityAction<bool> onValueChanged) => toggle.onValueChanged.AddListener(onValueChanged);
    }

    public interface IUITransition { }

    public class FadeInOut : IUITransition { }

    public static class UITransitionExtension
    {
        /// <summary>Closes the panel and opens T with the given data (nothing is drawn, so no fade).</summary>
        public static void DoTransition<T>(this UIPanel panel, IUITransition transition, UILevel level = UILevel.Common, IUIData uiData = null,
            string assetBundleName = null, string prefabName = null) where T : UIPanel
        {
            panel.CloseSelf();
            UIMgr.OpenPanel<T>(level, uiData, assetBundleName, prefabName);
        }
    }

    public class UIPanel : MonoBehaviour
    {
        protected IUIData mUIData;

        protected virtual void InitUI(IUIData uiData = null) { }
        protected virtual void RegisterUIEvent() { }
        protected virtual void OnInit(IUIData uiData) { }
        protected virtual void OnOpen(IUIData uiData) { }
        protected virtual void OnShow() { }
        protected virtual void OnHide() { }
        protected virtual void OnClose() { }
        protected virtual void OnTweenCallBack(object[] arg) { }
        protected virtual void ProcessMsg(int eventId, QMsg msg) { }
        protected virtual void ClearUIComponents() { }

        internal void Init(IUIData uiData)
        {
            InitUI(uiData);
            RegisterUIEvent();
            OnInit(uiData);
        }

        internal void Open(IUIData uiData, bool isNew)
        {
            OnOpen(uiData);
            OnShow();
            if (isNew) OnTweenCallBack(new object[0]);
        }

        /// <summary>OnClose and unlisting at once; the object goes at the end of the frame (then ClearUIComponents).</summary>
        public void CloseSelf()
        {
            if (!UIMgr.Root.Panels.Remove(this)) return;
            OnClose();
            Destroy(gameObject);
        }

        void OnDestroy() => ClearUIComponents();
    }

    /// <summary>The UI root object; it holds the open panels, so a world reset clears them.</summary>
    internal sealed class UIRoot : MonoBehaviour
    {
        internal readonly List<UIPanel> Panels = new List<UIPanel>();
    }

    public static class UIMgr
    {
        static UIRoot sRoot;

        internal static UIRoot Root => sRoot != null ? sRoot : (sRoot = new GameObject("UIRoot").AddComponent<UIRoot>());

        /// <summary>For the host: the open panels in opening order.</summary>
        public static IEnumerable<UIPanel> OpenPanels => Root.Panels.Where(p => p != null).ToArray();

        public static T OpenPanel<T>(IUIData uiData = null, string assetBundleName = null, string prefabName = null, bool needAddToFirstList = false) where T : UIPanel
        {
            var panel = GetPanel<T>();
            bool isNew = panel == null;
            if (isNew)
            {
                // An empty object stands for the panel here, unlike QFramework, which instantiates
                // the panel's prefab.
                var go = new GameObject(typeof(T).Name);
                go.transform.SetParent(Root.transform, false);
                panel = go.AddComponent<T>();
                // A layout that the game reads ships as the prefab's resource: its named parts' screen positions.
                var layout = prefabName == null ? null : Resources.Load<TextAsset>(prefabName);
                if (layout != null)
                    foreach (var part in JsonConvert.DeserializeObject<Dictionary<string, Vector3>>(layout.text))
                        go.transform.Find(part.Key).position = part.Value;
                Root.Panels.Add(panel);
                panel.Init(uiData);
            }
            panel.Open(uiData, isNew);
            return panel;
        }

        /// <summary>
        /// level is dropped here and every panel shares one parent, unlike QFramework, which places
        /// each panel under its level's layer.
        /// </summary>
        public static T OpenPanel<T>(UILevel level, IUIData uiData = null, string assetBundleName = null, string prefabName = null, bool needAddToFirstList = false) where T : UIPanel
            => OpenPanel<T>(uiData, assetBundleName, prefabName, needAddToFirstList);

        public static T GetPanel<T>() where T : UIPanel => Root.Panels.FirstOrDefault(p => p is T && p != null) as T;

        public static void ClosePanel<T>() where T : UIPanel => GetPanel<T>()?.CloseSelf();
    }
}
