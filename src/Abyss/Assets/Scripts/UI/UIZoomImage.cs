using System;
using UnityEngine;

/// <summary>
/// The exploration map image, which zooms about a point: its scale is the zoom and it is moved so the focused map point
/// sits at the centre of its frame. Listeners of OnScaleUpdated resize the icons drawn on it.
/// </summary>
public class UIZoomImage : MonoBehaviour
{
    public event Action OnScaleUpdated;

    public float minimumScale = 1f;
    public float maximumScale = 10f;

    public float CurrentScale => transform.localScale.x;

    /// <param name="mapPosition">A point of the map, in the map's own units from its centre.</param>
    public void FocusOnImagePosition(float scale, Vector3 mapPosition)
    {
        scale = Mathf.Clamp(scale, minimumScale, maximumScale);
        transform.localScale = new Vector3(scale, scale, 1f);
        transform.localPosition = new Vector3(-mapPosition.x * scale, -mapPosition.y * scale, transform.localPosition.z);
        OnScaleUpdated?.Invoke();
    }

    public void ResetScale()
    {
        transform.localScale = new Vector3(minimumScale, minimumScale, 1f);
        transform.localPosition = new Vector3(0f, 0f, transform.localPosition.z);
        OnScaleUpdated?.Invoke();
    }

    /// <summary>Keeps the map's children (icons) at their own size whatever the zoom.</summary>
    public void SetChildScale()
    {
        float inverse = 1f / Mathf.Max(0.0001f, CurrentScale);
        for (int i = 0; i < transform.childCount; i++)
            transform.GetChild(i).localScale = new Vector3(inverse, inverse, 1f);
    }
}
