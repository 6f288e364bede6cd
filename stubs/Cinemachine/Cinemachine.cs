// Stand-in for Cinemachine 2.x: virtual camera, orbital transposer, AxisState, LensSettings (values kept; nothing drives a camera).
using System;
using UnityEngine;

namespace Cinemachine
{
    [Serializable]
    public struct LensSettings { public float FieldOfView, NearClipPlane, FarClipPlane; }

    [Serializable]
    public struct AxisState { public float Value, m_MaxSpeed, m_InputAxisValue; }

    public abstract class CinemachineComponentBase : MonoBehaviour { }

    public class CinemachineOrbitalTransposer : CinemachineComponentBase
    {
        public Vector3 m_FollowOffset = new Vector3(0, 0, -10);
        public AxisState m_XAxis = new AxisState { m_MaxSpeed = 300 };
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public LensSettings m_Lens = new LensSettings { FieldOfView = 40, NearClipPlane = 0.1f, FarClipPlane = 5000 };
        public Transform Follow { get; set; }
        public Transform LookAt { get; set; }
        // The pipeline's components sit on the camera's object or its (hidden, in Unity) child.
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase => GetComponentInChildren<T>(true);
    }
}

namespace Cinemachine.Utility { public static class UnityVectorExtensions { } }
