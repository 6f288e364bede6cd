/*
 * Starts an asset bundle download when the component wakes and polls it every frame from Update
 * rather than awaiting it. Update logs the progress and the current result. On the first frame the
 * request reports done while isCheckingRequest is set, the flag is cleared and GetContent runs
 * once. On success, GetContent loads every asset from the downloaded bundle.
 */
using UnityEngine;
using UnityEngine.Networking;

public class PatchManager : MonoBehaviour
{
    private AssetBundleCreateRequest bundleRequest;
    private UnityWebRequest request;
    private int latestPatchVersionNumber;
    /// <summary>
    /// True from SendRequest until Update hands the finished request to GetContent; this keeps
    /// GetContent from running on every frame after completion.
    /// </summary>
    public bool isCheckingRequest;

    public void Awake()
    {
        SendRequest();
    }

    public void SendRequest()
    {
        // The address is fixed; each call replaces request, so an earlier request is no longer
        // polled.
        string desiredBundleURL = "https://patches.example/bundles/patch";
        request = UnityWebRequestAssetBundle.GetAssetBundle(desiredBundleURL);

        isCheckingRequest = true;
        // The returned operation is not kept; completion is detected by polling request.isDone.
        request.SendWebRequest();
    }

    public void GetContent()
    {
        // Each failure branch only logs; only Success goes on to load the bundle.
        if (request.result == UnityWebRequest.Result.ConnectionError)
        {
            Debug.LogError("request.result == UnityWebRequest.Result.ConnectionError");
        }
        else if (request.result == UnityWebRequest.Result.DataProcessingError)
        {
            Debug.LogError("request.result == UnityWebRequest.Result.DataProcessingError");
        }
        else if (request.result == UnityWebRequest.Result.InProgress)
        {
            Debug.LogError("request.result == UnityWebRequest.Result.InProgress");
        }
        else if (request.result == UnityWebRequest.Result.ProtocolError)
        {
            Debug.LogError("request.result == UnityWebRequest.Result.ProtocolError");
        }
        else if (request.result == UnityWebRequest.Result.Success)
        {
            Debug.LogError("request.result == UnityWebRequest.Result.Success");

            AssetBundle bundle = DownloadHandlerAssetBundle.GetContent(request);
            // Loads every asset in the bundle at once; each is then cast with as, which yields
            // null for assets that are not GameObjects.
            Object[] loadedObjects = bundle.LoadAllAssets();

            foreach (var obj in loadedObjects)
            {
                var go = obj as GameObject;
            }
        }
    }

    private void Update()
    {
        if(request != null)
        {
            // downloadProgress runs from 0 to 1, so 0.5 prints as 50%.
            Debug.LogError("Request Progress: " + (request.downloadProgress * 100).ToString() + "%");
        }

        if (request.result == UnityWebRequest.Result.ConnectionError)
        {
            Debug.LogError("request.result == UnityWebRequest.Result.ConnectionError");
        }
        else if (request.result == UnityWebRequest.Result.DataProcessingError)
        {
            Debug.LogError("request.result == UnityWebRequest.Result.DataProcessingError");
        }
        else if (request.result == UnityWebRequest.Result.InProgress)
        {
            Debug.LogError("request.result == UnityWebRequest.Result.InProgress");
        }
        else if (request.result == UnityWebRequest.Result.ProtocolError)
        {
            Debug.LogError("request.result == UnityWebRequest.Result.ProtocolError");
        }
        else if (request.result == UnityWebRequest.Result.Success)
        {
            Debug.LogError("request.result == UnityWebRequest.Result.Success");
        }
    // Checked after the logging, so the frame that sees completion logs the final result and then
    // processes it.
    if (isCheckingRequest && request.isDone)
        {
            isCheckingRequest = false;
            GetContent();
        }
    }

    public int GetLatestVersionNumber()
    {
        return 0;
    }

}
