// Stand-in for UnityEngine.Networking: there is no network here, so every request completes at once with
// ConnectionError and Unity's offline error text, and the download handlers have no content.
using System;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        public UnityWebRequest(string url) { this.url = url; }
        public string url { get; set; }
        public Result result { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public float downloadProgress => isDone ? 1f : 0f;
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            isDone = true; result = Result.ConnectionError; error = "Cannot resolve destination host";
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            op.Complete();
            return op;
        }
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { public UnityWebRequest webRequest { get; internal set; } }

    /// <summary>
    /// audioType is ignored, and no download handler is attached, unlike Unity's, which sets up a
    /// DownloadHandlerAudioClip.
    /// </summary>
    public static class UnityWebRequestMultimedia { public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest(uri); }
    public static class UnityWebRequestAssetBundle { public static UnityWebRequest GetAssetBundle(string uri) => new UnityWebRequest(uri); }
    public sealed class DownloadHandlerAudioClip { public static AudioClip GetContent(UnityWebRequest www) => null; }
    public sealed class DownloadHandlerAssetBundle { public static AssetBundle GetContent(UnityWebRequest www) => null; }
}
