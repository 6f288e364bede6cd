/*
 * Keeps MenuController.PointerOnScrollView in step with the mouse being over the scroll view. On
 * exit the flag is cleared only when the mouse is really outside the rect, and disabling always
 * clears it.
 */
using UnityEngine;

public class ScrollViewEventTrigger : MonoBehaviour
{
    public MenuController MenuController;
    public RectTransform scrollViewRectTransform;

    public void PointerEnter()
    {
        MenuController.PointerOnScrollView = true;
    }

    public void PointerExit()
    {
        if (!RectTransformUtility.RectangleContainsScreenPoint(scrollViewRectTransform, Input.mousePosition))
        {
            MenuController.PointerOnScrollView = false;
        }
    }

    void OnDisable()
    {
        MenuController.PointerOnScrollView = false;
    }
}
