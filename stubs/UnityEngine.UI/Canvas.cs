// Stand-in for UnityEngine (UIModule): Canvas and RectTransformUtility (plain: values held, no layout or raycasts).
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera;
        public RenderMode renderMode;
        public static void ForceUpdateCanvases() { }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        { localPoint = rect != null ? (Vector2)rect.InverseTransformPoint(screenPoint) : Vector2.zero; return rect != null; }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => false;
    }
}
