// Empty holders for namespaces the game only imports (DOTween, UniRx, Unity UI Extensions).
namespace DG.Tweening { internal static class NamespaceHolder { } }
namespace DG.Tweening.Plugins { internal static class NamespaceHolder { } }
namespace UniRx { internal static class NamespaceHolder { } }
namespace UnityEngine.UI.Extensions { internal static class NamespaceHolder { } }
