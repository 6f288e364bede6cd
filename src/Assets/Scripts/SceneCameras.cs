/*
 * In Awake, fills allCameraComps with the Camera found on each allCameras entry, index for index,
 * so the two arrays stay parallel.
 */
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;

public class SceneCameras : MonoBehaviour
{
    public HDAdditionalCameraData[] allCameras;
    public Camera[] allCameraComps;
    private bool assigned;

    private void Awake()
	{
        allCameraComps = new Camera[allCameras.Length];
        for (int i = 0; i < allCameras.Length; i++)
        {
            allCameraComps[i] = allCameras[i].GetComponent<Camera>();
        }
    }
}
