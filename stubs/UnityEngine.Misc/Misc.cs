// Stand-in for UnityEngine.VFX (VisualEffect), Unity.Profiling (ProfilerMarker), and namespaces the game imports but uses nothing
// from (each holds one real type, empty, so that the namespace exists): Assertions, UIElements(.Experimental), Playables,
// SocialPlatforms, Unity.AI.Navigation.
namespace UnityEngine.VFX
{
    public class VisualEffect : Behaviour
    {
        public void Play() { }
        public void Stop() { }
    }
}

namespace Unity.Profiling
{
    public readonly struct ProfilerMarker { public ProfilerMarker(string name) { } }
}

namespace UnityEngine.Assertions { public static class Assert { } }
namespace UnityEngine.UIElements { public class VisualElement { } }
namespace UnityEngine.UIElements.Experimental { public static class Easing { } }
namespace UnityEngine.Playables { public class PlayableDirector : Behaviour { } }
namespace UnityEngine.SocialPlatforms { public interface ILocalUser { } }
namespace Unity.AI.Navigation { public class NavMeshModifier : UnityEngine.MonoBehaviour { } }
