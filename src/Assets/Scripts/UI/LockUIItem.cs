/*
 * Pins a RectTransform's position and size to their Awake values. LateUpdate undoes any change
 * each frame, and OnDestroy restores them once more.
 */
using UnityEngine;
using Cinemachine;

public class LockUIItem : MonoBehaviour
{
    Vector3 position;
    Vector2 scale;
    public RectTransform rectTransform;

    void Awake()
    {
        position = rectTransform.position;
        scale = rectTransform.sizeDelta;
    }

    void OnDestroy()
    {
        rectTransform.position = position;
        rectTransform.sizeDelta = scale;
    }

    private void LateUpdate()
    {
        if (position != rectTransform.position)
        {
            rectTransform.position = position;
        }
        if (scale != rectTransform.sizeDelta)
        {
            rectTransform.sizeDelta = scale;
        }
    }
}
