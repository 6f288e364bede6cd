// Stand-in for UnityEngine.Video: a VideoPlayer "plays" its clip on the unscaled clock and reaches its end (loopPointReached)
// after clip.length seconds, or on the next frame if it has no clip.
namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        public double length { get; set; }
    }

    // A Behaviour in Unity; a MonoBehaviour here so that the frame loop sends it OnEnable and Update.
    public sealed class VideoPlayer : MonoBehaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler loopPointReached;
        public VideoClip clip { get; set; }
        public string url { get; set; }
        public RenderTexture targetTexture { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isLooping { get; set; }
        public bool isPlaying { get; private set; }
        public bool isPrepared { get; private set; }
        public double time { get; set; }
        public double length => clip != null ? clip.length : 0;

        public void Prepare() => isPrepared = true;
        public void Play() { isPrepared = isPlaying = true; }
        public void Pause() => isPlaying = false;
        public void Stop() { isPlaying = isPrepared = false; time = 0; }

        void OnEnable() { if (playOnAwake) Play(); }
        void OnDisable() => Stop();
        void Update()
        {
            if (!isPlaying) return;
            time += Time.unscaledDeltaTime;
            if (time < length) return;
            if (isLooping) time = 0; else { isPlaying = false; time = length; }
            loopPointReached?.Invoke(this);
        }
    }
}
