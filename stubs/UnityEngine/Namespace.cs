// Stand-in for UnityEngine: placeholder so the project builds.
namespace UnityEngine { }
