/*
 * Points an on-screen arrow toward the central hub and shows its ground distance in metres
 * whenever the main camera is more than 700 units away horizontally; otherwise the container is
 * hidden. The hub position is read once in Start. Update recomputes the distance, label and arrow
 * rotation every frame from Camera.main.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

public class Indicator : MonoBehaviour
{
    public GameObject indicatorContainer;
    public Vector3 origin;
    public Vector3 target;
    public Vector3 direction;
    public float angle;
    public float distance;
    public RectTransform distanceTextFollowObj;
    public RectTransform indicatorImage;
    public Text distanceText;

    void Start()
    {
        target = SceneReferenceController.SR.buildingManager.centralHubModule.transform.position;
    }

    void Update()
    {
        origin = Camera.main.transform.position;

        // Heights are dropped and the result is truncated to a whole number, so 812.9 becomes 812.
        distance = (int)Vector3.Distance(new Vector3(origin.x, 0, origin.z), new Vector3(target.x, 0, target.z));
        
        if (distance > 700)
        {
            // SetActive is called only when the state actually changes, not every frame.
            if (!indicatorContainer.gameObject.activeSelf)
            {
                indicatorContainer.gameObject.SetActive(true);
            }

            distanceText.text = distance.ToString() + "m";
            distanceText.rectTransform.position = distanceTextFollowObj.position;
            direction = GetDirection(origin, target);
            // Signed angle around world up from the hub direction to the flattened camera forward.
            // It is 0 when the hub is straight ahead, and the arrow image is rolled by that angle.
            angle = Vector3.SignedAngle(direction, new Vector3(Camera.main.transform.forward.x, 0, Camera.main.transform.forward.z), Vector3.up);
            Quaternion rotation = Quaternion.Euler(0, 0, angle);
            indicatorImage.rotation = rotation;
        }
        else
        {
            if (indicatorContainer.gameObject.activeSelf)
            {
                indicatorContainer.gameObject.SetActive(false);
            }
        }
    }

    public Vector3 GetDirection(Vector3 origin, Vector3 target)
    {
        Vector3 originFlat = new Vector3(origin.x, 0, origin.z);
        Vector3 targetFlat = new Vector3(target.x, 0, target.z);
        Vector3 direction = (targetFlat - originFlat).normalized;
        return direction;
    }

    public void ReturnToHub()
    {
        SceneReferenceController.SR.cameraController.ReturnToHub();
    }
}
