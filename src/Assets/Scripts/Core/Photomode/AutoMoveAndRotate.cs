using UnityEngine;

/// <summary>Photo mode's camera drift: moves and turns its object steadily, at speeds per second set from the photo mode menu.</summary>
public class AutoMoveAndRotate : MonoBehaviour
{
    public float panXSpeed, panYSpeed, panZSpeed;
    public float rotateXSpeed, rotateYSpeed, rotateZSpeed;
    public bool ignoreTimescale = true;

    private void Update()
    {
        float dt = ignoreTimescale ? Time.unscaledDeltaTime : Time.deltaTime;
        transform.Translate(new Vector3(panXSpeed, panYSpeed, panZSpeed) * dt, Space.Self);
        transform.Rotate(new Vector3(rotateXSpeed, rotateYSpeed, rotateZSpeed) * dt, Space.Self);
    }
}
