// Stand-in for UnityEngine.UI (uGUI): VerticalLayoutGroup, LayoutRebuilder and GraphicRaycaster (plain: no layout pass, no UI raycasts).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// This stub leaves the layout untouched, whereas uGUI recalculates every layout under
    /// layoutRoot at once.
    /// </summary>
    public static class LayoutRebuilder { public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { } }
    public class VerticalLayoutGroup : UIBehaviour { }
    public class GraphicRaycaster : BaseRaycaster { }
}
